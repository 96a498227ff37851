using System.Data;
using System.Globalization;

namespace TalneFen;

/// <summary>
/// Employees who borrow folders, in dbo.tblEmployees, created on first use. Departments are the ones employees hold.
/// </summary>
public sealed class EmployeeRepository
{

    public DataTable GetEmployees()
    {
        EnsureTable();
        return SqlQuery.Table("""
            SELECT EmployeeID, ISNULL(EmployeeCode, ''), ISNULL(FirstName, ''), ISNULL(LastName, ''), DisplayName,
                   ISNULL(Department, ''), ISNULL(Phone, ''), ISNULL(Email, ''), CAST(IsActive AS int), ISNULL(Notes, '')
            FROM dbo.tblEmployees
            ORDER BY DisplayName, EmployeeID;
            """, null,
            ("EmployeeID", typeof(int)), ("EmployeeCode", typeof(string)), ("FirstName", typeof(string)), ("LastName", typeof(string)),
            ("DisplayName", typeof(string)), ("Department", typeof(string)), ("Phone", typeof(string)), ("Email", typeof(string)),
            ("IsActive", typeof(bool)), ("Notes", typeof(string)));
    }

    public DataTable GetDepartments()
    {
        EnsureTable();
        return SqlQuery.Table("""
            SELECT ROW_NUMBER() OVER (ORDER BY Department), Department
            FROM (SELECT DISTINCT Department FROM dbo.tblEmployees WHERE Department IS NOT NULL AND LTRIM(RTRIM(Department)) <> '') departments
            ORDER BY Department;
            """, null, ("DepartmentID", typeof(int)), ("DepartmentName", typeof(string)));
    }

    public List<EmployeeRecord> GetActiveEmployees()
    {
        EnsureTable();
        return SqlQuery.Table("""
            SELECT EmployeeID, DisplayName FROM dbo.tblEmployees WHERE IsActive = 1 ORDER BY DisplayName;
            """, null, ("EmployeeID", typeof(int)), ("DisplayName", typeof(string)))
            .Rows.Cast<DataRow>()
            .Select(row => new EmployeeRecord { EmployeeID = (int)row["EmployeeID"], DisplayName = (string)row["DisplayName"] })
            .ToList();
    }

    /// <summary>A null id adds the employee; otherwise the employee with that id is updated.</summary>
    public void SaveEmployee(int? employeeID, string employeeCode, string firstName, string lastName, string displayName, string department, string phone, string email, bool isActive, string notes)
    {
        EnsureTable();
        SqlQuery.Execute("""
            IF @EmployeeID IS NULL
                INSERT INTO dbo.tblEmployees (EmployeeCode, FirstName, LastName, DisplayName, Department, Phone, Email, IsActive, Notes)
                VALUES (@EmployeeCode, @FirstName, @LastName, @DisplayName, @Department, @Phone, @Email, @IsActive, @Notes);
            ELSE
                UPDATE dbo.tblEmployees
                SET EmployeeCode = @EmployeeCode, FirstName = @FirstName, LastName = @LastName, DisplayName = @DisplayName,
                    Department = @Department, Phone = @Phone, Email = @Email, IsActive = @IsActive, Notes = @Notes,
                    ModifiedDate = SYSDATETIME()
                WHERE EmployeeID = @EmployeeID;
            """, new Dictionary<string, object?>
        {
            ["@EmployeeID"] = employeeID,
            ["@EmployeeCode"] = NullIfBlank(employeeCode),
            ["@FirstName"] = NullIfBlank(firstName),
            ["@LastName"] = NullIfBlank(lastName),
            ["@DisplayName"] = displayName.Trim(),
            ["@Department"] = NullIfBlank(department),
            ["@Phone"] = NullIfBlank(phone),
            ["@Email"] = NullIfBlank(email),
            ["@IsActive"] = isActive ? 1 : 0,
            ["@Notes"] = string.IsNullOrWhiteSpace(notes) ? null : notes
        });
    }

    public void SetEmployeeActive(int employeeID, bool isActive)
    {
        EnsureTable();
        SqlQuery.Execute("""
            UPDATE dbo.tblEmployees SET IsActive = @IsActive, ModifiedDate = SYSDATETIME() WHERE EmployeeID = @EmployeeID;
            """, new Dictionary<string, object?> { ["@EmployeeID"] = employeeID, ["@IsActive"] = isActive ? 1 : 0 });
    }

    /// <summary>The id of the employee with this display name, added first when there is none; 0 for a blank name.</summary>
    public int SaveEmployeeIfMissing(string displayName)
    {
        if (string.IsNullOrWhiteSpace(displayName))
        {
            return 0;
        }

        EnsureTable();
        return Convert.ToInt32(SqlQuery.Scalar("""
            IF NOT EXISTS (SELECT 1 FROM dbo.tblEmployees WHERE DisplayName = @DisplayName)
                INSERT INTO dbo.tblEmployees (DisplayName, IsActive) VALUES (@DisplayName, 1);
            SELECT TOP 1 EmployeeID FROM dbo.tblEmployees WHERE DisplayName = @DisplayName ORDER BY IsActive DESC, EmployeeID;
            """, new Dictionary<string, object?> { ["@DisplayName"] = displayName.Trim() }), CultureInfo.InvariantCulture);
    }

    private static object? NullIfBlank(string value) => string.IsNullOrWhiteSpace(value) ? null : value.Trim();

    private static void EnsureTable()
    {
        SqlQuery.EnsureOnce("""
            IF OBJECT_ID('dbo.tblEmployees', 'U') IS NULL
            BEGIN
                CREATE TABLE dbo.tblEmployees
                (
                    EmployeeID int IDENTITY(1,1) NOT NULL CONSTRAINT PK_tblEmployees PRIMARY KEY,
                    EmployeeCode nvarchar(20) NULL,
                    FirstName nvarchar(80) NULL,
                    LastName nvarchar(80) NULL,
                    DisplayName nvarchar(150) NOT NULL,
                    Department nvarchar(100) NULL,
                    Phone nvarchar(50) NULL,
                    Email nvarchar(150) NULL,
                    IsActive bit NOT NULL CONSTRAINT DF_tblEmployees_IsActive DEFAULT (1),
                    Notes nvarchar(max) NULL,
                    CreatedDate datetime2 NOT NULL CONSTRAINT DF_tblEmployees_CreatedDate DEFAULT (SYSDATETIME()),
                    ModifiedDate datetime2 NULL
                );
            END;
            """);
    }
}
