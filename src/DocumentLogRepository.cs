/*
 * Reads and writes the document log in SQL Server by building T-SQL text with values embedded as
 * escaped literals, then running it on a fresh pooled connection for each call. Read paths join
 * SelectDocumentColumns, DocumentFromClause and a WHERE clause into one batch. RunQuery flattens
 * every column to a trimmed invariant string, and QueryDocuments or QueryArchiveCandidates rebuild
 * typed DataTable rows by column position. Writes go through RunNonQuery, which adds the SET
 * preamble, or through RunQuery when a value must come back, as for record and archive numbers
 * drawn from the counter table. A single document is identified by a six-part key: record number,
 * category, folder and three dates.
 */
using System.Data;
using System.Globalization;
using Microsoft.Data.SqlClient;
using TalneFen;

namespace TalneFen;

/// <summary>
/// Has no instance fields. The only shared state is the static flag that lets the circulation table
/// setup run once per process.
/// </summary>
public sealed class DocumentLogRepository
{
    /// <summary>
    /// Prepended to every RunNonQuery batch but not to RunQuery batches. XACT_ABORT ON makes a
    /// runtime error end the batch and roll back any open transaction. The other options form the
    /// set SQL Server requires for writes to tables that have indexed views or indexes on computed
    /// columns.
    /// </summary>
    private const string SqlWritePreamble = """
        SET NOCOUNT ON;
        SET XACT_ABORT ON;
        SET ANSI_NULLS ON;
        SET QUOTED_IDENTIFIER ON;
        SET ANSI_PADDING ON;
        SET ANSI_WARNINGS ON;
        SET CONCAT_NULL_YIELDS_NULL ON;
        SET ARITHABORT ON;
        SET NUMERIC_ROUNDABORT OFF;
        """;

    /// <summary>
    /// Guards circulationTableEnsured. The lock is released between the check and the set, so two
    /// first constructions at the same moment can both run the setup batch. That batch checks for
    /// each object before creating it.
    /// </summary>
    private static readonly object EnsureLock = new();
    private static bool circulationTableEnsured;

    /// <summary>
    /// Each construction calls the setup check, because every document query joins
    /// dbo.tblFileCirculation. The first construction in the process therefore opens a connection
    /// and may run DDL. If that batch throws, the constructor throws and the flag stays false, so
    /// the next construction tries again.
    /// </summary>
    public DocumentLogRepository()
    {
        EnsureCirculationTableForSearches();
    }

    /// <summary>
    /// Returns every match with no row limit. FORCE ORDER keeps the joins in the order
    /// DocumentFromClause writes them. Rows are sorted newest document date first, with higher
    /// RecordID breaking ties.
    /// </summary>
    public DataTable SearchDocuments(string searchText, bool includeArchived = false)
    {
        string where = BuildSearchWhereClause(searchText, includeArchived);

        return QueryDocuments($"""
            SET NOCOUNT ON;
            {SelectDocumentColumns()}
            {DocumentFromClause()}
            {where}
            ORDER BY d.DocumentDate DESC, d.RecordID DESC, d.Subject
            OPTION (FORCE ORDER);
            """);
    }

    /// <summary>
    /// Same query as SearchDocuments, but with a TOP limit. TOP is applied after the ORDER BY, so
    /// the newest matches are kept.
    /// </summary>
    public DataTable SearchDocumentsForScreen(string searchText, bool includeArchived = false, int maxResults = 500)
    {
        // The requested limit is bounded to 50 to 2000. For example, 10 becomes 50, 500 stays 500,
        // and 10000 becomes 2000.
        int safeMaxResults = Math.Clamp(maxResults, 50, 2000);
        string where = BuildSearchWhereClause(searchText, includeArchived);

        return QueryDocuments($"""
            SET NOCOUNT ON;
            {SelectDocumentColumns(safeMaxResults)}
            {DocumentFromClause()}
            {where}
            ORDER BY d.DocumentDate DESC, d.RecordID DESC, d.Subject
            OPTION (FORCE ORDER);
            """);
    }

    /// <summary>
    /// Lists the active documents in one folder. The folder's category and number are matched after
    /// SqlText trims them.
    /// </summary>
    public DataTable GetDocumentsByFolder(string categoryCode, string folderNumber)
    {
        // A blank key returns an empty table with the full column set, without querying, so
        // callers can bind it the same way as a real result.
        if (string.IsNullOrWhiteSpace(categoryCode) || string.IsNullOrWhiteSpace(folderNumber))
        {
            return CreateDocumentTable();
        }

        return QueryDocuments($"""
            SET NOCOUNT ON;
            {SelectDocumentColumns()}
            {DocumentFromClause()}
            WHERE d.CategoryCode = {SqlText(categoryCode)}
              AND d.FolderNumber = {SqlText(folderNumber)}
              AND d.IsArchived = 0
            ORDER BY d.DocumentDate DESC, d.DateSequence DESC, d.RecordID DESC, d.Subject
            OPTION (FORCE ORDER);
            """);
    }

    /// <summary>
    /// Lists unarchived documents whose action date falls from today through 30 days ahead, both
    /// ends inclusive. It uses the server's clock, with the time part removed by CAST. Soonest
    /// action date comes first.
    /// </summary>
    public DataTable GetUpcomingActionDocuments()
    {
        return QueryDocuments($"""
            SET NOCOUNT ON;
            {SelectDocumentColumns()}
            {DocumentFromClause()}
            WHERE d.IsArchived = 0
              AND d.ActionRequiredDate IS NOT NULL
              AND d.ActionRequiredDate >= CAST(GETDATE() AS date)
              AND d.ActionRequiredDate <= DATEADD(day, 30, CAST(GETDATE() AS date))
            ORDER BY d.ActionRequiredDate ASC, d.DocumentDate DESC, d.RecordID DESC
            OPTION (FORCE ORDER);
            """);
    }

    /// <summary>
    /// Returns the narrower 12-column archive shape through QueryArchiveCandidates. Without
    /// includeActive, only archived rows are returned. The limit is clamped to 50 to 5000. Archived
    /// rows come first, then the most recently archived.
    /// </summary>
    public DataTable GetArchiveLabelCandidates(string searchText, bool includeActive, int maxResults = 1000)
    {
        int safeMaxResults = Math.Clamp(maxResults, 50, 5000);
        // The always-true predicate keeps "WHERE ... AND ..." valid when no status filter is
        // wanted.
        string statusPredicate = includeActive ? "1 = 1" : "d.IsArchived = 1";
        // Blank search text adds nothing. Otherwise the trimmed text is matched as a substring
        // against six fields, including the archive number as text.
        string searchPredicate = string.IsNullOrWhiteSpace(searchText)
            ? string.Empty
            : $"""
            AND (
                CONVERT(varchar(20), d.RecordID) LIKE {SqlLikeText(searchText.Trim())}
                OR d.CategoryCode LIKE {SqlLikeText(searchText.Trim())}
                OR d.FolderNumber LIKE {SqlLikeText(searchText.Trim())}
                OR ISNULL(f.FolderName, '') LIKE {SqlLikeText(searchText.Trim())}
                OR d.Subject LIKE {SqlLikeText(searchText.Trim())}
                OR ISNULL(CONVERT(varchar(20), d.ArchiveRecordID), '') LIKE {SqlLikeText(searchText.Trim())}
            )
            """;

        // Columns are unnamed because only their positions matter. They must stay in the order
        // QueryArchiveCandidates reads them, with dates in style 23 (yyyy-mm-dd) for ToDate. Tab,
        // CR and LF become markers because RunQuery trims trailing whitespace, which would
        // otherwise strip a trailing newline from Subject or ArchiveReason.
        return QueryArchiveCandidates($"""
            SELECT TOP ({safeMaxResults})
                d.RecordID,
                d.CategoryCode,
                d.FolderNumber,
                ISNULL(f.FolderName, ''),
                CONVERT(varchar(10), d.DocumentDate, 23),
                REPLACE(REPLACE(REPLACE(d.Subject, CHAR(9), '<TAB>'), CHAR(13), '<CR>'), CHAR(10), '<LF>'),
                CAST(d.IsArchived AS int),
                ISNULL(CONVERT(varchar(10), d.ArchivedDate, 23), ''),
                ISNULL(CONVERT(varchar(20), d.ArchiveRecordID), ''),
                REPLACE(REPLACE(REPLACE(ISNULL(d.ArchiveReason, ''), CHAR(9), '<TAB>'), CHAR(13), '<CR>'), CHAR(10), '<LF>'),
                CONVERT(varchar(10), d.RecordedDate, 23),
                CONVERT(varchar(10), d.DateSequence, 23)
            FROM dbo.tblDocuments d
            LEFT JOIN dbo.Categories cat ON cat.CategoryCode = d.CategoryCode
            LEFT JOIN dbo.Folders f ON f.CategoryID = cat.CategoryID AND f.FolderNumber = d.FolderNumber
            WHERE {statusPredicate}
            {searchPredicate}
            ORDER BY d.IsArchived DESC, d.ArchivedDate DESC, d.DocumentDate DESC, d.RecordID DESC
            OPTION (FORCE ORDER);
            """);
    }

    /// <summary>
    /// Lists every document stamped with one archive number, archived or not, with no row limit.
    /// The result is sorted by category, folder, date and record number. The numeric argument is
    /// interpolated directly, so no quoting is needed.
    /// </summary>
    public DataTable GetArchiveGroupDocuments(long archiveRecordID)
    {
        return QueryArchiveCandidates($"""
            SELECT
                d.RecordID,
                d.CategoryCode,
                d.FolderNumber,
                ISNULL(f.FolderName, ''),
                CONVERT(varchar(10), d.DocumentDate, 23),
                REPLACE(REPLACE(REPLACE(d.Subject, CHAR(9), '<TAB>'), CHAR(13), '<CR>'), CHAR(10), '<LF>'),
                CAST(d.IsArchived AS int),
                ISNULL(CONVERT(varchar(10), d.ArchivedDate, 23), ''),
                ISNULL(CONVERT(varchar(20), d.ArchiveRecordID), ''),
                REPLACE(REPLACE(REPLACE(ISNULL(d.ArchiveReason, ''), CHAR(9), '<TAB>'), CHAR(13), '<CR>'), CHAR(10), '<LF>'),
                CONVERT(varchar(10), d.RecordedDate, 23),
                CONVERT(varchar(10), d.DateSequence, 23)
            FROM dbo.tblDocuments d
            LEFT JOIN dbo.Categories cat ON cat.CategoryCode = d.CategoryCode
            LEFT JOIN dbo.Folders f ON f.CategoryID = cat.CategoryID AND f.FolderNumber = d.FolderNumber
            WHERE d.ArchiveRecordID = {archiveRecordID}
            ORDER BY d.CategoryCode, d.FolderNumber, d.DocumentDate, d.RecordID
            OPTION (FORCE ORDER);
            """);
    }

    /// <summary>
    /// Reads columns by name, so the row must come from the full table that CreateDocumentTable
    /// defines. The archive-candidate table lacks columns such as CollectionCode, and indexing
    /// those throws. Only ArchiveRecordID is checked for existence. DBNull flags read as false, and
    /// DBNull Pages, RetentionYears and dates read as null. The three required dates are cast
    /// directly and throw if DBNull.
    /// </summary>
    public DocumentLogRecord CreateRecordFromRow(DataRow row)
    {
        return new DocumentLogRecord
        {
            RecordID = Convert.ToInt64(row["RecordID"], CultureInfo.InvariantCulture),
            CategoryCode = Convert.ToString(row["CategoryCode"], CultureInfo.InvariantCulture) ?? string.Empty,
            CollectionCode = Convert.ToString(row["CollectionCode"], CultureInfo.InvariantCulture) ?? "GENERAL",
            CollectionName = Convert.ToString(row["CollectionName"], CultureInfo.InvariantCulture) ?? "General Archive",
            FolderNumber = Convert.ToString(row["FolderNumber"], CultureInfo.InvariantCulture) ?? string.Empty,
            DocumentTypeCode = Convert.ToString(row["DocumentTypeCode"], CultureInfo.InvariantCulture) ?? string.Empty,
            MediaTypeCode = Convert.ToString(row["MediaTypeCode"], CultureInfo.InvariantCulture) ?? "PAPER",
            MediaTypeName = Convert.ToString(row["MediaTypeName"], CultureInfo.InvariantCulture) ?? "Paper",
            IsElectronicMedia = row["IsElectronicMedia"] != DBNull.Value
                && Convert.ToBoolean(row["IsElectronicMedia"], CultureInfo.InvariantCulture),
            FileStorageMode = Convert.ToString(row["FileStorageMode"], CultureInfo.InvariantCulture) ?? string.Empty,
            StoredFilePath = Convert.ToString(row["StoredFilePath"], CultureInfo.InvariantCulture) ?? string.Empty,
            OriginalFileName = Convert.ToString(row["OriginalFileName"], CultureInfo.InvariantCulture) ?? string.Empty,
            DocumentDate = (DateTime)row["DocumentDate"],
            RecordedDate = (DateTime)row["RecordedDate"],
            DateSequence = (DateTime)row["DateSequence"],
            Pages = row["Pages"] == DBNull.Value
                ? null
                : Convert.ToInt32(row["Pages"], CultureInfo.InvariantCulture),
            OriginatingEntity = Convert.ToString(row["OriginatingEntity"], CultureInfo.InvariantCulture) ?? string.Empty,
            Subject = Convert.ToString(row["Subject"], CultureInfo.InvariantCulture) ?? string.Empty,
            Notes = Convert.ToString(row["Notes"], CultureInfo.InvariantCulture) ?? string.Empty,
            ActionRequiredDate = row["ActionRequiredDate"] == DBNull.Value
                ? null
                : (DateTime)row["ActionRequiredDate"],
            Action = Convert.ToString(row["Action"], CultureInfo.InvariantCulture) ?? string.Empty,
            RetentionYears = row["RetentionYears"] == DBNull.Value
                ? null
                : Convert.ToInt32(row["RetentionYears"], CultureInfo.InvariantCulture),
            RetainPermanently = row["RetainPermanently"] != DBNull.Value
                && Convert.ToBoolean(row["RetainPermanently"], CultureInfo.InvariantCulture),
            IsArchived = row["IsArchived"] != DBNull.Value
                && Convert.ToBoolean(row["IsArchived"], CultureInfo.InvariantCulture),
            ArchivedDate = row["ArchivedDate"] == DBNull.Value
                ? null
                : (DateTime)row["ArchivedDate"],
            ArchiveRecordID = !row.Table.Columns.Contains("ArchiveRecordID") || row["ArchiveRecordID"] == DBNull.Value
                ? null
                : Convert.ToInt64(row["ArchiveRecordID"], CultureInfo.InvariantCulture),
            ArchiveReason = Convert.ToString(row["ArchiveReason"], CultureInfo.InvariantCulture) ?? string.Empty
        };
    }

    /// <summary>
    /// Allocates the next document number without inserting a document. The caller passes it to
    /// SaveDocument, so a number that is never saved leaves a gap. The batch creates the counter
    /// table if absent and seeds it from MAX(RecordID). It then increments the counter under
    /// UPDLOCK, HOLDLOCK, first raising it to MAX(RecordID) if rows were inserted past it. For
    /// example, counter 120 with max 150 yields 151, and counter 160 with max 150 yields 161.
    /// </summary>
    public long GetNextRecordID()
    {
        var rows = RunQuery("""
            SET NOCOUNT ON;
            SET XACT_ABORT ON;

            IF OBJECT_ID('dbo.TrovaloNumberCounters', 'U') IS NULL
            BEGIN
                CREATE TABLE dbo.TrovaloNumberCounters
                (
                    CounterName varchar(50) NOT NULL CONSTRAINT PK_TrovaloNumberCounters PRIMARY KEY,
                    LastNumber bigint NOT NULL
                );
            END;

            IF NOT EXISTS (SELECT 1 FROM dbo.TrovaloNumberCounters WHERE CounterName = 'DocumentRecordID')
            BEGIN
                INSERT INTO dbo.TrovaloNumberCounters(CounterName, LastNumber)
                SELECT 'DocumentRecordID', ISNULL(MAX(RecordID), 0) FROM dbo.tblDocuments;
            END;

            DECLARE @Allocated table (RecordID bigint);
            UPDATE dbo.TrovaloNumberCounters WITH (UPDLOCK, HOLDLOCK)
            SET LastNumber =
                CASE
                    WHEN LastNumber < (SELECT ISNULL(MAX(RecordID), 0) FROM dbo.tblDocuments)
                        THEN (SELECT ISNULL(MAX(RecordID), 0) FROM dbo.tblDocuments)
                    ELSE LastNumber
                END + 1
            OUTPUT inserted.LastNumber INTO @Allocated
            WHERE CounterName = 'DocumentRecordID';

            SELECT RecordID FROM @Allocated;
            """);

        // Falls back to "1" if the batch returned no row. ToLong then parses the first field.
        string[] fields = rows.FirstOrDefault() ?? ["1"];
        return ToLong(fields[0]);
    }

    /// <summary>
    /// Only active types are returned, ordered by name then code. Rows with fewer than two fields
    /// are skipped.
    /// </summary>
    public DataTable GetDocumentTypes()
    {
        DataTable table = new();
        table.Columns.Add("DocumentTypeCode", typeof(string));
        table.Columns.Add("DocumentTypeName", typeof(string));

        foreach (string[] fields in RunQuery("""
            SET NOCOUNT ON;
            SELECT DocumentTypeCode, DocumentTypeName
            FROM dbo.DocumentTypes
            WHERE IsActive = 1
            ORDER BY DocumentTypeName, DocumentTypeCode;
            """))
        {
            if (fields.Length >= 2)
            {
                table.Rows.Add(fields[0], fields[1]);
            }
        }

        return table;
    }

    /// <summary>
    /// Upserts by normalized code: an existing code gets the new name and is marked active again. A
    /// code that normalizes to empty, or a blank name, returns without error. For example, "12"
    /// normalizes to "" and nothing is saved.
    /// </summary>
    public void SaveDocumentType(string code, string name)
    {
        string normalizedCode = NormalizeDocumentTypeCode(code);
        if (string.IsNullOrWhiteSpace(normalizedCode) || string.IsNullOrWhiteSpace(name))
        {
            return;
        }

        RunNonQuery($"""
            MERGE dbo.DocumentTypes AS target
            USING (SELECT {SqlText(normalizedCode)} AS DocumentTypeCode, {SqlText(name.Trim())} AS DocumentTypeName) AS source
                ON target.DocumentTypeCode = source.DocumentTypeCode
            WHEN MATCHED THEN
                UPDATE SET DocumentTypeName = source.DocumentTypeName,
                           IsActive = 1
            WHEN NOT MATCHED BY TARGET THEN
                INSERT (DocumentTypeCode, DocumentTypeName, IsActive)
                VALUES (source.DocumentTypeCode, source.DocumentTypeName, 1);
            """);
    }

    /// <summary>
    /// Distinct, non-blank originating entities for a pick list, sorted by the database collation.
    /// Whitespace-only values are filtered in SQL and again in C#.
    /// </summary>
    public List<string> GetOriginatingEntities()
    {
        return RunQuery("""
            SET NOCOUNT ON;
            SELECT DISTINCT OriginatingEntity
            FROM dbo.tblDocuments
            WHERE OriginatingEntity IS NOT NULL
              AND LTRIM(RTRIM(OriginatingEntity)) <> ''
            ORDER BY OriginatingEntity;
            """)
            .Where(fields => fields.Length > 0 && !string.IsNullOrWhiteSpace(fields[0]))
            .Select(fields => fields[0]!)
            .ToList();
    }

    /// <summary>
    /// With no original, inserts the record under its own RecordID. Otherwise updates the row
    /// matching the original's six-part key, so any key part, RecordID included, can change. Blank
    /// optional text is stored as NULL. CategoryCode, FolderNumber and Subject are always stored as
    /// trimmed text. Zero or negative Pages and RetentionYears are stored as NULL. Neither
    /// statement writes the archive columns, so saving never changes archive state.
    /// </summary>
    public void SaveDocument(DocumentLogRecord record, DocumentLogRecord? originalRecord)
    {
        string sql = originalRecord is null
            ? $"""
            INSERT INTO dbo.tblDocuments
            (
                RecordID,
                CategoryCode,
                FolderNumber,
                DocumentTypeCode,
                MediaTypeCode,
                FileStorageMode,
                StoredFilePath,
                OriginalFileName,
                DocumentDate,
                RecordedDate,
                DateSequence,
                Pages,
                OriginatingEntity,
                Subject,
                Notes,
                ActionRequiredDate,
                [Action],
                RetentionYears,
                RetainPermanently
            )
            VALUES
            (
                {record.RecordID},
                {SqlText(record.CategoryCode)},
                {SqlText(record.FolderNumber)},
                {SqlNullableText(record.DocumentTypeCode)},
                {SqlNullableText(record.MediaTypeCode)},
                {SqlNullableText(record.FileStorageMode)},
                {SqlNullableText(record.StoredFilePath)},
                {SqlNullableText(record.OriginalFileName)},
                {SqlDate(record.DocumentDate)},
                {SqlDate(record.RecordedDate)},
                {SqlDate(record.DateSequence)},
                {SqlNullableInt(record.Pages)},
                {SqlNullableText(record.OriginatingEntity)},
                {SqlText(record.Subject)},
                {SqlNullableText(record.Notes)},
                {SqlNullableDate(record.ActionRequiredDate)},
                {SqlNullableText(record.Action)},
                {SqlNullableInt(record.RetentionYears)},
                {(record.RetainPermanently ? 1 : 0)}
            );
            """
            : $"""
            UPDATE dbo.tblDocuments
            SET RecordID = {record.RecordID},
                CategoryCode = {SqlText(record.CategoryCode)},
                FolderNumber = {SqlText(record.FolderNumber)},
                DocumentTypeCode = {SqlNullableText(record.DocumentTypeCode)},
                MediaTypeCode = {SqlNullableText(record.MediaTypeCode)},
                FileStorageMode = {SqlNullableText(record.FileStorageMode)},
                StoredFilePath = {SqlNullableText(record.StoredFilePath)},
                OriginalFileName = {SqlNullableText(record.OriginalFileName)},
                DocumentDate = {SqlDate(record.DocumentDate)},
                RecordedDate = {SqlDate(record.RecordedDate)},
                DateSequence = {SqlDate(record.DateSequence)},
                Pages = {SqlNullableInt(record.Pages)},
                OriginatingEntity = {SqlNullableText(record.OriginatingEntity)},
                Subject = {SqlText(record.Subject)},
                Notes = {SqlNullableText(record.Notes)},
                ActionRequiredDate = {SqlNullableDate(record.ActionRequiredDate)},
                [Action] = {SqlNullableText(record.Action)},
                RetentionYears = {SqlNullableInt(record.RetentionYears)},
                RetainPermanently = {(record.RetainPermanently ? 1 : 0)}
            WHERE {BuildDocumentKeyPredicate(originalRecord)};
            """;

        // The affected-row count is discarded, so an update whose key no longer matches changes
        // nothing and raises no error.
        RunNonQuery(sql);
    }

    /// <summary>
    /// Archives one document as its own group dated with the local machine's today. The new group
    /// number is not returned.
    /// </summary>
    public void ArchiveDocument(DocumentLogRecord record, string reason)
    {
        AssignArchiveGroup([record], DateTime.Today, reason);
    }

    /// <summary>
    /// Archives the given documents together under one newly allocated archive number, dated
    /// archiveDate, and returns that number. An empty list throws. The counter table must already
    /// exist, and only GetNextRecordID's batch creates it. The first group gets number 1, because a
    /// missing counter row starts at 0. Already-archived documents are moved into the new group.
    /// </summary>
    public long AssignArchiveGroup(IReadOnlyList<DocumentLogRecord> records, DateTime archiveDate, string reason)
    {
        if (records.Count == 0)
        {
            throw new ArgumentException("Select at least one document.", nameof(records));
        }

        // Builds one VALUES row per record from its six key parts, joined by comma and newline.
        // For example: (42, N'HR', N'07', 'yyyy-MM-dd', 'yyyy-MM-dd', 'yyyy-MM-dd').
        string values = string.Join($",{Environment.NewLine}", records.Select(record =>
            $"({record.RecordID}, {SqlText(record.CategoryCode)}, {SqlText(record.FolderNumber)}, {SqlDate(record.DocumentDate)}, {SqlDate(record.RecordedDate)}, {SqlDate(record.DateSequence)})"));
        // Runs through RunQuery to read the number back, so the batch sets its own options and
        // transaction. UPDLOCK, HOLDLOCK on the existence check stops two batches from both
        // inserting the counter row. Allocation and stamping commit together. Records whose key no
        // longer matches are skipped, but the number is still used.
        var rows = RunQuery($"""
            SET NOCOUNT ON;
            SET XACT_ABORT ON;
            BEGIN TRANSACTION;

            IF NOT EXISTS (SELECT 1 FROM dbo.TrovaloNumberCounters WITH (UPDLOCK, HOLDLOCK) WHERE CounterName = 'ArchiveRecordID')
                INSERT INTO dbo.TrovaloNumberCounters(CounterName, LastNumber) VALUES ('ArchiveRecordID', 0);

            DECLARE @Allocated table (ArchiveRecordID bigint);
            UPDATE dbo.TrovaloNumberCounters WITH (UPDLOCK, HOLDLOCK)
            SET LastNumber = LastNumber + 1
            OUTPUT inserted.LastNumber INTO @Allocated
            WHERE CounterName = 'ArchiveRecordID';

            DECLARE @ArchiveRecordID bigint = (SELECT ArchiveRecordID FROM @Allocated);

            UPDATE d
            SET IsArchived = 1,
                ArchivedDate = {SqlDate(archiveDate)},
                ArchiveRecordID = @ArchiveRecordID,
                ArchiveReason = {SqlNullableText(reason)}
            FROM dbo.tblDocuments d
            INNER JOIN (VALUES
                {values}
            ) selected(RecordID, CategoryCode, FolderNumber, DocumentDate, RecordedDate, DateSequence)
                ON selected.RecordID = d.RecordID
               AND selected.CategoryCode = d.CategoryCode
               AND selected.FolderNumber = d.FolderNumber
               AND selected.DocumentDate = d.DocumentDate
               AND selected.RecordedDate = d.RecordedDate
               AND selected.DateSequence = d.DateSequence;

            SELECT @ArchiveRecordID;
            COMMIT TRANSACTION;
            """);

        // Single throws unless exactly one row came back.
        return ToLong(rows.Single()[0]);
    }

    /// <summary>
    /// Clears all four archive fields for the one document matching the key. Other members of its
    /// archive group keep their group number.
    /// </summary>
    public void RestoreDocument(DocumentLogRecord record)
    {
        RunNonQuery($"""
            UPDATE dbo.tblDocuments
            SET IsArchived = 0,
                ArchivedDate = NULL,
                ArchiveRecordID = NULL,
                ArchiveReason = NULL
            WHERE {BuildDocumentKeyPredicate(record)};
            """);
    }

    /// <summary>
    /// Produces 32 columns in a fixed order. AddDocumentRow reads them by index and
    /// CreateDocumentTable mirrors them, so moving, adding or removing one means changing those two
    /// methods and the 32 check in QueryDocuments. NULLs become '' so the nullable parsers return
    /// null. Flags are cast to int, giving "1" or "0" instead of "True" or "False". RetentionUntil
    /// is DocumentDate plus the years unless retention is permanent. The description reads
    /// "Lifetime", "Not set", "1 year" or, for 7, "7 years".
    /// </summary>
    private static string SelectDocumentColumns(int? maxResults = null)
    {
        // An invariant-culture TOP clause when a limit is given. Otherwise no TOP, and every
        // matching row is returned.
        string topClause = maxResults is null
            ? string.Empty
            : $" TOP ({maxResults.Value.ToString(CultureInfo.InvariantCulture)})";

        return $"""
            SELECT{topClause}
                d.RecordID,
                d.CategoryCode,
                d.FolderNumber,
                REPLACE(REPLACE(REPLACE(ISNULL(f.FolderName, ''), CHAR(9), '<TAB>'), CHAR(13), '<CR>'), CHAR(10), '<LF>'),
                ISNULL(d.DocumentTypeCode, ''),
                CONVERT(varchar(10), d.DocumentDate, 23),
                CONVERT(varchar(10), d.RecordedDate, 23),
                CONVERT(varchar(10), d.DateSequence, 23),
                ISNULL(CONVERT(varchar(20), d.Pages), ''),
                REPLACE(REPLACE(REPLACE(ISNULL(d.OriginatingEntity, ''), CHAR(9), '<TAB>'), CHAR(13), '<CR>'), CHAR(10), '<LF>'),
                REPLACE(REPLACE(REPLACE(d.Subject, CHAR(9), '<TAB>'), CHAR(13), '<CR>'), CHAR(10), '<LF>'),
                REPLACE(REPLACE(REPLACE(ISNULL(d.Notes, ''), CHAR(9), '<TAB>'), CHAR(13), '<CR>'), CHAR(10), '<LF>'),
                ISNULL(CONVERT(varchar(10), d.ActionRequiredDate, 23), ''),
                REPLACE(REPLACE(REPLACE(ISNULL(d.[Action], ''), CHAR(9), '<TAB>'), CHAR(13), '<CR>'), CHAR(10), '<LF>'),
                CAST(d.IsArchived AS int),
                ISNULL(CONVERT(varchar(10), d.ArchivedDate, 23), ''),
                REPLACE(REPLACE(REPLACE(ISNULL(d.ArchiveReason, ''), CHAR(9), '<TAB>'), CHAR(13), '<CR>'), CHAR(10), '<LF>'),
                ISNULL(co.CirculationStatus, ''),
                REPLACE(REPLACE(REPLACE(ISNULL(co.CheckedOutTo, ''), CHAR(9), '<TAB>'), CHAR(13), '<CR>'), CHAR(10), '<LF>'),
                ISNULL(d.MediaTypeCode, 'PAPER'),
                ISNULL(mt.MediaTypeName, 'Paper'),
                CAST(ISNULL(mt.IsElectronic, 0) AS int),
                ISNULL(d.FileStorageMode, ''),
                REPLACE(REPLACE(REPLACE(ISNULL(d.StoredFilePath, ''), CHAR(9), '<TAB>'), CHAR(13), '<CR>'), CHAR(10), '<LF>'),
                REPLACE(REPLACE(REPLACE(ISNULL(d.OriginalFileName, ''), CHAR(9), '<TAB>'), CHAR(13), '<CR>'), CHAR(10), '<LF>'),
                ISNULL(coll.CollectionCode, 'GENERAL'),
                ISNULL(coll.CollectionName, 'General Archive'),
                ISNULL(CONVERT(varchar(10), d.RetentionYears), ''),
                CAST(ISNULL(d.RetainPermanently, 0) AS int),
                ISNULL(CONVERT(varchar(10), CASE
                    WHEN ISNULL(d.RetainPermanently, 0) = 0 AND d.RetentionYears IS NOT NULL
                        THEN DATEADD(year, d.RetentionYears, d.DocumentDate)
                    ELSE NULL
                END, 23), ''),
                CASE
                    WHEN ISNULL(d.RetainPermanently, 0) = 1 THEN 'Lifetime'
                    WHEN d.RetentionYears IS NULL THEN 'Not set'
                    WHEN d.RetentionYears = 1 THEN '1 year'
                    ELSE CONVERT(varchar(10), d.RetentionYears) + ' years'
                END,
                ISNULL(CONVERT(varchar(20), d.ArchiveRecordID), '')
            """;
    }

    /// <summary>
    /// Defines the aliases d, cat, f, coll, mt and co that the select list and search clause refer
    /// to. LEFT JOINs keep documents that have no category, folder, collection or media row. OUTER
    /// APPLY picks at most one open checkout for the document's folder, not the document itself.
    /// The order is: checkouts with a due date first, earliest due date, latest checkout, then
    /// highest id. A passed due date reports "Overdue" whatever the stored status.
    /// </summary>
    private static string DocumentFromClause()
    {
        return """
            FROM dbo.tblDocuments d
            LEFT JOIN dbo.Categories cat
                ON cat.CategoryCode = d.CategoryCode
            LEFT JOIN dbo.Folders f
                ON f.CategoryID = cat.CategoryID
               AND f.FolderNumber = d.FolderNumber
            LEFT JOIN dbo.Collections coll
                ON coll.CollectionID = cat.CollectionID
            LEFT JOIN dbo.MediaTypes mt
                ON mt.MediaTypeCode = d.MediaTypeCode
            OUTER APPLY
            (
                SELECT TOP 1
                    CASE
                        WHEN c.DueBackDate IS NOT NULL AND c.DueBackDate < CAST(GETDATE() AS date) THEN 'Overdue'
                        ELSE c.Status
                    END AS CirculationStatus,
                    c.CheckedOutTo
                FROM dbo.tblFileCirculation c
                WHERE c.CategoryCode = d.CategoryCode
                  AND c.FolderNumber = d.FolderNumber
                  AND c.ReturnedDate IS NULL
                  AND c.Status IN ('Checked Out', 'Overdue')
                ORDER BY
                    CASE WHEN c.DueBackDate IS NULL THEN 1 ELSE 0 END,
                    c.DueBackDate ASC,
                    c.CheckedOutDate DESC,
                    c.CirculationID DESC
            ) co
            """;
    }

    /// <summary>
    /// Creates the circulation table if missing, adds CheckedOutToEmployeeID to a table that lacks
    /// it, and creates an index for the OUTER APPLY lookup. The index key matches that lookup's
    /// filters, and INCLUDE covers its sort and output columns. The flag is set only after the
    /// batch succeeds.
    /// </summary>
    private static void EnsureCirculationTableForSearches()
    {
        lock (EnsureLock)
        {
            if (circulationTableEnsured)
            {
                return;
            }
        }

        RunNonQuery("""
            IF OBJECT_ID('dbo.tblFileCirculation', 'U') IS NULL
            BEGIN
                CREATE TABLE dbo.tblFileCirculation
                (
                    CirculationID bigint IDENTITY(1,1) NOT NULL CONSTRAINT PK_tblFileCirculation PRIMARY KEY,
                    RecordID bigint NULL,
                    CategoryCode varchar(10) NOT NULL,
                    FolderNumber varchar(10) NOT NULL,
                    Subject nvarchar(250) NULL,
                    CheckedOutToEmployeeID int NULL,
                    CheckedOutTo nvarchar(150) NOT NULL,
                    CheckedOutBy nvarchar(150) NOT NULL,
                    CheckedOutDate date NOT NULL,
                    DueBackDate date NULL,
                    Purpose nvarchar(max) NULL,
                    CheckedInBy nvarchar(150) NULL,
                    ReturnedDate date NULL,
                    ReturnNotes nvarchar(max) NULL,
                    Status varchar(20) NOT NULL CONSTRAINT DF_tblFileCirculation_Status DEFAULT ('Checked Out'),
                    CreatedDate datetime2 NOT NULL CONSTRAINT DF_tblFileCirculation_CreatedDate DEFAULT (SYSDATETIME()),
                    ModifiedDate datetime2 NULL
                );
            END;

            IF COL_LENGTH('dbo.tblFileCirculation', 'CheckedOutToEmployeeID') IS NULL
                ALTER TABLE dbo.tblFileCirculation ADD CheckedOutToEmployeeID int NULL;

            IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE object_id = OBJECT_ID('dbo.tblFileCirculation') AND name = 'IX_tblFileCirculation_CurrentFolder')
                CREATE INDEX IX_tblFileCirculation_CurrentFolder
                    ON dbo.tblFileCirculation(CategoryCode, FolderNumber, ReturnedDate, Status)
                    INCLUDE (DueBackDate, CheckedOutDate, CirculationID, CheckedOutTo);
            """);

        lock (EnsureLock)
        {
            circulationTableEnsured = true;
        }
    }

    private static DataTable QueryDocuments(string sql)
    {
        DataTable table = CreateDocumentTable();

        foreach (string[] fields in RunQuery(sql))
        {
            // Rows shorter than the 32-column shape are skipped rather than raising an error.
            if (fields.Length < 32)
            {
                continue;
            }

            AddDocumentRow(table, fields);
        }

        return table;
    }

    /// <summary>
    /// Builds the 12-column archive shape by position. Empty nullable values become null, which the
    /// table stores as DBNull. A "1" in field 6 marks the row as archived.
    /// </summary>
    private static DataTable QueryArchiveCandidates(string sql)
    {
        DataTable table = new();
        table.Columns.Add("RecordID", typeof(long));
        table.Columns.Add("CategoryCode", typeof(string));
        table.Columns.Add("FolderNumber", typeof(string));
        table.Columns.Add("FolderName", typeof(string));
        table.Columns.Add("DocumentDate", typeof(DateTime));
        table.Columns.Add("Subject", typeof(string));
        table.Columns.Add("IsArchived", typeof(bool));
        table.Columns.Add("ArchivedDate", typeof(DateTime));
        table.Columns.Add("ArchiveRecordID", typeof(long));
        table.Columns.Add("ArchiveReason", typeof(string));
        table.Columns.Add("RecordedDate", typeof(DateTime));
        table.Columns.Add("DateSequence", typeof(DateTime));

        foreach (string[] fields in RunQuery(sql))
        {
            if (fields.Length < 12)
            {
                continue;
            }

            table.Rows.Add(
                ToLong(fields[0]),
                fields[1],
                fields[2],
                DecodeSqlCmdText(fields[3]),
                ToDate(fields[4]),
                DecodeSqlCmdText(fields[5]),
                fields[6].Trim() == "1",
                ToNullableDate(fields[7]),
                ToNullableLong(fields[8]),
                DecodeSqlCmdText(fields[9]),
                ToDate(fields[10]),
                ToDate(fields[11]));
        }

        return table;
    }

    /// <summary>
    /// Column order must match the positional Rows.Add in AddDocumentRow. The same empty table
    /// serves as the result when a query is skipped.
    /// </summary>
    private static DataTable CreateDocumentTable()
    {
        return new DataTable
        {
            Columns =
            {
                { "RecordID", typeof(long) },
                { "CategoryCode", typeof(string) },
                { "FolderNumber", typeof(string) },
                { "FolderName", typeof(string) },
                { "DocumentTypeCode", typeof(string) },
                { "DocumentDate", typeof(DateTime) },
                { "RecordedDate", typeof(DateTime) },
                { "DateSequence", typeof(DateTime) },
                { "Pages", typeof(int) },
                { "OriginatingEntity", typeof(string) },
                { "Subject", typeof(string) },
                { "Notes", typeof(string) },
                { "ActionRequiredDate", typeof(DateTime) },
                { "Action", typeof(string) },
                { "IsArchived", typeof(bool) },
                { "ArchivedDate", typeof(DateTime) },
                { "ArchiveReason", typeof(string) },
                { "CirculationStatus", typeof(string) },
                { "CheckedOutTo", typeof(string) },
                { "MediaTypeCode", typeof(string) },
                { "MediaTypeName", typeof(string) },
                { "IsElectronicMedia", typeof(bool) },
                { "FileStorageMode", typeof(string) },
                { "StoredFilePath", typeof(string) },
                { "OriginalFileName", typeof(string) },
                { "CollectionCode", typeof(string) },
                { "CollectionName", typeof(string) },
                { "RetentionYears", typeof(int) },
                { "RetainPermanently", typeof(bool) },
                { "RetentionUntil", typeof(DateTime) },
                { "RetentionDescription", typeof(string) },
                { "ArchiveRecordID", typeof(long) }
            }
        };
    }

    /// <summary>
    /// Matches the search text as a substring against nearly every column the document queries
    /// return, so it needs DocumentFromClause's aliases. Dates match in both 101 (mm/dd/yyyy) and
    /// 23 (yyyy-mm-dd) styles. Archive state matches the labels "Yes", "No", "Archived" and
    /// "Active". A NULL column fails only its own LIKE, not the whole OR.
    /// </summary>
    private static string BuildSearchWhereClause(string searchText, bool includeArchived)
    {
        // The always-true predicate keeps the clause valid when archived rows are included.
        string statusPredicate = includeArchived ? "1 = 1" : "d.IsArchived = 0";

        if (string.IsNullOrWhiteSpace(searchText))
        {
            return $"WHERE {statusPredicate}";
        }

        // The LIKE pattern is escaped once and reused in every comparison.
        string like = SqlLikeText(searchText.Trim());

        return $"""
            WHERE
                {statusPredicate}
                AND
                (
                    CONVERT(varchar(30), d.RecordID) LIKE {like}
                    OR d.CategoryCode LIKE {like}
                    OR d.FolderNumber LIKE {like}
                    OR f.FolderName LIKE {like}
                    OR d.DocumentTypeCode LIKE {like}
                    OR CONVERT(varchar(10), d.DocumentDate, 101) LIKE {like}
                    OR CONVERT(varchar(10), d.DocumentDate, 23) LIKE {like}
                    OR CONVERT(varchar(10), d.RecordedDate, 101) LIKE {like}
                    OR CONVERT(varchar(10), d.RecordedDate, 23) LIKE {like}
                    OR CONVERT(varchar(10), d.DateSequence, 23) LIKE {like}
                    OR SUBSTRING(CONVERT(char(10), d.DateSequence, 23), 3, 8) LIKE {like}
                    OR ISNULL(CONVERT(varchar(20), d.Pages), '') LIKE {like}
                    OR d.OriginatingEntity LIKE {like}
                    OR d.Subject LIKE {like}
                    OR d.Notes LIKE {like}
                    OR ISNULL(CONVERT(varchar(10), d.ActionRequiredDate, 101), '') LIKE {like}
                    OR ISNULL(CONVERT(varchar(10), d.ActionRequiredDate, 23), '') LIKE {like}
                    OR d.[Action] LIKE {like}
                    OR CASE WHEN d.IsArchived = 1 THEN 'Yes' ELSE 'No' END LIKE {like}
                    OR CASE WHEN d.IsArchived = 1 THEN 'Archived' ELSE 'Active' END LIKE {like}
                    OR ISNULL(CONVERT(varchar(10), d.ArchivedDate, 101), '') LIKE {like}
                    OR ISNULL(CONVERT(varchar(10), d.ArchivedDate, 23), '') LIKE {like}
                    OR d.ArchiveReason LIKE {like}
                    OR ISNULL(CONVERT(varchar(20), d.ArchiveRecordID), '') LIKE {like}
                    OR ISNULL(co.CirculationStatus, '') LIKE {like}
                    OR ISNULL(co.CheckedOutTo, '') LIKE {like}
                    OR ISNULL(d.MediaTypeCode, 'PAPER') LIKE {like}
                    OR ISNULL(mt.MediaTypeName, 'Paper') LIKE {like}
                    OR ISNULL(d.FileStorageMode, '') LIKE {like}
                    OR ISNULL(d.OriginalFileName, '') LIKE {like}
                    OR ISNULL(coll.CollectionCode, 'GENERAL') LIKE {like}
                    OR ISNULL(coll.CollectionName, 'General Archive') LIKE {like}
                    OR CASE
                        WHEN ISNULL(d.RetainPermanently, 0) = 1 THEN 'Lifetime'
                        WHEN d.RetentionYears IS NULL THEN 'Not set'
                        WHEN d.RetentionYears = 1 THEN '1 year'
                        ELSE CONVERT(varchar(10), d.RetentionYears) + ' years'
                    END LIKE {like}
                    OR ISNULL(CONVERT(varchar(10), CASE
                        WHEN ISNULL(d.RetainPermanently, 0) = 0 AND d.RetentionYears IS NOT NULL
                            THEN DATEADD(year, d.RetentionYears, d.DocumentDate)
                        ELSE NULL
                    END, 101), '') LIKE {like}
                )
            """;
    }

    /// <summary>
    /// Maps fields to columns by index. Fields 14, 21 and 28 are flags read as "1". Fields 8 and 27
    /// are nullable ints, and field 31 is a nullable long. Text that may have held tabs or line
    /// breaks is decoded from markers. Codes such as fields 1, 2 and 19 are stored as read.
    /// </summary>
    private static void AddDocumentRow(DataTable table, string[] fields)
    {
        table.Rows.Add(
            ToLong(fields[0]),
            fields[1],
            fields[2],
            DecodeSqlCmdText(fields[3]),
            fields[4],
            ToDate(fields[5]),
            ToDate(fields[6]),
            ToDate(fields[7]),
            ToNullableInt(fields[8]),
            DecodeSqlCmdText(fields[9]),
            DecodeSqlCmdText(fields[10]),
            DecodeSqlCmdText(fields[11]),
            ToNullableDate(fields[12]),
            DecodeSqlCmdText(fields[13]),
            fields[14].Trim() == "1",
            ToNullableDate(fields[15]),
            DecodeSqlCmdText(fields[16]),
            DecodeSqlCmdText(fields[17]),
            DecodeSqlCmdText(fields[18]),
            fields[19],
            DecodeSqlCmdText(fields[20]),
            fields[21].Trim() == "1",
            fields[22],
            DecodeSqlCmdText(fields[23]),
            DecodeSqlCmdText(fields[24]),
            fields[25],
            DecodeSqlCmdText(fields[26]),
            ToNullableInt(fields[27]),
            fields[28].Trim() == "1",
            ToNullableDate(fields[29]),
            fields[30],
            ToNullableLong(fields[31]));
    }

    /// <summary>
    /// Reverses the markers the select lists write for tab, CR and LF, restoring text that
    /// RunQuery's trailing trim would otherwise have damaged.
    /// </summary>
    private static string DecodeSqlCmdText(string value)
    {
        return value
            .Replace("<TAB>", "\t")
            .Replace("<CR>", "\r")
            .Replace("<LF>", "\n");
    }

    /// <summary>
    /// Opens a new connection for each call and disposes it on return, releasing it to the pool.
    /// The command timeout is 60 seconds.
    /// </summary>
    private static void RunNonQuery(string sql)
    {
        using var connection = CreateConnection();
        using var command = connection.CreateCommand();
        command.CommandText = SqlWritePreamble + Environment.NewLine + sql;
        command.CommandTimeout = 60;
        connection.Open();
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// Column names are unqualified because the predicate is used only in single-table UPDATE
    /// statements. Dates are written as yyyy-MM-dd, so any time part of the record's values is
    /// ignored in the match.
    /// </summary>
    private static string BuildDocumentKeyPredicate(DocumentLogRecord record)
    {
        return $"RecordID = {record.RecordID.ToString(CultureInfo.InvariantCulture)} AND CategoryCode = {SqlText(record.CategoryCode)} AND FolderNumber = {SqlText(record.FolderNumber)} AND DocumentDate = {SqlDate(record.DocumentDate)} AND RecordedDate = {SqlDate(record.RecordedDate)} AND DateSequence = {SqlDate(record.DateSequence)}";
    }

    /// <summary>
    /// Reads every row of the first result set into memory before the connection closes. DBNull
    /// becomes "", and other values become invariant strings with trailing whitespace trimmed.
    /// SequentialAccess requires reading columns in increasing order, which the inner loop does.
    /// </summary>
    private static List<string[]> RunQuery(string sql)
    {
        var rows = new List<string[]>();
        using var connection = CreateConnection();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        command.CommandTimeout = 60;
        connection.Open();

        using var reader = command.ExecuteReader(CommandBehavior.SequentialAccess);
        while (reader.Read())
        {
            var fields = new string[reader.FieldCount];
            for (int i = 0; i < reader.FieldCount; i++)
            {
                fields[i] = reader.IsDBNull(i)
                    ? string.Empty
                    : Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture)?.TrimEnd() ?? string.Empty;
            }

            rows.Add(fields);
        }

        return rows;
    }

    /// <summary>
    /// Builds the connection from AppDatabaseConfig's server and database names. It uses Windows
    /// integrated security, requires encryption with certificate validation, allows a 10-second
    /// connect timeout, and pools 1 to 50 connections. It is internal so other types in the
    /// assembly can reuse the same settings.
    /// </summary>
    internal static SqlConnection CreateConnection()
    {
        var builder = new SqlConnectionStringBuilder
        {
            DataSource = AppDatabaseConfig.ServerName,
            InitialCatalog = AppDatabaseConfig.DatabaseName,
            IntegratedSecurity = true,
            Encrypt = SqlConnectionEncryptOption.Mandatory,
            TrustServerCertificate = false,
            ApplicationName = "Trovalo",
            ConnectTimeout = 10,
            Pooling = true,
            MinPoolSize = 1,
            MaxPoolSize = 50
        };

        return new SqlConnection(builder.ConnectionString);
    }

    /// <summary>
    /// Keeps the first three letters after upper-casing. For example, " ab-c9d " becomes "ABC", and
    /// "x1" becomes "X".
    /// </summary>
    private static string NormalizeDocumentTypeCode(string code)
    {
        return new string(code.Trim().ToUpperInvariant().Where(char.IsLetter).Take(3).ToArray());
    }

    /// <summary>
    /// Builds a Unicode substring pattern. Quotes are doubled, and LIKE wildcards are wrapped in
    /// brackets. "[" is replaced first so the brackets added for "%" and "_" are not escaped again.
    /// For example, "50%_a" becomes N'%50[%][_]a%'.
    /// </summary>
    private static string SqlLikeText(string value)
    {
        string escaped = value
            .Replace("'", "''")
            .Replace("[", "[[]")
            .Replace("%", "[%]")
            .Replace("_", "[_]");

        return $"N'%{escaped}%'";
    }

    /// <summary>
    /// Trims the value, doubles single quotes and uses an N prefix, so O'Neil becomes N'O''Neil'.
    /// </summary>
    private static string SqlText(string value)
    {
        return "N'" + value.Trim().Replace("'", "''") + "'";
    }

    private static string SqlNullableText(string value)
    {
        // Empty or whitespace-only text is written as SQL NULL rather than an empty string.
        return string.IsNullOrWhiteSpace(value) ? "NULL" : SqlText(value);
    }

    /// <summary>
    /// Formats the date as a quoted yyyy-MM-dd literal, dropping the time part.
    /// </summary>
    private static string SqlDate(DateTime value)
    {
        return "'" + value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "'";
    }

    private static string SqlNullableDate(DateTime? value)
    {
        return value is null ? "NULL" : SqlDate(value.Value);
    }

    private static string SqlNullableInt(int? value)
    {
        // Zero and negative values are stored as NULL as well as null. For example, 0 pages
        // becomes NULL.
        return value is null || value.Value <= 0 ? "NULL" : value.Value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Throws on empty or non-numeric text, so it is used only for fields the queries always fill.
    /// </summary>
    private static long ToLong(string value)
    {
        return long.Parse(value.Trim(), CultureInfo.InvariantCulture);
    }

    private static long? ToNullableLong(string value)
    {
        // Empty text from a SQL NULL parses to null rather than throwing.
        return long.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out long parsed)
            ? parsed
            : null;
    }

    private static int? ToNullableInt(string value)
    {
        // Empty text from a SQL NULL parses to null rather than throwing.
        return int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsed)
            ? parsed
            : null;
    }

    private static DateTime ToDate(string value)
    {
        // Accepts only the exact yyyy-MM-dd form that style 23 conversions produce. Anything else,
        // including empty text, throws.
        return DateTime.ParseExact(value.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
    }

    private static DateTime? ToNullableDate(string value)
    {
        // Blank text, meaning the column was NULL, maps to null before ToDate is called.
        return string.IsNullOrWhiteSpace(value) ? null : ToDate(value);
    }
}
