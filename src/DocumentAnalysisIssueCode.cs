/*
 * Lists the reasons an analysis can report an issue: unreadable or protected files, poor or
 * missing text, unmatched fields, and service or processing failures.
 */
namespace TalneFen
{
    public enum DocumentAnalysisIssueCode
    {
        FileUnreadable = 0,
        PasswordProtectedPdf = 1,
        NoOcrTextDetected = 2,
        PoorOcrQuality = 3,
        UnsupportedFormat = 4,
        DocumentDateNotFound = 5,
        OriginatorNotFound = 6,
        CategoryMatchNotFound = 7,
        FolderMatchNotFound = 8,
        IntelligenceServiceUnavailable = 9,
        ExtractionFailed = 10,
        AnalysisFailed = 11
    }
}
