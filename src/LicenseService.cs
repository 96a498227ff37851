using System.Globalization;
using System.Text.RegularExpressions;

namespace TalneFen;

/// <summary>
/// Reads licence serials and checks the registration stored in the customer settings. A registration is
/// valid when the stored unlock key matches the stored owner and serial; a trial also ends at its activation
/// date plus its trial days.
/// </summary>
internal static class LicenseService
{
    public const string TrialLicenseType = "Trial";
    public const string FullLicenseType = "Full";

    private static readonly Regex SerialPattern = new(@"^(?<type>TRL|FUL)-(?<days>\d{3})-(?<customer>\d{5})-(?<date>\d{8})$", RegexOptions.IgnoreCase);
    private static bool licensingAdministratorCopy;

    public static void EnableLicensingAdministratorCopy()
    {
        licensingAdministratorCopy = true;
    }

    public static bool IsLicensingAdministratorCopy()
    {
        return licensingAdministratorCopy;
    }

    public static bool IsTrialSerialNumber(string serialNumber)
    {
        var match = SerialPattern.Match(serialNumber?.Trim() ?? string.Empty);
        return match.Success && match.Groups["type"].Value.Equals("TRL", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>"Trial" or "Full"; an unreadable serial gives an empty string.</summary>
    public static string GetLicenseType(string serialNumber)
    {
        return !SerialPattern.IsMatch(serialNumber?.Trim() ?? string.Empty)
            ? string.Empty
            : IsTrialSerialNumber(serialNumber!) ? TrialLicenseType : FullLicenseType;
    }

    /// <summary>The trial days a trial serial carries; 0 for a full licence or an unreadable serial.</summary>
    public static int GetTrialDays(string serialNumber)
    {
        return IsTrialSerialNumber(serialNumber)
            ? int.Parse(SerialPattern.Match(serialNumber.Trim()).Groups["days"].Value, CultureInfo.InvariantCulture)
            : 0;
    }

    /// <summary>The key must have been made for this exact owner and this serial, and the serial must be readable.</summary>
    public static bool IsValidUnlockKey(string registeredOwner, string serialNumber, string unlockKey)
    {
        return !string.IsNullOrWhiteSpace(registeredOwner)
            && SerialPattern.IsMatch(serialNumber?.Trim() ?? string.Empty)
            && string.Equals(
                LicenseCodeGenerator.ComputeUnlockKey(registeredOwner, serialNumber!),
                (unlockKey ?? string.Empty).Trim().ToUpperInvariant(),
                StringComparison.Ordinal);
    }

    /// <summary>True when a trial's activation date plus its trial days lies before today.</summary>
    public static bool IsTrialExpired(string serialNumber, DateTime activationDate, DateTime today)
    {
        return IsTrialSerialNumber(serialNumber) && activationDate.Date.AddDays(GetTrialDays(serialNumber)) < today.Date;
    }

    /// <summary>Never throws: an unreadable or missing registration is simply not valid.</summary>
    public static bool IsStoredRegistrationValid()
    {
        try
        {
            var settings = new CustomerSettingsRepository().GetSettings();
            string Setting(string key) => settings.TryGetValue(key, out var value) ? value.Trim() : string.Empty;
            var serial = Setting(CustomerSettingsRepository.ProductSerialNumber);
            return Setting(CustomerSettingsRepository.ProductRegistered) == "1"
                && IsValidUnlockKey(Setting(CustomerSettingsRepository.RegisteredOwner), serial, Setting(CustomerSettingsRepository.ProductUnlockKey))
                && !IsStoredTrialExpired(settings);
        }
        catch
        {
            return false;
        }
    }

    /// <summary>Never throws: without a stored trial there is nothing to expire.</summary>
    public static bool IsStoredTrialExpired()
    {
        try
        {
            return IsStoredTrialExpired(new CustomerSettingsRepository().GetSettings());
        }
        catch
        {
            return false;
        }
    }

    private static bool IsStoredTrialExpired(IReadOnlyDictionary<string, string> settings)
    {
        settings.TryGetValue(CustomerSettingsRepository.ProductSerialNumber, out var serial);
        settings.TryGetValue(CustomerSettingsRepository.ProductTrialActivationDate, out var activation);
        if (string.IsNullOrWhiteSpace(serial) || !IsTrialSerialNumber(serial!))
        {
            return false;
        }

        // A trial whose activation date cannot be read counts as expired.
        return !DateTime.TryParseExact(activation?.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var activationDate)
            || IsTrialExpired(serial!, activationDate, DateTime.Today);
    }
}
