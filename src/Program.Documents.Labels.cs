/*
 * Prints archive container labels: the document list is split into portions, and each portion is
 * drawn as one label with a header, a Code 39 barcode of the archive ID and a table of documents.
 * ShowPreview collects layout options and a printer, then opens a preview over a PrintDocument
 * that CreatePrintDocument builds. Its PrintPage handler calls DrawPage once per sheet, and
 * DrawPage places labels in row-major order until every portion is drawn. A portion counter,
 * captured by the handlers, carries the position from one page to the next. All sizes are in
 * hundredths of an inch, the unit of the print page bounds.
 */
using System.Drawing;
using System.Drawing.Printing;

namespace TalneFen;

/// <summary>
/// Static entry point for label printing; ArchiveLabelPrintOptions supplies the sheet and label
/// geometry.
/// </summary>
public static class ArchiveLabelPrinter
{
    // Each Code 39 character has nine elements alternating bar and space, starting
    // with a bar; 'w' marks a wide element and 'n' a narrow one.
    private static readonly Dictionary<char, string> Code39Patterns = new()
    {
        ['0'] = "nnnwwnwnn", ['1'] = "wnnwnnnnw", ['2'] = "nnwwnnnnw", ['3'] = "wnwwnnnnn",
        ['4'] = "nnnwwnnnw", ['5'] = "wnnwwnnnn", ['6'] = "nnwwwnnnn", ['7'] = "nnnwnnwnw",
        ['8'] = "wnnwnnwnn", ['9'] = "nnwwnnwnn", ['A'] = "wnnnnwnnw", ['R'] = "wnnnnnwwn",
        ['-'] = "nwnnnnwnw", ['*'] = "nwnnwnwnn"
    };

    public static void ShowPreview(IWin32Window owner, ArchiveContainerLabelData label)
    {
        // With no documents there would be no portions and no labels to draw, so the user is told
        // and nothing opens.
        if (label.Documents.Count == 0)
        {
            MessageBox.Show(owner, "Select at least one document to print.", "Archive Label",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        using var options = new ArchiveLabelPrintOptionsDialog();
        if (options.ShowDialog(owner) != DialogResult.OK) return;

        // The document is built before the print dialog so the dialog can show and change its
        // printer settings.
        using var document = CreatePrintDocument(label, options.Options);
        using var printDialog = new PrintDialog
        {
            Document = document,
            AllowSomePages = false,
            AllowSelection = false,
            UseEXDialog = true
        };
        if (printDialog.ShowDialog(owner) != DialogResult.OK) return;

        // The user may pick another printer in the dialog, so the paper is matched again against
        // that printer's paper sizes.
        ApplyPaperSettings(document, options.Options);

        using var preview = new PrintPreviewDialog
        {
            Document = document,
            Text = "Archive Labels Preview",
            WindowState = FormWindowState.Maximized
        };
        PrintPreviewFocusHelper.FocusWhenShown(preview);
        preview.ShowDialog(owner);
    }

    private static PrintDocument CreatePrintDocument(ArchiveContainerLabelData label, ArchiveLabelPrintOptions options)
    {
        var currentIndex = 0;
        // Height reserved on a label for the border inset, logo, title, barcode and table header;
        // the rest is split into 17-unit document rows.
        var contentHeight = 104f;
        var availableHeight = InchesToHundredths(options.LabelHeightInches) - contentHeight;
        // With the default 2-inch label, 200 - 104 = 96 and 96 / 17 = 5.6, so 5 documents go on
        // each label and 12 documents make 3 labels. A short label still gets one row.
        var rowsPerPart = Math.Max(1, (int)(availableHeight / 17f));
        var portions = label.Documents.Chunk(rowsPerPart).Select(chunk => (IReadOnlyList<ArchiveLabelData>)chunk).ToList();
        var document = new PrintDocument { DocumentName = "Archive Labels" };
        document.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
        ApplyPaperSettings(document, options);
        document.QueryPageSettings += (_, e) =>
        {
            // Applied to each page as well, so every page keeps the chosen paper, orientation and
            // zero margins.
            ApplyPaperSettings(e.PageSettings, document.PrinterSettings, options);
        };
        // Printing from the preview renders the document again, so the counter must restart at the
        // first portion.
        document.BeginPrint += (_, _) => currentIndex = 0;
        document.PrintPage += (_, e) =>
        {
            if (e.Graphics is null) { e.HasMorePages = false; return; }
            DrawPage(e.Graphics, e.PageBounds, label, portions, options, ref currentIndex);
            // DrawPage advances the counter past every label it drew, so another page follows only
            // while portions are left.
            e.HasMorePages = currentIndex < portions.Count;
        };
        return document;
    }

    private static void ApplyPaperSettings(PrintDocument document, ArchiveLabelPrintOptions options)
    {
        ApplyPaperSettings(document.DefaultPageSettings, document.PrinterSettings, options);
    }

    private static void ApplyPaperSettings(PageSettings pageSettings, PrinterSettings printerSettings,
        ArchiveLabelPrintOptions options)
    {
        // Inches become hundredths to match PaperSize units; for example 8.50 gives 850 and 11.00
        // gives 1100. The floor of 1 keeps zero or negative sizes from producing an empty size.
        var width = Math.Max(1, (int)Math.Round(options.PaperWidthInches * 100));
        var height = Math.Max(1, (int)Math.Round(options.PaperHeightInches * 100));
        var paperSize = printerSettings.PaperSizes.Cast<PaperSize>()
            .FirstOrDefault(size => Math.Abs(size.Width - width) <= 2 && Math.Abs(size.Height - height) <= 2);
        pageSettings.PaperSize = paperSize ?? new PaperSize(options.PaperSizeName, width, height);
        pageSettings.Landscape = options.Landscape;
        pageSettings.Margins = new Margins(0, 0, 0, 0);
    }

    private static void DrawPage(Graphics graphics, Rectangle pageBounds, ArchiveContainerLabelData label,
        IReadOnlyList<IReadOnlyList<ArchiveLabelData>> portions, ArchiveLabelPrintOptions options, ref int currentIndex)
    {
        var left = pageBounds.Left + InchesToHundredths(options.LeftMarginInches);
        var top = pageBounds.Top + InchesToHundredths(options.TopMarginInches);
        var labelWidth = InchesToHundredths(options.LabelWidthInches);
        var labelHeight = InchesToHundredths(options.LabelHeightInches);
        var horizontalGap = InchesToHundredths(options.HorizontalGapInches);
        var verticalGap = InchesToHundredths(options.VerticalGapInches);
        // Both loops check the counter, so a last page with fewer portions leaves its remaining
        // positions blank.
        for (var row = 0; row < options.Rows && currentIndex < portions.Count; row++)
        for (var column = 0; column < options.Columns && currentIndex < portions.Count; column++)
        {
            // With the defaults, the label at row 1, column 1 starts at 25 + 415 = 440 across and
            // 50 + 215 = 265 down.
            var bounds = new RectangleF(left + column * (labelWidth + horizontalGap),
                top + row * (labelHeight + verticalGap), labelWidth, labelHeight);
            // Part numbers shown on labels are 1-based.
            DrawContainerLabel(graphics, bounds, label, portions[currentIndex], currentIndex + 1, portions.Count);
            currentIndex++;
        }
    }

    private static void DrawContainerLabel(Graphics graphics, RectangleF bounds, ArchiveContainerLabelData label,
        IReadOnlyList<ArchiveLabelData> documents, int partNumber, int partCount)
    {
        graphics.FillRectangle(Brushes.White, bounds);
        using var border = new Pen(Color.Black, 1);
        graphics.DrawRectangle(border, bounds.X, bounds.Y, bounds.Width, bounds.Height);
        // Everything inside the label keeps 6 units clear of the border.
        var content = RectangleF.Inflate(bounds, -6, -6);
        if (label.Logo is not null) graphics.DrawImage(label.Logo, content.X, content.Y, 38, 38);
        using var title = new Font("Segoe UI", 10, FontStyle.Bold);
        using var identifierFont = new Font("Segoe UI", 13, FontStyle.Bold);
        using var headerFont = new Font("Segoe UI", 6.5f, FontStyle.Bold);
        using var rowFont = new Font("Segoe UI", 6.5f);
        using var detailFont = new Font("Segoe UI", 6f);
        using Brush black = new SolidBrush(Color.Black);
        // When a logo is present, text moves right past the 38-unit logo plus a 5-unit gap.
        var textLeft = content.X + (label.Logo is null ? 0 : 43);
        graphics.DrawString("ARCHIVE CONTAINER", title, black, textLeft, content.Y);
        // The part line is shown only when the documents needed more than one label.
        if (partCount > 1) graphics.DrawString($"Part {partNumber} of {partCount}", detailFont, black, textLeft, content.Y + 18);
        var identifier = FormatArchiveID(label.ArchiveRecordID);
        var identifierSize = graphics.MeasureString(identifier, identifierFont);
        // The identifier is measured so that its right edge lines up with the content's right
        // edge.
        graphics.DrawString(identifier, identifierFont, black, content.Right - identifierSize.Width, content.Y);
        graphics.DrawString("Archive date: " + label.ArchivedDate.ToString("MM/dd/yyyy"),
            detailFont, black, content.Right - 112, content.Y + 22);

        // The barcode sits under the logo column and is at most 210 units wide. Narrow labels
        // shrink it to the content width less 49.
        var barcodeBounds = new RectangleF(content.X + 43, content.Y + 40,
            Math.Min(210, content.Width - 49), 35);
        DrawCode39(graphics, identifier, barcodeBounds);

        var top = content.Y + 79;
        var categoryWidth = content.Width * 0.20f;
        var folderWidth = content.Width * 0.22f;
        var documentWidth = content.Width * 0.30f;
        // The date column takes what remains, 28% of the width, so the four columns always fill
        // the content width exactly.
        var dateWidth = content.Width - categoryWidth - folderWidth - documentWidth;
        DrawTableCell(graphics, "CATEGORY", headerFont, black, content.X, top, categoryWidth);
        DrawTableCell(graphics, "FOLDER NR", headerFont, black, content.X + categoryWidth, top, folderWidth);
        DrawTableCell(graphics, "DOCUMENT ID", headerFont, black, content.X + categoryWidth + folderWidth, top, documentWidth);
        DrawTableCell(graphics, "DOC DATE", headerFont, black, content.X + categoryWidth + folderWidth + documentWidth, top, dateWidth);
        // Document rows start below the 15-unit header and advance by 17 units. The row count per
        // portion was sized from these steps.
        var rowTop = top + 15;
        foreach (var document in documents)
        {
            DrawTableCell(graphics, document.CategoryCode, rowFont, black, content.X, rowTop, categoryWidth);
            DrawTableCell(graphics, document.FolderNumber, rowFont, black, content.X + categoryWidth, rowTop, folderWidth);
            DrawTableCell(graphics, document.RecordID, rowFont, black, content.X + categoryWidth + folderWidth, rowTop, documentWidth);
            DrawTableCell(graphics, document.DocumentDate.ToString("MM/dd/yyyy"), rowFont, black, content.X + categoryWidth + folderWidth + documentWidth, rowTop, dateWidth);
            rowTop += 17;
        }
    }

    private static void DrawTableCell(Graphics graphics, string text, Font font, Brush brush,
        float x, float y, float width)
    {
        using var format = new StringFormat { Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap };
        // The text gets a 1-unit inset on each side and one 15-unit line; longer text ends in an
        // ellipsis rather than wrapping.
        graphics.DrawString(text, font, brush, new RectangleF(x + 1, y, Math.Max(1, width - 2), 15), format);
        graphics.DrawLine(Pens.LightGray, x, y + 15, x + width, y + 15);
    }

    private static void DrawCode39(Graphics graphics, string value, RectangleF bounds)
    {
        // Code 39 requires the start/stop character '*' at both ends.
        var text = "*" + value + "*";
        // In the patterns each character has three wide elements of 3 units and six narrow ones of
        // 1, plus a 1-unit gap, making 16 units. "AR-000042" with its stops is 11 characters, or
        // 176 units, so over 210 units each unit is about 1.19.
        var totalUnits = text.Sum(character => Code39Patterns[character].Sum(element => element == 'w' ? 3 : 1) + 1);
        var unit = bounds.Width / Math.Max(1, totalUnits);
        var x = bounds.X;
        foreach (var character in text)
        {
            foreach (var (element, index) in Code39Patterns[character].Select((element, index) => (element, index)))
            {
                var width = unit * (element == 'w' ? 3 : 1);
                // Even positions are bars and are filled; odd positions are spaces and only
                // advance x.
                if (index % 2 == 0) graphics.FillRectangle(Brushes.Black, x, bounds.Y, width, bounds.Height);
                x += width;
            }
            // Narrow gap between characters.
            x += unit;
        }
    }

    /// <summary>
    /// Pads to at least six digits: 42 gives "AR-000042", while 1234567 gives "AR-1234567".
    /// </summary>
    public static string FormatArchiveID(long archiveRecordID) => $"AR-{archiveRecordID:000000}";

    /// <summary>
    /// Maps the column of a ContentAlignment to Alignment and its row to LineAlignment: Center for
    /// center or middle, Far for right or bottom, Near otherwise.
    /// </summary>
    private static StringFormat CreateStringFormat(ContentAlignment alignment) => new()
    {
        Trimming = StringTrimming.EllipsisCharacter,
        FormatFlags = StringFormatFlags.NoWrap,
        Alignment = alignment is ContentAlignment.TopCenter or ContentAlignment.MiddleCenter
            or ContentAlignment.BottomCenter ? StringAlignment.Center : alignment is
            ContentAlignment.TopRight or ContentAlignment.MiddleRight or ContentAlignment.BottomRight
            ? StringAlignment.Far : StringAlignment.Near,
        LineAlignment = alignment is ContentAlignment.MiddleLeft or ContentAlignment.MiddleCenter
            or ContentAlignment.MiddleRight ? StringAlignment.Center : alignment is
            ContentAlignment.BottomLeft or ContentAlignment.BottomCenter or ContentAlignment.BottomRight
            ? StringAlignment.Far : StringAlignment.Near
    };

    /// <summary>
    /// Returns a new font that the caller must dispose, at the largest size fitting the area. It
    /// steps down by 0.5 pt from the font's size (at least 4), so 10 pt tries 10, 9.5, … down to 4.
    /// Text that never fits, and blank text, get a font at the floor or the original size.
    /// </summary>
    private static Font CreateFittedFont(Graphics graphics, string text, Font font, SizeF size, StringFormat format)
    {
        if (string.IsNullOrWhiteSpace(text)) return new Font(font.FontFamily, font.Size, font.Style, GraphicsUnit.Point);
        for (var emSize = Math.Max(4, font.Size); emSize >= 4; emSize -= 0.5f)
        using (var candidate = new Font(font.FontFamily, emSize, font.Style, GraphicsUnit.Point))
        if (graphics.MeasureString(text, candidate, size, format) is { Width: var width, Height: var height }
            && width <= size.Width && height <= size.Height)
            return new Font(font.FontFamily, emSize, font.Style, GraphicsUnit.Point);
        return new Font(font.FontFamily, 4, font.Style, GraphicsUnit.Point);
    }

    private static RectangleF GetZoomImageBounds(PictureBox pictureBox)
    {
        if (pictureBox.Image is null) return RectangleF.Empty;
        // Computes where a zoomed image sits inside the box, in the box's coordinates. A 400x200
        // image (aspect 2) in a 300x300 box (aspect 1) is 300 wide and 150 high, with its top at
        // 75.
        var imageAspect = (float)pictureBox.Image.Width / pictureBox.Image.Height;
        var boxAspect = (float)pictureBox.Width / pictureBox.Height;
        if (imageAspect > boxAspect)
        {
            var height = pictureBox.Width / imageAspect;
            return new RectangleF(0, (pictureBox.Height - height) / 2, pictureBox.Width, height);
        }
        var width = pictureBox.Height * imageAspect;
        return new RectangleF((pictureBox.Width - width) / 2, 0, width, pictureBox.Height);
    }

    /// <summary>
    /// Decimal arithmetic gives exact hundredths before the cast to float.
    /// </summary>
    private static float InchesToHundredths(decimal inches) => (float)(inches * 100m);
}

/// <summary>
/// Sheet and label geometry in inches. The defaults fit three rows of two 4x2-inch labels on
/// portrait Letter: 0.25 + 8 + 0.15 = 8.40 of 8.50 wide, and 0.50 + 6 + 0.30 = 6.80 of 11 high.
/// </summary>
public sealed class ArchiveLabelPrintOptions
{
    /// <summary>
    /// Used only to name a custom paper size when the printer has no matching size.
    /// </summary>
    public string PaperSizeName { get; set; } = "Letter";
    public decimal PaperWidthInches { get; set; } = 8.50m;
    public decimal PaperHeightInches { get; set; } = 11.00m;
    public bool Landscape { get; set; }
    public int Rows { get; set; } = 3;
    public int Columns { get; set; } = 2;
    public decimal TopMarginInches { get; set; } = 0.50m;
    public decimal LeftMarginInches { get; set; } = 0.25m;
    public decimal LabelWidthInches { get; set; } = 4.00m;
    public decimal LabelHeightInches { get; set; } = 2.00m;
    public decimal HorizontalGapInches { get; set; } = 0.15m;
    public decimal VerticalGapInches { get; set; } = 0.15m;
}
