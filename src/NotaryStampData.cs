/*
 * Holds one notary stamp's settings: commission details, the date shown, and the stamp's
 * placement, size, rotation, colour, style and logo choice.
 */
namespace TalneFen;

public sealed class NotaryStampData
{
    public string NotaryName { get; set; } = string.Empty;
    public string Jurisdiction { get; set; } = string.Empty;
    public string CommissionNumber { get; set; } = string.Empty;
    public string County { get; set; } = string.Empty;
    public string State { get; set; } = string.Empty;
    /// <summary>
    /// Null when no expiry date is set.
    /// </summary>
    public DateTime? CommissionExpires { get; set; }
    public DateTime StampDate { get; set; } = DateTime.Today;
    /// <summary>
    /// Sizes and offsets are in inches; the defaults give a 3 by 1.4 inch stamp one inch from the
    /// left and top.
    /// </summary>
    public decimal LeftInches { get; set; } = 1.0m;
    public decimal TopInches { get; set; } = 1.0m;
    public decimal WidthInches { get; set; } = 3.0m;
    public decimal HeightInches { get; set; } = 1.4m;
    public string StampStyle { get; set; } = "Round Seal";
    public string StampPurpose { get; set; } = "Notary";
    public Color StampColor { get; set; } = Color.Black;
    public decimal RotationDegrees { get; set; }
    public string StampLogoSource { get; set; } = "Default stamp image";
    public string StampLogoPath { get; set; } = string.Empty;
}
