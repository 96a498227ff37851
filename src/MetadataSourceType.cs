/*
 * Tags where a metadata value came from; System is zero and therefore the default.
 */
namespace TalneFen
{
    public enum MetadataSourceType
    {
        System = 0,
        Extracted = 1,
        Suggested = 2,
        Required = 3,
        Detected = 4,
        Mixed = 5,
        Inferred = 6
    }
}
