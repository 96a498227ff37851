/*
 * Reads and writes the Categories and Folders master tables by running the sqlcmd command-line
 * tool against the configured database. Reads send a query with -Q and parse the tab-separated,
 * headerless output into typed DataTables. Writes build a T-SQL batch, save it to a temporary .sql
 * file, run it with -i and then delete the file. The Sql* helpers format values that are embedded
 * directly into the SQL text. A nonzero sqlcmd exit code, including one caused by a THROW inside a
 * batch, surfaces as an InvalidOperationException carrying sqlcmd's message.
 */
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace TalneFen;

public sealed class MasterDataRepository
{
    /// <summary>
    /// Passed to sqlcmd with -s and used again to split each output line, so both uses must stay
    /// the same character.
    /// </summary>
    private const char FieldSeparator = '\t';

    public DataTable GetCategories()
    {
        var table = CreateCategoriesTable();
        // The LEFT JOIN keeps categories without a collection and reports them as GENERAL /
        // General Archive. IsActive is cast to int so sqlcmd prints 1 or 0 for ToBool to read.
        foreach (var row in RunQuery(@"SET NOCOUNT ON;
SELECT
    c.CategoryID,
    c.CollectionID,
    ISNULL(co.CollectionCode, 'GENERAL'),
    ISNULL(co.CollectionName, 'General Archive'),
    c.CategoryCode,
    c.CategoryName,
    CAST(c.IsActive AS int),
    ISNULL(c.Notes, '')
FROM dbo.Categories c
LEFT JOIN dbo.Collections co ON co.CollectionID = c.CollectionID
ORDER BY ISNULL(co.CollectionName, 'General Archive'), c.CategoryName, c.CategoryCode;"))
        {
            // Lines that split into fewer than eight fields are skipped instead of failing the
            // load.
            if (row.Length >= 8)
            {
                table.Rows.Add(
                    ToInt(row[0]),
                    ToInt(row[1]),
                    row[2],
                    row[3],
                    row[4],
                    row[5],
                    ToBool(row[6]),
                    row[7]);
            }
        }

        return table;
    }

    public DataTable GetFolders()
    {
        var table = CreateFoldersTable();
        // The INNER JOIN leaves out folders whose category row is missing. CONVERT style 23 prints
        // the date as yyyy-mm-dd, the exact format ToDate parses.
        foreach (var row in RunQuery(@"SET NOCOUNT ON;
SELECT
    f.FolderID,
    f.CategoryID,
    c.CategoryCode,
    f.FolderNumber,
    f.FolderName,
    CONVERT(varchar(10), f.DateCreated, 23),
    CAST(f.IsActive AS int),
    ISNULL(f.Notes, '')
FROM dbo.Folders f
INNER JOIN dbo.Categories c ON c.CategoryID = f.CategoryID
ORDER BY c.CategoryName, f.FolderName, f.FolderNumber;"))
        {
            if (row.Length >= 8)
            {
                table.Rows.Add(
                    ToInt(row[0]),
                    ToInt(row[1]),
                    row[2],
                    row[3],
                    row[4],
                    ToDate(row[5]),
                    ToBool(row[6]),
                    row[7]);
            }
        }

        return table;
    }

    /// <summary>
    /// Moves folders filed under other categories into the active category with this code. A folder
    /// moves only when documents carry that code with the folder's number and the target category
    /// has no folder of that number yet. Where several folders share a number, only the one with
    /// the lowest FolderID moves. Returns how many folders moved, or 0 for a blank code or a code
    /// with no active category.
    /// </summary>
    public int RelinkFoldersForCategoryCode(string categoryCode)
    {
        if (string.IsNullOrWhiteSpace(categoryCode))
        {
            return 0;
        }

        var scriptPath = Path.Combine(
            Path.GetTempPath(),
            "MeridianRelinkFolders_" + Guid.NewGuid().ToString("N") + ".sql");
        // This batch goes straight to RunSqlCmd rather than RunNonQuery, so it sets NOCOUNT
        // itself. SELECT @@ROWCOUNT still reports the UPDATE's count, because NOCOUNT only hides
        // the row-count messages.
        File.WriteAllText(scriptPath, @"SET NOCOUNT ON;
DECLARE @CategoryCode nvarchar(10) = " + SqlText(categoryCode.Trim()) + @";
DECLARE @CategoryID int;

SELECT @CategoryID = CategoryID
FROM dbo.Categories
WHERE CategoryCode = @CategoryCode
  AND IsActive = 1;

IF @CategoryID IS NULL
BEGIN
    SELECT 0;
    RETURN;
END;

;WITH FolderMatches AS
(
    SELECT
        f.FolderID,
        ROW_NUMBER() OVER (PARTITION BY f.FolderNumber ORDER BY f.FolderID) AS MatchNumber
    FROM dbo.Folders f
    WHERE f.CategoryID <> @CategoryID
      AND EXISTS
      (
          SELECT 1
          FROM dbo.tblDocuments d
          WHERE d.CategoryCode = @CategoryCode
            AND d.FolderNumber = f.FolderNumber
      )
      AND NOT EXISTS
      (
          SELECT 1
          FROM dbo.Folders existing
          WHERE existing.CategoryID = @CategoryID
            AND existing.FolderNumber = f.FolderNumber
      )
)
UPDATE f
SET CategoryID = @CategoryID
FROM dbo.Folders f
INNER JOIN FolderMatches matches ON matches.FolderID = f.FolderID
WHERE matches.MatchNumber = 1;

SELECT @@ROWCOUNT;", Encoding.UTF8);

        try
        {
            var result = RunSqlCmd("-i", scriptPath);
            if (result.ExitCode != 0)
            {
                throw new InvalidOperationException(result.Error);
            }
            // With headers off, the output is just the count line. The first line that parses as
            // an integer is taken, and 0 if none does.
            return ToInt(result.Output.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries)
                .FirstOrDefault(line => int.TryParse(line.Trim(), out _)) ?? "0");
        }
        finally
        {
            // Cleanup errors are swallowed so a failed delete does not replace the sqlcmd result
            // or exception.
            try
            {
                File.Delete(scriptPath);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// A null categoryID inserts a new row; otherwise that row is updated. Code and name are
    /// written untrimmed, while notes are trimmed and stored as NULL when blank.
    /// </summary>
    public void SaveCategory(
        int? categoryID,
        int collectionID,
        string categoryCode,
        string categoryName,
        bool isActive,
        string notes)
    {
        RunNonQuery(categoryID.HasValue
            ? $@"UPDATE dbo.Categories
SET CollectionID = {collectionID},
    CategoryCode = {SqlText(categoryCode)},
    CategoryName = {SqlText(categoryName)},
    IsActive = {SqlBit(isActive)},
    Notes = {SqlNullableText(notes)}
WHERE CategoryID = {categoryID.Value};"
            : $@"INSERT INTO dbo.Categories
(
    CategoryCode,
    CollectionID,
    CategoryName,
    IsActive,
    Notes
)
VALUES
(
    {SqlText(categoryCode)},
    {collectionID},
    {SqlText(categoryName)},
    {SqlBit(isActive)},
    {SqlNullableText(notes)}
);");
    }

    /// <summary>
    /// Follows the same insert-or-update rule as SaveCategory; SqlDate keeps only the calendar date
    /// of dateCreated.
    /// </summary>
    public void SaveFolder(
        int? folderID,
        int categoryID,
        string folderNumber,
        string folderName,
        DateTime dateCreated,
        bool isActive,
        string notes)
    {
        RunNonQuery(folderID.HasValue
            ? $@"UPDATE dbo.Folders
SET CategoryID = {categoryID},
    FolderNumber = {SqlText(folderNumber)},
    FolderName = {SqlText(folderName)},
    DateCreated = {SqlDate(dateCreated)},
    IsActive = {SqlBit(isActive)},
    Notes = {SqlNullableText(notes)}
WHERE FolderID = {folderID.Value};"
            : $@"INSERT INTO dbo.Folders
(
    CategoryID,
    FolderNumber,
    FolderName,
    DateCreated,
    IsActive,
    Notes
)
VALUES
(
    {categoryID},
    {SqlText(folderNumber)},
    {SqlText(folderName)},
    {SqlDate(dateCreated)},
    {SqlBit(isActive)},
    {SqlNullableText(notes)}
);");
    }

    public void SetCategoryActive(int categoryID, bool isActive)
    {
        RunNonQuery(
            $@"UPDATE dbo.Categories SET IsActive = {SqlBit(isActive)} WHERE CategoryID = {categoryID};");
    }

    public void SetFolderActive(int folderID, bool isActive)
    {
        RunNonQuery(
            $@"UPDATE dbo.Folders SET IsActive = {SqlBit(isActive)} WHERE FolderID = {folderID};");
    }

    /// <summary>
    /// Refuses with a THROW while the category still has folders or any document carries its
    /// CategoryCode, since documents link to categories by code, not ID. Under -b the THROW ends
    /// sqlcmd with a nonzero exit, so RunNonQuery raises InvalidOperationException with the THROW's
    /// message and nothing is deleted.
    /// </summary>
    public void DeleteCategory(int categoryID)
    {
        RunNonQuery($@"IF EXISTS (SELECT 1 FROM dbo.Folders WHERE CategoryID = {categoryID})
    THROW 51000, 'This category has folders. Delete or move the folders first, or deactivate the category instead.', 1;

IF EXISTS (SELECT 1 FROM dbo.tblDocuments d INNER JOIN dbo.Categories c ON c.CategoryCode = d.CategoryCode WHERE c.CategoryID = {categoryID})
    THROW 51000, 'This category is used by documents. Deactivate it instead so the record history remains intact.', 1;

DELETE FROM dbo.Categories
WHERE CategoryID = {categoryID};");
    }

    /// <summary>
    /// Documents and circulation rows match this folder only when they carry both its FolderNumber
    /// and its category's CategoryCode. Either match stops the delete with a THROW, as in
    /// DeleteCategory.
    /// </summary>
    public void DeleteFolder(int folderID)
    {
        RunNonQuery($@"IF EXISTS
(
    SELECT 1
    FROM dbo.tblDocuments d
    INNER JOIN dbo.Folders f ON f.FolderNumber = d.FolderNumber
    INNER JOIN dbo.Categories c ON c.CategoryID = f.CategoryID
    WHERE f.FolderID = {folderID}
      AND d.CategoryCode = c.CategoryCode
)
    THROW 51000, 'This folder is used by documents. Deactivate it instead so the record history remains intact.', 1;

IF EXISTS
(
    SELECT 1
    FROM dbo.tblFileCirculation fc
    INNER JOIN dbo.Folders f ON f.FolderNumber = fc.FolderNumber
    INNER JOIN dbo.Categories c ON c.CategoryID = f.CategoryID
    WHERE f.FolderID = {folderID}
      AND fc.CategoryCode = c.CategoryCode
)
    THROW 51000, 'This folder has circulation history. Deactivate it instead so the check-out history remains intact.', 1;

DELETE FROM dbo.Folders
WHERE FolderID = {folderID};");
    }

    /// <summary>
    /// Column order must match the SELECT order in GetCategories, because rows are added by
    /// position.
    /// </summary>
    private static DataTable CreateCategoriesTable()
    {
        return new DataTable
        {
            Columns =
            {
                { "CategoryID", typeof(int) },
                { "CollectionID", typeof(int) },
                { "CollectionCode", typeof(string) },
                { "CollectionName", typeof(string) },
                { "CategoryCode", typeof(string) },
                { "CategoryName", typeof(string) },
                { "IsActive", typeof(bool) },
                { "Notes", typeof(string) }
            }
        };
    }

    /// <summary>
    /// Column order must match the SELECT order in GetFolders for the same positional Rows.Add.
    /// </summary>
    private static DataTable CreateFoldersTable()
    {
        return new DataTable
        {
            Columns =
            {
                { "FolderID", typeof(int) },
                { "CategoryID", typeof(int) },
                { "CategoryCode", typeof(string) },
                { "FolderNumber", typeof(string) },
                { "FolderName", typeof(string) },
                { "DateCreated", typeof(DateTime) },
                { "IsActive", typeof(bool) },
                { "Notes", typeof(string) }
            }
        };
    }

    /// <summary>
    /// With -Q, sqlcmd runs the query and exits. The output is split into non-empty lines, any
    /// lines ending in "rows affected)" are dropped, and each remaining line is split on the
    /// separator into one string per column.
    /// </summary>
    private static List<string[]> RunQuery(string sql)
    {
        var result = RunSqlCmd("-Q", sql);
        if (result.ExitCode != 0)
        {
            throw new InvalidOperationException(result.Error);
        }

        return result.Output
            .Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries)
            .Where(line => !line.EndsWith("rows affected)", StringComparison.OrdinalIgnoreCase))
            .Select(line => line.Split(FieldSeparator))
            .ToList();
    }

    private static void RunNonQuery(string sql)
    {
        // A GUID in the name gives each batch its own temporary file.
        var scriptPath = Path.Combine(
            Path.GetTempPath(),
            "MeridianMasterData_" + Guid.NewGuid().ToString("N") + ".sql");
        File.WriteAllText(
            scriptPath,
            "SET NOCOUNT ON;" + Environment.NewLine + sql,
            Encoding.UTF8);
        try
        {
            var result = RunSqlCmd("-i", scriptPath);
            if (result.ExitCode != 0)
            {
                throw new InvalidOperationException(result.Error);
            }
        }
        finally
        {
            try
            {
                File.Delete(scriptPath);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Runs sqlcmd once with Windows authentication (-E) and output shaped for parsing. -W trims
    /// trailing spaces, -x turns off $(variable) substitution, -s sets the tab separator and -h -1
    /// drops column headers. The last two arguments choose between an inline query and a script
    /// file.
    /// </summary>
    private static SqlCmdResult RunSqlCmd(string commandOption, string commandValue)
    {
        using var process = new Process();
        process.StartInfo.FileName = "sqlcmd";
        process.StartInfo.UseShellExecute = false;
        process.StartInfo.RedirectStandardOutput = true;
        process.StartInfo.RedirectStandardError = true;
        process.StartInfo.CreateNoWindow = true;
        process.StartInfo.ArgumentList.Add("-S");
        process.StartInfo.ArgumentList.Add(AppDatabaseConfig.ServerName);
        process.StartInfo.ArgumentList.Add("-d");
        process.StartInfo.ArgumentList.Add(AppDatabaseConfig.DatabaseName);
        process.StartInfo.ArgumentList.Add("-E");
        // -b makes a failed statement, such as a THROW, end sqlcmd with a nonzero exit code.
        process.StartInfo.ArgumentList.Add("-b");
        process.StartInfo.ArgumentList.Add("-W");
        process.StartInfo.ArgumentList.Add("-x");
        process.StartInfo.ArgumentList.Add("-s");
        process.StartInfo.ArgumentList.Add(FieldSeparator.ToString());
        process.StartInfo.ArgumentList.Add("-h");
        process.StartInfo.ArgumentList.Add("-1");
        process.StartInfo.ArgumentList.Add(commandOption);
        process.StartInfo.ArgumentList.Add(commandValue);
        process.Start();
        var output = process.StandardOutput.ReadToEnd();
        var error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        // sqlcmd prints server errors on standard output, so that text is the message when stderr is empty.
        return new SqlCmdResult(process.ExitCode, output, process.ExitCode != 0 && string.IsNullOrWhiteSpace(error) ? output.Trim() : error);
    }

    /// <summary>
    /// Wraps the value as an N'' Unicode literal and doubles embedded single quotes, so O'Brien
    /// becomes N'O''Brien'.
    /// </summary>
    private static string SqlText(string value)
    {
        return "N'" + value.Replace("'", "''") + "'";
    }

    private static string SqlNullableText(string value)
    {
        return string.IsNullOrWhiteSpace(value)
            ? "NULL"
            : SqlText(value.Trim());
    }

    /// <summary>
    /// Invariant culture keeps the literal as yyyy-MM-dd on any machine locale; the time part is
    /// dropped.
    /// </summary>
    private static string SqlDate(DateTime value)
    {
        return "'" + value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "'";
    }

    private static int SqlBit(bool value)
    {
        return value ? 1 : 0;
    }

    private static int ToInt(string value)
    {
        // Throws FormatException for non-numeric text, so one unexpected output line aborts the
        // whole read.
        return int.Parse(value.Trim(), CultureInfo.InvariantCulture);
    }

    private static bool ToBool(string value)
    {
        // Only "1" is true; any other text, including "0", is false.
        return value.Trim() == "1";
    }

    private static DateTime ToDate(string value)
    {
        // Must match CONVERT style 23 in GetFolders; any other shape throws FormatException.
        return DateTime.ParseExact(value.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
    }

    private sealed record SqlCmdResult(int ExitCode, string Output, string Error);
}
