/*
 * Outcome states for text extraction; zero, the enum's default value, is NotProcessed, and the
 * remaining values separate the different ways reading can fail.
 */
namespace TalneFen
{
    public enum DocumentTextExtractionStatus
    {
        NotProcessed = 0,
        Success = 1,
        FileUnreadable = 2,
        NoUsableText = 3,
        PoorOcrQuality = 4,
        PasswordProtected = 5,
        UnsupportedFormat = 6,
        OcrUnavailable = 7,
        Failed = 8
    }
}
