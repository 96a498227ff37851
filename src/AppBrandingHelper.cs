/*
 * Supplies the window icon and logo images for the UI, turning any load failure into no icon or a
 * null image instead of an exception. The icon comes from the running executable, and a configured
 * customer logo takes precedence over the bundled default.
 */
namespace TalneFen;

internal static class AppBrandingHelper
{
    private const string DefaultLogoRelativePath = @"Branding\VeldelinLogo.png";

    public static void ApplyIcon(System.Windows.Forms.Form form)
    {
        try
        {
            var icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath);

            if (icon is not null)
            {
                form.Icon = icon;
            }
        }
        catch
        {
            // Keep startup resilient if the executable icon cannot be loaded.
        }
    }

    public static System.Drawing.Image? LoadDefaultLogo()
    {
        try
        {
            var imagePath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, DefaultLogoRelativePath);

            if (!System.IO.File.Exists(imagePath))
            {
                // Falls back to the startup folder when the base directory lacks the file.
                imagePath = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, DefaultLogoRelativePath);
            }

            if (!System.IO.File.Exists(imagePath))
            {
                return null;
            }

            // Image.FromFile keeps the file locked, so the image is copied into a new Bitmap and
            // the original is disposed, releasing the file.
            using var original = System.Drawing.Image.FromFile(imagePath);
            return new System.Drawing.Bitmap(original);
        }
        catch
        {
            return null;
        }
    }

    public static System.Drawing.Image? LoadCustomerOrDefaultLogo()
    {
        // The default logo is loaded only when the repository returns null.
        return CustomerSettingsRepository.LoadConfiguredLogo() ?? LoadDefaultLogo();
    }
}
