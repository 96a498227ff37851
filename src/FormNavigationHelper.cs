/*
 * Swaps the calling form for a new child form: the owner is hidden, and the child is created,
 * centered, maximized unless it is a fixed dialog, and shown modelessly with that owner. When the
 * child closes, or if creating or showing it throws, the owner is re-enabled and, if it was
 * visible before, shown again maximized, scrolled to the top and repainted. The wait cursor is
 * cleared once the child appears or on failure.
 */
namespace TalneFen
{
    internal static class FormNavigationHelper
    {
        public static void Open(Form owner, Func<Form> formFactory)
        {
            ArgumentNullException.ThrowIfNull(owner);
            ArgumentNullException.ThrowIfNull(formFactory);

            bool ownerWasVisible = owner.Visible;

            try
            {
                Cursor.Current = Cursors.WaitCursor;

                if (ownerWasVisible)
                {
                    owner.Hide();
                }

                Form child = formFactory();

                child.StartPosition = FormStartPosition.CenterScreen;
                if (child.FormBorderStyle != FormBorderStyle.FixedDialog)
                {
                    child.WindowState = FormWindowState.Maximized;
                }

                child.FormClosed += (_, _) =>
                    RestoreOwner(owner, ownerWasVisible);

                child.Shown += (_, _) =>
                {
                    Cursor.Current = Cursors.Default;
                    child.Activate();
                };

                child.Show(owner);
            }
            catch
            {
                RestoreOwner(owner, ownerWasVisible);
                Cursor.Current = Cursors.Default;
                throw;
            }
        }

        private static void RestoreOwner(Form owner, bool ownerWasVisible)
        {
            // Skipped for a disposed owner, since showing it would throw.
            if (owner.IsDisposed)
            {
                return;
            }

            owner.Enabled = true;

            if (ownerWasVisible)
            {
                owner.Show();
                owner.WindowState = FormWindowState.Maximized;
                owner.AutoScrollPosition = Point.Empty;
                owner.Activate();
                owner.Invalidate(true);
                owner.Update();
            }
        }
    }
}
