/*
 * Outcome states for a whole document analysis; NotProcessed is zero, so it is the enum's default
 * value.
 */
namespace TalneFen
{
    public enum DocumentAnalysisStatus
    {
        NotProcessed = 0,
        Success = 1,
        Partial = 2,
        TextUnavailable = 3,
        ProviderUnavailable = 4,
        UnsupportedFormat = 5,
        Failed = 6
    }
}
