[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TalneFen.Tests;

/// <summary>
/// Points the SQL Server stand-in at a fresh data folder and creates the program's database once.
/// </summary>
public sealed class DatabaseFixture
{
    public DatabaseFixture()
    {
        DataFolder = Path.Combine(Path.GetTempPath(), "talnefen-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("SQLSERVER_STANDIN_DATA", DataFolder);
        AppDatabaseConfig.Initialize([]);
        // As at the main menu's start: the document repository creates the circulation table.
        new DocumentLogRepository().SaveDocumentType("LET", "Letter");
    }

    public string DataFolder { get; }

    private static int counter;

    /// <summary>A code no other test uses, at most ten characters.</summary>
    public static string UniqueCode(string prefix) => prefix + Interlocked.Increment(ref counter).ToString("D3");
}

[CollectionDefinition("Database")]
public sealed class DatabaseCollection : ICollectionFixture<DatabaseFixture>
{
}
