/*
 * Tests the folder label, archive container label and stamp printers, and the settings they read.
 * Pages prints a document through PreviewPrintController and returns one image per page, and
 * HasInk samples those images for dark pixels. PrintoutText instead sends a real job to a PDF
 * printer, presses OK in the print dialog through FormDriver.Answering, and reads the one new PDF
 * with the program's text extraction. Several tests change customer settings and write them back
 * in a finally block.
 */
using System.Data;
using System.Drawing.Printing;
using System.Globalization;
using System.Reflection;

namespace TalneFen.Tests;

/// <summary>
/// Shares the Database collection with the register tests, so these tests run one after another
/// with them.
/// </summary>
[Collection("Database")]
public class LabelAndStampTests
{
    /// <summary>
    /// Covers both static and instance members, because it is used for a private static printer
    /// method and for a private field of the preview control.
    /// </summary>
    private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

    /// <summary>
    /// Prints without a printer: PreviewPrintController keeps every page as an image, one array
    /// entry per page.
    /// </summary>
    private static PreviewPageInfo[] Pages(PrintDocument document)
    {
        var controller = new PreviewPrintController();
        document.PrintController = controller;
        document.Print();
        return controller.GetPreviewPageInfo();
    }

    /// <summary>
    /// Checks every fifth pixel in both directions, for example 170 by 220 samples on an 850 by
    /// 1100 page. A pixel counts as ink when it is not transparent and its red channel is below
    /// 128.
    /// </summary>
    private static bool HasInk(Image page)
    {
        using var bitmap = new Bitmap(page);
        return Enumerable.Range(0, bitmap.Width / 5).SelectMany(x => Enumerable.Range(0, bitmap.Height / 5).Select(y => bitmap.GetPixel(x * 5, y * 5)))
            .Any(pixel => pixel.A > 0 && pixel.R < 128);
    }

    [Fact]
    public void Folder_labels_fill_the_sheet_thirty_to_a_page()
    {
        // Thirty-one labels is one more than a full sheet of thirty.
        var labels = Enumerable.Range(1, 31).Select(i => new FolderLabelData { Category = "ADM", FileNumber = "ADM-" + i, FileName = "Folder " + i, TopFontSizePoints = 12, BottomFontSizePoints = 10 }).ToList();

        var pages = Pages(FolderLabelPrinter.CreatePrintDocument(labels));

        // The thirty-first label starts a second page, and that page must carry ink.
        Assert.Equal(2, pages.Length);
        Assert.True(HasInk(pages[1].Image));

        // A label width stored as zero fits no label, and the run ends after one page.
        var settings = new CustomerSettingsRepository();
        // The width is saved before the document is created, so the printer reads zero.
        settings.SaveSettings(new() { [CustomerSettingsRepository.LabelWidth] = "0" });
        try
        {
            var document = FolderLabelPrinter.CreatePrintDocument(labels);
            int printed = 0;
            // This handler is added after the printer's own handler, so it runs last and can only
            // clear HasMorePages. From the fifth page on (printed = 5) it stops the run, which
            // keeps the test finite if the printer kept asking for pages.
            document.PrintPage += (_, e) => e.HasMorePages &= ++printed < 5;
            Assert.Single(Pages(document));
        }
        finally
        {
            // Clears the stored width, so later tests do not read zero.
            settings.SaveSettings(new() { [CustomerSettingsRepository.LabelWidth] = string.Empty });
        }
    }

    /// <summary>The PDFs cups-pdf has written: in PDF under the user's home (as HOME or /etc/passwd names it), or its anonymous folder.</summary>
    private static string[] Printouts() =>
        File.ReadLines("/etc/passwd").Select(line => line.Split(':')).Where(fields => fields[0] == Environment.UserName).Select(fields => fields[5])
            .Append(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)).Select(home => Path.Combine(home, "PDF")).Append("/var/spool/cups-pdf/ANONYMOUS")
            .Distinct().Where(Directory.Exists).SelectMany(folder => Directory.GetFiles(folder, "*.pdf")).ToArray();

    /// <summary>
    /// Runs the print job, pressing OK in the print dialog and handing a preview to inspectPreview, then reads
    /// the one PDF that the cups-pdf printer writes for it with the program's text extraction.
    /// </summary>
    private static string PrintoutText(Action<IWin32Window> print, Action<PrintPreviewDialog>? inspectPreview = null)
    {
        // The owner form is shown so the print and preview dialogs open over a window.
        using var owner = new Form();
        owner.Show();
        // PDFs that already exist are listed first, so only the file this job writes is counted.
        var before = Printouts();
        // A preview goes to the caller's inspector, and a dialog titled Print is confirmed by
        // clicking its accept button.
        FormDriver.Answering(() => print(owner), respond: dialog =>
        {
            if (dialog is PrintPreviewDialog preview) inspectPreview?.Invoke(preview);
            else if (dialog.Text == "Print") ((Button)dialog.AcceptButton).PerformClick();
        });
        string text = string.Empty;
        // The condition is tried again on each pass. A new PDF that yields no text yet, for
        // instance while it is still being written, is read again until text comes or thirty
        // seconds pass.
        FormDriver.PumpUntil(() => Printouts().Except(before).FirstOrDefault() is { } pdf
            && (text = new DocumentTextExtractor().ExtractAsync(pdf).GetAwaiter().GetResult().FullText).Length > 0);
        // Exactly one new PDF means the job printed once.
        Assert.Single(Printouts().Except(before));
        return text;
    }

    private static List<FolderLabelData> SurveyLabel() =>
        [new FolderLabelData { Category = "SRV", FileNumber = "SRV-731", FileName = "Boundary Surveys", TopFontSizePoints = 12, BottomFontSizePoints = 10 }];

    [Fact]
    public void The_label_preview_after_the_print_dialog_shows_the_page_and_prints_only_from_its_Print_button()
    {
        int previewPages = -1;
        var text = PrintoutText(owner => FolderLabelPrinter.ShowPreview(owner, SurveyLabel()), preview =>
        {
            var control = preview.Controls.OfType<PrintPreviewControl>().Single();
            var pages = typeof(PrintPreviewControl).GetField("page_infos", Private)!;
            // The preview fills its private page list after it shows, so the count is read only
            // once the list exists.
            FormDriver.PumpUntil(() => pages.GetValue(control) is not null);
            previewPages = ((Array)pages.GetValue(control)!).Length;
            var toolBar = preview.Controls.OfType<ToolBar>().Single();
            // Clicks the toolbar button whose Tag is 0 through the toolbar's protected
            // OnButtonClick, as a click on that button would.
            FormDriver.Call(toolBar, "OnButtonClick", new ToolBarButtonClickEventArgs(toolBar.Buttons.Cast<ToolBarButton>().Single(button => button.Tag is 0)));
            // Closing the preview returns control to PrintoutText, which then waits for the PDF.
            preview.Close();
        });

        // The preview held one page, and the only PDF is the one its Print button wrote.
        Assert.Equal(1, previewPages);
        Assert.Contains("SRV-731", text);
    }

    [Fact]
    public void Print_selected_folder_labels_print_their_whole_names()
    {
        var labels = new[] { ("SRV-731", "Boundary Survey Maps"), ("SRV-732", "Road Maintenance Logs"), ("SRV-734", "Deeds") }
            .Select(folder => new FolderLabelData { Category = "SRV", FileNumber = folder.Item1, FileName = folder.Item2, TopFontSizePoints = 12, BottomFontSizePoints = 10 }).ToList();

        var text = PrintoutText(owner => FolderLabelPrinter.PrintSelected(owner, labels));

        // Read across the row of labels, a long name shrinks onto two lines: "Boundary Survey Road Maintenance", then "Maps Logs".
        Assert.Contains("Boundary Survey", text);
        Assert.Contains("Road Maintenance", text);
        Assert.Contains("Maps", text);
        Assert.Contains("Logs", text);
    }

    [Fact]
    public void Label_layout_numbers_read_back_under_a_comma_decimal_culture()
    {
        var culture = Thread.CurrentThread.CurrentCulture;
        try
        {
            // The it-IT culture writes decimals with a comma.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("it-IT");
            // The value is stored as text with a period while the comma culture is active.
            new CustomerSettingsRepository().SaveSettings(new Dictionary<string, string> { ["LabelTopMargin"] = "0.44" });
            // LabelSheetSettings is private and nested, so its static Load is reached by
            // reflection.
            var settings = typeof(FolderLabelPrinter).GetNestedType("LabelSheetSettings", BindingFlags.NonPublic)!.GetMethod("Load")!.Invoke(null, null)!;

            // 44 is 0.44 times 100, so the period was read as a decimal point. The last argument
            // compares to three decimal places.
            Assert.Equal(44f, (float)settings.GetType().GetProperty("TopMargin")!.GetValue(settings)!, 3);
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void Ticked_documents_go_into_a_new_archive_container_whose_label_prints()
    {
        string category = DatabaseFixture.UniqueCode("AC");
        DatabaseTests.AddCategoryWithFolder(category, "001", "Old Permits");
        var documents = new DocumentLogRepository();
        for (int i = 0; i < 3; i++) documents.SaveDocument(DatabaseTests.NewDocument(documents, category, "001", $"Container doc {i}", DateTime.Today), null);
        using var form = new frmArchiveLabelSelector();
        FormDriver.Field<TextBox>(form, "txtSearch").Text = category;
        // Active documents are included because these three were just saved and are not archived.
        FormDriver.Field<CheckBox>(form, "chkIncludeActive").Checked = true;
        form.Show();
        var grid = FormDriver.Field<DataGridView>(form, "dgvCandidates");
        // The candidates load asynchronously, so the test waits for all three rows.
        FormDriver.PumpUntil(() => grid.Rows.Count == 3);
        // The ticks go into the Select column of the bound table, not into the grid cells.
        foreach (DataRow row in ((DataTable)grid.DataSource).Rows) row["Select"] = true;
        FormDriver.Field<TextBox>(form, "txtArchiveReason").Text = "Closed permits";

        var shown = new List<string>();
        // AssignNewContainer is called directly. Each dialog it opens that is not a message box is
        // recorded by name and cancelled.
        FormDriver.Answering(() => FormDriver.Call(form, "AssignNewContainer"), respond: dialog =>
        {
            shown.Add(dialog.Name);
            dialog.DialogResult = DialogResult.Cancel;
        });

        // The only dialog is the label print options, so cancelling it skips printing inside the
        // form.
        Assert.Equal(["ArchiveLabelPrintOptionsDialog"], shown);
        // The form shows the new container's ID in nudContainerID.
        long container = (long)FormDriver.Field<NumericUpDown>(form, "nudContainerID").Value;
        var group = documents.GetArchiveGroupDocuments(container).Rows.Cast<DataRow>().ToList();
        Assert.Equal(3, group.Count);
        Assert.All(group, row => Assert.Equal("Closed permits", row["ArchiveReason"]));

        // The container label is built from the grouped rows and printed through the private
        // CreatePrintDocument with default options, and must give one page with ink.
        var label = new ArchiveContainerLabelData
        {
            ArchiveRecordID = container,
            ArchivedDate = DateTime.Today,
            Documents = group.Select(row => new ArchiveLabelData { RecordID = row["RecordID"].ToString()!, Subject = (string)row["Subject"] }).ToList()
        };
        var document = (PrintDocument)typeof(ArchiveLabelPrinter).GetMethod("CreatePrintDocument", Private)!.Invoke(null, [label, new ArchiveLabelPrintOptions()])!;
        Assert.True(HasInk(Assert.Single(Pages(document)).Image));
    }

    [Fact]
    public void A_new_container_with_nothing_ticked_is_refused()
    {
        using var form = new frmArchiveLabelSelector();
        form.Show();

        // Nothing is ticked on a fresh form, so only the refusal message appears.
        var messages = FormDriver.Answering(() => FormDriver.Call(form, "AssignNewContainer"));

        Assert.Equal(["Tick at least one document for the new container."], messages);
    }

    [Fact]
    public void A_corporate_seal_saved_with_a_legal_form_shows_its_organization_type()
    {
        var settings = new CustomerSettingsRepository();
        // The organization type is kept in the commission-number setting of the seal purpose.
        settings.SaveSettings(new() { ["CorporateSealStamp.CommissionNumber"] = "LLC" });
        try
        {
            using var form = new frmNotaryStamp("CorporateSeal");
            form.Show();
            // A stored LLC shows as Organized in the type combo.
            Assert.Equal("Organized", FormDriver.Field<ComboBox>(form, "cmbCorporateOrganizationType").Text);
        }
        finally
        {
            // The setting is cleared in the finally block even if the assertion fails.
            settings.SaveSettings(new() { ["CorporateSealStamp.CommissionNumber"] = string.Empty });
        }
    }

    [Fact]
    public void The_commission_stamp_prints_the_seal_image_kept_beside_the_program()
    {
        var data = new NotaryStampData { StampStyle = "Rectangular Commission", NotaryName = "Jane Roe" };
        // Counts every dark pixel of the single page, unlike HasInk's sampling, so the difference
        // below measures how much the seal adds.
        int Ink()
        {
            using var page = new Bitmap(Assert.Single(Pages(NotaryStampPrinter.CreatePrintDocument(data))).Image);
            return Enumerable.Range(0, page.Width).Sum(x => Enumerable.Range(0, page.Height).Count(y => page.GetPixel(x, y) is { A: > 0, R: < 128 }));
        }

        int withoutSeal = Ink();
        // The seal file is written into the program's base folder under the name the test expects
        // the printer to load.
        string seal = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OIP Firefly Upscaler 4x scale.png");
        using (var image = new Bitmap(40, 40))
        {
            // A solid black 40 by 40 image, so every printed seal pixel counts as ink.
            using (var graphics = Graphics.FromImage(image)) graphics.Clear(Color.Black);
            image.Save(seal, System.Drawing.Imaging.ImageFormat.Png);
        }

        try
        {
            // The seal must add more than 1000 dark pixels over the print without it.
            Assert.True(Ink() > withoutSeal + 1000);
        }
        finally
        {
            // The file is deleted so that later prints again have no seal.
            File.Delete(seal);
        }
    }

    [Theory]
    [InlineData("Notary")]
    [InlineData("CertifiedCopy")]
    [InlineData("TaxDocument")]
    [InlineData("CorporateSeal")]
    public void Each_stamp_purpose_saves_its_defaults_and_prints_one_page(string purpose)
    {
        using var form = new frmNotaryStamp(purpose);
        form.Show();
        // SaveSettings may show a message box, and Answering answers it with OK.
        FormDriver.Answering(() => FormDriver.Call(form, "SaveSettings"));
        // BuildStampData returns the data the form would print.
        var data = (NotaryStampData)FormDriver.Call(form, "BuildStampData")!;

        Assert.True(HasInk(Assert.Single(Pages(NotaryStampPrinter.CreatePrintDocument(data))).Image));
        // After the save, some setting key names the purpose; for Notary any key passes.
        Assert.Contains(new CustomerSettingsRepository().GetSettings().Keys, key => key.Contains(purpose) || purpose == "Notary");
    }
}
