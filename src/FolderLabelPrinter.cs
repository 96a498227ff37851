/*
 * Prints folder labels in a grid on a sheet. For each entry it builds a label form and redraws
 * that form's labels, rich text boxes and pictures with GDI+. Both public entry points reject an
 * empty list and let the user pick a printer. Then they either preview or print a document from
 * CreatePrintDocument. That document keeps one label cursor shared by its BeginPrint and PrintPage
 * handlers, and each page places as many labels as the grid holds before advancing it. Sheet
 * geometry is reloaded from saved settings on every page.
 */
using System.Drawing.Printing;

namespace TalneFen;

public static class FolderLabelPrinter
{
    private const float DesignDpi = 96f;
    /// <summary>
    /// Width and height of the ratio, 110 wide to 122 tall, that every printed picture box is
    /// fitted to, whatever shape the box has on the form.
    /// </summary>
    private const float LabelLogoAspectWidth = 110f;
    private const float LabelLogoAspectHeight = 122f;

    /// <summary>
    /// The print dialog comes before the preview so the preview lays out the printer and paper
    /// chosen there; cancelling it shows nothing. Page ranges and selection are turned off, so a
    /// run always covers every label.
    /// </summary>
    public static void ShowPreview(IWin32Window owner, IReadOnlyList<FolderLabelData> labels)
    {
        if (labels is null || labels.Count == 0)
        {
            MessageBox.Show(owner, "Please select at least one label to print.", "Folder Labels", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        using var document = CreatePrintDocument(labels);
        using var printDialog = new PrintDialog
        {
            Document = document,
            AllowSomePages = false,
            AllowSelection = false,
            UseEXDialog = true,
        };

        if (printDialog.ShowDialog(owner) != DialogResult.OK)
        {
            return;
        }

        using var previewDialog = new PrintPreviewDialog
        {
            Document = document,
            Text = "Folder Labels Preview",
            WindowState = FormWindowState.Maximized,
        };

        PrintPreviewFocusHelper.FocusWhenShown(previewDialog);
        // The document and both dialogs are disposed once this modal call returns.
        previewDialog.ShowDialog(owner);
    }

    /// <summary>
    /// Same check and printer choice as ShowPreview, but the document then goes to
    /// PrintPreviewFocusHelper. An exception from that step is shown to the user with its message
    /// rather than thrown to the caller.
    /// </summary>
    public static void PrintSelected(IWin32Window owner, IReadOnlyList<FolderLabelData> labels)
    {
        if (labels is null || labels.Count == 0)
        {
            MessageBox.Show(owner, "Please select at least one label to print.", "Folder Labels", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        using var document = CreatePrintDocument(labels);
        using var printDialog = new PrintDialog
        {
            Document = document,
            AllowSomePages = false,
            AllowSelection = false,
            UseEXDialog = true,
        };

        if (printDialog.ShowDialog(owner) != DialogResult.OK)
        {
            return;
        }

        try
        {
            PrintPreviewFocusHelper.PrintPreviewedPages(document);
        }
        catch (Exception ex)
        {
            MessageBox.Show(owner, "Could not print the selected folder labels. " + ex.Message, "Folder Labels", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    public static PrintDocument CreatePrintDocument(IReadOnlyList<FolderLabelData> labels)
    {
        // Captured by both handlers below, so it is the single cursor into labels for the life of
        // the document.
        int currentIndex = 0;

        var document = new PrintDocument
        {
            DocumentName = "Folder Labels",
            DefaultPageSettings =
            {
                Margins = new Margins(0, 0, 0, 0),
            },
        };

        // Reset on each run, so printing a document that was already previewed starts again at the
        // first label instead of finding the cursor at the end.
        document.BeginPrint += (_, _) =>
        {
            currentIndex = 0;
        };

        document.PrintPage += (_, e) =>
        {
            // Without a Graphics nothing can be drawn, so the run ends rather than looping on an
            // unmoved cursor.
            if (e.Graphics is null)
            {
                e.HasMorePages = false;
                return;
            }

            // The whole page rectangle is passed, so with the zero margins set above, the sheet
            // margins from settings are measured from the paper's corner.
            DrawLabelsPage(e.Graphics, e.PageBounds, labels, ref currentIndex);
            // Example: 35 labels on the default 3 by 10 grid leave the cursor at 30 after page one
            // and at 35 after page two, which ends the run.
            e.HasMorePages = currentIndex < labels.Count;
        };

        return document;
    }

    private static void DrawLabelsPage(Graphics graphics, Rectangle marginBounds, IReadOnlyList<FolderLabelData> labels, ref int currentIndex)
    {
        // Loaded on every page rather than once per run, so each page uses the values saved at the
        // time it is drawn.
        var settings = LabelSheetSettings.Load();

        float labelWidth = settings.LabelWidth;
        float labelHeight = settings.LabelHeight;
        if (labelWidth <= 0f || labelHeight <= 0f)
        {
            // No label fits a sheet without a size, so the run ends here instead of asking for
            // pages without end.
            currentIndex = labels.Count;
            return;
        }

        // Counts of zero or less become 1, so every page places at least one label and the cursor
        // always advances.
        int columns = Math.Max(1, settings.Columns);
        int rows = Math.Max(1, settings.Rows);
        float leftMargin = marginBounds.Left + settings.LeftMargin;
        float topMargin = marginBounds.Top + settings.TopMargin;

        // Fills row by row, left to right, and both loops stop once the cursor reaches the end, so
        // the last page may be partly empty.
        for (int row = 0; row < rows && currentIndex < labels.Count; row++)
        {
            for (int column = 0; column < columns && currentIndex < labels.Count; column++)
            {
                // With the defaults, column 2 of row 3 sits at x = 10 + 2 × (262.5 + 15) = 565 and
                // y = 44 + 3 × 100 = 344, both offset by the page origin.
                var targetBounds = new RectangleF(
                    leftMargin + column * (labelWidth + settings.HorizontalGap),
                    topMargin + row * (labelHeight + settings.VerticalGap),
                    labelWidth,
                    labelHeight);

                // A new frmFolderLabel is built from this cell's label data and disposed as soon
                // as it has been drawn.
                using var labelForm = new frmFolderLabel(labels[currentIndex]);
                DrawLabelForm(graphics, labelForm, targetBounds);
                currentIndex++;
            }
        }
    }

    private static void DrawLabelForm(Graphics graphics, frmFolderLabel labelForm, RectangleF targetBounds)
    {
        // Layout runs before any size is read so child controls have their final bounds; a zero
        // client size is skipped because the scales below would divide by zero.
        labelForm.PerformLayout();
        if (labelForm.ClientSize.Width <= 0 || labelForm.ClientSize.Height <= 0)
        {
            return;
        }

        var state = graphics.Save();
        graphics.TranslateTransform(targetBounds.Left, targetBounds.Top);
        // X and Y are scaled separately, so the form's client area is stretched to fill the cell
        // exactly. Example: a 252x96 client area in a 262.5x100 cell scales by about 1.042 on both
        // axes.
        float scaleX = targetBounds.Width / labelForm.ClientSize.Width;
        float scaleY = targetBounds.Height / labelForm.ClientSize.Height;
        graphics.ScaleTransform(scaleX, scaleY);
        graphics.FillRectangle(Brushes.White, 0, 0, labelForm.ClientSize.Width, labelForm.ClientSize.Height);

        RenderControls(graphics, labelForm.Controls, scaleX, scaleY);

        // Restoring drops this label's translate and scale, so the next cell starts from the
        // page's own coordinates.
        graphics.Restore(state);
    }

    /// <summary>
    /// Walks the control tree depth first. Left and Top are relative to the parent, and each
    /// translation happens inside the parent's saved state, so offsets add up for nested controls.
    /// Controls of other types draw nothing but still pass their offset on to their children. A
    /// zero-sized control is skipped together with everything inside it.
    /// </summary>
    private static void RenderControls(Graphics graphics, Control.ControlCollection controls, float scaleX, float scaleY)
    {
        foreach (Control control in controls)
        {
            if (control.Width <= 0 || control.Height <= 0)
            {
                continue;
            }

            var state = graphics.Save();
            graphics.TranslateTransform(control.Left, control.Top);

            switch (control)
            {
                case Label label:
                    RenderLabel(graphics, label);
                    break;
                case RichTextBox richTextBox:
                    RenderRichTextBox(graphics, richTextBox);
                    break;
                case PictureBox pictureBox:
                    RenderPictureBox(graphics, pictureBox, scaleX, scaleY);
                    break;
            }

            if (control.HasChildren)
            {
                RenderControls(graphics, control.Controls, scaleX, scaleY);
            }

            graphics.Restore(state);
        }
    }

    /// <summary>
    /// Maps the label's ContentAlignment to a horizontal and a vertical StringAlignment;
    /// BottomRight, for example, gives Far and Far, and any left or top setting gives Near. NoWrap
    /// keeps the text on one line, ending in an ellipsis if even the fitted font is too wide.
    /// </summary>
    private static void RenderLabel(Graphics graphics, Label label)
    {
        using var brush = new SolidBrush(label.ForeColor);
        using var format = new StringFormat
        {
            Trimming = StringTrimming.EllipsisCharacter,
            FormatFlags = StringFormatFlags.NoWrap,
            Alignment = label.TextAlign switch
            {
                ContentAlignment.TopCenter or ContentAlignment.MiddleCenter or ContentAlignment.BottomCenter => StringAlignment.Center,
                ContentAlignment.TopRight or ContentAlignment.MiddleRight or ContentAlignment.BottomRight => StringAlignment.Far,
                _ => StringAlignment.Near,
            },
            LineAlignment = label.TextAlign switch
            {
                ContentAlignment.MiddleLeft or ContentAlignment.MiddleCenter or ContentAlignment.MiddleRight => StringAlignment.Center,
                ContentAlignment.BottomLeft or ContentAlignment.BottomCenter or ContentAlignment.BottomRight => StringAlignment.Far,
                _ => StringAlignment.Near,
            },
        };

        using var font = CreateFittedFont(graphics, label, format);
        graphics.DrawString(label.Text, font, brush, new RectangleF(0, 0, label.Width, label.Height), format);
    }

    /// <summary>
    /// Draws only the plain Text in the control's own font and colour, always centred on both axes;
    /// unlike labels, wrapping stays on.
    /// </summary>
    private static void RenderRichTextBox(Graphics graphics, RichTextBox richTextBox)
    {
        using var brush = new SolidBrush(richTextBox.ForeColor);
        using var format = new StringFormat
        {
            Alignment = StringAlignment.Center,
            LineAlignment = StringAlignment.Center,
            Trimming = StringTrimming.EllipsisCharacter,
        };

        using var font = CreateFittedFont(graphics, richTextBox.Text, richTextBox.Font, richTextBox.Width, richTextBox.Height, format);
        graphics.DrawString(richTextBox.Text, font, brush, new RectangleF(0, 0, richTextBox.Width, richTextBox.Height), format);
    }

    private static Font CreateFittedFont(Graphics graphics, Label label, StringFormat format)
    {
        return CreateFittedFont(graphics, label.Text, label.Font, label.Width, label.Height, format);
    }

    /// <summary>
    /// Blank text has nothing to measure, so a copy at the starting size is returned, and the
    /// caller still gets a font of its own to dispose.
    /// </summary>
    private static Font CreateFittedFont(Graphics graphics, string text, Font font, int width, int height, StringFormat format)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return new Font(font.FontFamily, font.Size, font.Style, GraphicsUnit.Point);
        }

        // Steps down by half a point from the control's size to a 4-point floor, so a 12-point
        // font tries up to 17 sizes. A new font is returned because each candidate is disposed,
        // and the caller owns the result. The height is left open, so wrapped text is measured at
        // its real height rather than cut to the box's.
        float originalSize = Math.Max(4f, font.Size);
        for (float size = originalSize; size >= 4f; size -= 0.5f)
        {
            using var candidate = new Font(font.FontFamily, size, font.Style, GraphicsUnit.Point);
            // Measured under the transform DrawLabelForm set up, so the result is in the control's
            // units and compares directly with its width and height.
            var measured = graphics.MeasureString(text, candidate, new SizeF(width, 0), format);
            if (measured.Width <= width && measured.Height <= height)
            {
                return new Font(font.FontFamily, size, font.Style, GraphicsUnit.Point);
            }
        }

        // When even 4 points does not fit, 4 points is used anyway and the format's trimming
        // handles the overflow.
        return new Font(font.FontFamily, 4f, font.Style, GraphicsUnit.Point);
    }

    private static void RenderPictureBox(Graphics graphics, PictureBox pictureBox, float scaleX, float scaleY)
    {
        // A picture box without an image draws nothing.
        if (pictureBox.Image is null)
        {
            return;
        }

        var bounds = GetImageBounds(pictureBox, scaleX, scaleY);
        graphics.DrawImage(pictureBox.Image, bounds);
    }

    private static RectangleF GetImageBounds(PictureBox pictureBox, float scaleX, float scaleY)
    {
        var logoBounds = GetProportionalPrintedBounds(pictureBox, scaleX, scaleY);
        // Other size modes stretch the image over the whole logo box.
        if (pictureBox.SizeMode != PictureBoxSizeMode.Zoom || pictureBox.Image is null)
        {
            return logoBounds;
        }

        // Zoom keeps the image's own shape inside the logo box, centred along the spare axis.
        // Example: a 2:1 image in a 100x110 box at the origin is drawn 100x50 at y 30.
        float imageAspect = pictureBox.Image.Width / (float)pictureBox.Image.Height;
        float boxAspect = logoBounds.Width / logoBounds.Height;

        if (imageAspect > boxAspect)
        {
            float height = logoBounds.Width / imageAspect;
            return new RectangleF(logoBounds.X, logoBounds.Y + (logoBounds.Height - height) / 2, logoBounds.Width, height);
        }

        float width = logoBounds.Height * imageAspect;
        return new RectangleF(logoBounds.X + (logoBounds.Width - width) / 2, logoBounds.Y, width, logoBounds.Height);
    }

    /// <summary>
    /// Works in printed units by multiplying by the scales, so the 110:122 shape holds on paper
    /// even when the two scales differ. The result is divided back into control units because the
    /// caller draws under the scale transform. Example: a 100x100 box at scale 1 is wider than
    /// 110:122, so its width shrinks to about 90.2 and it is centred, giving about (4.9, 0, 90.2,
    /// 100).
    /// </summary>
    private static RectangleF GetProportionalPrintedBounds(PictureBox pictureBox, float scaleX, float scaleY)
    {
        // Non-positive scales fall back to 1 so the divisions below stay defined.
        float safeScaleX = scaleX <= 0 ? 1f : scaleX;
        float safeScaleY = scaleY <= 0 ? 1f : scaleY;
        float designedWidth = pictureBox.Width * safeScaleX;
        float designedHeight = pictureBox.Height * safeScaleY;
        float targetAspect = LabelLogoAspectWidth / LabelLogoAspectHeight;
        float designedAspect = designedWidth / designedHeight;

        float printedWidth = designedWidth;
        float printedHeight = designedHeight;
        // Only one axis is narrowed, so the logo box never grows past the box's designed size.
        if (designedAspect > targetAspect)
        {
            printedWidth = designedHeight * targetAspect;
        }
        else
        {
            printedHeight = designedWidth / targetAspect;
        }

        float xOffset = (pictureBox.Width - (printedWidth / safeScaleX)) / 2f;
        float yOffset = (pictureBox.Height - (printedHeight / safeScaleY)) / 2f;

        return new RectangleF(xOffset, yOffset, printedWidth / safeScaleX, printedHeight / safeScaleY);
    }

    /// <summary>
    /// Sheet geometry read from saved options. Rows and Columns count label cells, and after Load
    /// every length is in hundredths of an inch.
    /// </summary>
    private sealed class LabelSheetSettings
    {
        public int Rows { get; init; }
        public int Columns { get; init; }
        public float TopMargin { get; init; }
        public float LeftMargin { get; init; }
        public float LabelWidth { get; init; }
        public float LabelHeight { get; init; }
        public float HorizontalGap { get; init; }
        public float VerticalGap { get; init; }

        public static LabelSheetSettings Load()
        {
            // The second argument of each getter is its default; together the defaults describe a
            // 3 by 10 sheet of 2.625 by 1 inch labels. Example: the 0.44 inch top margin becomes
            // 44.
            return new LabelSheetSettings
            {
                Rows = FolderLabelPrintOptionsDialog.GetIntSetting("LabelRows", 10),
                Columns = FolderLabelPrintOptionsDialog.GetIntSetting("LabelColumns", 3),
                TopMargin = InchesToHundredths(FolderLabelPrintOptionsDialog.GetDecimalSetting("LabelTopMargin", .44m)),
                LeftMargin = InchesToHundredths(FolderLabelPrintOptionsDialog.GetDecimalSetting("LabelLeftMargin", .10m)),
                LabelWidth = InchesToHundredths(FolderLabelPrintOptionsDialog.GetDecimalSetting("LabelWidth", 2.625m)),
                LabelHeight = InchesToHundredths(FolderLabelPrintOptionsDialog.GetDecimalSetting("LabelHeight", 1.00m)),
                HorizontalGap = InchesToHundredths(FolderLabelPrintOptionsDialog.GetDecimalSetting("LabelHorizontalGap", .15m)),
                VerticalGap = InchesToHundredths(FolderLabelPrintOptionsDialog.GetDecimalSetting("LabelVerticalGap", .00m)),
            };
        }

        private static float InchesToHundredths(decimal inches)
        {
            // The settings are stored in inches, but PrintDocument uses hundredths of an inch.
            return (float)(inches * 100);
        }
    }
}
