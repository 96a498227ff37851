using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace TalneFen;

/// <summary>
/// The codes of one issued licence: the owner text the key is bound to, the serial number and the unlock key.
/// </summary>
internal sealed record LicenseCodeResult(string RegisteredOwner, string SerialNumber, string UnlockKey);

/// <summary>
/// Makes licence codes. The serial carries the licence type, the trial days, the customer number and the issue
/// date ("TRL-030-00042-20261213" or "FUL-000-00042-20261213"); the unlock key is a keyed hash of the exact owner
/// text and the serial, so neither can be changed without the key failing.
/// </summary>
internal static class LicenseCodeGenerator
{
    private static readonly byte[] KeySecret = Encoding.UTF8.GetBytes("TalneFen licence register 2026");
    private static readonly Regex Whitespace = new(@"\s+");

    public static LicenseCodeResult CreateLicense(string registeredOwner, int customerNumber, DateTime issueDate)
    {
        return Create(registeredOwner, "FUL", 0, customerNumber, issueDate);
    }

    public static LicenseCodeResult CreateTrialLicense(string registeredOwner, int customerNumber, int trialDays, DateTime issueDate)
    {
        return Create(registeredOwner, "TRL", trialDays, customerNumber, issueDate);
    }

    /// <summary>Surrounding spaces are removed and inner runs of whitespace become one space.</summary>
    public static string NormalizeOwner(string registeredOwner)
    {
        return Whitespace.Replace(registeredOwner ?? string.Empty, " ").Trim();
    }

    /// <summary>Five groups of four hex digits, from HMAC-SHA256 over the normalized owner and the serial.</summary>
    public static string ComputeUnlockKey(string registeredOwner, string serialNumber)
    {
        using var hmac = new HMACSHA256(KeySecret);
        var hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(NormalizeOwner(registeredOwner) + "\n" + serialNumber.Trim().ToUpperInvariant()));
        var hex = Convert.ToHexString(hash, 0, 10);
        return string.Join("-", Enumerable.Range(0, 5).Select(group => hex.Substring(group * 4, 4)));
    }

    private static LicenseCodeResult Create(string registeredOwner, string typeCode, int trialDays, int customerNumber, DateTime issueDate)
    {
        var owner = NormalizeOwner(registeredOwner);
        var serial = string.Format(
            CultureInfo.InvariantCulture,
            "{0}-{1:D3}-{2:D5}-{3:yyyyMMdd}",
            typeCode,
            trialDays,
            customerNumber,
            issueDate.Date);
        return new LicenseCodeResult(owner, serial, ComputeUnlockKey(owner, serial));
    }
}
