/*
 * Orders confidence levels, with values rising from Low to VeryStrong; Low is the default.
 */
namespace TalneFen
{
    public enum DocumentConfidenceBand
    {
        Low = 0,
        Moderate = 1,
        Strong = 2,
        VeryStrong = 3
    }
}
