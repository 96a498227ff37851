/*
 * Holds the category, file name and optional picture for one paper file label.
 */
using System.Drawing;

namespace TalneFen;

public sealed class PaperFileLabelData
{
    public string Category { get; set; } = string.Empty;
    public string FileName { get; set; } = string.Empty;
    public Image? Picture { get; set; }
}
