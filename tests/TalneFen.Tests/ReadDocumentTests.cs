/*
 * Reads documents and turns their text into metadata suggestions. TextPdf builds PDFs that have a
 * text layer, PrintedTextPng draws text into a PNG so that OCR has to read it, and TempFile gives
 * both a fresh path. The tests cover the PDF text path, the local Tesseract engine, PDF pages that
 * carry only an image, and the register screen that accepts suggestions. The last two tests check
 * what DocumentAnalysisAuditRepository stores in tblDocumentAnalysisAudit.
 */
using System.Drawing;
using System.Drawing.Imaging;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace TalneFen.Tests;

[Collection("Database")]
public class ReadDocumentTests
{
    /// <summary>
    /// A new GUID in "N" form (32 hex digits) makes every file name unique, so tests never share or
    /// overwrite a file.
    /// </summary>
    internal static string TempFile(string extension) => Path.Combine(Path.GetTempPath(), "talnefen-" + Guid.NewGuid().ToString("N") + extension);

    /// <summary>A one-page PDF with a text layer holding the given lines.</summary>
    internal static string TextPdf(params string[] lines)
    {
        var builder = new PdfDocumentBuilder();
        var page = builder.AddPage(PageSize.Letter);
        var font = builder.AddStandard14Font(Standard14Font.Helvetica);
        for (int i = 0; i < lines.Length; i++)
        {
            page.AddText(lines[i], 12, new PdfPoint(60, 720 - 20 * i), font);
        }

        string path = TempFile(".pdf");
        File.WriteAllBytes(path, builder.Build());
        return path;
    }

    internal static byte[] PrintedTextPng(string text)
    {
        // The bitmap is 1400 by 240 pixels, with 36-point black text on white, which is enough for
        // the OCR tests to read the line back.
        using var bitmap = new Bitmap(1400, 240);
        using (var graphics = Graphics.FromImage(bitmap))
        using (var font = new Font("DejaVu Sans", 36))
        {
            graphics.Clear(Color.White);
            graphics.DrawString(text, font, Brushes.Black, 30, 80);
        }

        using var stream = new MemoryStream();
        bitmap.Save(stream, ImageFormat.Png);
        return stream.ToArray();
    }

    [Fact]
    public async Task Text_pdf_gives_suggestions_with_category_and_folder_from_master_data()
    {
        string category = DatabaseFixture.UniqueCode("RD");
        // The folder name "Building Inspection Reports" is what the last PDF line must be matched
        // against to suggest folder 010.
        DatabaseTests.AddCategoryWithFolder(category, "010", "Building Inspection Reports");
        string pdf = TextPdf(
            "Originator: Harbor Building Department",
            "Document Date: 04/15/2024",
            "Subject: Building inspection report for the harbor warehouse",
            $"Category {category} building inspection reports");

        var result = await new DocumentAnalysisService().AnalyzeAsync(pdf);

        Assert.Equal("Harbor Building Department", result.Originator);
        Assert.Equal(new DateTime(2024, 4, 15), result.DocumentDate);
        Assert.Contains(result.FieldSuggestions, s => s.FieldName == "Folder" && s.Value == "010 - Building Inspection Reports");
    }

    [Fact]
    public async Task Image_is_read_by_ocr_with_its_confidence()
    {
        var page = await new LocalTesseractOcrEngine().ReadImageAsync(PrintedTextPng("Invoice Date: 03/15/2024"));

        Assert.Equal(DocumentTextExtractionStatus.Success, page.Status);
        Assert.Contains("Invoice Date", page.Text);
        // Confidence is nullable; the test expects a value between 0.5 and 1 for clearly printed
        // text.
        Assert.InRange(page.Confidence!.Value, 0.5m, 1m);
    }

    [Fact]
    public async Task Scanned_pdf_page_is_rendered_and_read_by_ocr()
    {
        var builder = new PdfDocumentBuilder();
        // The page carries only an image and no text layer, so the extractor must fall back to
        // OCR, as UsedOcr confirms.
        builder.AddPage(PageSize.Letter).AddPng(PrintedTextPng("Statement Date: 01/31/2025"), new PdfRectangle(40, 500, 570, 590));
        string pdf = TempFile(".pdf");
        File.WriteAllBytes(pdf, builder.Build());

        var text = await new DocumentTextExtractor().ExtractAsync(pdf);

        Assert.True(text.UsedOcr);
        Assert.Contains("Statement Date", text.FullText);
    }

    [Fact]
    public async Task A_file_that_is_no_image_is_reported_unreadable()
    {
        string path = TempFile(".png");
        // Plain text saved under a .png name must be reported unreadable rather than read.
        File.WriteAllText(path, "this is not a picture");

        var page = await new LocalTesseractOcrEngine().ReadImageAsync(path);

        Assert.Equal(DocumentTextExtractionStatus.FileUnreadable, page.Status);
    }

    [Fact]
    public void Read_document_in_the_register_fills_the_fields_and_audits_them_on_save()
    {
        string category = DatabaseFixture.UniqueCode("RR");
        DatabaseTests.AddCategoryWithFolder(category, "020", "Harbor Permits");
        string pdf = TextPdf("Originator: Harbor Master Office", "Document Date: 02/10/2025", "Subject: Mooring permit renewal",
            $"Category {category} harbor permits");
        using var form = new frmRegister(RegisterMode.EnterNewRecord);
        form.Show();
        FormDriver.Field<TextBox>(form, "txtElectronicFile").Text = pdf;
        // A retention entry is chosen on the form; the test does not check it afterwards.
        FormDriver.Field<ComboBox>(form, "cmbRetention").SelectedIndex = 5;
        var subject = FormDriver.Field<TextBox>(form, "txtSubject");

        // On a day-first regional setting, the accepted date keeps its month and day.
        var culture = Thread.CurrentThread.CurrentCulture;
        // Under en-GB, "02/10/2025" could be read as 2 October; the assertion below requires 10
        // February.
        Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
        try
        {
            FormDriver.Answering(() =>
            {
                // As Browse does once a file is chosen.
                FormDriver.Field<Button>(form, "btnAnalyzeDocument").Enabled = true;
                FormDriver.Field<Button>(form, "btnAnalyzeDocument").PerformClick();
                // Waits until the subject box is filled, which happens once the review dialog's
                // AcceptSelected has run.
                FormDriver.PumpUntil(() => subject.Text.Length > 0);
            }, respond: review => FormDriver.Call(review, "AcceptSelected"));
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
        Assert.Equal("Harbor Master Office", FormDriver.Field<ComboBox>(form, "txtDocumentFrom").Text);
        Assert.Equal(new DateTime(2025, 2, 10), FormDriver.Field<DateTimePicker>(form, "dtpDocumentDate").Value.Date);
        // The record number is read before the form is closed, so the audit rows can then be
        // looked up by RegistrationNr.
        long recordId = long.Parse(FormDriver.Field<TextBox>(form, "txtRegisterID").Text);
        FormDriver.Answering(() => FormDriver.Field<Button>(form, "btnCancel").PerformClick(), DialogResult.No);

        using var connection = DocumentLogRepository.CreateConnection();
        using var command = connection.CreateCommand();
        command.CommandText = "SELECT FieldName FROM dbo.tblDocumentAnalysisAudit WHERE RegistrationNr = @RegistrationNr ORDER BY FieldName;";
        command.Parameters.AddWithValue("@RegistrationNr", recordId);
        connection.Open();
        using var reader = command.ExecuteReader();
        var fields = new List<string>();
        while (reader.Read()) fields.Add(reader.GetString(0));
        Assert.Contains("Subject", fields);
        Assert.Contains("Folder", fields);
    }

    [Fact]
    public void Only_extracted_and_suggested_values_are_audited_with_their_user_and_confidence()
    {
        // Two suggestions are saved, one Extracted and one Mixed; only the Extracted one is
        // expected as a row.
        new DocumentAnalysisAuditRepository().SaveAcceptedValues(9001,
        [
            new DocumentFieldSuggestion { FieldName = "Subject", CurrentValue = null, Value = "Harbor report", SourceType = MetadataSourceType.Extracted, Confidence = 0.95m },
            new DocumentFieldSuggestion { FieldName = "Notes", Value = "summary", SourceType = MetadataSourceType.Mixed, Confidence = 0.6m }
        ], "auditor");

        using var connection = DocumentLogRepository.CreateConnection();
        using var command = connection.CreateCommand();
        command.CommandText = "SELECT FieldName, AcceptedValue, Confidence, AcceptedBy FROM dbo.tblDocumentAnalysisAudit WHERE RegistrationNr = @RegistrationNr;";
        command.Parameters.AddWithValue("@RegistrationNr", 9001L);
        connection.Open();
        using var reader = command.ExecuteReader();
        Assert.True(reader.Read());
        Assert.Equal("Subject", reader.GetString(0));
        Assert.Equal("Harbor report", reader.GetString(1));
        // Convert.ToDecimal lets the comparison work whatever numeric type the Confidence column
        // comes back as.
        Assert.Equal(0.95m, Convert.ToDecimal(reader.GetValue(2)));
        Assert.Equal("auditor", reader.GetString(3));
        // No second row exists, so the Mixed suggestion was not audited.
        Assert.False(reader.Read());
    }
}
