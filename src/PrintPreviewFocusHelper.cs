using System.Windows.Forms;

namespace TalneFen;

public static class PrintPreviewFocusHelper
{
    /// <summary>
    /// Focus work waits for Shown because the window must be on screen; any failure there is
    /// swallowed.
    /// </summary>
    public static void FocusWhenShown(Form preview)
    {
        preview.StartPosition = FormStartPosition.CenterParent;

        preview.Shown += (_, _) =>
        {
            try
            {
                preview.WindowState = FormWindowState.Maximized;
                preview.Activate();
                preview.BringToFront();
                preview.Focus();
            }
            catch
            {
                // Never block printing because focus failed.
            }
        };
    }
}
