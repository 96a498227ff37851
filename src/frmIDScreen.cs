/*
 * Shows the registration dialog, fills its nine boxes from the stored customer settings, and on
 * Register checks the input and the unlock key before writing the whole registration back through
 * CustomerSettingsRepository. Each box is held in a dictionary under its settings key, so one key
 * both finds the box and addresses its stored value. After saving, the stored registration is
 * checked again through LicenseService, and only when that passes does the form hide itself and
 * open login or first-user setup. The registered flag links the exits: closing this form while the
 * flag is unset ends the application, and once it is set the next form's closing ends it instead.
 */
using System.Globalization;

namespace TalneFen;

/// <summary>
/// Product registration: the registered owner and address, the serial number and unlock key, and acceptance of the
/// terms. A key that LicenseService does not accept is refused and nothing is stored; an accepted one is stored
/// and the program goes on to first-user setup or login.
/// </summary>
internal sealed class frmIDScreen : Form
{
    /// <summary>
    /// Keyed by each box's CustomerSettingsRepository key; the constructor fills it, and Field, the
    /// settings load and Register all read it by that key, so Field with a key missing here throws
    /// KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<string, TextBox> fields = new();
    private readonly CheckBox chkAcceptTerms = new();
    private readonly Label lblStatus = new();
    /// <summary>
    /// Set only after a registration has been saved and accepted.
    /// </summary>
    private bool registered;

    public frmIDScreen()
    {
        Name = nameof(frmIDScreen);
        Text = "Product Registration";
        StartPosition = FormStartPosition.CenterScreen;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ClientSize = new Size(640, 600);
        BackColor = SystemColors.InactiveCaption;
        FormClosed += (_, _) =>
        {
            if (!registered) Application.Exit();
        };

        var header = new Panel { BackColor = Color.Navy, Dock = DockStyle.Top, Height = 82 };
        header.Controls.Add(new Label { Text = "Product Registration", ForeColor = Color.Lavender, Font = new Font("Times New Roman", 24, FontStyle.Bold), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
        Controls.Add(header);

        // Rows start below the 82-pixel header and are 38 pixels apart, so the ninth box sits at
        // 104 + 8 × 38 = 408 and the loop leaves y at 446 for the check box; the buttons then go
        // at 486 and the status label at 532.
        int y = 104;
        foreach (var (key, caption) in new[]
        {
            (CustomerSettingsRepository.RegisteredOwner, "Registered Owner"),
            (CustomerSettingsRepository.RegisteredStreetNumber, "Street Number"),
            (CustomerSettingsRepository.RegisteredStreetName, "Street Name"),
            (CustomerSettingsRepository.RegisteredSuite, "Suite"),
            (CustomerSettingsRepository.RegisteredCity, "City"),
            (CustomerSettingsRepository.RegisteredState, "State"),
            (CustomerSettingsRepository.RegisteredZip, "Zip"),
            (CustomerSettingsRepository.ProductSerialNumber, "Serial Number"),
            (CustomerSettingsRepository.ProductUnlockKey, "Unlock Key")
        })
        {
            Controls.Add(new Label { Text = caption, Location = new Point(60, y + 3), Size = new Size(160, 24) });
            var box = new TextBox { Name = "txt" + key, Location = new Point(230, y), Size = new Size(340, 27), BorderStyle = BorderStyle.FixedSingle };
            fields[key] = box;
            Controls.Add(box);
            y += 38;
        }

        chkAcceptTerms.Name = "chkAcceptTerms";
        chkAcceptTerms.Text = "I accept the license terms.";
        chkAcceptTerms.Location = new Point(230, y);
        chkAcceptTerms.Size = new Size(340, 26);
        Controls.Add(chkAcceptTerms);
        y += 40;

        var register = new Button { Name = "btnRegister", Text = "Register", Location = new Point(350, y), Size = new Size(105, 36) };
        register.Click += (_, _) => Register();
        // Pressing Enter in any box runs Register.
        AcceptButton = register;
        Controls.Add(register);
        var exit = new Button { Name = "btnExit", Text = "Exit", Location = new Point(465, y), Size = new Size(105, 36) };
        exit.Click += (_, _) => Application.Exit();
        Controls.Add(exit);

        lblStatus.Name = "lblStatus";
        lblStatus.Location = new Point(60, y + 46);
        lblStatus.Size = new Size(510, 40);
        lblStatus.ForeColor = Color.DarkRed;
        Controls.Add(lblStatus);

        // Only stored settings that have a box are shown; keys with no box, such as the registered
        // flag or the trial values, are skipped.
        foreach (var pair in new CustomerSettingsRepository().GetSettings().Where(pair => fields.ContainsKey(pair.Key)))
        {
            fields[pair.Key].Text = pair.Value;
        }

        HelpButtonHelper.AddHelpButton(this);
    }

    /// <summary>
    /// Every read trims, so leading or trailing spaces never reach the checks or the saved
    /// settings.
    /// </summary>
    private string Field(string key) => fields[key].Text.Trim();

    private void Register()
    {
        // The owner is normalized once, and that same text is both checked against the key and
        // saved.
        string owner = LicenseCodeGenerator.NormalizeOwner(Field(CustomerSettingsRepository.RegisteredOwner));
        string serial = Field(CustomerSettingsRepository.ProductSerialNumber).ToUpperInvariant();
        // Only the first failing check is reported, in this order; the key is tested last, once
        // owner, serial, key and acceptance are all present. An empty message means every check
        // passed.
        string message =
            owner.Length == 0 ? "Enter the registered owner exactly as it appears on your license." :
            serial.Length == 0 || Field(CustomerSettingsRepository.ProductUnlockKey).Length == 0 ? "Enter the serial number and the unlock key." :
            !chkAcceptTerms.Checked ? "Accept the license terms to register." :
            !LicenseService.IsValidUnlockKey(owner, serial, Field(CustomerSettingsRepository.ProductUnlockKey)) ? "The unlock key does not match this registered owner and serial number." :
            string.Empty;
        if (message.Length > 0)
        {
            lblStatus.Text = message;
            MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        try
        {
            bool trial = LicenseService.IsTrialSerialNumber(serial);
            var stored = new CustomerSettingsRepository().GetSettings();
            // Entering the same trial again keeps its first activation date, so a trial cannot be restarted.
            string activation = stored.TryGetValue(CustomerSettingsRepository.ProductSerialNumber, out var storedSerial)
                && storedSerial.Equals(serial, StringComparison.OrdinalIgnoreCase)
                && stored.TryGetValue(CustomerSettingsRepository.ProductTrialActivationDate, out var storedActivation)
                && storedActivation.Length > 0
                    ? storedActivation
                    : DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            // Starts from every box, then overwrites the owner, serial and key with their
            // normalized or upper-case forms and adds the status keys that have no box.
            var settings = fields.ToDictionary(pair => pair.Key, pair => pair.Value.Text.Trim());
            settings[CustomerSettingsRepository.RegisteredOwner] = owner;
            settings[CustomerSettingsRepository.ProductSerialNumber] = serial;
            settings[CustomerSettingsRepository.ProductUnlockKey] = Field(CustomerSettingsRepository.ProductUnlockKey).ToUpperInvariant();
            settings[CustomerSettingsRepository.ProductRegistered] = "1";
            settings[CustomerSettingsRepository.ProductLicenseType] = LicenseService.GetLicenseType(serial);
            settings[CustomerSettingsRepository.ProductTrialDays] = LicenseService.GetTrialDays(serial).ToString(CultureInfo.InvariantCulture);
            // A serial that is not a trial stores an empty activation date instead of the one
            // computed above.
            settings[CustomerSettingsRepository.ProductTrialActivationDate] = trial ? activation : string.Empty;
            settings[CustomerSettingsRepository.TermsAccepted] = "1";
            settings[CustomerSettingsRepository.TermsAcceptedDate] = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            new CustomerSettingsRepository().SaveSettings(settings);
            // IsStoredRegistrationValid takes no arguments, so it runs after the save; an expired
            // trial is therefore already stored when this message appears.
            if (!LicenseService.IsStoredRegistrationValid())
            {
                lblStatus.Text = "This trial has expired. Enter a commercial license key.";
                return;
            }

            // Main has already returned, so this screen opens first-user setup or login itself.
            registered = true;
            Hide();
            // Login follows when any user exists, first-user setup when none does.
            Form next = new UserRepository().HasUsers() ? new frmLogin() : new frmUserSetup();
            // With this form hidden, the next form's closing is what ends the application.
            next.FormClosed += (_, _) => Application.Exit();
            next.Show();
        }
        catch (Exception ex)
        {
            // A failure in reading, saving or checking, or in opening the next form, is reported
            // here; the status label keeps its earlier text.
            MessageBox.Show(this, "Could not store the registration. " + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
