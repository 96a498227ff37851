/*
 * Starts the application by reading configuration and database settings from the command-line
 * arguments and then choosing the first form. A one-time token handed over from another session
 * signs its active user straight into the main menu. Otherwise an unregistered product opens the
 * ID screen, an empty user table opens user setup, and anything else opens the login form. Only
 * one Application.Run executes per start.
 */
using System.Windows.Forms;

namespace TalneFen;

internal static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        ApplicationConfiguration.Initialize();

        AppDatabaseConfig.Initialize(args);

        // The flag is matched case-insensitively anywhere in the argument list.
        if (args.Any(argument => argument.Equals("--licensing-admin", StringComparison.OrdinalIgnoreCase)))
        {
            LicenseService.EnableLicensingAdministratorCopy();
        }

        string? transferToken = ApplicationSessionService.GetTokenFromArguments(args);

        if (!string.IsNullOrWhiteSpace(transferToken))
        {
            try
            {
                UserAccount? transferredUser = ApplicationSessionService.ConsumeOneTimeToken(transferToken);

                // A null or inactive user falls through to the normal startup path, as does any
                // exception, after its warning.
                if (transferredUser?.IsActive == true)
                {
                    CurrentUserSession.SignIn(transferredUser);
                    Application.Run(new frmMainMenu());
                    return;
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(
                    "The additional session could not reuse your login. " + exception.Message,
                    "New Session",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }

        // An expired trial only shows a notice; startup still continues to the registration check.
        if (LicenseService.IsStoredTrialExpired())
        {
            MessageBox.Show(
                "Your Trovalo trial has expired. Please enter a commercial license key to continue.",
                "Trial Expired",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        if (!CustomerSettingsRepository.IsProductRegistered())
        {
            Application.Run(new frmIDScreen());
            return;
        }

        var users = new UserRepository();
        if (!users.HasUsers())
        {
            Application.Run(new frmUserSetup());
        }
        else
        {
            Application.Run(new frmLogin());
        }
    }
}
