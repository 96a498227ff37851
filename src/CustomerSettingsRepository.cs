/*
 * Stores customer settings as key/value text rows in a SQL Server table, reaching the database by
 * running the sqlcmd command-line tool rather than a client library. Reads go through a static,
 * process-wide cache guarded by one lock: GetSettings loads all rows once and later calls return
 * copies, while SaveSettings writes a batch of MERGE statements and then clears the cache so the
 * next read reloads. Both paths first create the table if it does not exist. Static helpers wrap
 * GetSettings for single lookups and logo loading, turning any failure into a default value or
 * null.
 */
using System.Diagnostics;
using System.Text;

namespace TalneFen;

/// <summary>
/// Reads and writes mutable customer settings stored in Microsoft SQL Server.
/// </summary>
public sealed class CustomerSettingsRepository
{
    /// <summary>
    /// Column separator handed to sqlcmd with -s and used again to split each output line into key
    /// and value.
    /// </summary>
    private const char FieldSeparator = '\t';
    /// <summary>
    /// One lock guards both cachedSettings and settingsTableEnsured; it is held only to read or
    /// swap these fields, never while sqlcmd runs.
    /// </summary>
    private static readonly object SettingsLock = new();
    /// <summary>
    /// Null means not yet loaded or cleared by a save; when set, it is never handed out directly,
    /// only copied.
    /// </summary>
    private static Dictionary<string, string>? cachedSettings;
    /// <summary>
    /// Set to true only after the CREATE TABLE script succeeds, so a failed attempt is tried again
    /// on the next call.
    /// </summary>
    private static bool settingsTableEnsured;

    /// <summary>
    /// Key names used in the settings table; lookups ignore case because every settings dictionary
    /// here uses OrdinalIgnoreCase.
    /// </summary>
    public const string CompanyName = "CompanyName";
    public const string CompanySubtitle = "CompanySubtitle";
    public const string LogoPath = "LogoPath";
    public const string StampLogoPath = "StampLogoPath";
    public const string ProductRegistered = "ProductRegistered";
    public const string ProductSerialNumber = "ProductSerialNumber";
    public const string ProductUnlockKey = "ProductUnlockKey";
    public const string ProductLicenseType = "ProductLicenseType";
    public const string ProductTrialDays = "ProductTrialDays";
    public const string ProductTrialActivationDate = "ProductTrialActivationDate";
    public const string RegisteredOwner = "RegisteredOwner";
    public const string RegisteredStreetNumber = "RegisteredStreetNumber";
    public const string RegisteredStreetName = "RegisteredStreetName";
    public const string RegisteredSuite = "RegisteredSuite";
    public const string RegisteredCity = "RegisteredCity";
    public const string RegisteredState = "RegisteredState";
    public const string RegisteredZip = "RegisteredZip";
    public const string TermsAccepted = "TermsAccepted";
    public const string TermsAcceptedDate = "TermsAcceptedDate";
    public const string LoginUserName = "LoginUserName";
    public const string LoginPassword = "LoginPassword";
    public const string UiFont = "UiFont";
    public const string CoverFont = "CoverFont";
    public const string LabelFont = "LabelFont";
    public const string PrimaryColor = "PrimaryColor";
    public const string AccentColor = "AccentColor";
    public const string CoverPaperSize = "CoverPaperSize";
    public const string CoverOrientation = "CoverOrientation";
    public const string LabelSheet = "LabelSheet";
    public const string LabelRows = "LabelRows";
    public const string LabelColumns = "LabelColumns";
    public const string LabelTopMargin = "LabelTopMargin";
    public const string LabelLeftMargin = "LabelLeftMargin";
    public const string LabelWidth = "LabelWidth";
    public const string LabelHeight = "LabelHeight";
    public const string LabelHorizontalGap = "LabelHorizontalGap";
    public const string LabelVerticalGap = "LabelVerticalGap";
    public const string LabelPrintFont = "LabelPrintFont";
    public const string LabelTopFontSize = "LabelTopFontSize";
    public const string LabelBottomFontSize = "LabelBottomFontSize";
    public const string MasterDataEditAuthorized = "MasterDataEditAuthorized";
    public const string MasterDataAuthorizedUsers = "MasterDataAuthorizedUsers";

    /// <summary>
    /// Returns a fresh case-insensitive copy each time, so callers may change the dictionary
    /// without touching the cache. On a cache miss it ensures the table, reads every row and stores
    /// a copy; two threads missing at once can both query, and the later one's result becomes the
    /// cache.
    /// </summary>
    public Dictionary<string, string> GetSettings()
    {
        lock (SettingsLock)
        {
            if (cachedSettings is not null)
            {
                return new Dictionary<string, string>(cachedSettings, StringComparer.OrdinalIgnoreCase);
            }
        }

        var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        EnsureSettingsTable();
        // ISNULL turns NULL values, which SaveSettings writes for blank input, back into empty
        // strings.
        var rows = RunQuery("""
            SET NOCOUNT ON;
            SELECT SettingKey, ISNULL(SettingValue, '')
            FROM dbo.CustomerSettings
            ORDER BY SettingKey;
            """);

        foreach (var row in rows)
        {
            // Lines that did not split into at least two fields are skipped, and any fields beyond
            // the second are ignored.
            if (row.Length >= 2)
            {
                settings[row[0]] = row[1];
            }
        }

        lock (SettingsLock)
        {
            cachedSettings = new Dictionary<string, string>(settings, StringComparer.OrdinalIgnoreCase);
        }

        return new Dictionary<string, string>(settings, StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Each key is upserted: an existing row gets the new value and a missing one is inserted,
    /// while keys not in the dictionary are left as they are, so nothing is deleted. All statements
    /// go to sqlcmd as one script, and an empty dictionary sends only SET NOCOUNT ON.
    /// </summary>
    public void SaveSettings(Dictionary<string, string> settings)
    {
        EnsureSettingsTable();
        var sql = new StringBuilder();
        sql.AppendLine("SET NOCOUNT ON;");

        foreach (var setting in settings)
        {
            sql.AppendLine($"""
                MERGE dbo.CustomerSettings AS target
                USING (SELECT {SqlText(setting.Key)} AS SettingKey, {SqlNullableText(setting.Value)} AS SettingValue) AS source
                    ON target.SettingKey = source.SettingKey
                WHEN MATCHED THEN
                    UPDATE SET SettingValue = source.SettingValue
                WHEN NOT MATCHED BY TARGET THEN
                    INSERT (SettingKey, SettingValue)
                    VALUES (source.SettingKey, source.SettingValue);
                """);
        }

        RunNonQuery(sql.ToString());
        // Reached only if the script succeeded, since RunNonQuery throws on a nonzero exit; the
        // cache is then rebuilt on the next read.
        ClearCache();
    }

    public string SaveLogoFile(string sourceFilePath)
    {
        return SaveBrandingFile(sourceFilePath, "logo_");
    }

    public string SaveStampLogoFile(string sourceFilePath)
    {
        return SaveBrandingFile(sourceFilePath, "stamp_logo_");
    }

    /// <summary>
    /// Copies the chosen image into a Branding folder under the user's application data and returns
    /// the new path for the caller to store. The name is the prefix, a local timestamp to the
    /// millisecond and the source extension, for example logo_ followed by 17 digits and .jpg; a
    /// source with no extension gets .png. An existing file of the same name is overwritten.
    /// </summary>
    private static string SaveBrandingFile(string sourceFilePath, string filePrefix)
    {
        var brandingDirectory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "MeridianRecordsManager",
            "Branding");
        Directory.CreateDirectory(brandingDirectory);

        var extension = Path.GetExtension(sourceFilePath);
        if (string.IsNullOrWhiteSpace(extension))
        {
            extension = ".png";
        }

        var destinationPath = Path.Combine(
            brandingDirectory,
            filePrefix + DateTime.Now.ToString("yyyyMMddHHmmssfff") + extension);
        File.Copy(sourceFilePath, destinationPath, true);
        return destinationPath;
    }

    /// <summary>
    /// Returns null when the LogoPath setting is missing, blank or names a file that does not
    /// exist, and also on any exception, including a database or image-format failure.
    /// </summary>
    public static Image? LoadConfiguredLogo()
    {
        try
        {
            var repository = new CustomerSettingsRepository();
            var settings = repository.GetSettings();
            if (!settings.TryGetValue(LogoPath, out var logoPath) || string.IsNullOrWhiteSpace(logoPath) || !File.Exists(logoPath))
            {
                return null;
            }

            // The Bitmap copy lets the loaded image be disposed at once, which releases the file
            // Image.FromFile keeps open, so the returned image is not tied to the file.
            using var image = Image.FromFile(logoPath);
            return new Bitmap(image);
        }
        catch
        {
            return null;
        }
    }

    public static Image? LoadConfiguredLogoOrDefault()
    {
        return AppBrandingHelper.LoadCustomerOrDefaultLogo();
    }

    /// <summary>
    /// Blank or whitespace values count as missing, and any exception while loading settings also
    /// yields defaultValue, so callers cannot tell a missing key from a failed read. A new
    /// repository per call still reuses the static cache.
    /// </summary>
    public static string GetSettingValue(string key, string defaultValue)
    {
        try
        {
            var repository = new CustomerSettingsRepository();
            var settings = repository.GetSettings();
            return settings.TryGetValue(key, out var value) && !string.IsNullOrWhiteSpace(value)
                ? value
                : defaultValue;
        }
        catch
        {
            return defaultValue;
        }
    }

    public static bool IsProductRegistered()
    {
        return LicenseService.IsStoredRegistrationValid();
    }

    /// <summary>
    /// True only when both the user name and password settings hold non-whitespace text; each
    /// lookup goes through GetSettingValue, so a read failure counts as no credentials.
    /// </summary>
    public static bool HasLoginCredentials()
    {
        return !string.IsNullOrWhiteSpace(GetSettingValue(LoginUserName, string.Empty))
               && !string.IsNullOrWhiteSpace(GetSettingValue(LoginPassword, string.Empty));
    }

    private static void EnsureSettingsTable()
    {
        lock (SettingsLock)
        {
            if (settingsTableEnsured)
            {
                return;
            }
        }

        // The OBJECT_ID check makes the script do nothing when the table already exists, so
        // running it again from another thread or a later process has no effect.
        RunNonQuery("""
            IF OBJECT_ID('dbo.CustomerSettings', 'U') IS NULL
            BEGIN
                CREATE TABLE dbo.CustomerSettings
                (
                    SettingKey nvarchar(100) NOT NULL CONSTRAINT PK_CustomerSettings PRIMARY KEY,
                    SettingValue nvarchar(max) NULL
                );
            END;
            """);

        lock (SettingsLock)
        {
            settingsTableEnsured = true;
        }
    }

    private static void ClearCache()
    {
        lock (SettingsLock)
        {
            cachedSettings = null;
        }
    }

    /// <summary>
    /// Runs a SELECT inline with -Q and turns the text output into rows of fields. Lines ending in
    /// "rows affected)" are dropped in case a count line appears, and empty lines are removed by
    /// the split. A nonzero exit throws with sqlcmd's error text.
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

    /// <summary>
    /// Writes the script to a uniquely named UTF-8 temp file and runs it with -i; the finally block
    /// removes the file whether sqlcmd succeeds, fails or throws.
    /// </summary>
    private static void RunNonQuery(string sql)
    {
        var sqlFilePath = Path.Combine(Path.GetTempPath(), "MeridianCustomerSettings_" + Guid.NewGuid().ToString("N") + ".sql");
        File.WriteAllText(sqlFilePath, sql, Encoding.UTF8);
        try
        {
            var result = RunSqlCmd("-i", sqlFilePath);

            if (result.ExitCode != 0)
            {
                throw new InvalidOperationException(result.Error);
            }
        }
        finally
        {
            try
            {
                File.Delete(sqlFilePath);
            }
            catch
            {
                // Temporary SQL files are non-critical leftovers if cleanup fails.
            }
        }
    }

    /// <summary>
    /// Starts sqlcmd against the configured server and database with Windows authentication (-E),
    /// trimmed columns (-W), the tab separator (-s) and no header rows (-h -1), then reads all of
    /// standard output, then all of standard error, and waits for exit. Arguments go through
    /// ArgumentList, so each value reaches sqlcmd as one argument without shell quoting.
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
        process.StartInfo.ArgumentList.Add("-W");
        // -x turns off sqlcmd variable substitution, so "$(" in a value is sent as written.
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

        return new SqlCmdResult(process.ExitCode, output, error);
    }

    /// <summary>
    /// Doubles single quotes and adds the N prefix so the literal keeps Unicode text, e.g. O'Brien
    /// becomes N'O''Brien'. Line breaks are joined in as CHAR values, so no line of a value can be
    /// read by sqlcmd as a GO or a command.
    /// </summary>
    private static string SqlText(string value) => "N'" + value.Replace("'", "''").Replace("\r", "' + CHAR(13) + N'").Replace("\n", "' + CHAR(10) + N'") + "'";

    /// <summary>
    /// Whitespace-only values become NULL rather than a quoted literal.
    /// </summary>
    private static string SqlNullableText(string value) => string.IsNullOrWhiteSpace(value) ? "NULL" : SqlText(value);

    /// <summary>
    /// Exit code plus the full captured standard output and standard error text of one sqlcmd run.
    /// </summary>
    private sealed record SqlCmdResult(int ExitCode, string Output, string Error);
}
