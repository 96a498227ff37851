/*
 * Drives the file circulation and employee forms through FormDriver on the shared test database
 * and checks the outcome through the repositories. OpenCirculation signs in a records clerk and
 * waits until the form shows the asked-for folder; CheckOut sets borrower and due date, clicks
 * Check Out and returns the messages the click raised. The long test carries one folder through
 * check-out, a refused second check-out, check-in and a new check-out on one open form, so its
 * steps depend on that order. Fresh category codes from UniqueCode keep other tests' rows out of
 * its Single and Empty checks.
 */
using System.Data;

namespace TalneFen.Tests;

[Collection("Database")]
public class CirculationTests
{
    /// <summary>
    /// Pumping events until the folder box holds the folder lets the form finish loading before the
    /// caller reads its fields.
    /// </summary>
    private static frmFileCirculation OpenCirculation(string category, string folder)
    {
        CurrentUserSession.SignIn(new UserAccount { UserID = 1, UserName = "clerk", DisplayName = "Records Clerk", IsActive = true, Roles = [UserRepository.RoleRecordsClerk] });
        var form = new frmFileCirculation(category, folder);
        FormDriver.Answering(() =>
        {
            form.Show();
            FormDriver.PumpUntil(() => FormDriver.Field<TextBox>(form, "txtFolderNumber").Text == folder);
        });
        return form;
    }

    /// <summary>
    /// A null due date leaves the picker unchecked, with today only as a placeholder value.
    /// </summary>
    private static List<string> CheckOut(frmFileCirculation form, string borrower, DateTime? due)
    {
        FormDriver.Field<ComboBox>(form, "cmbCheckedOutTo").Text = borrower;
        var dueDate = FormDriver.Field<DateTimePicker>(form, "dtpDueBackDate");
        dueDate.Checked = due.HasValue;
        dueDate.Value = due ?? DateTime.Today;
        return FormDriver.Answering(() => FormDriver.Field<Button>(form, "btnCheckOut").PerformClick());
    }

    [Fact]
    public void Employees_are_added_and_a_deactivated_one_is_no_borrower()
    {
        using var form = new frmEmployees();
        form.Show();
        // Searches nested controls too; the [0] throws if no control has the name.
        Control Find(string name) => form.Controls.Find(name, true)[0];
        // Lets the shown form handle its pending messages before the grid's header is read.
        Application.DoEvents();
        Assert.Equal("First Name", ((DataGridView)Find("dgvEmployees")).Columns["FirstName"].HeaderText);
        // Ada is saved after New, Bert straight after Ada's save: each save adds its own employee.
        foreach (var (name, button) in new[] { ("Ada", "btnNewEmployee"), ("Bert", (string?)null) })
        {
            if (button is not null) ((Button)Find(button)).PerformClick();
            Find("txtFirstName").Text = name;
            Find("txtLastName").Text = "Keeper";
            FormDriver.Answering(() => ((Button)Find("btnSaveEmployee")).PerformClick());
        }

        var repository = new EmployeeRepository();
        // Single throws unless there is exactly one active Bert Keeper; with the Ada check below,
        // this shows the second save added an employee rather than overwriting Ada.
        int bert = repository.GetActiveEmployees().Single(employee => employee.DisplayName == "Bert Keeper").EmployeeID;
        repository.SetEmployeeActive(bert, false);

        Assert.Contains(repository.GetActiveEmployees(), employee => employee.DisplayName == "Ada Keeper");
        Assert.DoesNotContain(repository.GetActiveEmployees(), employee => employee.DisplayName == "Bert Keeper");
        // GetEmployees still lists the deactivated employee, with IsActive false, while
        // GetActiveEmployees drops it.
        Assert.Contains(repository.GetEmployees().Rows.Cast<DataRow>(), row => (string)row["DisplayName"] == "Bert Keeper" && !(bool)row["IsActive"]);
    }

    [Fact]
    public void A_folder_opened_from_the_due_list_is_checked_out_overdue_and_back_in()
    {
        string category = DatabaseFixture.UniqueCode("CI");
        DatabaseTests.AddCategoryWithFolder(category, "003", "Contracts");
        var documents = new DocumentLogRepository();
        documents.SaveDocument(DatabaseTests.NewDocument(documents, category, "003", "Lease " + category, DateTime.Today), null);
        using var form = OpenCirculation(category, "003");
        Assert.Equal("Contracts", FormDriver.Field<TextBox>(form, "txtSubject").Text);

        // A due date two days back makes the check-out overdue at once, as the status checks below
        // expect.
        Assert.Equal(["The file has been checked out."], CheckOut(form, "Walk In Borrower", DateTime.Today.AddDays(-2)));

        var open = new FileCirculationRepository().GetCurrentlyOut().Rows.Cast<DataRow>().Single(row => (string)row["CategoryCode"] == category);
        Assert.Equal("Overdue", open["Status"]);
        // The borrower name typed into the combo box now appears among the active employees.
        Assert.Contains(new EmployeeRepository().GetActiveEmployees(), employee => employee.DisplayName == "Walk In Borrower");
        var document = documents.SearchDocuments("Lease " + category).Rows.Cast<DataRow>().Single();
        Assert.Equal("Overdue", document["CirculationStatus"]);
        var results = FormDriver.Field<DataGridView>(form, "dataGridView1");
        FormDriver.Field<TextBox>(form, "textBox1").Text = category + "-003";
        FormDriver.Call(form, "SearchDocuments");
        // The current cell must be a visible one, as a DataGridView refuses an invisible current
        // cell; SelectSearchResult then takes the folder of the chosen row.
        results.CurrentCell = results.Rows[0].Cells.Cast<DataGridViewCell>().First(cell => cell.Visible);
        FormDriver.Call(form, "SelectSearchResult");
        // The refusal names the current borrower, and no second check-out is recorded, as the
        // single history row below shows.
        Assert.Equal(["This folder is already checked out to Walk In Borrower."], CheckOut(form, "Someone Else", null));

        var currentlyOut = FormDriver.Field<DataGridView>(form, "dgvCurrentlyOut");
        // Picks this test's row among all folders that are out; DataBoundItem is a DataRowView
        // because the grid is bound to table data.
        currentlyOut.CurrentCell = currentlyOut.Rows.Cast<DataGridViewRow>().Single(row => ((DataRowView)row.DataBoundItem!)["CategoryCode"].Equals(category)).Cells.Cast<DataGridViewCell>().First(cell => cell.Visible);
        FormDriver.Field<TextBox>(form, "txtCheckedInBy").Text = "Records Clerk";
        FormDriver.Answering(() => FormDriver.Field<Button>(form, "btnCheckIn").PerformClick());
        var history = new FileCirculationRepository().GetHistory(category, "003").Rows.Cast<DataRow>().Single();
        Assert.Equal("Returned", history["Status"]);
        // Check-in clears the document's circulation status to an empty string, not to a database
        // null.
        Assert.Equal(string.Empty, documents.SearchDocuments("Lease " + category).Rows[0]["CirculationStatus"]);

        // The same search result, selected again, checks out once more.
        results.CurrentCell = results.Rows[0].Cells.Cast<DataGridViewCell>().First(cell => cell.Visible);
        FormDriver.Call(form, "SelectSearchResult");
        Assert.Equal(["The file has been checked out."], CheckOut(form, "Someone Else", null));
    }

    [Fact]
    public void Folders_are_found_by_keyword_category_and_document_subject()
    {
        string category = DatabaseFixture.UniqueCode("FS");
        DatabaseTests.AddCategoryWithFolder(category, "008", "Zoning Maps");
        var documents = new DocumentLogRepository();
        documents.SaveDocument(DatabaseTests.NewDocument(documents, category, "008", "Harbor_zoning 50%", DateTime.Today), null);
        var repository = new FileCirculationRepository();

        // A category-folder keyword such as FS001-008 finds the folder under All fields.
        Assert.Single(repository.SearchFolders(category + "-008", "All fields", string.Empty, string.Empty).Rows);
        // An empty keyword with only a category filter lists that category's one folder.
        Assert.Single(repository.SearchFolders(string.Empty, "All fields", category, string.Empty).Rows);
        Assert.Single(repository.SearchFolders("r_zoning 50%", "Document subject or file name", string.Empty, string.Empty).Rows);
        // A space does not match the underscore in the subject, so the keyword is matched as
        // written.
        Assert.Empty(repository.SearchFolders("r zoning", "Document subject or file name", category, string.Empty).Rows);
        // Folder names match regardless of letter case, and the row carries the logged document's
        // date.
        Assert.Equal(DateTime.Today, repository.SearchFolders("zoning maps", "Folder number or name", category, "008").Rows[0]["DocumentDate"]);
    }

    [Fact]
    public void Check_out_without_a_selected_folder_is_refused()
    {
        // An empty category and folder leave the form with no folder chosen.
        using var form = OpenCirculation(string.Empty, string.Empty);

        var messages = CheckOut(form, "Nobody", null);

        // Only the number of messages is fixed here, not their wording.
        Assert.Single(messages);
        Assert.Empty(new FileCirculationRepository().GetCurrentlyOut().Rows.Cast<DataRow>().Where(row => (string)row["CheckedOutTo"] == "Nobody"));
    }
}
