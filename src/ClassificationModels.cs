/*
 * Plain data records for a two-level classification: each folder row points to its category
 * through CategoryId, and both carry a code or number, a display name and a description.
 */
namespace TalneFen;

public sealed class ClassificationCategoryRecord
{
    public int CategoryId { get; set; }
    public string CategoryCode { get; set; } = string.Empty;
    public string CategoryName { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
}

public sealed class ClassificationFolderRecord
{
    public int FolderId { get; set; }
    public int CategoryId { get; set; }
    public string FolderNumber { get; set; } = string.Empty;
    public string FolderName { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
}
