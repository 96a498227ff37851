/*
 * Reads and writes folder circulation rows. CheckOut inserts an open row with status 'Checked
 * Out', CheckIn closes it by setting ReturnedDate and status 'Returned', and the read methods list
 * open rows, one folder's history or folder search results. "Overdue" is never stored; each query
 * derives it at read time from an open row whose due date is before today on the database server.
 * All SQL goes through SqlQuery with named parameters, and dates are cut to whole days on write
 * and come back as yyyy-mm-dd text on read.
 */
using System.Data;

namespace TalneFen;

/// <summary>
/// Check-outs and check-ins of paper folders in dbo.tblFileCirculation (DocumentLogRepository creates the table).
/// A row is open while ReturnedDate is NULL; an open row past its due date reads "Overdue".
/// </summary>
public sealed class FileCirculationRepository
{
    /// <summary>
    /// Output column names and types for CirculationSelect, kept in the same order as its thirteen
    /// select-list expressions, which carry no aliases of their own.
    /// </summary>
    private static readonly (string Name, Type Type)[] CirculationColumns =
    [
        ("CirculationID", typeof(long)), ("CategoryCode", typeof(string)), ("FolderNumber", typeof(string)), ("Subject", typeof(string)),
        ("CheckedOutTo", typeof(string)), ("CheckedOutBy", typeof(string)), ("CheckedOutDate", typeof(DateTime)), ("DueBackDate", typeof(DateTime)),
        ("Status", typeof(string)), ("CheckedInBy", typeof(string)), ("ReturnedDate", typeof(DateTime)), ("Purpose", typeof(string)),
        ("ReturnNotes", typeof(string))
    ];

    /// <summary>
    /// Shared select for circulation rows; GetCurrentlyOut and GetHistory append their own WHERE
    /// and ORDER BY. Style 23 formats dates as yyyy-mm-dd, and a NULL ReturnedDate stays NULL. The
    /// CASE reports 'Overdue' only for an open row whose DueBackDate is before today; a row with no
    /// due date compares as unknown and keeps its stored Status.
    /// </summary>
    private const string CirculationSelect = """
        SELECT c.CirculationID, c.CategoryCode, c.FolderNumber, ISNULL(c.Subject, ''), c.CheckedOutTo, c.CheckedOutBy,
               CONVERT(varchar(10), c.CheckedOutDate, 23), CONVERT(varchar(10), c.DueBackDate, 23),
               CASE WHEN c.ReturnedDate IS NULL AND c.DueBackDate < CAST(GETDATE() AS date) THEN 'Overdue' ELSE c.Status END,
               ISNULL(c.CheckedInBy, ''), CONVERT(varchar(10), c.ReturnedDate, 23), ISNULL(c.Purpose, ''), ISNULL(c.ReturnNotes, '')
        FROM dbo.tblFileCirculation c
        """;

    /// <summary>
    /// One row per active folder matching the filters and the search text in the chosen field. "All fields" also
    /// matches the "CATEGORY-FOLDER" keyword.
    /// </summary>
    public DataTable SearchFolders(string searchText, string searchIn, string categoryCode, string folderNumber)
    {
        // Null becomes empty text; empty text yields the pattern '%%', which the query treats as
        // no text filter and so skips the match clause.
        string text = (searchText ?? string.Empty).Trim();
        // Template for a correlated test against the folder's documents; {0} receives the
        // per-field LIKE conditions, so a folder matches when any one of its documents does.
        string documentMatch = """
            EXISTS (SELECT 1 FROM dbo.tblDocuments d WHERE d.CategoryCode = c.CategoryCode AND d.FolderNumber = f.FolderNumber AND ({0}))
            """;
        // Any choice not listed, including "All fields", falls to the default, which ORs every
        // field together with the joined category-folder keyword, so a search for ABC-12 finds
        // folder 12 of category ABC.
        string match = searchIn switch
        {
            "Record ID" => string.Format(documentMatch, "CONVERT(varchar(20), d.RecordID) LIKE @Pattern ESCAPE '\\'"),
            "Category" => "(c.CategoryCode LIKE @Pattern ESCAPE '\\' OR c.CategoryName LIKE @Pattern ESCAPE '\\')",
            "Folder number or name" => "(f.FolderNumber LIKE @Pattern ESCAPE '\\' OR f.FolderName LIKE @Pattern ESCAPE '\\')",
            "Document subject or file name" => string.Format(documentMatch, "d.Subject LIKE @Pattern ESCAPE '\\' OR d.OriginalFileName LIKE @Pattern ESCAPE '\\'"),
            "Document origin" => string.Format(documentMatch, "d.OriginatingEntity LIKE @Pattern ESCAPE '\\'"),
            _ => "(c.CategoryCode + '-' + f.FolderNumber LIKE @Pattern ESCAPE '\\' OR c.CategoryCode LIKE @Pattern ESCAPE '\\' OR c.CategoryName LIKE @Pattern ESCAPE '\\'"
                + " OR f.FolderNumber LIKE @Pattern ESCAPE '\\' OR f.FolderName LIKE @Pattern ESCAPE '\\' OR "
                + string.Format(documentMatch, "CONVERT(varchar(20), d.RecordID) LIKE @Pattern ESCAPE '\\' OR d.Subject LIKE @Pattern ESCAPE '\\' OR d.OriginalFileName LIKE @Pattern ESCAPE '\\' OR d.OriginatingEntity LIKE @Pattern ESCAPE '\\'")
                + ")"
        };

        // OUTER APPLY picks the folder's newest open circulation row (latest CheckedOutDate, then
        // highest id), so a folder with no open row still appears with empty status and borrower.
        // Empty category or folder parameters switch those filters off. The escaping turns a
        // search for 50%_ into %50\%\_%, so wildcard characters typed by the user match literally.
        return SqlQuery.Table($"""
            SELECT c.CategoryCode, f.FolderNumber, f.FolderName, c.CategoryName,
                   (SELECT CONVERT(varchar(10), MAX(d.DocumentDate), 23) FROM dbo.tblDocuments d
                    WHERE d.CategoryCode = c.CategoryCode AND d.FolderNumber = f.FolderNumber),
                   ISNULL(co.CirculationStatus, ''), ISNULL(co.CheckedOutTo, '')
            FROM dbo.Folders f
            INNER JOIN dbo.Categories c ON c.CategoryID = f.CategoryID
            OUTER APPLY
            (
                SELECT TOP 1
                    CASE WHEN o.DueBackDate IS NOT NULL AND o.DueBackDate < CAST(GETDATE() AS date) THEN 'Overdue' ELSE o.Status END AS CirculationStatus,
                    o.CheckedOutTo
                FROM dbo.tblFileCirculation o
                WHERE o.CategoryCode = c.CategoryCode AND o.FolderNumber = f.FolderNumber AND o.ReturnedDate IS NULL
                ORDER BY o.CheckedOutDate DESC, o.CirculationID DESC
            ) co
            WHERE f.IsActive = 1
              AND (@CategoryCode = '' OR c.CategoryCode = @CategoryCode)
              AND (@FolderNumber = '' OR f.FolderNumber = @FolderNumber)
              AND (@Pattern = '%%' OR {match})
            ORDER BY c.CategoryCode, f.FolderNumber;
            """, new Dictionary<string, object?>
        {
            ["@CategoryCode"] = (categoryCode ?? string.Empty).Trim(),
            ["@FolderNumber"] = (folderNumber ?? string.Empty).Trim(),
            ["@Pattern"] = "%" + text.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_").Replace("[", "\\[") + "%"
        },
            ("CategoryCode", typeof(string)), ("FolderNumber", typeof(string)), ("Subject", typeof(string)), ("OriginatingEntity", typeof(string)),
            ("DocumentDate", typeof(DateTime)), ("CirculationStatus", typeof(string)), ("CheckedOutTo", typeof(string)));
    }

    /// <summary>
    /// The insert does not look at existing open rows for the folder; when several are open,
    /// SearchFolders reports only the newest one.
    /// </summary>
    public void CheckOut(
        string categoryCode,
        string folderNumber,
        string subject,
        int? employeeId,
        string checkedOutTo,
        string checkedOutBy,
        DateTime checkedOutDate,
        DateTime? dueBackDate,
        string purpose)
    {
        // categoryCode, folderNumber, checkedOutTo and checkedOutBy must not be null because each
        // is trimmed. A blank subject or purpose is stored as NULL and read back as empty text,
        // and a null due date means the row can never read as Overdue.
        SqlQuery.Execute("""
            INSERT INTO dbo.tblFileCirculation
                (CategoryCode, FolderNumber, Subject, CheckedOutToEmployeeID, CheckedOutTo, CheckedOutBy, CheckedOutDate, DueBackDate, Purpose, Status)
            VALUES
                (@CategoryCode, @FolderNumber, @Subject, @EmployeeID, @CheckedOutTo, @CheckedOutBy, @CheckedOutDate, @DueBackDate, @Purpose, 'Checked Out');
            """, new Dictionary<string, object?>
        {
            ["@CategoryCode"] = categoryCode.Trim(),
            ["@FolderNumber"] = folderNumber.Trim(),
            ["@Subject"] = string.IsNullOrWhiteSpace(subject) ? null : subject.Trim(),
            ["@EmployeeID"] = employeeId,
            ["@CheckedOutTo"] = checkedOutTo.Trim(),
            ["@CheckedOutBy"] = checkedOutBy.Trim(),
            ["@CheckedOutDate"] = checkedOutDate.Date,
            ["@DueBackDate"] = dueBackDate?.Date,
            ["@Purpose"] = string.IsNullOrWhiteSpace(purpose) ? null : purpose
        });
    }

    public void CheckIn(long circulationId, string checkedInBy, DateTime returnedDate, string returnNote)
    {
        // The ReturnedDate IS NULL guard makes the update touch nothing when the row is already
        // returned or the id is unknown, so a second check-in keeps the first returner and date,
        // and no error is raised here.
        SqlQuery.Execute("""
            UPDATE dbo.tblFileCirculation
            SET CheckedInBy = @CheckedInBy,
                ReturnedDate = @ReturnedDate,
                ReturnNotes = @ReturnNotes,
                Status = 'Returned',
                ModifiedDate = SYSDATETIME()
            WHERE CirculationID = @CirculationID
              AND ReturnedDate IS NULL;
            """, new Dictionary<string, object?>
        {
            ["@CirculationID"] = circulationId,
            ["@CheckedInBy"] = checkedInBy.Trim(),
            ["@ReturnedDate"] = returnedDate.Date,
            ["@ReturnNotes"] = string.IsNullOrWhiteSpace(returnNote) ? null : returnNote
        });
    }

    public DataTable GetCurrentlyOut()
    {
        // Only open rows. Those with a due date come first, earliest due first, then those with
        // none; within the same due date the newest check-out comes first.
        return SqlQuery.Table(CirculationSelect + """

            WHERE c.ReturnedDate IS NULL
            ORDER BY CASE WHEN c.DueBackDate IS NULL THEN 1 ELSE 0 END, c.DueBackDate, c.CheckedOutDate DESC;
            """, null, CirculationColumns);
    }

    public DataTable GetHistory(string categoryCode, string folderNumber)
    {
        // Every row for the folder, open and returned, newest check-out first, with CirculationID
        // breaking same-day ties. Both keys are compared after trimming and must not be null.
        return SqlQuery.Table(CirculationSelect + """

            WHERE c.CategoryCode = @CategoryCode AND c.FolderNumber = @FolderNumber
            ORDER BY c.CheckedOutDate DESC, c.CirculationID DESC;
            """, new Dictionary<string, object?> { ["@CategoryCode"] = categoryCode.Trim(), ["@FolderNumber"] = folderNumber.Trim() }, CirculationColumns);
    }
}
