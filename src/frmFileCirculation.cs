namespace TalneFen;

/// <summary>
/// Checks folders out to employees and back in; the constructors, controls and handlers are in frmFileCirculation.Designer.cs.
/// </summary>
public partial class frmFileCirculation : Form
{
}
