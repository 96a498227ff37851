/*
 * Issues and redeems short-lived one-time tokens that carry the logged-in user's identity, and
 * reads such a token back from command-line arguments. CreateOneTimeToken stores only the token's
 * SHA-256 hex hash, with the current user, the OS user name and a two-minute expiry, and returns
 * the plain token. ConsumeOneTimeToken hashes a received token and, in one UPDATE, marks the
 * matching live row consumed and loads its user. All database work runs through the sqlcmd tool
 * with a trusted connection, and EnsureTable runs before each operation so the table exists.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace TalneFen;

internal static class ApplicationSessionService
{
    private const string TokenArgumentName = "--session-token";

    public static string SessionTokenArgumentName => TokenArgumentName;

    public static string CreateOneTimeToken()
    {
        if (CurrentUserSession.CurrentUser == null)
        {
            throw new InvalidOperationException("A user must be logged in before opening another session.");
        }

        EnsureTable();

        // 32 random bytes encode to 44 Base64 characters ending in one '='. Trimming it and
        // swapping '+' and '/' gives a 43-character URL-safe token.
        string token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32))
            .TrimEnd('=')
            .Replace('+', '-')
            .Replace('/', '_');
        string tokenHash = HashToken(token);

        // Expired or already consumed rows are deleted before the insert. The expiry is set two
        // minutes after creation by the server clock.
        RunNonQuery($@"
DELETE FROM dbo.ApplicationSessions
WHERE ExpiresDate < SYSDATETIME()
   OR ConsumedDate IS NOT NULL;

INSERT INTO dbo.ApplicationSessions
    (SessionTokenHash, UserID, CreatedDate, ExpiresDate, CreatedBy)
VALUES
    ({SqlText(tokenHash)}, {CurrentUserSession.CurrentUser.UserID}, SYSDATETIME(), DATEADD(MINUTE, 2, SYSDATETIME()), {SqlText(Environment.UserName)});");

        return token;
    }

    public static UserAccount? ConsumeOneTimeToken(string token)
    {
        if (string.IsNullOrWhiteSpace(token))
        {
            return null;
        }

        EnsureTable();

        string tokenHash = HashToken(token.Trim());
        // The UPDATE with OUTPUT claims the row in one statement. After one call sets
        // ConsumedDate, a repeat call matches nothing. A match also needs the same OS user that
        // created the token. The final SELECT returns the UserID as text, or '' when no row was
        // claimed.
        string userIdOutput = RunScalar($@"
DECLARE @Consumed table (UserID int);

UPDATE dbo.ApplicationSessions
   SET ConsumedDate = SYSDATETIME()
OUTPUT inserted.UserID INTO @Consumed
WHERE SessionTokenHash = {SqlText(tokenHash)}
  AND CreatedBy = {SqlText(Environment.UserName)}
  AND UserID IS NOT NULL
  AND ConsumedDate IS NULL
  AND ExpiresDate >= SYSDATETIME();

SELECT ISNULL(CONVERT(varchar(20), (SELECT TOP 1 UserID FROM @Consumed)), '');");

        // An empty result fails to parse, so a missing, expired, reused or foreign token gives
        // null.
        if (!int.TryParse(userIdOutput, out int userId))
        {
            return null;
        }

        return new UserRepository().GetUser(userId);
    }

    public static string? GetTokenFromArguments(string[] args)
    {
        // The loop stops before the last element because a value must follow the name. For
        // example, a trailing "--session-token" alone returns null.
        for (int index = 0; index < args.Length - 1; index++)
        {
            if (args[index].Equals(TokenArgumentName, StringComparison.OrdinalIgnoreCase))
            {
                return args[index + 1];
            }
        }

        return null;
    }

    private static string HashToken(string token)
    {
        byte[] bytes = SHA256.HashData(Encoding.UTF8.GetBytes(token));
        return Convert.ToHexString(bytes);
    }

    private static void EnsureTable()
    {
        // The COL_LENGTH step adds UserID to an existing table that lacks it.
        RunNonQuery(@"
IF OBJECT_ID('dbo.ApplicationSessions', 'U') IS NULL
BEGIN
    CREATE TABLE dbo.ApplicationSessions
    (
        SessionTokenHash nvarchar(128) NOT NULL CONSTRAINT PK_ApplicationSessions PRIMARY KEY,
        UserID int NULL,
        CreatedDate datetime2 NOT NULL,
        ExpiresDate datetime2 NOT NULL,
        CreatedBy nvarchar(150) NOT NULL,
        ConsumedDate datetime2 NULL
    );
END;

IF COL_LENGTH('dbo.ApplicationSessions', 'UserID') IS NULL
    ALTER TABLE dbo.ApplicationSessions ADD UserID int NULL;");
    }

    private static string RunScalar(string sql)
    {
        // -W trims padding and "-h -1" drops column headers, so the value is the first nonblank
        // line that is not a "rows affected)" message.
        SqlCmdResult result = RunSqlCmd("-Q", "SET NOCOUNT ON;" + Environment.NewLine + sql, includeFormatting: true);
        if (result.ExitCode != 0)
        {
            throw new InvalidOperationException(result.Error);
        }

        return result.Output
            .Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).Select(part => part.Trim()).Where(part => part.Length > 0)
            .FirstOrDefault(line => !line.EndsWith("rows affected)", StringComparison.OrdinalIgnoreCase)) ?? string.Empty;
    }

    private static void RunNonQuery(string sql)
    {
        SqlCmdResult result = RunSqlCmd("-Q", "SET NOCOUNT ON;" + Environment.NewLine + sql, includeFormatting: false);
        if (result.ExitCode != 0)
        {
            throw new InvalidOperationException(result.Error);
        }
    }

    private static SqlCmdResult RunSqlCmd(string commandOption, string commandValue, bool includeFormatting)
    {
        using Process process = new();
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
        // -b makes a failed statement end sqlcmd with a nonzero exit code.
        process.StartInfo.ArgumentList.Add("-b");
        if (includeFormatting)
        {
            process.StartInfo.ArgumentList.Add("-W");
            process.StartInfo.ArgumentList.Add("-h");
            process.StartInfo.ArgumentList.Add("-1");
        }

        process.StartInfo.ArgumentList.Add(commandOption);
        process.StartInfo.ArgumentList.Add(commandValue);

        process.Start();
        // Standard output is read to the end before standard error and before waiting for exit.
        string output = process.StandardOutput.ReadToEnd();
        string error = process.StandardError.ReadToEnd();
        process.WaitForExit();

        return new SqlCmdResult(process.ExitCode, output, error);
    }

    private static string SqlText(string value)
    {
        // Single quotes are doubled inside an N'' Unicode literal, so a'b becomes N'a''b'.
        return "N'" + value.Replace("'", "''") + "'";
    }

    private sealed record SqlCmdResult(int ExitCode, string Output, string Error);
}
