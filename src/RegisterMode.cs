/*
 * Selects whether a record is entered new, edited or only viewed; EnterNewRecord is the default.
 */
namespace TalneFen
{
    public enum RegisterMode
    {
        EnterNewRecord = 0,
        EditRecord = 1,
        ViewRecord = 2
    }
}
