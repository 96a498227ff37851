/*
 * Keeps user accounts, the five built-in roles and user-to-role links in SQL Server, hashes and
 * checks passwords, and reaches the database only by starting the sqlcmd command-line tool with
 * Windows integrated authentication. The constructor creates or extends the security tables, seeds
 * the roles, and turns a login held in customer settings into an administrator when no active user
 * exists. Passwords are stored as an uppercase-hex PBKDF2-SHA256 hash beside a random base64 salt.
 * Every statement is text with values inlined as literals and a fixed SET preamble in front. Row
 * queries pass the script on the command line and parse tab-separated output; scalar and non-query
 * calls run it from a temporary .sql file.
 */
using System.Data;
using System.Diagnostics;
using System.Text;
using System.Security.Cryptography;
using System.Globalization;

namespace TalneFen;

/// <summary>
/// Holds no fields, so all state lives in the database and every call starts at least one new
/// sqlcmd process.
/// </summary>
internal sealed class UserRepository
{
    /// <summary>
    /// These strings must match tblRoles.RoleName exactly: EnsureSecurityTables seeds rows with
    /// them, and SaveUser links roles by name.
    /// </summary>
    public const string RoleAdministrator = "Administrator";
    public const string RoleManager = "Manager";
    public const string RoleRecordsClerk = "Records Clerk";
    public const string RoleViewer = "Viewer";
    public const string RoleAuditor = "Auditor";

    /// <summary>
    /// Passed to sqlcmd as its column separator, and RunQuery splits each output line on it, so a
    /// tab inside a stored value would add an extra field.
    /// </summary>
    private const char FieldSeparator = '\t';
    /// <summary>
    /// The round count is not stored with the hash, so changing it makes VerifyPassword reject
    /// every existing password.
    /// </summary>
    private const int Pbkdf2Iterations = 120_000;
    /// <summary>
    /// Prepended to every script. The XML .value() call in GetUser and GetUsers needs
    /// QUOTED_IDENTIFIER ON, which sqlcmd leaves off by default. NOCOUNT keeps "rows affected"
    /// lines out of the parsed output.
    /// </summary>
    private const string SqlPreamble = """
        SET NOCOUNT ON;
        SET ANSI_NULLS ON;
        SET QUOTED_IDENTIFIER ON;
        SET ANSI_PADDING ON;
        SET ANSI_WARNINGS ON;
        SET CONCAT_NULL_YIELDS_NULL ON;
        SET ARITHABORT ON;
        SET NUMERIC_ROUNDABORT OFF;
        """;

    /// <summary>
    /// The schema must exist before MigrateLegacyLoginIfNeeded queries tblUsers, so the order
    /// matters; each new repository costs at least two sqlcmd runs.
    /// </summary>
    public UserRepository()
    {
        EnsureSecurityTables();
        MigrateLegacyLoginIfNeeded();
    }

    /// <summary>
    /// Counts only active users. The count is converted to varchar because RunScalar returns the
    /// first line of digits it finds.
    /// </summary>
    public bool HasUsers()
    {
        var value = RunScalar("""
            SELECT CONVERT(varchar(20), COUNT(*))
            FROM dbo.tblUsers
            WHERE IsActive = 1;
            """);
        return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var count) && count > 0;
    }

    /// <summary>
    /// Returns the reloaded account only for an active user whose password verifies, or who is
    /// recovered through the legacy path below; every other case gives null.
    /// </summary>
    public UserAccount? ValidateLogin(string userName, string password)
    {
        // A blank user name or an empty password is rejected at once. A password of spaces still
        // goes on to hashing.
        if (string.IsNullOrWhiteSpace(userName) || string.IsNullOrEmpty(password))
        {
            return null;
        }

        // SqlText trims again. Whether case matters in the name match depends on the column's
        // collation.
        var normalizedUserName = userName.Trim();
        // Column order fixes the indexes used below: 0 ID, 1 name, 2 display name, 3 hash, 4 salt,
        // 5 active, 6 must-change.
        var rows = RunQuery($"""
            SET NOCOUNT ON;
            SELECT TOP 1
                UserID,
                UserName,
                ISNULL(DisplayName, ''),
                PasswordHash,
                PasswordSalt,
                CAST(IsActive AS int),
                CAST(MustChangePassword AS int)
            FROM dbo.tblUsers
            WHERE UserName = {SqlText(normalizedUserName)};
            """);

        // Inactive accounts are refused before any hashing. A line with fewer than seven fields
        // means the query output did not parse.
        if (rows.Count == 0 || rows[0].Length < 7 || rows[0][5].Trim() != "1")
        {
            return null;
        }

        var storedHash = rows[0][3].Trim();
        var salt = rows[0][4].Trim();
        if (!VerifyPassword(password, salt, storedHash))
        {
            // If the account lost its stored password but the older company
            // login setting still holds one, re-enable that login and
            // administrator role with the password the user just typed.
            if (!string.IsNullOrWhiteSpace(storedHash) || !LegacyCredentialsMatch(normalizedUserName, password))
            {
                // Any non-empty stored hash blocks the legacy path, so only an account with no
                // hash can be recovered this way.
                return null;
            }

            // Passing the typed password makes SaveUser store a fresh salt and hash, so the next
            // login verifies normally. Existing roles are kept, or Administrator is granted when
            // there are none. mustChangePassword keeps its default false, which clears that flag.
            var existingUserID = ToInt(rows[0][0]);
            var existingUser = GetUser(existingUserID);
            SaveUser(
                existingUserID,
                rows[0][1],
                string.IsNullOrWhiteSpace(rows[0][2]) ? rows[0][1] : rows[0][2],
                password,
                isActive: true,
                roles: existingUser?.Roles.Count > 0 ? existingUser.Roles : [RoleAdministrator]);
        }

        // The row read above still holds the ID after a recovery. The account is reloaded so the
        // caller gets the roles and flags as they stand now.
        var userID = ToInt(rows[0][0]);
        UpdateLastLogin(userID);
        return GetUser(userID);
    }

    /// <summary>
    /// The FOR XML PATH subquery joins role names as ";Manager;Viewer", and STUFF removes the first
    /// character to give "Manager;Viewer". Inactive users are returned as well.
    /// </summary>
    public UserAccount? GetUser(int userID)
    {
        var rows = RunQuery($"""
            SET NOCOUNT ON;
            SELECT
                u.UserID,
                u.UserName,
                ISNULL(u.DisplayName, ''),
                CAST(u.IsActive AS int),
                CAST(u.MustChangePassword AS int),
                ISNULL(STUFF((
                    SELECT ';' + r.RoleName
                    FROM dbo.tblUserRoles ur
                    INNER JOIN dbo.tblRoles r ON r.RoleID = ur.RoleID
                    WHERE ur.UserID = u.UserID
                    ORDER BY r.RoleName
                    FOR XML PATH(''), TYPE).value('.', 'nvarchar(max)'), 1, 1, ''), '')
            FROM dbo.tblUsers u
            WHERE u.UserID = {userID};
            """);

        // Null covers an unknown ID as well as a line that did not parse into six fields.
        if (rows.Count == 0 || rows[0].Length < 6)
        {
            return null;
        }

        // ISNULL turns a user with no roles into an empty string, which splits into an empty Roles
        // list.
        return new UserAccount
        {
            UserID = ToInt(rows[0][0]),
            UserName = rows[0][1],
            DisplayName = rows[0][2],
            IsActive = rows[0][3].Trim() == "1",
            MustChangePassword = rows[0][4].Trim() == "1",
            Roles = rows[0][5].Split(';', StringSplitOptions.RemoveEmptyEntries).Select(part => part.Trim()).Where(part => part.Length > 0).ToList()
        };
    }

    /// <summary>
    /// Builds a display table of every user, active or not, ordered by name. Roles are joined with
    /// "; " here, so STUFF removes two characters: "; Auditor; Viewer" becomes "Auditor; Viewer".
    /// Style 23 renders LastLoginDate as yyyy-mm-dd, or as an empty string if the user has never
    /// logged in.
    /// </summary>
    public DataTable GetUsers()
    {
        var table = new DataTable();
        table.Columns.Add("UserID", typeof(int));
        table.Columns.Add("UserName", typeof(string));
        table.Columns.Add("DisplayName", typeof(string));
        table.Columns.Add("Roles", typeof(string));
        table.Columns.Add("IsActive", typeof(bool));
        table.Columns.Add("MustChangePassword", typeof(bool));
        table.Columns.Add("LastLoginDate", typeof(string));

        var rows = RunQuery("""
            SET NOCOUNT ON;
            SELECT
                u.UserID,
                u.UserName,
                ISNULL(u.DisplayName, ''),
                ISNULL(STUFF((
                    SELECT '; ' + r.RoleName
                    FROM dbo.tblUserRoles ur
                    INNER JOIN dbo.tblRoles r ON r.RoleID = ur.RoleID
                    WHERE ur.UserID = u.UserID
                    ORDER BY r.RoleName
                    FOR XML PATH(''), TYPE).value('.', 'nvarchar(max)'), 1, 2, ''), ''),
                CAST(u.IsActive AS int),
                CAST(u.MustChangePassword AS int),
                ISNULL(CONVERT(varchar(10), u.LastLoginDate, 23), '')
            FROM dbo.tblUsers u
            ORDER BY u.UserName;
            """);

        foreach (var row in rows)
        {
            // A line with too few fields is skipped instead of failing the whole table.
            if (row.Length < 7)
            {
                continue;
            }

            table.Rows.Add(ToInt(row[0]), row[1], row[2], row[3], row[4].Trim() == "1", row[5].Trim() == "1", row[6]);
        }

        return table;
    }

    /// <summary>
    /// Lists all roles by name. A missing description becomes an empty string.
    /// </summary>
    public DataTable GetRoles()
    {
        var table = new DataTable();
        table.Columns.Add("RoleID", typeof(int));
        table.Columns.Add("RoleName", typeof(string));
        table.Columns.Add("Description", typeof(string));

        var rows = RunQuery("""
            SET NOCOUNT ON;
            SELECT RoleID, RoleName, ISNULL(Description, '')
            FROM dbo.tblRoles
            ORDER BY RoleName;
            """);

        foreach (var row in rows)
        {
            // Lines with fewer than three fields are dropped.
            if (row.Length >= 3)
            {
                table.Rows.Add(ToInt(row[0]), row[1], row[2]);
            }
        }

        return table;
    }

    /// <summary>
    /// Inserts when userID is null and updates otherwise. It returns the user's ID, read from the
    /// script's final SELECT. Roles are linked by name against tblRoles, so a name with no matching
    /// role links nothing.
    /// </summary>
    public int SaveUser(int? userID, string userName, string displayName, string password, bool isActive, IEnumerable<string> roles, bool mustChangePassword = false)
    {
        var normalizedUserName = userName.Trim();
        var normalizedDisplayName = displayName.Trim();
        // A blank display name falls back to the user name.
        if (string.IsNullOrWhiteSpace(normalizedDisplayName))
        {
            normalizedDisplayName = normalizedUserName;
        }

        // The user being edited is excluded, so saving a user under its own name passes. The
        // UNIQUE constraint on UserName backs this check.
        if (UserNameExists(normalizedUserName, userID))
        {
            throw new InvalidOperationException("A user with this user name already exists. Select that user from the list to edit it, or enter a different user name.");
        }

        // On update, an empty password leaves the hash and salt out of the SET list entirely. The
        // fragment ends in a comma because IsActive follows it.
        var passwordUpdate = string.Empty;
        if (!string.IsNullOrEmpty(password))
        {
            var hashParts = HashPassword(password);
            passwordUpdate = $"""
                PasswordHash = {SqlText(hashParts.Hash)},
                PasswordSalt = {SqlText(hashParts.Salt)},
                """;
        }

        // Blank names are dropped, the rest are trimmed, and case-insensitive duplicates are
        // removed: [" Viewer", "viewer", ""] becomes "Viewer".
        var selectedRoles = string.Join(";", roles
            .Where(role => !string.IsNullOrWhiteSpace(role))
            .Select(role => role.Trim())
            .Distinct(StringComparer.OrdinalIgnoreCase));

        // New users always generate their own random salt. Updating an existing
        // user only replaces the stored salt when a new password is given.
        var hash = userID is null ? HashPassword(password ?? string.Empty) : null;

        // For an insert, OUTPUT INTO captures the new identity so the role rows and the final
        // SELECT can use it. For an update, all existing role links are deleted and then rebuilt.
        // An empty role list becomes IN (N''), which keeps the SQL valid.
        var sql = userID is null
            ? $"""
                DECLARE @NewUserID table (UserID int);
                INSERT INTO dbo.tblUsers
                (
                    UserName,
                    DisplayName,
                    PasswordHash,
                    PasswordSalt,
                    IsActive,
                    MustChangePassword,
                    CreatedDate
                )
                OUTPUT inserted.UserID INTO @NewUserID
                VALUES
                (
                    {SqlText(normalizedUserName)},
                    {SqlNullableText(normalizedDisplayName)},
                    {SqlText(hash?.Hash ?? string.Empty)},
                    {SqlText(hash?.Salt ?? string.Empty)},
                    {SqlBit(isActive)},
                    {SqlBit(mustChangePassword)},
                    SYSDATETIME()
                );

                INSERT INTO dbo.tblUserRoles (UserID, RoleID)
                SELECT UserID, RoleID
                FROM @NewUserID
                CROSS JOIN dbo.tblRoles
                WHERE RoleName IN ({SqlTextList(selectedRoles)});

                SELECT CONVERT(varchar(20), UserID) FROM @NewUserID;
                """
            : $"""
                UPDATE dbo.tblUsers
                SET UserName = {SqlText(normalizedUserName)},
                    DisplayName = {SqlNullableText(normalizedDisplayName)},
                    {passwordUpdate}
                    IsActive = {SqlBit(isActive)},
                    MustChangePassword = {SqlBit(mustChangePassword)},
                    ModifiedDate = SYSDATETIME()
                WHERE UserID = {userID.Value};

                DELETE FROM dbo.tblUserRoles WHERE UserID = {userID.Value};
                INSERT INTO dbo.tblUserRoles (UserID, RoleID)
                SELECT {userID.Value}, RoleID
                FROM dbo.tblRoles
                WHERE RoleName IN ({SqlTextList(selectedRoles)});

                SELECT CONVERT(varchar(20), {userID.Value});
                """;

        // Because NOCOUNT hides row counts, the first integer line is the final SELECT's ID.
        return ToInt(RunScalar(sql));
    }

    /// <summary>
    /// Always replaces the salt and clears MustChangePassword. Password strength is not checked
    /// here; that is IsValidPassword's job.
    /// </summary>
    public void ChangePassword(int userID, string password)
    {
        var hash = HashPassword(password);
        RunNonQuery($"""
            UPDATE dbo.tblUsers
            SET PasswordHash = {SqlText(hash.Hash)},
                PasswordSalt = {SqlText(hash.Salt)},
                MustChangePassword = 0,
                ModifiedDate = SYSDATETIME()
            WHERE UserID = {userID};
            """);
    }

    /// <summary>
    /// Counts rows with this name, leaving out exceptUserID when one is given. Any count above zero
    /// means the name is taken.
    /// </summary>
    private static bool UserNameExists(string userName, int? exceptUserID)
    {
        var exceptClause = exceptUserID is null
            ? string.Empty
            : $" AND UserID <> {exceptUserID.Value}";

        var value = RunScalar($"""
            SELECT CONVERT(varchar(20), COUNT(*))
            FROM dbo.tblUsers
            WHERE UserName = {SqlText(userName)}
            {exceptClause};
            """);

        return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var count) && count > 0;
    }

    /// <summary>
    /// A deactivated user fails ValidateLogin and no longer counts for HasUsers. Role links stay in
    /// place.
    /// </summary>
    public void SetUserActive(int userID, bool isActive)
    {
        RunNonQuery($"""
            UPDATE dbo.tblUsers
            SET IsActive = {SqlBit(isActive)},
                ModifiedDate = SYSDATETIME()
            WHERE UserID = {userID};
            """);
    }

    /// <summary>
    /// Requires at least 8 UTF-16 characters, a letter, a digit and no whitespace. For example,
    /// "abcdefg1" passes, "abcdefgh" fails for lack of a digit, and "abc 1234x" fails on the space.
    /// </summary>
    public static bool IsValidPassword(string password)
    {
        return password.Length >= 8
               && password.Any(char.IsLetter)
               && password.Any(char.IsDigit)
               && !password.Any(char.IsWhiteSpace);
    }

    /// <summary>
    /// Runs only when no active user exists, so inactive accounts do not stop it. If the legacy
    /// name already belongs to an inactive user, SaveUser throws and the constructor fails with it.
    /// </summary>
    private void MigrateLegacyLoginIfNeeded()
    {
        if (HasUsers())
        {
            return;
        }

        var legacyUserName = CustomerSettingsRepository.GetSettingValue("LoginUserName", string.Empty);
        var legacyPassword = CustomerSettingsRepository.GetSettingValue("LoginPassword", string.Empty);
        if (string.IsNullOrWhiteSpace(legacyUserName) || string.IsNullOrWhiteSpace(legacyPassword))
        {
            return;
        }

        SaveUser(null, legacyUserName.Trim(), legacyUserName.Trim(), legacyPassword, isActive: true, roles: [RoleAdministrator]);
    }

    /// <summary>
    /// Reads both settings again on every call. The name is compared case-insensitively and the
    /// password exactly.
    /// </summary>
    private static bool LegacyCredentialsMatch(string userName, string password)
    {
        var legacyUserName = CustomerSettingsRepository.GetSettingValue("LoginUserName", string.Empty);
        var legacyPassword = CustomerSettingsRepository.GetSettingValue("LoginPassword", string.Empty);
        return userName.Equals(legacyUserName, StringComparison.OrdinalIgnoreCase)
               && password.Equals(legacyPassword, StringComparison.Ordinal);
    }

    /// <summary>
    /// Only LastLoginDate changes. ModifiedDate is left alone.
    /// </summary>
    private static void UpdateLastLogin(int userID)
    {
        RunNonQuery($"""
            UPDATE dbo.tblUsers
            SET LastLoginDate = SYSDATETIME()
            WHERE UserID = {userID};
            """);
    }

    /// <summary>
    /// Can be run repeatedly. It creates each table only if missing and adds MustChangePassword and
    /// LastLoginDate to a tblUsers that lacks them. The MERGE inserts or refreshes the five roles
    /// and has no delete branch, so other roles survive.
    /// </summary>
    private static void EnsureSecurityTables()
    {
        RunNonQuery($"""
            IF OBJECT_ID('dbo.tblUsers', 'U') IS NULL
            BEGIN
                CREATE TABLE dbo.tblUsers
                (
                    UserID int IDENTITY(1,1) NOT NULL CONSTRAINT PK_tblUsers PRIMARY KEY,
                    UserName nvarchar(80) NOT NULL CONSTRAINT UQ_tblUsers_UserName UNIQUE,
                    DisplayName nvarchar(150) NULL,
                    PasswordHash nvarchar(256) NOT NULL,
                    PasswordSalt nvarchar(128) NOT NULL,
                    IsActive bit NOT NULL CONSTRAINT DF_tblUsers_IsActive DEFAULT (1),
                    MustChangePassword bit NOT NULL CONSTRAINT DF_tblUsers_MustChangePassword DEFAULT (0),
                    LastLoginDate datetime2 NULL,
                    CreatedDate datetime2 NOT NULL CONSTRAINT DF_tblUsers_CreatedDate DEFAULT (SYSDATETIME()),
                    ModifiedDate datetime2 NULL
                );
            END;

            IF COL_LENGTH('dbo.tblUsers', 'MustChangePassword') IS NULL
                ALTER TABLE dbo.tblUsers ADD MustChangePassword bit NOT NULL CONSTRAINT DF_tblUsers_MustChangePassword DEFAULT (0);

            IF COL_LENGTH('dbo.tblUsers', 'LastLoginDate') IS NULL
                ALTER TABLE dbo.tblUsers ADD LastLoginDate datetime2 NULL;

            IF OBJECT_ID('dbo.tblRoles', 'U') IS NULL
            BEGIN
                CREATE TABLE dbo.tblRoles
                (
                    RoleID int IDENTITY(1,1) NOT NULL CONSTRAINT PK_tblRoles PRIMARY KEY,
                    RoleName nvarchar(80) NOT NULL CONSTRAINT UQ_tblRoles_RoleName UNIQUE,
                    Description nvarchar(250) NULL
                );
            END;

            IF OBJECT_ID('dbo.tblUserRoles', 'U') IS NULL
            BEGIN
                CREATE TABLE dbo.tblUserRoles
                (
                    UserID int NOT NULL,
                    RoleID int NOT NULL,
                    CONSTRAINT PK_tblUserRoles PRIMARY KEY (UserID, RoleID),
                    CONSTRAINT FK_tblUserRoles_User FOREIGN KEY (UserID) REFERENCES dbo.tblUsers(UserID),
                    CONSTRAINT FK_tblUserRoles_Role FOREIGN KEY (RoleID) REFERENCES dbo.tblRoles(RoleID)
                );
            END;

            MERGE dbo.tblRoles AS target
            USING
            (
                SELECT {SqlText(RoleAdministrator)} AS RoleName, N'Full access, including users and security.' AS Description
                UNION ALL SELECT {SqlText(RoleManager)}, N'Can manage records, circulation, employees, and master data.'
                UNION ALL SELECT {SqlText(RoleRecordsClerk)}, N'Can enter records and check files in and out.'
                UNION ALL SELECT {SqlText(RoleViewer)}, N'Can search and view records.'
                UNION ALL SELECT {SqlText(RoleAuditor)}, N'Can view records and reports for review.'
            ) AS source
                ON target.RoleName = source.RoleName
            WHEN MATCHED THEN
                UPDATE SET Description = source.Description
            WHEN NOT MATCHED BY TARGET THEN
                INSERT (RoleName, Description)
                VALUES (source.RoleName, source.Description);
            """);
    }

    /// <summary>
    /// The 16 random bytes become a 24-character base64 salt. The 64-character hex hash fits
    /// PasswordHash nvarchar(256).
    /// </summary>
    private static PasswordParts HashPassword(string password)
    {
        var salt = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
        return new PasswordParts(salt, HashPasswordWithSalt(password, salt));
    }

    /// <summary>
    /// Recomputes the hash with the stored salt and compares the bytes in fixed time. A stored hash
    /// that is not hex, or a salt that is not base64, raises FormatException and counts as a
    /// mismatch.
    /// </summary>
    private static bool VerifyPassword(string password, string salt, string storedHash)
    {
        try
        {
            var computedHash = Convert.FromHexString(HashPasswordWithSalt(password, salt));
            var expectedHash = Convert.FromHexString(storedHash);
            return computedHash.Length == expectedHash.Length
                   && CryptographicOperations.FixedTimeEquals(computedHash, expectedHash);
        }
        catch (FormatException)
        {
            return false;
        }
    }

    /// <summary>
    /// The salt must be base64. The output is 32 PBKDF2-HMAC-SHA256 bytes written as uppercase hex,
    /// which FromHexString reads back in either case.
    /// </summary>
    private static string HashPasswordWithSalt(string password, string salt)
    {
        var saltBytes = Convert.FromBase64String(salt);
        using var pbkdf2 = new Rfc2898DeriveBytes(password, saltBytes, Pbkdf2Iterations, HashAlgorithmName.SHA256);
        var hash = pbkdf2.GetBytes(32);
        return Convert.ToHexString(hash);
    }

    /// <summary>
    /// Passes the script as the -Q argument. With headers off, each non-empty output line is one
    /// row, split on the tab: "7\tadmin\tAdmin" gives ["7","admin","Admin"]. Any "rows affected"
    /// line is filtered out. A non-zero exit code throws with sqlcmd's message.
    /// </summary>
    private static List<string[]> RunQuery(string sql)
    {
        var result = RunSqlCmd("-Q", SqlPreamble + Environment.NewLine + sql);

        if (result.ExitCode != 0)
        {
            throw new InvalidOperationException(GetSqlCmdMessage(result));
        }

        return result.Output
            .Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries)
            .Where(line => !line.EndsWith("rows affected)", StringComparison.OrdinalIgnoreCase))
            .Select(line => line.Split(FieldSeparator).Select(field => field.TrimEnd()).ToArray())
            .ToList();
    }

    /// <summary>
    /// The temp file name carries a new GUID, so concurrent calls never share a file.
    /// </summary>
    private static string RunScalar(string sql)
    {
        var path = Path.Combine(Path.GetTempPath(), "MeridianUsers_" + Guid.NewGuid().ToString("N") + ".sql");
        File.WriteAllText(path, SqlPreamble + Environment.NewLine + sql, Encoding.UTF8);
        try
        {
            var result = RunSqlCmd("-i", path);
            if (result.ExitCode != 0)
            {
                throw new InvalidOperationException(GetSqlCmdMessage(result));
            }

            // Takes the first trimmed line that parses as an integer, which is why every scalar
            // query converts its value to varchar digits.
            var value = result.Output
                .Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).Select(part => part.Trim()).Where(part => part.Length > 0)
                .FirstOrDefault(line => !line.EndsWith("rows affected)", StringComparison.OrdinalIgnoreCase)
                                        && int.TryParse(line.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out _));

            // GetSqlCmdMessage never returns blank text, so a run with no integer line always
            // throws here and never returns an empty string.
            if (string.IsNullOrWhiteSpace(value))
            {
                var message = GetSqlCmdMessage(result);
                if (!string.IsNullOrWhiteSpace(message))
                {
                    throw new InvalidOperationException(message);
                }
            }

            return value ?? string.Empty;
        }
        finally
        {
            // The temp file is removed even when sqlcmd fails. A failed delete is ignored so it
            // cannot hide the SQL outcome.
            try { File.Delete(path); } catch { }
        }
    }

    /// <summary>
    /// Output is discarded; only the exit code counts. Because of -b, a SQL error makes that code
    /// non-zero.
    /// </summary>
    private static void RunNonQuery(string sql)
    {
        var path = Path.Combine(Path.GetTempPath(), "MeridianUsers_" + Guid.NewGuid().ToString("N") + ".sql");
        File.WriteAllText(path, SqlPreamble + Environment.NewLine + sql, Encoding.UTF8);
        try
        {
            var result = RunSqlCmd("-i", path);
            if (result.ExitCode != 0)
            {
                throw new InvalidOperationException(GetSqlCmdMessage(result));
            }
        }
        finally
        {
            try { File.Delete(path); } catch { }
        }
    }

    /// <summary>
    /// -E uses Windows authentication and -b sets a non-zero exit code on SQL errors. -W strips
    /// trailing spaces, -s sets the tab separator and -h -1 suppresses header rows. ArgumentList
    /// quotes each entry, so the whole script passed with -Q stays one argument.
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
        process.StartInfo.ArgumentList.Add("-b");
        process.StartInfo.ArgumentList.Add("-W");
        process.StartInfo.ArgumentList.Add("-s");
        process.StartInfo.ArgumentList.Add(FieldSeparator.ToString());
        process.StartInfo.ArgumentList.Add("-h");
        process.StartInfo.ArgumentList.Add("-1");
        process.StartInfo.ArgumentList.Add(commandOption);
        process.StartInfo.ArgumentList.Add(commandValue);

        process.Start();
        // Standard output is read to the end before standard error, and both before the exit wait.
        var output = process.StandardOutput.ReadToEnd();
        var error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        return new SqlCmdResult(process.ExitCode, output, error);
    }

    /// <summary>
    /// Without -r, sqlcmd writes server errors to standard output, so Output is used when Error is
    /// blank. A fixed text is the last fallback.
    /// </summary>
    private static string GetSqlCmdMessage(SqlCmdResult result)
    {
        var message = string.IsNullOrWhiteSpace(result.Error) ? result.Output : result.Error;
        return string.IsNullOrWhiteSpace(message)
            ? "SQL Server did not return an error message."
            : message.Trim();
    }

    /// <summary>
    /// Turns "Manager;Viewer" into N'Manager', N'Viewer'. A list with no names gives N'', so the IN
    /// clause always has an item.
    /// </summary>
    private static string SqlTextList(string semicolonSeparatedRoles)
    {
        var roles = semicolonSeparatedRoles.Split(';', StringSplitOptions.RemoveEmptyEntries).Select(part => part.Trim()).Where(part => part.Length > 0).ToArray();
        return roles.Length == 0 ? "N''" : string.Join(", ", roles.Select(SqlText));
    }

    /// <summary>
    /// Trims the value and doubles embedded quotes: it's becomes N'it''s'. Hashes and salts also
    /// pass through here.
    /// </summary>
    private static string SqlText(string value) => "N'" + value.Trim().Replace("'", "''") + "'";

    /// <summary>
    /// Null, empty or whitespace text becomes SQL NULL.
    /// </summary>
    private static string SqlNullableText(string value) => string.IsNullOrWhiteSpace(value) ? "NULL" : SqlText(value);

    /// <summary>
    /// Inlined as 1 or 0 for bit columns.
    /// </summary>
    private static int SqlBit(bool value) => value ? 1 : 0;

    /// <summary>
    /// Parses with the invariant culture and throws FormatException on text that is not an integer.
    /// </summary>
    private static int ToInt(string value) => int.Parse(value.Trim(), CultureInfo.InvariantCulture);

    /// <summary>
    /// Salt is base64 and Hash is uppercase hex, as stored in tblUsers.
    /// </summary>
    private sealed record PasswordParts(string Salt, string Hash);

    /// <summary>
    /// Holds the exit code plus the full text sqlcmd wrote to standard output and standard error.
    /// </summary>
    private sealed record SqlCmdResult(int ExitCode, string Output, string Error);
}
