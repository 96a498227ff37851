namespace TalneFen;

/// <summary>
/// One row of dbo.tblDocumentLog, as DocumentLogRepository reads it and frmRegister builds it.
/// </summary>
public sealed class DocumentLogRecord
{
    public long RecordID { get; set; }
    public string CategoryCode { get; set; } = string.Empty;
    public string CollectionCode { get; set; } = string.Empty;
    public string CollectionName { get; set; } = string.Empty;
    public string FolderNumber { get; set; } = string.Empty;
    public string DocumentTypeCode { get; set; } = string.Empty;
    public string MediaTypeCode { get; set; } = string.Empty;
    public string MediaTypeName { get; set; } = string.Empty;
    public bool IsElectronicMedia { get; set; }
    public string FileStorageMode { get; set; } = string.Empty;
    public string StoredFilePath { get; set; } = string.Empty;
    public string OriginalFileName { get; set; } = string.Empty;
    public DateTime DocumentDate { get; set; }
    public DateTime RecordedDate { get; set; }
    public DateTime DateSequence { get; set; }
    public int? Pages { get; set; }
    public string OriginatingEntity { get; set; } = string.Empty;
    public string Subject { get; set; } = string.Empty;
    public string Notes { get; set; } = string.Empty;
    public DateTime? ActionRequiredDate { get; set; }
    public string Action { get; set; } = string.Empty;
    public int? RetentionYears { get; set; }
    public bool RetainPermanently { get; set; }
    public bool IsArchived { get; set; }
    public DateTime? ArchivedDate { get; set; }
    public long? ArchiveRecordID { get; set; }
    public string ArchiveReason { get; set; } = string.Empty;

    /// <summary>
    /// Computed as the search SQL computes it: no date when kept permanently or with no retention period.
    /// </summary>
    public DateTime? RetentionUntil => RetainPermanently || RetentionYears is null
        ? null
        : DocumentDate.AddYears(RetentionYears.Value);
}
