/*
 * Data shapes passed between text extraction, document analysis and the review of proposed
 * metadata. Confidence is a decimal compared against fixed cut-offs in DocumentConfidenceRules,
 * and suggestions and keywords derive their band from it. DocumentFieldSuggestion also works out
 * whether a proposal clashes with the field's current value and whether it may fill the field
 * without user action, and the audit repository reads the same properties when saving accepted
 * values.
 */
namespace TalneFen;

public static class DocumentConfidenceRules
{
    /// <summary>
    /// Lowest confidence that counts as Moderate and that lets a suggestion whose source is not
    /// Detected fill a field automatically.
    /// </summary>
    public const decimal AutoPopulateThreshold = 0.50m;

    /// <summary>
    /// Arms are tried in order, so each band covers a half-open range: 0.90 and up is VeryStrong,
    /// 0.75 up to below 0.90 is Strong, 0.50 up to below 0.75 is Moderate, and anything lower,
    /// negatives included, is Low. For example 0.75 gives Strong and 0.4999 gives Low.
    /// </summary>
    public static DocumentConfidenceBand GetBand(decimal confidence)
    {
        return confidence switch
        {
            >= 0.90m => DocumentConfidenceBand.VeryStrong,
            >= 0.75m => DocumentConfidenceBand.Strong,
            >= AutoPopulateThreshold => DocumentConfidenceBand.Moderate,
            _ => DocumentConfidenceBand.Low
        };
    }
}

public sealed class DocumentAnalysisIssue
{
    public DocumentAnalysisIssueCode Code { get; set; }
    public DocumentAnalysisIssueSeverity Severity { get; set; }
    public string Message { get; set; } = string.Empty;
    public string? FieldName { get; set; }
}

public sealed class ExtractedPageText
{
    public int PageNumber { get; set; }
    public string Text { get; set; } = string.Empty;
    public bool UsedOcr { get; set; }
    public decimal? OcrConfidence { get; set; }
}

public sealed class OcrPageResult
{
    public string Text { get; set; } = string.Empty;
    public DocumentTextExtractionStatus Status { get; set; }
    public string? StatusMessage { get; set; }
    public decimal? Confidence { get; set; }

    /// <summary>
    /// Text counts only when the status is Success or PoorOcrQuality and the text has
    /// non-whitespace content, so poor OCR output is still treated as usable.
    /// </summary>
    public bool HasUsableText =>
        Status is DocumentTextExtractionStatus.Success or DocumentTextExtractionStatus.PoorOcrQuality &&
        !string.IsNullOrWhiteSpace(Text);
}

public sealed class ExtractedDocumentText
{
    public DocumentTextExtractionStatus Status { get; set; }
    public string? StatusMessage { get; set; }
    public string FullText { get; set; } = string.Empty;
    public int PageCount { get; set; }
    public List<ExtractedPageText> Pages { get; set; } = [];
    public bool UsedOcr { get; set; }
    public List<DocumentAnalysisIssue> Issues { get; set; } = [];

    public bool HasUsableText =>
        Status is DocumentTextExtractionStatus.Success or DocumentTextExtractionStatus.PoorOcrQuality &&
        !string.IsNullOrWhiteSpace(FullText);
}

public sealed class DocumentFieldSuggestion
{
    public string FieldName { get; set; } = string.Empty;
    public string? CurrentValue { get; set; }
    public string? Value { get; set; }
    public MetadataSourceType SourceType { get; set; }
    public decimal Confidence { get; set; }
    public string? Evidence { get; set; }
    public bool IsSelectedByDefault { get; set; }

    public DocumentConfidenceBand ConfidenceBand => DocumentConfidenceRules.GetBand(Confidence);

    /// <summary>
    /// A conflict needs both values non-blank and different after trimming, ignoring case; an empty
    /// current value never conflicts.
    /// </summary>
    public bool HasConflict =>
        !string.IsNullOrWhiteSpace(CurrentValue) &&
        !string.IsNullOrWhiteSpace(Value) &&
        !CurrentValue.Trim().Equals(Value.Trim(), StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Required fields never auto-fill. Otherwise the value must be non-blank and free of conflict,
    /// and then a Detected source passes at any confidence while others need at least 0.50:
    /// Suggested at 0.49 fails, Detected at 0.10 passes.
    /// </summary>
    public bool CanAutoPopulate =>
        SourceType != MetadataSourceType.Required &&
        !string.IsNullOrWhiteSpace(Value) &&
        !HasConflict &&
        (SourceType is MetadataSourceType.Detected || Confidence >= DocumentConfidenceRules.AutoPopulateThreshold);
}

public sealed class DocumentExtractedAttribute
{
    public string AttributeName { get; set; } = string.Empty;
    public string? AttributeValue { get; set; }
    /// <summary>
    /// Attributes default to Extracted when no source is set.
    /// </summary>
    public MetadataSourceType SourceType { get; set; } = MetadataSourceType.Extracted;
    public string? SourceText { get; set; }
    public int? PageNumber { get; set; }
    public decimal? Confidence { get; set; }
}

public sealed class DocumentKeyword
{
    public string Value { get; set; } = string.Empty;
    public MetadataSourceType SourceType { get; set; }
    public decimal Confidence { get; set; }
    public string? Evidence { get; set; }
    public int? PageNumber { get; set; }

    public DocumentConfidenceBand ConfidenceBand => DocumentConfidenceRules.GetBand(Confidence);
}

public sealed class DocumentAnalysisResult
{
    public DocumentAnalysisStatus Status { get; set; }
    public string? StatusMessage { get; set; }

    public string? ProposedFileName { get; set; }
    public string? Description { get; set; }
    public string? Subject { get; set; }
    public DateTime? DocumentDate { get; set; }
    public int? Pages { get; set; }
    public string? Originator { get; set; }
    public string? DocumentType { get; set; }
    public int? SuggestedCategoryId { get; set; }
    public int? SuggestedFolderId { get; set; }
    public List<DocumentExtractedAttribute> Attributes { get; set; } = [];
    public List<string> Keywords { get; set; } = [];
    public List<DocumentKeyword> KeywordDetails { get; set; } = [];
    public List<DocumentFieldSuggestion> FieldSuggestions { get; set; } = [];
    public List<DocumentAnalysisIssue> Issues { get; set; } = [];

    /// <summary>
    /// Always true whatever the status, so no analysis result blocks manual entry.
    /// </summary>
    public bool CanContinueManually => true;
}
