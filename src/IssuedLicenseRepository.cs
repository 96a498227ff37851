using System.Data;
using System.Globalization;
using Microsoft.Data.SqlClient;

namespace TalneFen;

/// <summary>
/// The licensing register of issued licences in dbo.tblIssuedLicenses, created on first use.
/// </summary>
internal sealed class IssuedLicenseRepository
{
    private static readonly object EnsureLock = new();
    private static bool tableEnsured;

    public DataTable GetIssuedLicenses()
    {
        var table = new DataTable
        {
            Columns =
            {
                { "IssuedLicenseID", typeof(int) },
                { "RegisteredOwner", typeof(string) },
                { "CustomerNumber", typeof(int) },
                { "LicenseType", typeof(string) },
                { "TrialDays", typeof(int) },
                { "IssueDate", typeof(DateTime) },
                { "SerialNumber", typeof(string) },
                { "UnlockKey", typeof(string) },
                { "Notes", typeof(string) }
            }
        };

        Run("""
            SELECT IssuedLicenseID, RegisteredOwner, CustomerNumber, LicenseType, TrialDays,
                   CONVERT(varchar(10), IssueDate, 23), SerialNumber, UnlockKey, ISNULL(Notes, '')
            FROM dbo.tblIssuedLicenses
            ORDER BY IssueDate DESC, IssuedLicenseID DESC;
            """, null, reader =>
        {
            while (reader.Read())
            {
                table.Rows.Add(
                    reader.GetInt32(0),
                    reader.GetString(1),
                    reader.GetInt32(2),
                    reader.GetString(3),
                    reader.IsDBNull(4) ? DBNull.Value : reader.GetInt32(4),
                    DateTime.ParseExact(reader.GetString(5), "yyyy-MM-dd", CultureInfo.InvariantCulture),
                    reader.GetString(6),
                    reader.GetString(7),
                    reader.GetString(8));
            }
        });
        return table;
    }

    /// <summary>
    /// A null id inserts, unless the register already holds the serial, which is then updated; an id updates
    /// that record.
    /// </summary>
    public void SaveIssuedLicense(
        LicenseCodeResult license,
        int customerNumber,
        DateTime issueDate,
        string notes,
        string licenseType,
        int trialDays,
        int? issuedLicenseId)
    {
        Run("""
            IF @IssuedLicenseID IS NULL AND NOT EXISTS (SELECT 1 FROM dbo.tblIssuedLicenses WHERE SerialNumber = @SerialNumber)
                INSERT INTO dbo.tblIssuedLicenses
                    (RegisteredOwner, CustomerNumber, LicenseType, TrialDays, IssueDate, SerialNumber, UnlockKey, Notes)
                VALUES
                    (@RegisteredOwner, @CustomerNumber, @LicenseType, @TrialDays, @IssueDate, @SerialNumber, @UnlockKey, @Notes);
            ELSE
                UPDATE dbo.tblIssuedLicenses
                SET RegisteredOwner = @RegisteredOwner,
                    CustomerNumber = @CustomerNumber,
                    LicenseType = @LicenseType,
                    TrialDays = @TrialDays,
                    IssueDate = @IssueDate,
                    SerialNumber = @SerialNumber,
                    UnlockKey = @UnlockKey,
                    Notes = @Notes
                WHERE IssuedLicenseID = @IssuedLicenseID
                   OR (@IssuedLicenseID IS NULL AND SerialNumber = @SerialNumber);
            """, command =>
        {
            command.Parameters.AddWithValue("@IssuedLicenseID", (object?)issuedLicenseId ?? DBNull.Value);
            command.Parameters.AddWithValue("@RegisteredOwner", license.RegisteredOwner);
            command.Parameters.AddWithValue("@CustomerNumber", customerNumber);
            command.Parameters.AddWithValue("@LicenseType", licenseType);
            command.Parameters.AddWithValue("@TrialDays", licenseType == LicenseService.TrialLicenseType ? trialDays : (object)DBNull.Value);
            command.Parameters.AddWithValue("@IssueDate", issueDate.Date);
            command.Parameters.AddWithValue("@SerialNumber", license.SerialNumber);
            command.Parameters.AddWithValue("@UnlockKey", license.UnlockKey);
            command.Parameters.AddWithValue("@Notes", string.IsNullOrWhiteSpace(notes) ? DBNull.Value : notes);
        }, null);
    }

    private static void Run(string sql, Action<SqlCommand>? addParameters, Action<SqlDataReader>? read)
    {
        EnsureTable();
        using var connection = DocumentLogRepository.CreateConnection();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        addParameters?.Invoke(command);
        connection.Open();
        if (read is null)
        {
            command.ExecuteNonQuery();
            return;
        }

        using var reader = command.ExecuteReader();
        read(reader);
    }

    private static void EnsureTable()
    {
        lock (EnsureLock)
        {
            if (tableEnsured)
            {
                return;
            }

            using var connection = DocumentLogRepository.CreateConnection();
            using var command = connection.CreateCommand();
            command.CommandText = """
                IF OBJECT_ID('dbo.tblIssuedLicenses', 'U') IS NULL
                BEGIN
                    CREATE TABLE dbo.tblIssuedLicenses
                    (
                        IssuedLicenseID int IDENTITY(1,1) NOT NULL CONSTRAINT PK_tblIssuedLicenses PRIMARY KEY,
                        RegisteredOwner nvarchar(250) NOT NULL,
                        CustomerNumber int NOT NULL,
                        LicenseType varchar(10) NOT NULL,
                        TrialDays int NULL,
                        IssueDate date NOT NULL,
                        SerialNumber varchar(40) NOT NULL CONSTRAINT UQ_tblIssuedLicenses_SerialNumber UNIQUE,
                        UnlockKey varchar(40) NOT NULL,
                        Notes nvarchar(1000) NULL
                    );
                END;
                """;
            connection.Open();
            command.ExecuteNonQuery();
            tableEnsured = true;
        }
    }
}
