/*
 * Keeps a record's electronic files on disk. Managed copies go into a per-record folder under the
 * user's application data, linked files are renamed where they are, and any stored path can be
 * opened with the system's default program. Names pass through sanitizers that replace characters
 * the platform forbids in file names. BuildStructuredFileName composes a date, category, record,
 * subject name from those sanitized parts.
 */
namespace TalneFen;

internal static class ElectronicFileStorage
{
    /// <summary>
    /// String labels for the two storage modes; the methods in this class do not read them.
    /// </summary>
    public const string ManagedCopy = "Managed";
    public const string LinkedFile = "Linked";

    public static string StoreManagedCopy(long recordID, string sourcePath, string? preferredFileName = null)
    {
        if (!File.Exists(sourcePath))
        {
            throw new FileNotFoundException("The selected electronic file could not be found.", sourcePath);
        }

        var directory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "ElreDex",
            "ElectronicRecords",
            recordID.ToString());
        // CreateDirectory does nothing when the folder exists, so repeated stores for one record
        // share it.
        Directory.CreateDirectory(directory);

        var fileName = MakeSafeFileName(string.IsNullOrWhiteSpace(preferredFileName)
            ? Path.GetFileName(sourcePath)
            : preferredFileName);
        var destination = Path.Combine(directory, fileName);

        // A source that is already at the target path is returned without copying; full paths are
        // compared case-insensitively.
        if (Path.GetFullPath(sourcePath).Equals(Path.GetFullPath(destination), StringComparison.OrdinalIgnoreCase))
        {
            return destination;
        }

        // A name clash gets a 14-digit local-time suffix, so scan.pdf becomes scan_, then the
        // stamp, then .pdf. A second clash within the same second makes File.Copy throw, because
        // it never overwrites.
        if (File.Exists(destination))
        {
            // Preserve history without overwriting a document from a different operation.
            destination = Path.Combine(
                directory,
                Path.GetFileNameWithoutExtension(fileName) + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + Path.GetExtension(fileName));
        }

        File.Copy(sourcePath, destination, overwrite: false);
        return destination;
    }

    /// <summary>
    /// Joins a two-digit year, month and day, then the category, record ID, subject and extension
    /// with dashes. For example, record 42, category HR, subject Lease and extension pdf end in
    /// -HR-42-Lease.pdf.
    /// </summary>
    public static string BuildStructuredFileName(
        DateTime documentDate,
        string categoryCode,
        long recordID,
        string subject,
        string extension)
    {
        var category = MakeSafeComponent(categoryCode, fallback: "UNCLASSIFIED", maximumLength: 30);
        var safeSubject = MakeSafeComponent(subject, fallback: "Untitled", maximumLength: 120);
        var safeExtension = extension.StartsWith('.') ? extension : "." + extension;
        // Only dots, letters and digits are kept, so an empty extension reduces to "." and is
        // replaced with .dat.
        safeExtension = new string(safeExtension.Where(character => character == '.' || char.IsLetterOrDigit(character)).ToArray());
        if (safeExtension.Length <= 1)
        {
            safeExtension = ".dat";
        }

        return MakeSafeFileName($"{documentDate:yy-MM-dd}-{category}-{recordID}-{safeSubject}{safeExtension}");
    }

    public static string RenameFile(string sourcePath, string preferredFileName)
    {
        if (!File.Exists(sourcePath))
        {
            throw new FileNotFoundException("The linked electronic file could not be found.", sourcePath);
        }

        var sourceFullPath = Path.GetFullPath(sourcePath);
        var destination = Path.Combine(Path.GetDirectoryName(sourceFullPath) ?? string.Empty, MakeSafeFileName(preferredFileName));
        // The comparison is case-insensitive, so a rename that changes only letter case returns
        // the existing path without moving the file.
        if (sourceFullPath.Equals(destination, StringComparison.OrdinalIgnoreCase))
        {
            return sourceFullPath;
        }

        if (File.Exists(destination))
        {
            // An existing file at the new name is never replaced.
            throw new IOException("A file with the proposed Trovalo name already exists: " + destination);
        }

        File.Move(sourceFullPath, destination);
        return destination;
    }

    public static void Open(string? path)
    {
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
        {
            throw new FileNotFoundException("The electronic file is not available at the recorded location.", path);
        }

        // Shell execution opens the file with the program associated with its type.
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path)
        {
            UseShellExecute = true,
        });
    }

    /// <summary>
    /// Replaces each invalid character with an underscore, and a blank result falls back to a
    /// default name. The length is not limited here.
    /// </summary>
    private static string MakeSafeFileName(string fileName)
    {
        var safeName = fileName;
        foreach (var invalidCharacter in Path.GetInvalidFileNameChars())
        {
            safeName = safeName.Replace(invalidCharacter, '_');
        }

        return string.IsNullOrWhiteSpace(safeName) ? "ElectronicRecord" : safeName;
    }

    /// <summary>
    /// Turns invalid characters into spaces and collapses runs of whitespace. It then strips outer
    /// dots and spaces and truncates, trimming again so a cut never ends in a dot or space. For
    /// example, "  Q3  report. " becomes "Q3 report".
    /// </summary>
    private static string MakeSafeComponent(string value, string fallback, int maximumLength)
    {
        var sanitized = value.Trim();
        foreach (var invalidCharacter in Path.GetInvalidFileNameChars())
        {
            sanitized = sanitized.Replace(invalidCharacter, ' ');
        }

        sanitized = string.Join(" ", sanitized.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries));
        sanitized = sanitized.Trim('.', ' ');
        if (sanitized.Length > maximumLength)
        {
            sanitized = sanitized[..maximumLength].TrimEnd('.', ' ');
        }

        return string.IsNullOrWhiteSpace(sanitized) ? fallback : sanitized;
    }
}
