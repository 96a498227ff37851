namespace TalneFen;

/// <summary>A row of dbo.Folders, as the circulation screen names its columns.</summary>
public sealed class Folder
{
    public string CategoryCode { get; set; } = string.Empty;
    public string FolderNumber { get; set; } = string.Empty;
    public string FolderName { get; set; } = string.Empty;
    public bool IsActive { get; set; }
}

/// <summary>A row of dbo.Categories, as the circulation screen names its columns.</summary>
public sealed class FilingCategory
{
    public string CategoryCode { get; set; } = string.Empty;
    public string CategoryName { get; set; } = string.Empty;
    public bool IsActive { get; set; }
}

/// <summary>A folder found by the circulation search; Subject holds the folder name.</summary>
public sealed class FilingRecord
{
    public string CategoryCode { get; set; } = string.Empty;
    public string FolderNumber { get; set; } = string.Empty;
    public string Subject { get; set; } = string.Empty;
}

/// <summary>A row of dbo.tblFileCirculation.</summary>
public sealed class FileCirculationEntry
{
    public long CirculationID { get; set; }
    public string CategoryCode { get; set; } = string.Empty;
    public string FolderNumber { get; set; } = string.Empty;
    public string Subject { get; set; } = string.Empty;
    public string CheckedOutTo { get; set; } = string.Empty;
    public string CheckedOutBy { get; set; } = string.Empty;
}

/// <summary>An active employee who can borrow folders.</summary>
public sealed class EmployeeRecord
{
    public int EmployeeID { get; set; }
    public string DisplayName { get; set; } = string.Empty;
}
