/*
 * Ranks how serious an issue is, with values rising from Information to Error.
 */
namespace TalneFen
{
    public enum DocumentAnalysisIssueSeverity
    {
        Information = 0,
        Warning = 1,
        Error = 2
    }
}
