using System.Data;
using System.Drawing.Printing;
using System.Globalization;

namespace TalneFen;

/// <summary>
/// Prints the filtered documents in the columns and display values of the document list, on pages
/// headed by the criteria, shown in the print preview first.
/// </summary>
public static class DocumentListPrinter
{
    private const float HeaderFontSize = 11f;
    private const float CellFontSize = 6f;

    public static void ShowPreview(IWin32Window owner, DataTable documents, IReadOnlyDictionary<string, string> criteria)
    {
        PrintPreviewFocusHelper.ShowPreview(owner, () => CreatePrintDocument(documents, criteria), "Document List Preview", "Could not print the document list.");
    }

    internal static PrintDocument CreatePrintDocument(DataTable documents, IReadOnlyDictionary<string, string> criteria)
    {
        var document = new PrintDocument { DocumentName = "Document List" };
        int nextRow = 0, pageNumber = 0;
        document.BeginPrint += (_, _) =>
        {
            nextRow = 0;
            pageNumber = 0;
        };
        document.PrintPage += (_, e) =>
        {
            nextRow = DrawPage(e.Graphics!, e.MarginBounds, documents, criteria, nextRow, ++pageNumber);
            e.HasMorePages = nextRow < documents.Rows.Count;
        };
        return document;
    }

    /// <summary>Draws the heading and as many rows as fit from <paramref name="firstRow"/>; returns the next row.</summary>
    private static int DrawPage(Graphics graphics, Rectangle bounds, DataTable documents, IReadOnlyDictionary<string, string> criteria, int firstRow, int pageNumber)
    {
        var columns = frmDocumentListCriteria.GetPrintableColumns();
        using var titleFont = new Font(FontFamily.GenericSansSerif, HeaderFontSize, FontStyle.Bold);
        using var headerFont = new Font(FontFamily.GenericSansSerif, CellFontSize, FontStyle.Bold);
        using var cellFont = new Font(FontFamily.GenericSansSerif, CellFontSize);
        using var format = new StringFormat { Trimming = StringTrimming.None };

        float y = bounds.Top;
        graphics.DrawString("Document List", titleFont, Brushes.Black, bounds.Left, y);
        graphics.DrawString($"Page {pageNumber}   {DateTime.Now.ToString("MM/dd/yyyy HH:mm", CultureInfo.InvariantCulture)}", cellFont, Brushes.Black,
            new RectangleF(bounds.Left, y, bounds.Width, titleFont.GetHeight(graphics)), new StringFormat { Alignment = StringAlignment.Far });
        y += titleFont.GetHeight(graphics) + 2;
        string summary = criteria.Count == 0
            ? "Criteria: all documents"
            : "Criteria: " + string.Join("; ", criteria.Select(pair => pair.Key + " = " + pair.Value));
        var summarySize = graphics.MeasureString(summary, cellFont, bounds.Width);
        graphics.DrawString(summary, cellFont, Brushes.Black, new RectangleF(bounds.Left, y, bounds.Width, summarySize.Height));
        y += summarySize.Height + 4;

        // Each column's width follows its widest value (at most an inch; a header counts up to a third of an
        // inch, so empty columns stay narrow), scaled to the page width.
        var weights = columns.Select(column => Math.Min(100f, documents.Rows.Cast<DataRow>().Take(200)
            .Select(row => graphics.MeasureString(frmDocumentListCriteria.GetDisplayValue(row, column.Name), cellFont).Width)
            .Concat([Math.Min(33f, graphics.MeasureString(column.Header, headerFont).Width)]).Max()) + 4f).ToArray();
        float unit = bounds.Width / weights.Sum();

        // A value wraps inside its column and the row grows to its tallest cell.
        float RowHeight(Func<DocumentListColumn, string> text, Font font) =>
            columns.Select((column, i) => graphics.MeasureString(text(column), font, new SizeF(weights[i] * unit - 2, bounds.Height), format).Height).Max() + 2;

        void DrawRow(Func<DocumentListColumn, string> text, Font font, float rowHeight)
        {
            float x = bounds.Left;
            for (int i = 0; i < columns.Count; i++)
            {
                graphics.DrawString(text(columns[i]), font, Brushes.Black, new RectangleF(x, y, weights[i] * unit - 2, rowHeight), format);
                x += weights[i] * unit;
            }

            y += rowHeight;
        }

        DrawRow(column => column.Header, headerFont, RowHeight(column => column.Header, headerFont));
        graphics.DrawLine(Pens.Black, bounds.Left, y, bounds.Right, y);
        y += 1;
        int rowIndex = firstRow;
        while (rowIndex < documents.Rows.Count)
        {
            var row = documents.Rows[rowIndex];
            string Value(DocumentListColumn column) => frmDocumentListCriteria.GetDisplayValue(row, column.Name);
            float rowHeight = RowHeight(Value, cellFont);
            if (y + rowHeight > bounds.Bottom && rowIndex > firstRow)
            {
                break;
            }

            DrawRow(Value, cellFont, rowHeight);
            rowIndex++;
        }

        return rowIndex;
    }
}
