using System.Drawing.Printing;

namespace TalneFen;

/// <summary>
/// Prints a document's cover sheet: frmCoverPage laid out on one page, shown in the print preview first.
/// </summary>
public static class CoverSheetPrinter
{
    /// <summary>Reports its own errors, so a caller's save is never mistaken for a failure.</summary>
    public static void ShowPreview(IWin32Window owner, CoverSheetData data)
    {
        PrintPreviewFocusHelper.ShowPreview(owner, () => CreatePrintDocument(data), "Cover Page Preview", "Could not print the cover page.");
    }

    internal static PrintDocument CreatePrintDocument(CoverSheetData data)
    {
        var document = new PrintDocument { DocumentName = "Cover Page " + data.RecordID };
        document.PrintPage += (_, e) =>
        {
            using var coverPage = new frmCoverPage(data);
            DrawForm(e.Graphics!, e.MarginBounds, coverPage);
            e.HasMorePages = false;
        };
        return document;
    }

    /// <summary>
    /// Draws the form's labels and pictures into the bounds, scaled evenly so the whole form fits.
    /// </summary>
    internal static void DrawForm(Graphics graphics, Rectangle bounds, Form form)
    {
        var size = form.ClientSize;
        float scale = Math.Min((float)bounds.Width / size.Width, (float)bounds.Height / size.Height);
        var state = graphics.Save();
        graphics.TranslateTransform(bounds.Left, bounds.Top);
        graphics.ScaleTransform(scale, scale);
        foreach (Control control in form.Controls)
        {
            var area = new RectangleF(control.Left, control.Top, control.Width, control.Height);
            if (control is PictureBox { Image: not null } picture)
            {
                float zoom = Math.Min(area.Width / picture.Image.Width, area.Height / picture.Image.Height);
                float width = picture.Image.Width * zoom, height = picture.Image.Height * zoom;
                graphics.DrawImage(picture.Image, area.Left + (area.Width - width) / 2, area.Top + (area.Height - height) / 2, width, height);
            }
            else if (control is Label label && !string.IsNullOrEmpty(label.Text))
            {
                // Auto-sized labels may be measured wider on this machine, so they keep their text on one line.
                if (label.AutoSize) area.Width = Math.Max(area.Width, graphics.MeasureString(label.Text, label.Font).Width);
                // As the Label shows it, the text wraps inside the label's width; the area grows to hold every line.
                area.Height = Math.Max(area.Height, graphics.MeasureString(label.Text, label.Font, new SizeF(area.Width, size.Height)).Height);
                using var brush = new SolidBrush(label.ForeColor);
                graphics.DrawString(label.Text, label.Font, brush, area);
            }
        }

        graphics.Restore(state);
    }
}
