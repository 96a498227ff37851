using System.Windows.Forms;

namespace TalneFen;

public static class PrintPreviewFocusHelper
{
    /// <summary>
    /// Focus work waits for Shown because the window must be on screen; any failure there is
    /// swallowed.
    /// </summary>
    public static void FocusWhenShown(Form preview)
    {
        preview.StartPosition = FormStartPosition.CenterParent;
        // Mono's preview toolbar leaves its Print button unwired, so there the button prints the previewed pages.
        if (preview is PrintPreviewDialog dialog)
        {
            // Mono's print dialog leaves the document on a printing status controller, which its preview would
            // reuse and so send the page to the printer; the preview makes its own once this one is reset.
            if (dialog.Document is not null)
            {
                dialog.Document.PrintController = new System.Drawing.Printing.StandardPrintController();
            }

            foreach (var toolBar in dialog.Controls.OfType<ToolBar>())
            {
                toolBar.ButtonClick += (_, e) =>
                {
                    if (e.Button.Tag is 0 && dialog.Document is not null)
                    {
                        PrintPreviewedPages(dialog.Document);
                    }
                };
            }
        }

        preview.Shown += (_, _) =>
        {
            try
            {
                preview.WindowState = FormWindowState.Maximized;
                preview.Activate();
                preview.BringToFront();
                preview.Focus();
            }
            catch
            {
                // Never block printing because focus failed.
            }
        };
    }

    /// <summary>
    /// Shows the document in a maximized print preview; a failure is reported with the given text, not thrown.
    /// </summary>
    public static void ShowPreview(IWin32Window owner, Func<System.Drawing.Printing.PrintDocument> createDocument, string title, string failure)
    {
        try
        {
            using var document = createDocument();
            using var previewDialog = new PrintPreviewDialog
            {
                Document = document,
                Text = title,
                WindowState = FormWindowState.Maximized,
            };

            FocusWhenShown(previewDialog);
            previewDialog.ShowDialog(owner);
        }
        catch (Exception ex)
        {
            MessageBox.Show(owner, failure + " " + ex.Message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Prints the document's pages as the preview draws them: Mono's printer output loses text laid out in
    /// rectangles, while its preview images are drawn correctly.
    /// </summary>
    public static void PrintPreviewedPages(System.Drawing.Printing.PrintDocument document)
    {
        var preview = new System.Drawing.Printing.PreviewPrintController();
        var previousController = document.PrintController;
        document.PrintController = preview;
        try
        {
            document.Print();
        }
        finally
        {
            document.PrintController = previousController;
        }

        var pages = preview.GetPreviewPageInfo();
        using var printout = new System.Drawing.Printing.PrintDocument
        {
            DocumentName = document.DocumentName,
            PrinterSettings = document.PrinterSettings,
            DefaultPageSettings = document.DefaultPageSettings,
            PrintController = new System.Drawing.Printing.StandardPrintController()
        };
        int pageIndex = 0;
        printout.PrintPage += (_, e) =>
        {
            e.Graphics!.DrawImage(pages[pageIndex].Image, 0, 0, e.PageBounds.Width, e.PageBounds.Height);
            e.HasMorePages = ++pageIndex < pages.Length;
        };
        printout.Print();
    }
}
