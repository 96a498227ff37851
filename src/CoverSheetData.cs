namespace TalneFen;

/// <summary>
/// What a document's cover sheet shows, as frmRegister and frmDocumentLogSelector fill it and frmCoverPage lays it out.
/// </summary>
public sealed class CoverSheetData
{
    public string FileNumber { get; set; } = string.Empty;
    public string RecordID { get; set; } = string.Empty;
    public int Pages { get; set; }
    public DateTime DocumentDate { get; set; }
    public DateTime RecordedDate { get; set; }
    public DateTime? DisposeDate { get; set; }
    public bool DoNotDispose { get; set; }
    public string FileName { get; set; } = string.Empty;
    public string DocumentType { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string Subject { get; set; } = string.Empty;
    public string? Content { get; set; }
    public Image? Logo { get; set; }
}
