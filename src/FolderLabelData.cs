namespace TalneFen;

/// <summary>
/// One folder label, as frmFolderLabelSelector fills it and frmFolderLabel lays it out.
/// </summary>
public sealed class FolderLabelData
{
    public string Category { get; set; } = string.Empty;
    public string FileNumber { get; set; } = string.Empty;
    public string FileName { get; set; } = string.Empty;
    public Image? Picture { get; set; }
    public string LabelFontFamily { get; set; } = "OCR A Extended";
    public float TopFontSizePoints { get; set; }
    public float BottomFontSizePoints { get; set; }
}
