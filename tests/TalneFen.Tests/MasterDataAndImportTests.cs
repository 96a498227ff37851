/*
 * Drives the master-data editors and the import screen, and checks their results through the
 * repositories and directly in the database. Private handlers and fields are reached by name
 * through FormDriver and reflection, so each test can set a selection or call a save step without
 * clicking through grids. The import tests each build a CSV from ImportService.WriteTemplate and
 * then append data rows. ImportService.ValidateFile must report a file clean before
 * ImportValidatedFile will load it, and a single bad row keeps the whole file out. Codes are made
 * unique with DatabaseFixture.UniqueCode, because the database is shared with the other test
 * classes.
 */
using System.Data;

namespace TalneFen.Tests;

[Collection("Database")]
public class MasterDataAndImportTests
{
    [Fact]
    public void Collections_and_media_types_are_added_and_deactivated_in_their_editors()
    {
        using var form = new Form();
        // canEdit true gives the editor working buttons and fields; the next test shows that false
        // disables them.
        var editor = new ClassificationMasterDataEditor(ClassificationEditorKind.MediaTypes, canEdit: true);
        form.Controls.Add(editor);
        form.Show();
        editor.LoadData();
        // The code is typed in lower case, but it is looked up below as "FILM", so saving
        // upper-cases it.
        editor.Controls.Find("txtCode", true)[0].Text = "film";
        editor.Controls.Find("txtName", true)[0].Text = "Microfilm";
        FormDriver.Call(editor, "SaveItem");

        var film = new ClassificationRepository().GetMediaTypes(activeOnly: true).Rows.Cast<DataRow>().Single(row => (string)row["MediaTypeCode"] == "FILM");
        Assert.Equal("Microfilm", film["MediaTypeName"]);

        // The repository upper-cases collection codes in the same way: "mun" is stored as "MUN",
        // which the lookup below relies on.
        new ClassificationRepository().SaveCollection(null, "mun", "Municipal Archive", true, string.Empty);
        int id = (int)new ClassificationRepository().GetCollections(activeOnly: true).Rows.Cast<DataRow>().Single(row => (string)row["CollectionCode"] == "MUN")["CollectionID"];
        new ClassificationRepository().SetCollectionActive(id, false);
        // After SetCollectionActive(id, false), the collection is gone from the active-only list.
        Assert.DoesNotContain(new ClassificationRepository().GetCollections(activeOnly: true).Rows.Cast<DataRow>(), row => (int)row["CollectionID"] == id);
    }

    [Fact]
    public void Viewers_get_read_only_editors()
    {
        var editor = new ClassificationMasterDataEditor(ClassificationEditorKind.Collections, canEdit: false);

        // Only the editor's direct buttons are checked here; the name box is searched for in
        // nested controls as well.
        Assert.All(editor.Controls.OfType<Button>(), button => Assert.False(button.Enabled));
        Assert.False(editor.Controls.Find("txtName", true)[0].Enabled);
    }

    [Fact]
    public void Deleting_a_category_with_folders_shows_the_refusal_on_the_screen()
    {
        string category = DatabaseFixture.UniqueCode("DC");
        var folder = DatabaseTests.AddCategoryWithFolder(category, "001");
        using var form = new frmMasterData(true);
        form.Show();
        FormDriver.Field<DataGridView>(form, "dgvCategories").DataSource = new MasterDataRepository().GetCategories();
        // Sets the screen's private selection as if a category row had been chosen, so that
        // DeleteSelectedCategory acts on this category.
        typeof(frmMasterData).GetField("currentCategoryID", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!
            .SetValue(form, (int?)(int)folder["CategoryID"]);

        // The confirmation is answered Yes, so the refusal message can only come from the folder
        // check that follows it.
        var messages = FormDriver.Answering(() => FormDriver.Call(form, "DeleteSelectedCategory"), DialogResult.Yes);

        Assert.Contains(messages, message => message.Contains("This category has folders"));
        // The category is still listed, so the refusal stopped the delete and did not just report
        // it.
        Assert.Contains(new MasterDataRepository().GetCategories().Rows.Cast<DataRow>(), row => (string)row["CategoryCode"] == category);
    }

    [Fact]
    public void Deactivating_while_the_database_is_out_of_reach_is_reported_on_the_screen()
    {
        var folder = DatabaseTests.AddCategoryWithFolder(DatabaseFixture.UniqueCode("OR"), "001");
        using var masterData = new frmMasterData(true);
        using var employees = new frmEmployees();
        masterData.Show();
        employees.Show();
        // Writes a private nullable ID field by name; each form acts on the selection stored in
        // that field.
        void Set(object form, string name, int value) => form.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.SetValue(form, (int?)value);
        Set(masterData, "currentCategoryID", (int)folder["CategoryID"]);
        Set(masterData, "currentFolderID", (int)folder["FolderID"]);
        Set(employees, "selectedEmployeeID", 1);
        string data = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_DATA")!;
        // Points the data path at a subfolder that does not exist, so every repository call in the
        // block fails to reach the database.
        Environment.SetEnvironmentVariable("SQLSERVER_STANDIN_DATA", Path.Combine(data, "unreachable"));
        try
        {
            var messages = FormDriver.Answering(() =>
            {
                FormDriver.Call(masterData, "SetSelectedCategoryActive", false);
                FormDriver.Call(masterData, "SetSelectedFolderActive", false);
                FormDriver.Call(employees, "BtnDeactivateEmployee_Click", null, EventArgs.Empty);
            });

            // Only the text up to the first full stop is compared, so "Could not update category.
            // <detail>" becomes "Could not update category." and any error detail is ignored.
            Assert.Equal(["Could not update category.", "Could not update folder.", "Could not deactivate employee."], messages.Select(message => message.Substring(0, message.IndexOf('.') + 1)));
        }
        finally
        {
            // Restoring the path in finally lets the later tests in the collection reach the
            // database again, even if an assertion failed.
            Environment.SetEnvironmentVariable("SQLSERVER_STANDIN_DATA", data);
        }
    }

    [Fact]
    public void A_path_typed_over_the_validated_one_is_validated_before_import()
    {
        var categories = ImportService.GetDefinitions().Single(definition => definition.Key == "Categories");
        string Csv(params string[] rows)
        {
            string path = ReadDocumentTests.TempFile(".csv");
            ImportService.WriteTemplate(categories, path);
            File.AppendAllLines(path, rows);
            return path;
        }

        string code = DatabaseFixture.UniqueCode("TP");
        using var form = new frmImportUtility();
        form.Show();
        FormDriver.Field<ComboBox>(form, "cmbImportObject").SelectedValue = "Categories";
        var path = FormDriver.Field<TextBox>(form, "txtFilePath");
        // The first file has one row and is validated; a second file with two rows is then typed
        // over it without validating.
        path.Text = Csv($"{code}A,One,GENERAL,1,");
        FormDriver.Call(form, "ValidateSelectedFile");
        path.Text = Csv($"{code}B,Two,GENERAL,1,", $"{code}C,Three,GENERAL,1,");

        // The confirmation counts 2 rows, so the typed-over file was validated again before
        // import; answering No imports nothing.
        var messages = FormDriver.Answering(() => FormDriver.Field<Button>(form, "btnImport").PerformClick(), DialogResult.No);

        Assert.Equal(["Import 2 row(s) for " + categories.Title + "?"], messages);
    }

    [Fact]
    public void Each_kind_imports_from_its_template_through_the_screens_save_code()
    {
        string category = DatabaseFixture.UniqueCode("IM");
        var definitions = ImportService.GetDefinitions().ToDictionary(definition => definition.Key);
        string Csv(string key, params string[] rows)
        {
            string path = ReadDocumentTests.TempFile(".csv");
            ImportService.WriteTemplate(definitions[key], path);
            File.AppendAllLines(path, rows);
            return path;
        }

        var files = new[]
        {
            ("Categories", Csv("Categories", $"{category},Imported category,GENERAL,1,", $"{category}B,\"Second, quoted\",,,note")),
            ("Folders", Csv("Folders", $"{category},001,First folder,2024-01-02,1,", $"{category},002,Second folder,,,")),
            ("DocumentTypes", Csv("DocumentTypes", "INV,Invoice", "MEM,Memo")),
            ("Documents", Csv("Documents", $"{category},001,2024-03-04,Imported one,,INV,,2,,,,,5,", $"{category},002,03/05/2024,Imported two,,MEM,,1,,,,,,1"))
        };
        foreach (var (key, path) in files)
        {
            var validation = ImportService.ValidateFile(definitions[key], path);
            // Each file must validate with both rows ready and none in error before it is
            // imported.
            Assert.Equal((2, 0), (validation.ReadyCount, validation.ErrorCount));
            var result = ImportService.ImportValidatedFile(definitions[key], path);
            Assert.Equal(2, result.ProcessedRows);
            // An import also leaves a staged copy of the file, whose path is returned with the
            // result.
            Assert.True(File.Exists(result.StagedFilePath));
        }

        Assert.Equal("Second, quoted", new MasterDataRepository().GetCategories().Rows.Cast<DataRow>().Single(row => (string)row["CategoryCode"] == category + "B")["CategoryName"]);
        Assert.Equal(2, new MasterDataRepository().GetFolders().Rows.Cast<DataRow>().Count(row => (string)row["CategoryCode"] == category));
        Assert.Equal(2, new DocumentLogRepository().SearchDocuments("Imported").Rows.Cast<DataRow>().Count(row => (string)row["CategoryCode"] == category));
    }

    [Fact]
    public void A_missing_required_value_or_unknown_folder_is_shown_and_blocks_the_import()
    {
        var documents = ImportService.GetDefinitions().Single(definition => definition.Key == "Documents");
        string path = ReadDocumentTests.TempFile(".csv");
        ImportService.WriteTemplate(documents, path);
        // Each row has one problem, and one message per row is expected, in row order.
        File.AppendAllLines(path, ["NOPE,001,2024-03-04,No folder", "NOPE,001,,No date", "NOPE,001,2024-13-40,Bad date"]);

        var validation = ImportService.ValidateFile(documents, path);

        Assert.Equal(3, validation.ErrorCount);
        var messages = validation.Preview.Rows.Cast<DataRow>().Select(row => (string)row["Message"]).ToList();
        // The last two rows also name the unknown folder NOPE-001, yet they report their date, so
        // a row's date is checked before its folder.
        Assert.Equal(["Folder 'NOPE-001' does not exist.", "Required value missing: DocumentDate", "DocumentDate '2024-13-40' is not valid."], messages);
        // Any row in error makes the import of the whole file refuse with
        // InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => ImportService.ImportValidatedFile(documents, path));
    }

    [Fact]
    public void A_category_of_an_unknown_collection_is_shown_and_nothing_of_its_file_is_imported()
    {
        string category = DatabaseFixture.UniqueCode("PR");
        var categories = ImportService.GetDefinitions().Single(definition => definition.Key == "Categories");
        string path = ReadDocumentTests.TempFile(".csv");
        ImportService.WriteTemplate(categories, path);
        File.AppendAllLines(path, [$"{category}A,Known,GENERAL,1,", $"{category}B,Unknown,NOSUCH,1,"]);

        var validation = ImportService.ValidateFile(categories, path);

        Assert.Equal((1, 1), (validation.ReadyCount, validation.ErrorCount));
        Assert.Equal("Collection 'NOSUCH' does not exist.", validation.Preview.Rows[1]["Message"]);
        Assert.Throws<InvalidOperationException>(() => ImportService.ImportValidatedFile(categories, path));
        // The valid first row was not imported either, because the bad row blocked the whole file.
        Assert.DoesNotContain(new MasterDataRepository().GetCategories().Rows.Cast<DataRow>(), row => ((string)row["CategoryCode"]).StartsWith(category));
    }
}
