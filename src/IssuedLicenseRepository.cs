/*
 * Keeps the register of issued licences in a table that EnsureTable creates when it is absent.
 * Both public methods call EnsureTable first, so a fresh database works for reading as well as
 * writing. SaveIssuedLicense inserts or updates by id or by serial number, and GetIssuedLicenses
 * lists the register with the newest issue first.
 */
using System.Data;

namespace TalneFen;

/// <summary>
/// The licensing register of issued licences in dbo.tblIssuedLicenses, created on first use.
/// </summary>
internal sealed class IssuedLicenseRepository
{

    public DataTable GetIssuedLicenses()
    {
        EnsureTable();
        // IssueDate comes back as yyyy-mm-dd text, and TrialDays is NULL for licences that are not
        // trials.
        return SqlQuery.Table("""
            SELECT IssuedLicenseID, RegisteredOwner, CustomerNumber, LicenseType, TrialDays,
                   CONVERT(varchar(10), IssueDate, 23), SerialNumber, UnlockKey, ISNULL(Notes, '')
            FROM dbo.tblIssuedLicenses
            ORDER BY IssueDate DESC, IssuedLicenseID DESC;
            """, null,
            ("IssuedLicenseID", typeof(int)), ("RegisteredOwner", typeof(string)), ("CustomerNumber", typeof(int)),
            ("LicenseType", typeof(string)), ("TrialDays", typeof(int)), ("IssueDate", typeof(DateTime)),
            ("SerialNumber", typeof(string)), ("UnlockKey", typeof(string)), ("Notes", typeof(string)));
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
        EnsureTable();
        // Three cases are handled. A null id with a new serial inserts. A null id with a known
        // serial updates that row, so saving the same licence twice keeps one row. A given id
        // updates only that row, and nothing changes when no row has the id. The UNIQUE serial
        // constraint makes the update fail if the serial belongs to another row. Trial days are
        // stored only when licenseType equals LicenseService.TrialLicenseType.
        SqlQuery.Execute("""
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
            """, new Dictionary<string, object?>
        {
            ["@IssuedLicenseID"] = issuedLicenseId,
            ["@RegisteredOwner"] = license.RegisteredOwner,
            ["@CustomerNumber"] = customerNumber,
            ["@LicenseType"] = licenseType,
            ["@TrialDays"] = licenseType == LicenseService.TrialLicenseType ? trialDays : null,
            ["@IssueDate"] = issueDate.Date,
            ["@SerialNumber"] = license.SerialNumber,
            ["@UnlockKey"] = license.UnlockKey,
            ["@Notes"] = string.IsNullOrWhiteSpace(notes) ? null : notes
        });
    }

    private static void EnsureTable()
    {
        // The OBJECT_ID check makes the script do nothing when the table exists. SerialNumber is
        // unique, and only TrialDays and Notes may be NULL.
        SqlQuery.EnsureOnce("""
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
            """);
    }
}
