/*
 * Chooses which SQL Server database the application uses and makes sure it exists with the
 * expected schema. Initialize reads a name from the command line or an environment variable,
 * checks it against a strict naming pattern, and stores it in static properties that the rest of
 * the class reads. It then runs the sqlcmd tool twice. The first run connects to master and
 * creates the database if it is absent. The second runs an idempotent script inside that database
 * to create or extend tables, indexes, seed rows and number counters. AddCurrentDatabaseArgument
 * passes a non-default name on to a child process.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace TalneFen
{
    internal static class AppDatabaseConfig
    {
        /// <summary>
        /// The dot means the local machine, so the default targets a local instance named
        /// SQLEXPRESS.
        /// </summary>
        private const string DefaultServerName = @".\SQLEXPRESS";
        private const string DefaultDatabaseName = "TrovaloData";

        /// <summary>
        /// Accepts 1 to 64 characters: a leading ASCII letter, then up to 63 letters, digits or
        /// underscores. For example "Archive_2" matches, while "2Archive", "My-Db" and a
        /// 65-character name are rejected.
        /// </summary>
        private static readonly Regex SafeSqlNamePattern = new("^[A-Za-z][A-Za-z0-9_]{0,63}$", RegexOptions.Compiled);

        /// <summary>
        /// The setter is private and nothing in this class assigns ServerName, so every sqlcmd call
        /// goes to the default server.
        /// </summary>
        public static string ServerName { get; private set; } = DefaultServerName;
        public static string DatabaseName { get; private set; } = DefaultDatabaseName;

        /// <summary>
        /// The name must be settled before the two ensure steps run, because both read
        /// DatabaseName. An invalid name throws before any sqlcmd process starts. The database must
        /// exist before the schema script can connect to it.
        /// </summary>
        public static void Initialize(string[] args)
        {
            // Precedence runs "--database", then "/database", then the TROVALO_DATABASE
            // environment variable. An explicit "--database=" yields an empty string rather than
            // null, so the chain stops there. The blank value then fails the check below, the
            // default name stays, and the environment variable is never consulted.
            var requestedDatabase = GetArgumentValue(args, "--database")
                ?? GetArgumentValue(args, "/database")
                ?? Environment.GetEnvironmentVariable("TROVALO_DATABASE");

            if (!string.IsNullOrWhiteSpace(requestedDatabase))
                SetDatabaseName(requestedDatabase);

            EnsureDatabaseExists();
            EnsureApplicationSchema();
        }

        public static void AddCurrentDatabaseArgument(ProcessStartInfo startInfo)
        {
            // Only a name that differs from the default, ignoring case, is forwarded. It uses the
            // "--database=value" form that GetArgumentValue recognises. A default name adds
            // nothing, so the child falls back to its own default.
            if (!DatabaseName.Equals(DefaultDatabaseName, StringComparison.OrdinalIgnoreCase))
                startInfo.ArgumentList.Add($"--database={DatabaseName}");
        }

        private static void SetDatabaseName(string databaseName)
        {
            // Surrounding whitespace is dropped before validation, so " Reports " is stored as
            // "Reports".
            var normalized = databaseName.Trim();
            if (!SafeSqlNamePattern.IsMatch(normalized))
                throw new InvalidOperationException("Invalid database name. Use letters, numbers, and underscores only.");

            DatabaseName = normalized;
        }

        private static string? GetArgumentValue(string[] args, string argumentName)
        {
            for (var i = 0; i < args.Length; i++)
            {
                var argument = args[i];
                // This handles the joined form, so "--DATABASE=Sales" returns "Sales" because the
                // match ignores case. The trailing "=" keeps "--databases=x" from matching
                // "--database".
                if (argument.StartsWith(argumentName + "=", StringComparison.OrdinalIgnoreCase))
                    return argument[(argumentName.Length + 1)..];

                // This handles the split form, where the value is the next argument. A bare
                // "--database" as the last argument has no value, so the loop moves on and may end
                // with null. The first matching argument wins.
                if (argument.Equals(argumentName, StringComparison.OrdinalIgnoreCase) && i + 1 < args.Length)
                    return args[i + 1];
            }

            return null;
        }

        private static void EnsureDatabaseExists()
        {
            // Two escapings serve two contexts: single quotes are doubled for the N'...' string
            // passed to DB_ID, and closing brackets are doubled for the [...] identifier. For
            // "Sales" the query becomes "IF DB_ID(N'Sales') IS NULL CREATE DATABASE [Sales];".
            var escapedDatabase = DatabaseName.Replace("'", "''");
            var safeDatabase = DatabaseName.Replace("]", "]]");
            var sql = $"IF DB_ID(N'{escapedDatabase}') IS NULL CREATE DATABASE [{safeDatabase}];";
            // ArgumentList hands each item to sqlcmd as a separate argument, so the query with its
            // spaces reaches -Q as a single argument.
            using var process = new Process();
            process.StartInfo.FileName = "sqlcmd";
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.ArgumentList.Add("-S");
            process.StartInfo.ArgumentList.Add(ServerName);
            // The script runs in master because the target database may not exist yet.
            process.StartInfo.ArgumentList.Add("-d");
            process.StartInfo.ArgumentList.Add("master");
            // -E uses Windows integrated authentication. -b makes sqlcmd return a non-zero exit
            // code when a SQL error occurs, and the check below depends on that.
            process.StartInfo.ArgumentList.Add("-E");
            process.StartInfo.ArgumentList.Add("-b");
            process.StartInfo.ArgumentList.Add("-Q");
            process.StartInfo.ArgumentList.Add(sql);

            process.Start();
            // Both streams are read to the end before WaitForExit, so all output is captured for
            // the error message.
            var standardOutput = process.StandardOutput.ReadToEnd();
            var standardError = process.StandardError.ReadToEnd();
            process.WaitForExit();
            if (process.ExitCode != 0)
            {
                // The message names the database and appends whichever of the trimmed output
                // streams are not blank, each after a space.
                var builder = new StringBuilder($"Could not open SQL Server database '{DatabaseName}'.");
                if (!string.IsNullOrWhiteSpace(standardOutput))
                    builder.Append(' ').Append(standardOutput.Trim());
                if (!string.IsNullOrWhiteSpace(standardError))
                    builder.Append(' ').Append(standardError.Trim());

                throw new InvalidOperationException(builder.ToString());
            }
        }

        /// <summary>
        /// Brings the selected database up to the expected schema with one guarded T-SQL script.
        /// Every CREATE or ALTER checks OBJECT_ID, COL_LENGTH, sys.indexes, sys.foreign_keys or
        /// sys.check_constraints first, so rerunning it only fills gaps. The script seeds the
        /// GENERAL collection and any missing media types; the MERGE inserts absent codes but never
        /// alters existing rows. Categories with no collection are assigned GENERAL, and documents
        /// with no media type get PAPER. The record counters only ever rise to match the table. For
        /// example, LastNumber 40 with MAX(RecordID) 52 becomes 52, LastNumber 60 stays 60, and an
        /// empty table seeds 0.
        /// </summary>
        private static void EnsureApplicationSchema()
        {
            // The SET options at the top match the settings SQL Server requires when it creates a
            // filtered index such as IX_tblDocuments_ActionDate. Statements wrapped in
            // EXEC(N'...') are compiled only when reached. This lets them name columns, such as
            // Categories.CollectionID or tblDocuments.ArchiveRecordID, that an ALTER earlier in
            // the same batch may have just added. Quotes inside those strings are doubled.
            var sql = @"
SET NOCOUNT ON;
SET ANSI_NULLS ON;
SET QUOTED_IDENTIFIER ON;
SET ANSI_PADDING ON;
SET ANSI_WARNINGS ON;
SET CONCAT_NULL_YIELDS_NULL ON;
SET ARITHABORT ON;
SET NUMERIC_ROUNDABORT OFF;

IF OBJECT_ID('dbo.Collections', 'U') IS NULL
BEGIN
    CREATE TABLE dbo.Collections
    (
        CollectionID int IDENTITY(1,1) NOT NULL CONSTRAINT PK_Collections PRIMARY KEY,
        CollectionCode varchar(20) NOT NULL,
        CollectionName nvarchar(150) NOT NULL,
        IsActive bit NOT NULL CONSTRAINT DF_Collections_IsActive DEFAULT (1),
        Notes nvarchar(max) NULL,
        CONSTRAINT UQ_Collections_CollectionCode UNIQUE (CollectionCode)
    );
END;

IF NOT EXISTS (SELECT 1 FROM dbo.Collections WHERE CollectionCode = 'GENERAL')
    INSERT INTO dbo.Collections (CollectionCode, CollectionName, IsActive)
    VALUES ('GENERAL', 'General Archive', 1);

IF OBJECT_ID('dbo.Categories', 'U') IS NULL
BEGIN
    CREATE TABLE dbo.Categories
    (
        CategoryID int IDENTITY(1,1) NOT NULL CONSTRAINT PK_Categories PRIMARY KEY,
        CollectionID int NULL,
        CategoryCode varchar(10) NOT NULL,
        CategoryName nvarchar(150) NOT NULL,
        IsActive bit NOT NULL CONSTRAINT DF_Categories_IsActive DEFAULT (1),
        Notes nvarchar(max) NULL,
        CONSTRAINT UQ_Categories_CategoryCode UNIQUE (CategoryCode),
        CONSTRAINT FK_Categories_Collections FOREIGN KEY (CollectionID) REFERENCES dbo.Collections(CollectionID)
    );
END;

IF COL_LENGTH('dbo.Categories', 'CollectionID') IS NULL
    ALTER TABLE dbo.Categories ADD CollectionID int NULL;

EXEC(N'
    UPDATE dbo.Categories
    SET CollectionID = (SELECT CollectionID FROM dbo.Collections WHERE CollectionCode = ''GENERAL'')
    WHERE CollectionID IS NULL;
');

IF NOT EXISTS (SELECT 1 FROM sys.foreign_keys WHERE name = 'FK_Categories_Collections')
    EXEC(N'
        ALTER TABLE dbo.Categories WITH CHECK ADD CONSTRAINT FK_Categories_Collections
            FOREIGN KEY (CollectionID) REFERENCES dbo.Collections(CollectionID);
    ');

IF OBJECT_ID('dbo.Folders', 'U') IS NULL
BEGIN
    CREATE TABLE dbo.Folders
    (
        FolderID int IDENTITY(1,1) NOT NULL CONSTRAINT PK_Folders PRIMARY KEY,
        CategoryID int NOT NULL,
        FolderNumber varchar(10) NOT NULL,
        FolderName nvarchar(255) NOT NULL,
        DateCreated date NOT NULL CONSTRAINT DF_Folders_DateCreated DEFAULT (CONVERT(date, GETDATE())),
        IsActive bit NOT NULL CONSTRAINT DF_Folders_IsActive DEFAULT (1),
        Notes nvarchar(max) NULL,
        CONSTRAINT FK_Folders_Categories FOREIGN KEY (CategoryID) REFERENCES dbo.Categories(CategoryID),
        CONSTRAINT UQ_Folders_CategoryNumber UNIQUE (CategoryID, FolderNumber)
    );
END;

IF OBJECT_ID('dbo.DocumentTypes', 'U') IS NULL
BEGIN
    CREATE TABLE dbo.DocumentTypes
    (
        DocumentTypeCode varchar(3) NOT NULL CONSTRAINT PK_DocumentTypes PRIMARY KEY,
        DocumentTypeName nvarchar(100) NOT NULL,
        IsActive bit NOT NULL CONSTRAINT DF_DocumentTypes_IsActive DEFAULT (1),
        CreatedDate datetime2 NOT NULL CONSTRAINT DF_DocumentTypes_CreatedDate DEFAULT (SYSDATETIME()),
        ModifiedDate datetime2 NULL
    );
END;

IF OBJECT_ID('dbo.MediaTypes', 'U') IS NULL
BEGIN
    CREATE TABLE dbo.MediaTypes
    (
        MediaTypeCode varchar(20) NOT NULL CONSTRAINT PK_MediaTypes PRIMARY KEY,
        MediaTypeName nvarchar(100) NOT NULL,
        IsElectronic bit NOT NULL CONSTRAINT DF_MediaTypes_IsElectronic DEFAULT (0),
        IsActive bit NOT NULL CONSTRAINT DF_MediaTypes_IsActive DEFAULT (1),
        Notes nvarchar(max) NULL
    );
END;

MERGE dbo.MediaTypes AS target
USING (VALUES
    ('PAPER', 'Paper', 0),
    ('PHOTO', 'Photograph', 0),
    ('CD', 'CD', 0),
    ('TAPE', 'Tape', 0),
    ('ELECTRONIC', 'Electronic File', 1)
) AS source(MediaTypeCode, MediaTypeName, IsElectronic)
    ON target.MediaTypeCode = source.MediaTypeCode
WHEN NOT MATCHED BY TARGET THEN
    INSERT (MediaTypeCode, MediaTypeName, IsElectronic, IsActive)
    VALUES (source.MediaTypeCode, source.MediaTypeName, source.IsElectronic, 1);

IF OBJECT_ID('dbo.tblDocuments', 'U') IS NULL
BEGIN
    CREATE TABLE dbo.tblDocuments
    (
        RecordID bigint NOT NULL,
        CategoryCode varchar(10) NOT NULL,
        FolderNumber varchar(10) NOT NULL,
        DocumentTypeCode varchar(3) NULL,
        MediaTypeCode varchar(20) NULL,
        FileStorageMode varchar(10) NULL,
        StoredFilePath nvarchar(1000) NULL,
        OriginalFileName nvarchar(260) NULL,
        DocumentDate date NOT NULL,
        RecordedDate date NOT NULL,
        DateSequence date NOT NULL,
        Pages int NULL,
        OriginatingEntity nvarchar(150) NULL,
        Subject nvarchar(250) NOT NULL,
        Notes nvarchar(max) NULL,
        ActionRequiredDate date NULL,
        [Action] nvarchar(max) NULL,
        RetentionYears int NULL,
        RetainPermanently bit NOT NULL CONSTRAINT DF_tblDocuments_RetainPermanently DEFAULT (0),
        IsArchived bit NOT NULL CONSTRAINT DF_tblDocuments_IsArchived DEFAULT (0),
        ArchivedDate date NULL,
        ArchiveRecordID bigint NULL,
        ArchiveReason nvarchar(250) NULL,
        CONSTRAINT PK_tblDocuments PRIMARY KEY
        (
            RecordID,
            CategoryCode,
            FolderNumber,
            DocumentDate,
            RecordedDate,
            DateSequence
        ),
        CONSTRAINT CK_tblDocuments_Pages_Positive CHECK (Pages IS NULL OR Pages > 0),
        CONSTRAINT CK_tblDocuments_RetentionYears CHECK (RetentionYears IS NULL OR RetentionYears BETWEEN 1 AND 100)
    );
END;

IF COL_LENGTH('dbo.tblDocuments', 'MediaTypeCode') IS NULL
    ALTER TABLE dbo.tblDocuments ADD MediaTypeCode varchar(20) NULL;
IF COL_LENGTH('dbo.tblDocuments', 'FileStorageMode') IS NULL
    ALTER TABLE dbo.tblDocuments ADD FileStorageMode varchar(10) NULL;
IF COL_LENGTH('dbo.tblDocuments', 'StoredFilePath') IS NULL
    ALTER TABLE dbo.tblDocuments ADD StoredFilePath nvarchar(1000) NULL;
IF COL_LENGTH('dbo.tblDocuments', 'OriginalFileName') IS NULL
    ALTER TABLE dbo.tblDocuments ADD OriginalFileName nvarchar(260) NULL;
IF COL_LENGTH('dbo.tblDocuments', 'RetentionYears') IS NULL
    ALTER TABLE dbo.tblDocuments ADD RetentionYears int NULL;
IF COL_LENGTH('dbo.tblDocuments', 'RetainPermanently') IS NULL
    ALTER TABLE dbo.tblDocuments ADD RetainPermanently bit NOT NULL CONSTRAINT DF_tblDocuments_RetainPermanently DEFAULT (0);
IF COL_LENGTH('dbo.tblDocuments', 'ArchiveRecordID') IS NULL
    ALTER TABLE dbo.tblDocuments ADD ArchiveRecordID bigint NULL;

IF OBJECT_ID('dbo.tblDocumentAttribute', 'U') IS NULL
BEGIN
    CREATE TABLE dbo.tblDocumentAttribute
    (
        DocumentAttributeID int IDENTITY(1,1) NOT NULL CONSTRAINT PK_tblDocumentAttribute PRIMARY KEY,
        RegistrationNr bigint NOT NULL,
        AttributeName nvarchar(100) NOT NULL,
        AttributeValue nvarchar(500) NULL,
        SourceType nvarchar(20) NOT NULL,
        Confidence decimal(5,4) NULL,
        SourceText nvarchar(1000) NULL,
        IsActive bit NOT NULL CONSTRAINT DF_tblDocumentAttribute_IsActive DEFAULT (1),
        CreatedDate datetime2 NOT NULL CONSTRAINT DF_tblDocumentAttribute_CreatedDate DEFAULT (SYSUTCDATETIME()),
        CONSTRAINT CK_tblDocumentAttribute_SourceType CHECK
            (SourceType IN ('System', 'Extracted', 'Suggested', 'Required')),
        CONSTRAINT CK_tblDocumentAttribute_Confidence CHECK
            (Confidence IS NULL OR Confidence BETWEEN 0 AND 1)
    );
END;

IF NOT EXISTS
(
    SELECT 1
    FROM sys.indexes
    WHERE object_id = OBJECT_ID('dbo.tblDocumentAttribute')
      AND name = 'IX_tblDocumentAttribute_RegistrationNr'
)
    CREATE INDEX IX_tblDocumentAttribute_RegistrationNr
        ON dbo.tblDocumentAttribute(RegistrationNr, IsActive)
        INCLUDE (AttributeName, AttributeValue, SourceType, Confidence);

IF OBJECT_ID('dbo.tblDocumentAnalysisAudit', 'U') IS NULL
BEGIN
    CREATE TABLE dbo.tblDocumentAnalysisAudit
    (
        DocumentAnalysisAuditID bigint IDENTITY(1,1) NOT NULL CONSTRAINT PK_tblDocumentAnalysisAudit PRIMARY KEY,
        RegistrationNr bigint NOT NULL,
        FieldName nvarchar(100) NOT NULL,
        OriginalValue nvarchar(1000) NULL,
        AcceptedValue nvarchar(1000) NOT NULL,
        SourceType nvarchar(20) NOT NULL,
        Confidence decimal(5,4) NOT NULL,
        AcceptedBy nvarchar(100) NOT NULL,
        AcceptedUtc datetime2 NOT NULL CONSTRAINT DF_tblDocumentAnalysisAudit_AcceptedUtc DEFAULT (SYSUTCDATETIME()),
        CONSTRAINT CK_tblDocumentAnalysisAudit_SourceType CHECK
            (SourceType IN ('Extracted', 'Suggested')),
        CONSTRAINT CK_tblDocumentAnalysisAudit_Confidence CHECK
            (Confidence BETWEEN 0 AND 1)
    );
END;

IF NOT EXISTS
(
    SELECT 1
    FROM sys.indexes
    WHERE object_id = OBJECT_ID('dbo.tblDocumentAnalysisAudit')
      AND name = 'IX_tblDocumentAnalysisAudit_RegistrationNr'
)
    CREATE INDEX IX_tblDocumentAnalysisAudit_RegistrationNr
        ON dbo.tblDocumentAnalysisAudit(RegistrationNr, AcceptedUtc DESC);

IF NOT EXISTS (SELECT 1 FROM sys.check_constraints WHERE name = 'CK_tblDocuments_RetentionYears')
    EXEC(N'
        ALTER TABLE dbo.tblDocuments WITH CHECK ADD CONSTRAINT CK_tblDocuments_RetentionYears
            CHECK (RetentionYears IS NULL OR RetentionYears BETWEEN 1 AND 100);
    ');

EXEC(N'UPDATE dbo.tblDocuments SET MediaTypeCode = ''PAPER'' WHERE MediaTypeCode IS NULL;');

IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE object_id = OBJECT_ID('dbo.tblDocuments') AND name = 'IX_tblDocuments_ActiveDate')
    CREATE INDEX IX_tblDocuments_ActiveDate
        ON dbo.tblDocuments(IsArchived, DocumentDate DESC, RecordID DESC);

IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE object_id = OBJECT_ID('dbo.tblDocuments') AND name = 'IX_tblDocuments_Folder')
    CREATE INDEX IX_tblDocuments_Folder
        ON dbo.tblDocuments(CategoryCode, FolderNumber, IsArchived, DocumentDate DESC);

IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE object_id = OBJECT_ID('dbo.tblDocuments') AND name = 'IX_tblDocuments_ActionDate')
    CREATE INDEX IX_tblDocuments_ActionDate
        ON dbo.tblDocuments(IsArchived, ActionRequiredDate)
        WHERE ActionRequiredDate IS NOT NULL;

IF OBJECT_ID('dbo.TrovaloNumberCounters', 'U') IS NULL
BEGIN
    CREATE TABLE dbo.TrovaloNumberCounters
    (
        CounterName varchar(50) NOT NULL CONSTRAINT PK_TrovaloNumberCounters PRIMARY KEY,
        LastNumber bigint NOT NULL
    );
END;

IF NOT EXISTS (SELECT 1 FROM dbo.TrovaloNumberCounters WHERE CounterName = 'DocumentRecordID')
    INSERT INTO dbo.TrovaloNumberCounters(CounterName, LastNumber)
    SELECT 'DocumentRecordID', ISNULL(MAX(RecordID), 0) FROM dbo.tblDocuments;
ELSE
    UPDATE dbo.TrovaloNumberCounters
    SET LastNumber = (SELECT ISNULL(MAX(RecordID), 0) FROM dbo.tblDocuments)
    WHERE CounterName = 'DocumentRecordID'
      AND LastNumber < (SELECT ISNULL(MAX(RecordID), 0) FROM dbo.tblDocuments);

IF NOT EXISTS (SELECT 1 FROM dbo.TrovaloNumberCounters WHERE CounterName = 'ArchiveRecordID')
    EXEC(N'
        INSERT INTO dbo.TrovaloNumberCounters(CounterName, LastNumber)
        SELECT ''ArchiveRecordID'', ISNULL(MAX(ArchiveRecordID), 0) FROM dbo.tblDocuments;
    ');
ELSE
    EXEC(N'
        UPDATE dbo.TrovaloNumberCounters
        SET LastNumber = (SELECT ISNULL(MAX(ArchiveRecordID), 0) FROM dbo.tblDocuments)
        WHERE CounterName = ''ArchiveRecordID''
          AND LastNumber < (SELECT ISNULL(MAX(ArchiveRecordID), 0) FROM dbo.tblDocuments);
    ');

IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE object_id = OBJECT_ID('dbo.tblDocuments') AND name = 'IX_tblDocuments_ArchiveRecord')
    EXEC(N'
        CREATE INDEX IX_tblDocuments_ArchiveRecord
            ON dbo.tblDocuments(ArchiveRecordID, IsArchived)
            INCLUDE (ArchivedDate, CategoryCode, FolderNumber, RecordID, DocumentDate);
    ');

IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE object_id = OBJECT_ID('dbo.Folders') AND name = 'IX_Folders_CategoryFolder')
    CREATE INDEX IX_Folders_CategoryFolder
        ON dbo.Folders(CategoryID, FolderNumber)
        INCLUDE (FolderName, IsActive);";

            using var process = new Process();
            process.StartInfo.FileName = "sqlcmd";
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.ArgumentList.Add("-S");
            process.StartInfo.ArgumentList.Add(ServerName);
            process.StartInfo.ArgumentList.Add("-d");
            // This connects to the selected database directly, which EnsureDatabaseExists has
            // already guaranteed to exist.
            process.StartInfo.ArgumentList.Add(DatabaseName);
            process.StartInfo.ArgumentList.Add("-E");
            process.StartInfo.ArgumentList.Add("-b");
            process.StartInfo.ArgumentList.Add("-Q");
            process.StartInfo.ArgumentList.Add(sql);

            process.Start();
            var standardOutput = process.StandardOutput.ReadToEnd();
            var standardError = process.StandardError.ReadToEnd();
            process.WaitForExit();
            if (process.ExitCode != 0)
            {
                // The message keeps only the output streams that are not blank after trimming,
                // joined with a single space, so an error with no output ends with just the fixed
                // prefix.
                var message = string.Join(" ", new[] { standardOutput.Trim(), standardError.Trim() }
                    .Where(value => !string.IsNullOrWhiteSpace(value)));
                throw new InvalidOperationException("Could not initialize the Trovalo database. " + message);
            }
        }
    }
}
