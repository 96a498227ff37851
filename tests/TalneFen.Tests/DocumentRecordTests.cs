/*
 * Drives the program's document register, document selector, print criteria form, due-action list
 * and printers against the shared test database. Each test makes its own category code through
 * DatabaseFixture.UniqueCode and puts it in the subjects, so rows from other tests neither match
 * nor collide. Forms are shown, and their private controls and methods are reached by reflection
 * through FormDriver. A save is a click on the form's btnCancel inside FormDriver.Answering, which
 * answers each message box and returns its text. Results are read back through
 * DocumentLogRepository, and printouts go to an in-memory controller that is checked by page count
 * or OCR.
 */
using System.Data;
using System.Drawing.Printing;

namespace TalneFen.Tests;

/// <summary>
/// The xUnit collection runs these tests one after another with the other classes in the Database
/// collection, so a row count or a single-row lookup is not disturbed by a parallel test.
/// </summary>
[Collection("Database")]
public class DocumentRecordTests
{
    /// <summary>
    /// Opens a register in new-record mode and fills what a save needs. Show comes before the
    /// selections, so they are made on a form whose Load has run. SelectComboItemByColumn picks the
    /// item whose given column equals the value. The caller owns the returned form and disposes it.
    /// </summary>
    private static frmRegister NewRegister(string category, string folder, string subject)
    {
        var form = new frmRegister(RegisterMode.EnterNewRecord);
        form.Show();
        FormDriver.Call(form, "SelectComboItemByColumn", FormDriver.Field<ComboBox>(form, "cmbCat"), "CategoryCode", category);
        FormDriver.Call(form, "SelectComboItemByColumn", FormDriver.Field<ComboBox>(form, "cmbFolderNr"), "FolderNumber", folder);
        FormDriver.Field<TextBox>(form, "txtSubject").Text = subject;
        FormDriver.Field<ComboBox>(form, "cmbRetention").SelectedIndex = 5;
        FormDriver.Field<NumericUpDown>(form, "nudPages").Value = 3;
        return form;
    }

    /// <summary>
    /// Clicks btnCancel, which runs the save in these tests, and returns the message box texts in
    /// the order shown. The default answer No declines the cover page print that a new record
    /// offers, so no preview opens.
    /// </summary>
    private static List<string> Save(frmRegister form, DialogResult answer = DialogResult.No) =>
        FormDriver.Answering(() => FormDriver.Field<Button>(form, "btnCancel").PerformClick(), answer);

    /// <summary>
    /// Finds the one saved row by subject, archived rows included. Single throws when no row or
    /// several rows match, which is why the subjects carry the unique category code.
    /// </summary>
    private static DataRow Saved(string subject) =>
        new DocumentLogRepository().SearchDocuments(subject, includeArchived: true).Rows.Cast<DataRow>().Single();

    [Fact]
    public void Logging_a_paper_document_saves_it_and_reserves_the_next_id_once()
    {
        string category = DatabaseFixture.UniqueCode("LG");
        DatabaseTests.AddCategoryWithFolder(category, "001");
        using var form = NewRegister(category, "001", "Paper log " + category);
        // The next record ID is already in txtRegisterID before the save; it is read here to
        // compare with what the saved row gets.
        long id = long.Parse(FormDriver.Field<TextBox>(form, "txtRegisterID").Text);

        var messages = Save(form);

        Assert.Equal(["Document saved. Print the cover page now?"], messages);
        Assert.Equal(id, Saved("Paper log " + category)["RecordID"]);
        // After the save the form is cleared for the next record and shows exactly one more, for
        // example 41 after saving 40, so the save advanced the number once and not twice.
        Assert.Equal((id + 1).ToString(), FormDriver.Field<TextBox>(form, "txtRegisterID").Text);
    }

    [Fact]
    public void After_a_save_the_cleared_form_holds_no_category_or_type_and_the_next_record_asks_for_a_category()
    {
        string category = DatabaseFixture.UniqueCode("CL");
        DatabaseTests.AddCategoryWithFolder(category, "001");
        DatabaseTests.AddCategoryWithFolder(category + "Z", "001");
        // The MEM type is saved first, so the type combo has an item with that code to select.
        new DocumentLogRepository().SaveDocumentType("MEM", "Memo");
        using var form = NewRegister(category + "Z", "001", "First of two " + category);
        FormDriver.Call(form, "SelectComboItemByColumn", FormDriver.Field<ComboBox>(form, "cmbDocumentType"), "DocumentTypeCode", "MEM");
        // The first save uses the default No answer, and the same form is then reused for the
        // second record.
        Save(form);

        FormDriver.Field<TextBox>(form, "txtSubject").Text = "Second of two " + category;
        // Retention and page count are filled again, so the refusal below can only come from the
        // category left empty by the clear.
        FormDriver.Field<ComboBox>(form, "cmbRetention").SelectedIndex = 5;
        FormDriver.Field<NumericUpDown>(form, "nudPages").Value = 1;
        var messages = Save(form);

        Assert.Equal(["Could not save the document. Select a category."], messages);
        // The clear leaves all three combos at index -1, with no item selected, instead of keeping
        // the previous record's category, folder or type.
        Assert.All(new[] { "cmbCat", "cmbFolderNr", "cmbDocumentType" }, name => Assert.Equal(-1, FormDriver.Field<ComboBox>(form, name).SelectedIndex));
    }

    [Fact]
    public void Saving_without_a_subject_is_refused()
    {
        string category = DatabaseFixture.UniqueCode("NS");
        DatabaseTests.AddCategoryWithFolder(category, "001");
        using var form = NewRegister(category, "001", string.Empty);

        var messages = Save(form);

        Assert.Equal(["Could not save the document. Subject is required."], messages);
        // The folder of the unique category stays empty, so the refused save wrote no row.
        Assert.Empty(new DocumentLogRepository().GetDocumentsByFolder(category, "001").Rows);
    }

    [Fact]
    public void An_electronic_document_is_copied_into_the_managed_folder()
    {
        string category = DatabaseFixture.UniqueCode("EL");
        DatabaseTests.AddCategoryWithFolder(category, "001");
        string source = ReadDocumentTests.TempFile(".txt");
        File.WriteAllText(source, "electronic content");
        using var form = NewRegister(category, "001", "Electronic " + category);
        // Choosing the ELECTRONIC media type and a source path makes the save copy the file into
        // the program's folder.
        FormDriver.Call(form, "SelectComboItemByColumn", FormDriver.Field<ComboBox>(form, "cmbMediaType"), "MediaTypeCode", "ELECTRONIC");
        FormDriver.Field<TextBox>(form, "txtElectronicFile").Text = source;
        // A new type code without its name is refused before the file is copied.
        string managed = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElreDex", "ElectronicRecords", FormDriver.Field<TextBox>(form, "txtRegisterID").Text);
        // Counts the files in the managed folder for this register ID, or zero while that folder
        // does not exist; it is called again after the refused save to compare.
        int Copies() => Directory.Exists(managed) ? Directory.GetFiles(managed).Length : 0;
        int copies = Copies();
        // Typing a code that matches no item, with no type name entered, is what triggers the
        // refusal message.
        FormDriver.Field<ComboBox>(form, "cmbDocumentType").Text = "NEWTYPE";
        Assert.Equal(["Enter the document type name before saving a new document type."], Save(form, DialogResult.OK));
        Assert.Equal(copies, Copies());
        // The type text is cleared so the next save takes no new-type path.
        FormDriver.Field<ComboBox>(form, "cmbDocumentType").Text = string.Empty;

        // OK answers every message box this save shows.
        Save(form, DialogResult.OK);

        var row = Saved("Electronic " + category);
        // The row records Managed storage and a path under application data, and the file at that
        // path holds the source text.
        Assert.Equal("Managed", row["FileStorageMode"]);
        Assert.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), (string)row["StoredFilePath"]);
        Assert.Equal("electronic content", File.ReadAllText((string)row["StoredFilePath"]));
    }

    [Fact]
    public void An_edited_record_saved_twice_with_new_dates_stays_one_row()
    {
        string category = DatabaseFixture.UniqueCode("ED");
        DatabaseTests.AddCategoryWithFolder(category, "001");
        var repository = new DocumentLogRepository();
        // The record is created and saved through the repository, so the form opens an existing
        // row in edit mode.
        var record = DatabaseTests.NewDocument(repository, category, "001", "Edit twice " + category, new DateTime(2024, 5, 1));
        repository.SaveDocument(record, null);

        using var form = new frmRegister(RegisterMode.EditRecord, record);
        form.Show();
        var date = FormDriver.Field<DateTimePicker>(form, "dtpDocumentDate");
        // Checked is set before each Value, so the picker holds a date for the save rather than no
        // date.
        date.Checked = true;
        date.Value = new DateTime(2024, 5, 2);
        Save(form);
        date.Checked = true;
        date.Value = new DateTime(2024, 5, 3);
        // The second save of the same edit form must update the row again, not insert a copy.
        Save(form);

        // Saved uses Single, so a second row for this subject would fail here; the stored date is
        // the last one entered.
        var row = Saved("Edit twice " + category);
        Assert.Equal(new DateTime(2024, 5, 3), row["DocumentDate"]);
        Assert.Equal(record.RecordID, row["RecordID"]);
    }

    [Fact]
    public void Records_of_a_second_collection_print_their_folder_and_an_edited_one_saves_again()
    {
        string code = DatabaseFixture.UniqueCode("ZC");
        // The managed copies outlive the test database, so the subjects name this run.
        string run = Guid.NewGuid().ToString("N").Substring(0, 8);
        var classifications = new ClassificationRepository();
        // A null ID creates a new collection. Its ID is then looked up by code from the active
        // collections.
        classifications.SaveCollection(null, code, "Zoning " + code, true, string.Empty);
        // Convert.ToInt32 accepts whichever integer type the CollectionID column holds.
        int collection = classifications.GetCollections(true).Rows.Cast<DataRow>().Where(row => (string)row["CollectionCode"] == code).Select(row => Convert.ToInt32(row["CollectionID"])).Single();
        var masterData = new MasterDataRepository();
        masterData.SaveCategory(null, collection, code, "Zoning", true, string.Empty);
        int categoryID = masterData.GetCategories().Rows.Cast<DataRow>().Where(row => (string)row["CategoryCode"] == code).Select(row => (int)row["CategoryID"]).Single();
        // The folder is named Permits, the word the cover page OCR looks for below.
        masterData.SaveFolder(null, categoryID, "001", "Permits", new DateTime(2024, 1, 2), true, string.Empty);
        using (var paper = NewRegister(code, "001", "Zoning map " + code))
        {
            // SelectCollectionAndCategory picks the collection and the category by code, and the
            // folder is then picked again under that category.
            FormDriver.Call(paper, "SelectCollectionAndCategory", code);
            FormDriver.Call(paper, "SelectComboItemByColumn", FormDriver.Field<ComboBox>(paper, "cmbFolderNr"), "FolderNumber", "001");
            string cover = string.Empty;
            // Yes accepts the cover page offer. The print preview that opens is not a message box,
            // so it goes to the handler, which reads the preview's document by OCR and closes the
            // preview.
            FormDriver.Answering(() => FormDriver.Field<Button>(paper, "btnCancel").PerformClick(), DialogResult.Yes, dialog =>
            {
                if (dialog is PrintPreviewDialog preview)
                {
                    cover = PrintedText(preview.Document);
                    preview.Close();
                }
            });
            Assert.Contains("Permits", cover);
        }

        string source = ReadDocumentTests.TempFile(".txt");
        File.WriteAllText(source, "zoning permit");
        // A second, electronic record in the same folder is saved with OK answers, so a stored
        // file exists for the edit below.
        using (var register = NewRegister(code, "001", "Zoning permit " + code))
        {
            FormDriver.Call(register, "SelectCollectionAndCategory", code);
            FormDriver.Call(register, "SelectComboItemByColumn", FormDriver.Field<ComboBox>(register, "cmbFolderNr"), "FolderNumber", "001");
            FormDriver.Call(register, "SelectComboItemByColumn", FormDriver.Field<ComboBox>(register, "cmbMediaType"), "MediaTypeCode", "ELECTRONIC");
            FormDriver.Field<TextBox>(register, "txtElectronicFile").Text = source;
            Save(register, DialogResult.OK);
        }

        // The edit form gets a record built from the saved row by CreateRecordFromRow.
        using var form = new frmRegister(RegisterMode.EditRecord, new DocumentLogRepository().CreateRecordFromRow(Saved("Zoning permit " + code)));
        form.Show();
        var subject = FormDriver.Field<TextBox>(form, "txtSubject");
        subject.Text = "Zoning permit renewed " + run;
        // Two saves in a row on one edit form, each with a new subject; neither may report a
        // failure.
        var first = Save(form, DialogResult.OK);
        subject.Text = "Zoning permit renewed twice " + run;
        var second = Save(form, DialogResult.OK);

        Assert.DoesNotContain(first.Concat(second), message => message.StartsWith("Could not save"));
        var row = Saved("Zoning permit renewed twice " + run);
        Assert.Equal(code, row["CategoryCode"]);
        // After two edits the row keeps its category, and its stored file still holds the original
        // text.
        Assert.Equal("zoning permit", File.ReadAllText((string)row["StoredFilePath"]));
    }

    [Fact]
    public void View_mode_steps_through_the_found_records_read_only()
    {
        string category = DatabaseFixture.UniqueCode("VW");
        DatabaseTests.AddCategoryWithFolder(category, "001");
        var repository = new DocumentLogRepository();
        // Two records are saved in the same folder and kept in a list in that order for view mode.
        var records = new[] { "First viewed", "Second viewed" }.Select(subject =>
        {
            var record = DatabaseTests.NewDocument(repository, category, "001", subject, DateTime.Today);
            repository.SaveDocument(record, null);
            return record;
        }).ToList();

        // View mode gets the current record, the whole found list and the current index 0, so it
        // can step through the list.
        using var form = new frmRegister(RegisterMode.ViewRecord, records[0], records, 0);
        form.Show();
        var subject = FormDriver.Field<TextBox>(form, "txtSubject");
        Assert.Equal("First viewed", subject.Text);
        // MoveSearchResult with 1 steps one record forward, from index 0 to index 1.
        FormDriver.Call(form, "MoveSearchResult", 1);

        Assert.Equal("Second viewed", subject.Text);
        // A read-only box and a disabled box both count as read only here.
        Assert.True(subject.ReadOnly || !subject.Enabled);
        // The title counts from one: index 1 of a two-record list shows as record 2 of 2.
        Assert.Equal("View Record 2 of 2", FormDriver.Field<Label>(form, "lblMainMenuTitle").Text);
    }

    [Fact]
    public void The_selector_finds_documents_by_search_text_and_by_criteria()
    {
        string category = DatabaseFixture.UniqueCode("SE");
        DatabaseTests.AddCategoryWithFolder(category, "004", "Tenders");
        var repository = new DocumentLogRepository();
        repository.SaveDocument(DatabaseTests.NewDocument(repository, category, "004", "Tender alpha", DateTime.Today), null);
        repository.SaveDocument(DatabaseTests.NewDocument(repository, category, "004", "Tender beta", DateTime.Today), null);

        using var selector = new frmDocumentLogSelector(RegisterMode.ViewRecord);
        // The search text is set before Show, so the first load already filters by the unique
        // category.
        FormDriver.Field<TextBox>(selector, "txtSearch").Text = category;
        selector.Show();
        var grid = FormDriver.Field<DataGridView>(selector, "dgvDocuments");
        // The grid fills after the form's awaited loading. PumpUntil runs the message loop and the
        // posted continuations until two rows show.
        FormDriver.PumpUntil(() => grid.Rows.Count == 2);
        Assert.Equal(2, grid.Rows.Count);

        // criteriaBoxes maps a column name to its criteria control; the subject control is a combo
        // that lists the subjects found.
        var subjectBox = FormDriver.Field<Dictionary<string, Control>>(selector, "criteriaBoxes")["Subject"];
        Assert.Contains("Tender beta", ((ComboBox)subjectBox).Items.Cast<string>());
        // Typing BETA in upper case narrows the grid to the single beta row, so this filter
        // ignores case and matches part of the subject.
        subjectBox.Text = "BETA";
        Assert.Equal("Tender beta", Assert.Single(grid.Rows.Cast<DataGridViewRow>()).Cells["Subject"].Value);

        // The print criteria match a document date on a day-first regional setting.
        var culture = Thread.CurrentThread.CurrentCulture;
        // The culture is switched only for this block and restored in the finally block, so later
        // tests keep the thread's culture.
        Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
        try
        {
            using var criteria = new frmDocumentListCriteria();
            criteria.Show();
            // The criteria form loads all documents first, so filtering waits until that table has
            // rows.
            FormDriver.PumpUntil(() => FormDriver.Field<DataTable>(criteria, "allDocuments").Rows.Count > 0);
            var boxes = FormDriver.Field<Dictionary<string, Control>>(criteria, "criteriaBoxes");
            boxes["CategoryCode"].Text = category;
            // The date text is month-first invariant: the fifth of March becomes 03/05 and the
            // year, which a day-first reading would take as the third of May. Both of today's
            // documents must still match.
            boxes["DocumentDate"].Text = DateTime.Today.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            FormDriver.Call(criteria, "ApplyCriteria");
            Assert.Equal(2, FormDriver.Field<DataTable>(criteria, "filteredDocuments").Rows.Count);
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void Archiving_hides_the_document_and_restoring_shows_it_again()
    {
        string category = DatabaseFixture.UniqueCode("AR");
        DatabaseTests.AddCategoryWithFolder(category, "001");
        var repository = new DocumentLogRepository();
        repository.SaveDocument(DatabaseTests.NewDocument(repository, category, "001", "Archive me " + category, DateTime.Today), null);
        using var selector = new frmDocumentLogSelector(RegisterMode.EditRecord);
        FormDriver.Field<TextBox>(selector, "txtSearch").Text = "Archive me " + category;
        selector.Show();
        var grid = FormDriver.Field<DataGridView>(selector, "dgvDocuments");
        // Waits for the search to show the one document before it is archived.
        FormDriver.PumpUntil(() => grid.Rows.Count == 1);

        // Archive opens a dialog that is not a message box. The handler fills the reason box,
        // found by name among nested controls, and closes the dialog with OK.
        FormDriver.Answering(() => FormDriver.Field<Button>(selector, "btnArchive").PerformClick(), respond: dialog =>
        {
            dialog.Controls.Find("txtArchiveReason", true)[0].Text = "Closed case";
            dialog.DialogResult = DialogResult.OK;
        });
        // An archived document leaves the grid while archived rows are hidden. Saved still finds
        // it because it includes archived rows.
        FormDriver.PumpUntil(() => grid.Rows.Count == 0);
        Assert.Equal(0, grid.Rows.Count);
        Assert.Equal("Closed case", Saved("Archive me " + category)["ArchiveReason"]);

        // Showing archived rows brings the document back, so it can be restored.
        FormDriver.Field<CheckBox>(selector, "chkShowArchived").Checked = true;
        FormDriver.PumpUntil(() => grid.Rows.Count == 1);
        // The restore asks one confirmation, which is answered Yes.
        var messages = FormDriver.Answering(() => FormDriver.Field<Button>(selector, "btnRestore").PerformClick(), DialogResult.Yes);
        Assert.Equal(["Restore this document to the active log?"], messages);
        Assert.Equal(false, Saved("Archive me " + category)["IsArchived"]);
    }

    /// <summary>Prints the document at three times the preview's scale, one page, and reads it with the program's OCR.</summary>
    private static string PrintedText(PrintDocument document)
    {
        // The custom controller replaces the default one, so Print draws into bitmaps instead of
        // sending pages to a printer.
        var controller = new EnlargedPageController();
        document.PrintController = controller;
        document.Print();
        using var stream = new MemoryStream();
        // Assert.Single fails the test if the document printed more or fewer than one page. The
        // page is PNG-encoded for the OCR engine.
        Assert.Single(controller.Pages).Save(stream, System.Drawing.Imaging.ImageFormat.Png);
        // The OCR call is waited on synchronously through GetResult.
        return new LocalTesseractOcrEngine().ReadImageAsync(stream.ToArray()).GetAwaiter().GetResult().Text;
    }

    /// <summary>
    /// Hands each print page out as a bitmap drawn at three times size and keeps the pages in
    /// order.
    /// </summary>
    private sealed class EnlargedPageController : PrintController
    {
        public List<Bitmap> Pages { get; } = [];

        public override Graphics OnStartPage(PrintDocument document, PrintPageEventArgs e)
        {
            // PageBounds is in hundredths of an inch, so a letter page of 850 by 1100 becomes a
            // 2550 by 3300 bitmap. With the scale of 3 below, that is 300 pixels per inch.
            var page = new Bitmap(e.PageBounds.Width * 3, e.PageBounds.Height * 3);
            Pages.Add(page);
            var graphics = Graphics.FromImage(page);
            // A new bitmap starts transparent; the white fill gives the OCR dark text on a light
            // page.
            graphics.Clear(Color.White);
            graphics.ScaleTransform(3, 3);
            return graphics;
        }
    }

    [Fact]
    public void The_cover_sheet_prints_on_one_page_with_its_values_whole()
    {
        // The long subject must print whole on the single cover page, so the OCR looks for its
        // last words; DISPOSE is expected from the do-not-dispose flag.
        var text = PrintedText(CoverSheetPrinter.CreatePrintDocument(new CoverSheetData
        {
            FileNumber = "ADM-12", RecordID = "77", Pages = 2, DocumentDate = DateTime.Today, DoNotDispose = true,
            Subject = "Settlement letter regarding the boundary dispute with Acme Partners"
        }));

        Assert.Contains("DISPOSE", text);
        Assert.Contains("Acme Partners", text);
    }

    [Fact]
    public void The_document_list_prints_every_row_over_several_pages()
    {
        // Clone copies the search result's columns without rows, so the added rows fit the schema
        // the printer reads.
        var table = new DocumentLogRepository().SearchDocuments(string.Empty, includeArchived: true).Clone();
        for (int i = 0; i < 120; i++)
        {
            // Values are given in the table's column order. One hundred twenty rows must spread
            // over at least two pages.
            table.Rows.Add(i + 1, "CAT", "001", "Folder", "LET", DateTime.Today, DateTime.Today, DateTime.Today, 1, "Origin", "Subject " + i);
        }

        var document = DocumentListPrinter.CreatePrintDocument(table, new Dictionary<string, string> { ["Category"] = "CAT" });
        var controller = new PreviewPrintController();
        document.PrintController = controller;
        document.Print();

        // The preview controller records each printed page; any count from 2 to 10 passes.
        Assert.InRange(controller.GetPreviewPageInfo().Length, 2, 10);
    }

    [Fact]
    public void The_document_list_prints_each_value_whole_in_its_column()
    {
        var table = new DocumentLogRepository().SearchDocuments(string.Empty, includeArchived: true).Clone();
        // One row with long origin, folder and subject values. The OCR looks for words near their
        // ends, which a cut-off cell would lose.
        table.Rows.Add(1, "CAT", "001", "Supplier Invoices", "LET", DateTime.Today, DateTime.Today, DateTime.Today, 1, "Acme Partners Limited", "Settlement letter regarding the boundary dispute");

        // An empty criteria dictionary prints the list with no criteria given.
        var text = PrintedText(DocumentListPrinter.CreatePrintDocument(table, new Dictionary<string, string>()));

        Assert.Contains("Partners", text);
        Assert.Contains("boundary", text);
    }

    [Fact]
    public void The_due_list_holds_actions_due_within_thirty_days_and_opens_formatted()
    {
        string category = DatabaseFixture.UniqueCode("DU");
        DatabaseTests.AddCategoryWithFolder(category, "001");
        var repository = new DocumentLogRepository();
        var soon = DatabaseTests.NewDocument(repository, category, "001", "Due soon", DateTime.Today);
        // One action falls due in 10 days and the other in 40, on either side of the thirty-day
        // window.
        soon.ActionRequiredDate = DateTime.Today.AddDays(10);
        repository.SaveDocument(soon, null);
        var later = DatabaseTests.NewDocument(repository, category, "001", "Due later", DateTime.Today);
        later.ActionRequiredDate = DateTime.Today.AddDays(40);
        repository.SaveDocument(later, null);

        // Filtering by the unique category leaves out rows from other tests.
        var due = repository.GetUpcomingActionDocuments().Rows.Cast<DataRow>().Where(row => (string)row["CategoryCode"] == category).ToList();

        Assert.Equal(soon.RecordID, Assert.Single(due)["RecordID"]);

        using var list = new frmDueActionList(repository.GetUpcomingActionDocuments(), canCirculateFiles: true);
        list.Show();
        // DoEvents lets the shown form handle its pending messages before the grid is read.
        Application.DoEvents();
        var grid = FormDriver.Field<DataGridView>(list, "dgvDueActions");
        Assert.Equal("Due Date", grid.Columns["ActionRequiredDate"].HeaderText);
        Assert.False(grid.Columns["IsArchived"].Visible);
        // The row of the document due soon is highlighted LightPink.
        Assert.Equal(Color.LightPink, grid.Rows.Cast<DataGridViewRow>().Single(row => row.Cells["CategoryCode"].Value.Equals(category)).DefaultCellStyle.BackColor);
        // Sorting reorders the rows, and the colour must stay on the same document afterwards.
        grid.Sort(grid.Columns["Subject"], System.ComponentModel.ListSortDirection.Descending);
        Assert.Equal(Color.LightPink, grid.Rows.Cast<DataGridViewRow>().Single(row => row.Cells["CategoryCode"].Value.Equals(category)).DefaultCellStyle.BackColor);

        // A narrower query without the due date still opens.
        var narrow = repository.GetUpcomingActionDocuments();
        // Removing ActionRequiredDate gives a result without that column.
        narrow.Columns.Remove("ActionRequiredDate");
        using var narrowList = new frmDueActionList(narrow, canCirculateFiles: true);
        narrowList.Show();
        Assert.Equal("Category", FormDriver.Field<DataGridView>(narrowList, "dgvDueActions").Columns["CategoryCode"].HeaderText);
    }
}
