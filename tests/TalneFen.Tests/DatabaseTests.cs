/*
 * Tests the master data and document log repositories directly against the shared test database.
 * AddCategoryWithFolder and NewDocument build the rows that these tests and CirculationTests rely
 * on: a category with one folder, and a LET paper document in a given folder. Each test uses its
 * own UniqueCode category, so lookups by code find only its rows.
 */
using System.Data;

namespace TalneFen.Tests;

[Collection("Database")]
public class DatabaseTests
{
    /// <summary>
    /// Both lookups use Single, so the category code must be new and the category must end up with
    /// exactly one folder.
    /// </summary>
    internal static DataRow AddCategoryWithFolder(string categoryCode, string folderNumber, string folderName = "Folder")
    {
        var repository = new MasterDataRepository();
        repository.SaveCategory(null, 1, categoryCode, "Category " + categoryCode, true, "notes");
        var category = repository.GetCategories().Rows.Cast<DataRow>().Single(row => (string)row["CategoryCode"] == categoryCode);
        repository.SaveFolder(null, (int)category["CategoryID"], folderNumber, folderName, new DateTime(2024, 1, 2), true, string.Empty);
        return repository.GetFolders().Rows.Cast<DataRow>().Single(row => (int)row["CategoryID"] == (int)category["CategoryID"]);
    }

    /// <summary>
    /// The record ID is read when the record is built; the numbering test shows it rises by one
    /// once the previous record has been saved.
    /// </summary>
    internal static DocumentLogRecord NewDocument(DocumentLogRepository repository, string category, string folder, string subject, DateTime date) => new()
    {
        RecordID = repository.GetNextRecordID(),
        CategoryCode = category,
        FolderNumber = folder,
        DocumentTypeCode = "LET",
        MediaTypeCode = "PAPER",
        DocumentDate = date,
        RecordedDate = date,
        DateSequence = date,
        Pages = 2,
        OriginatingEntity = "City Hall",
        Subject = subject,
        RetentionYears = 1
    };

    [Fact]
    public void Schema_script_runs_again_on_an_existing_database_and_seeds_once()
    {
        // A second Initialize, on the database the fixture already created, must run without
        // failing.
        AppDatabaseConfig.Initialize([]);

        var repository = new MasterDataRepository();
        repository.SaveCategory(null, 1, "SEED", "Seed check", true, string.Empty);
        var category = repository.GetCategories().Rows.Cast<DataRow>().Single(row => (string)row["CategoryCode"] == "SEED");
        Assert.Equal("GENERAL", category["CollectionCode"]);
    }

    [Fact]
    public void Categories_and_folders_are_saved_listed_and_guarded_on_delete()
    {
        string code = DatabaseFixture.UniqueCode("MD");
        var folder = AddCategoryWithFolder(code, "001", "Contracts");
        var repository = new MasterDataRepository();
        int categoryId = (int)folder["CategoryID"];

        Assert.Equal("Contracts", folder["FolderName"]);
        Assert.Equal(new DateTime(2024, 1, 2), folder["DateCreated"]);
        // Deleting a category that still has folders throws, and the category stays until its
        // folder is deleted.
        var refused = Assert.Throws<InvalidOperationException>(() => repository.DeleteCategory(categoryId));
        Assert.Contains("This category has folders", refused.Message);

        repository.DeleteFolder((int)folder["FolderID"]);
        repository.DeleteCategory(categoryId);
        Assert.DoesNotContain(repository.GetCategories().Rows.Cast<DataRow>(), row => (string)row["CategoryCode"] == code);
    }

    [Fact]
    public void Documents_are_numbered_saved_searched_and_archived_in_groups()
    {
        string code = DatabaseFixture.UniqueCode("DL");
        AddCategoryWithFolder(code, "007", "Permits");
        var repository = new DocumentLogRepository();
        // 29 February 2024 with one retention year gives RetentionUntil 28 February 2025, as 2025
        // has no leap day.
        var first = NewDocument(repository, code, "007", "Water_permit 100% renewal", new DateTime(2024, 2, 29));
        repository.SaveDocument(first, null);
        var second = NewDocument(repository, code, "007", "Water permit renewal", new DateTime(2024, 3, 1));
        repository.SaveDocument(second, null);

        Assert.Equal(first.RecordID + 1, second.RecordID);
        // Only the first subject holds r_permit literally; were the underscore a wildcard, "r
        // permit" in the second subject would match too and Single would throw.
        var found = repository.SearchDocuments("r_permit").Rows.Cast<DataRow>().Single();
        Assert.Equal(first.RecordID, found["RecordID"]);
        Assert.Equal("Permits", found["FolderName"]);
        Assert.Equal("Paper", found["MediaTypeName"]);
        Assert.Equal(new DateTime(2025, 2, 28), found["RetentionUntil"]);
        Assert.Empty(repository.SearchDocuments("water[permit").Rows);
        // Search ignores letter case; counting only this category keeps other tests' documents out
        // of the count.
        Assert.Equal(2, repository.SearchDocuments("PERMIT").Rows.Cast<DataRow>().Count(row => (string)row["CategoryCode"] == code));

        long archive = repository.AssignArchiveGroup([first, second], new DateTime(2024, 6, 1), "Closed");
        // Archived documents drop out of the folder's list and are reached through the returned
        // group number instead.
        Assert.Empty(repository.GetDocumentsByFolder(code, "007").Rows);
        var group = repository.GetArchiveGroupDocuments(archive).Rows.Cast<DataRow>().ToList();
        Assert.Equal(2, group.Count);
        // A later group gets a higher number, even for a document that is already archived.
        Assert.True(repository.AssignArchiveGroup([first], DateTime.Today, "Again") > archive);
    }
}
