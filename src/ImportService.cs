/*
 * Validates and imports CSV files for the four record kinds from GetDefinitions. ReadCsv splits
 * the text into a header and rows, ToRecord maps each row to a case-insensitive column dictionary,
 * ValidateRow checks formats and references against lookup sets loaded once per validation, and
 * ImportRow saves each row through the repositories. ImportValidatedFile re-runs ValidateFile,
 * refuses any error, and then imports from a timestamped copy instead of the file that was picked.
 * Dates accept three exact invariant formats, and flags accept 1/0, true/false, yes/no and y/n in
 * any case.
 */
using System.Data;
using System.Globalization;
using System.Text;

namespace TalneFen;

/// <summary>
/// The outcome of checking an import file: the rows ready to import, the rows in error, and a preview of every row
/// with its status or error.
/// </summary>
public sealed class ImportValidationResult
{
    /// <summary>
    /// Rows that passed every check; a file with only a header gives zero here and in ErrorCount.
    /// </summary>
    public int ReadyCount { get; init; }
    public int ErrorCount { get; init; }
    /// <summary>
    /// Columns are Row (1-based data row), Status and Message, then one text column per template
    /// column in template order; a column absent from the file shows as empty.
    /// </summary>
    public DataTable Preview { get; init; } = new();
}

/// <summary>
/// Imports CSV files into the records the program's own screens maintain, through the same save code: categories,
/// folders, document types and documents.
/// </summary>
public static class ImportService
{
    /// <summary>
    /// Parsed exactly with the invariant culture and month first, so 03/05 in either slash format
    /// means March 5; a value with a time part or another separator fails.
    /// </summary>
    private static readonly string[] DateFormats = ["yyyy-MM-dd", "MM/dd/yyyy", "M/d/yyyy"];

    /// <summary>
    /// Each definition carries the key that the ValidateRow and ImportRow switches test, a display
    /// name, a target table, template columns and required columns; the key strings must match
    /// those case labels exactly.
    /// </summary>
    public static IReadOnlyList<ImportDefinition> GetDefinitions() =>
    [
        new("Categories", "Categories", "dbo.Categories",
            ["CategoryCode", "CategoryName", "CollectionCode", "IsActive", "Notes"], ["CategoryCode", "CategoryName"]),
        new("Folders", "Folders", "dbo.Folders",
            ["CategoryCode", "FolderNumber", "FolderName", "DateCreated", "IsActive", "Notes"], ["CategoryCode", "FolderNumber", "FolderName"]),
        new("DocumentTypes", "Document Types", "dbo.DocumentTypes", "DocumentTypeCode", "DocumentTypeName"),
        new("Documents", "Documents", "dbo.tblDocuments",
            ["CategoryCode", "FolderNumber", "DocumentDate", "Subject", "RecordedDate", "DocumentTypeCode", "MediaTypeCode", "Pages",
             "OriginatingEntity", "Notes", "ActionRequiredDate", "Action", "RetentionYears", "RetainPermanently"],
            ["CategoryCode", "FolderNumber", "DocumentDate", "Subject"])
    ];

    public static void WriteTemplate(ImportDefinition definition, string path)
    {
        // Writes only the header row, UTF-8 encoded, replacing any existing file at path.
        File.WriteAllText(path, string.Join(",", definition.TemplateColumns) + Environment.NewLine, Encoding.UTF8);
    }

    public static ImportValidationResult ValidateFile(ImportDefinition definition, string path)
    {
        // An empty or blank-only file throws here, before any lookup is loaded.
        var (header, rows) = ReadCsv(path);
        var preview = new DataTable();
        preview.Columns.Add("Row", typeof(int));
        preview.Columns.Add("Status", typeof(string));
        preview.Columns.Add("Message", typeof(string));
        foreach (var column in definition.TemplateColumns) preview.Columns.Add(column, typeof(string));

        // Header names match ignoring case; when a required column is missing, every row is marked
        // as an error with the same message instead of having its content checked.
        var missingColumns = definition.RequiredColumns.Where(column => !header.Contains(column, StringComparer.OrdinalIgnoreCase)).ToList();
        var masterData = new MasterDataRepository();
        // Category codes, category-folder keys and collection codes are loaded once per file and
        // compared ignoring case, so a row may reference a category or folder only if it already
        // exists in the database, not one added earlier in the same file.
        var categories = masterData.GetCategories().Rows.Cast<DataRow>().Select(row => (string)row["CategoryCode"]).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var folders = masterData.GetFolders().Rows.Cast<DataRow>().Select(row => row["CategoryCode"] + "-" + row["FolderNumber"]).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var collections = new ClassificationRepository().GetCollections(activeOnly: false).Rows.Cast<DataRow>().Select(row => (string)row["CollectionCode"]).ToHashSet(StringComparer.OrdinalIgnoreCase);
        int ready = 0, errors = 0;
        for (int index = 0; index < rows.Count; index++)
        {
            // Rows shorter than the header are padded with empty values; extra trailing fields are
            // dropped.
            var values = ToRecord(header, rows[index]);
            string error = missingColumns.Count > 0
                ? "Missing column(s): " + string.Join(", ", missingColumns)
                : ValidateRow(definition, values, categories, folders, collections);
            // An empty message means the row is ready, so each row lands in exactly one of the two
            // counts.
            if (error.Length == 0) ready++; else errors++;
            // The preview shows values after Value has trimmed them, which is the text ImportRow
            // will use.
            preview.Rows.Add(new object[] { index + 1, error.Length == 0 ? "Ready" : "Error", error }
                .Concat(definition.TemplateColumns.Select(column => (object)Value(values, column))).ToArray());
        }

        return new ImportValidationResult { ReadyCount = ready, ErrorCount = errors, Preview = preview };
    }

    /// <summary>Validates the file again, keeps a copy in the imports folder, then saves every row.</summary>
    public static ImportResult ImportValidatedFile(ImportDefinition definition, string path)
    {
        // Validation runs again here so the lookups reflect the database as it is now, not as it
        // was at an earlier preview.
        var validation = ValidateFile(definition, path);
        if (validation.ErrorCount > 0)
        {
            throw new InvalidOperationException($"The file has {validation.ErrorCount} row(s) with errors. Correct them and validate again.");
        }

        // Staged copies go under the user's application-data folder; CreateDirectory does nothing
        // when the folder already exists.
        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Trovalo", "Imports");
        Directory.CreateDirectory(folder);
        // The millisecond timestamp keeps the names distinct; File.Copy throws instead of
        // overwriting if the name already exists.
        string stagedFilePath = Path.Combine(folder, $"{definition.Key}_{DateTime.Now:yyyyMMddHHmmssfff}.csv");
        File.Copy(path, stagedFilePath);

        // Rows are read from the staged copy, so what is imported is exactly what was archived.
        var (header, rows) = ReadCsv(stagedFilePath);
        // Rows are saved one at a time with no surrounding transaction here; if a save throws, the
        // rows before it have already been passed to the repositories.
        foreach (var row in rows)
        {
            ImportRow(definition, ToRecord(header, row));
        }

        // The count covers data rows read from the copy, with the header and blank lines excluded.
        return new ImportResult(rows.Count, stagedFilePath);
    }

    private static string ValidateRow(ImportDefinition definition, IReadOnlyDictionary<string, string> values, ISet<string> categories, ISet<string> folders, ISet<string> collections)
    {
        // Whitespace-only values count as missing because Value trims, and every missing required
        // column is named, for example "Required value missing: FolderNumber, Subject".
        var missing = definition.RequiredColumns.Where(column => Value(values, column).Length == 0).ToList();
        if (missing.Count > 0) return "Required value missing: " + string.Join(", ", missing);

        foreach (var column in definition.TemplateColumns)
        {
            string value = Value(values, column);
            if (value.Length == 0) continue;
            // Format checks go by column name: any name ending in "Date" must parse with
            // DateFormats, Pages and RetentionYears must be invariant integers, and the two flag
            // columns must be recognised by TryFlag. The first failing column ends the check.
            if ((column.EndsWith("Date", StringComparison.Ordinal) && !TryDate(value, out _))
                || (column is "Pages" or "RetentionYears" && !int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out _))
                || (column is "IsActive" or "RetainPermanently" && !TryFlag(value, out _)))
            {
                return $"{column} '{value}' is not valid.";
            }
        }

        string category = Value(values, "CategoryCode");
        // Reference checks run only after the formats pass. A category needs an existing
        // collection only when one is given, a folder needs an existing category, and a document
        // needs an existing category-folder pair. Document type codes must contain one to three
        // letters counted anywhere in the text, so "A1" passes and "ABCD" fails.
        return definition.Key switch
        {
            "Categories" when Value(values, "CollectionCode") is { Length: > 0 } collection && !collections.Contains(collection) => $"Collection '{collection}' does not exist.",
            "Folders" when !categories.Contains(category) => $"Category '{category}' does not exist.",
            "Documents" when !folders.Contains(category + "-" + Value(values, "FolderNumber")) => $"Folder '{category}-{Value(values, "FolderNumber")}' does not exist.",
            "DocumentTypes" when Value(values, "DocumentTypeCode").Count(char.IsLetter) is < 1 or > 3 => "DocumentTypeCode needs one to three letters.",
            _ => string.Empty
        };
    }

    private static void ImportRow(ImportDefinition definition, IReadOnlyDictionary<string, string> values)
    {
        // Repositories are created per row, and category and folder rows re-read their lookup
        // tables each time, so a row saved earlier in the same import is seen by later rows.
        var masterData = new MasterDataRepository();
        string category = Value(values, "CategoryCode");
        // An empty or unrecognised IsActive value leaves the record active; only a recognised
        // false value such as "0" or "No" deactivates it.
        bool active = !TryFlag(Value(values, "IsActive"), out bool flag) || flag;
        switch (definition.Key)
        {
            case "Categories":
            {
                var collections = new ClassificationRepository().GetCollections(activeOnly: false).Rows.Cast<DataRow>().ToList();
                // A blank CollectionCode falls back to GENERAL, which validation does not check;
                // if that collection is absent, the import stops with an exception at this row.
                string collectionCode = Value(values, "CollectionCode") is { Length: > 0 } code ? code : "GENERAL";
                var collection = collections.FirstOrDefault(row => collectionCode.Equals((string)row["CollectionCode"], StringComparison.OrdinalIgnoreCase))
                    ?? throw new InvalidOperationException($"Collection '{collectionCode}' does not exist.");
                // An existing category with the same code, ignoring case, is updated instead of
                // duplicated, and the code is stored upper-cased.
                var existing = masterData.GetCategories().Rows.Cast<DataRow>().FirstOrDefault(row => category.Equals((string)row["CategoryCode"], StringComparison.OrdinalIgnoreCase));
                masterData.SaveCategory(existing is null ? null : (int)existing["CategoryID"], (int)collection["CollectionID"], category.ToUpperInvariant(),
                    Value(values, "CategoryName"), active, Value(values, "Notes"));
                break;
            }
            case "Folders":
            {
                // First throws if the category is no longer there. The folder match uses the
                // category id plus the folder number ignoring case, so re-importing a folder
                // updates it.
                int categoryId = (int)masterData.GetCategories().Rows.Cast<DataRow>().First(row => category.Equals((string)row["CategoryCode"], StringComparison.OrdinalIgnoreCase))["CategoryID"];
                var existing = masterData.GetFolders().Rows.Cast<DataRow>()
                    .FirstOrDefault(row => (int)row["CategoryID"] == categoryId && Value(values, "FolderNumber").Equals((string)row["FolderNumber"], StringComparison.OrdinalIgnoreCase));
                // A blank DateCreated uses today's date.
                masterData.SaveFolder(existing is null ? null : (int)existing["FolderID"], categoryId, Value(values, "FolderNumber"), Value(values, "FolderName"),
                    TryDate(Value(values, "DateCreated"), out var created) ? created : DateTime.Today, active, Value(values, "Notes"));
                break;
            }
            case "DocumentTypes":
                // The code and name are passed as trimmed text without upper-casing, unlike the
                // DocumentTypeCode stored on documents.
                new DocumentLogRepository().SaveDocumentType(Value(values, "DocumentTypeCode"), Value(values, "DocumentTypeName"));
                break;
            case "Documents":
            {
                var documents = new DocumentLogRepository();
                // DocumentDate is required and was already validated, so the parse result is not
                // checked; DateSequence gets the same date.
                TryDate(Value(values, "DocumentDate"), out var documentDate);
                DateTime? actionDate = TryDate(Value(values, "ActionRequiredDate"), out var due) ? due : null;
                // Each document takes its RecordID from GetNextRecordID at save time. The media
                // type defaults to PAPER, blank Pages or RetentionYears stay null, and
                // RetainPermanently is true only for a recognised yes value.
                documents.SaveDocument(new DocumentLogRecord
                {
                    RecordID = documents.GetNextRecordID(),
                    CategoryCode = category,
                    FolderNumber = Value(values, "FolderNumber"),
                    DocumentTypeCode = Value(values, "DocumentTypeCode").ToUpperInvariant(),
                    MediaTypeCode = Value(values, "MediaTypeCode") is { Length: > 0 } media ? media.ToUpperInvariant() : "PAPER",
                    DocumentDate = documentDate,
                    RecordedDate = TryDate(Value(values, "RecordedDate"), out var recorded) ? recorded : DateTime.Today,
                    DateSequence = documentDate,
                    Pages = int.TryParse(Value(values, "Pages"), out int pages) ? pages : null,
                    OriginatingEntity = Value(values, "OriginatingEntity"),
                    Subject = Value(values, "Subject"),
                    Notes = Value(values, "Notes"),
                    ActionRequiredDate = actionDate,
                    Action = Value(values, "Action"),
                    RetentionYears = int.TryParse(Value(values, "RetentionYears"), out int years) ? years : null,
                    RetainPermanently = TryFlag(Value(values, "RetainPermanently"), out bool keep) && keep
                }, null);
                break;
            }
        }
    }

    /// <summary>
    /// Lookups ignore case because ToRecord builds the dictionary that way; an absent column reads
    /// as empty text, and every value is trimmed.
    /// </summary>
    private static string Value(IReadOnlyDictionary<string, string> values, string column) =>
        values.TryGetValue(column, out var value) ? value.Trim() : string.Empty;

    /// <summary>
    /// DateTimeStyles.None rejects leading or trailing spaces, which is why callers pass values
    /// already trimmed by Value.
    /// </summary>
    private static bool TryDate(string value, out DateTime date) =>
        DateTime.TryParseExact(value, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);

    private static bool TryFlag(string value, out bool flag)
    {
        // flag is true only for a yes value, while the return value says whether the text was
        // recognised at all: "no" gives a flag of false and a result of true, and "maybe" gives
        // false for both.
        flag = value.Trim().ToUpperInvariant() is "1" or "TRUE" or "YES" or "Y";
        return flag || value.Trim().ToUpperInvariant() is "0" or "FALSE" or "NO" or "N";
    }

    /// <summary>
    /// Keys come from the trimmed header; when a header name appears twice, the later field's value
    /// wins.
    /// </summary>
    private static Dictionary<string, string> ToRecord(IReadOnlyList<string> header, IReadOnlyList<string> fields)
    {
        var record = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i < header.Count; i++) record[header[i]] = i < fields.Count ? fields[i] : string.Empty;
        return record;
    }

    /// <summary>Reads a comma-separated file with an optional quoted field syntax ("a, ""b"""); blank lines are skipped.</summary>
    private static (List<string> Header, List<List<string>> Rows) ReadCsv(string path)
    {
        // Character-by-character state machine; quoted tracks whether the position is inside
        // quotes, where commas and line breaks are kept as text and a doubled quote becomes one
        // quote.
        var records = new List<List<string>>();
        var record = new List<string>();
        var field = new StringBuilder();
        bool quoted = false;
        // The whole file is read into memory at once; a UTF-8 byte order mark is not kept in the
        // text.
        string text = File.ReadAllText(path, Encoding.UTF8);
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                // Inside quotes, a doubled quote appends one quote and skips the second. A lone
                // quote closes the quoted part, but later characters still append, so a"b"c reads
                // as abc.
                if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                else if (c == '"') quoted = false;
                else field.Append(c);
            }
            else if (c == '"') quoted = true;
            else if (c == ',') { record.Add(field.ToString()); field.Clear(); }
            else if (c is '\n' or '\r')
            {
                // CRLF counts as one break, and a lone CR or LF also ends the record.
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                record.Add(field.ToString());
                field.Clear();
                // A record whose fields are all blank, such as an empty line or ",,", is dropped,
                // so blank lines never count as rows or as the header.
                if (record.Any(value => value.Trim().Length > 0)) records.Add(record);
                record = [];
            }
            else field.Append(c);
        }

        // The last record is kept even when the file has no trailing line break.
        record.Add(field.ToString());
        if (record.Any(value => value.Trim().Length > 0)) records.Add(record);
        if (records.Count == 0) throw new InvalidOperationException("The file is empty.");
        // The first non-blank record becomes the header with its names trimmed; data values keep
        // their spaces until Value trims them.
        return (records[0].Select(name => name.Trim()).ToList(), records.Skip(1).ToList());
    }
}
