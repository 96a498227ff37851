/*
 * Defines two import data shapes and the first-run form that creates the initial administrator.
 * ImportDefinition pairs a key, title and target with a template column list and a required column
 * list; ImportResult holds a processed row count and a staged file path. frmUserSetup builds its
 * controls in code and validates the entries. It then saves the user with the Administrator role,
 * stores the login name and password in customer settings, signs the user in and opens the main
 * menu. Closing the form before setup completes exits the application.
 */
using Microsoft.Data.SqlClient;

namespace TalneFen;

public sealed class ImportDefinition
{
    /// <summary>
    /// When only required columns are given, the same array also serves as the template column
    /// list.
    /// </summary>
    public ImportDefinition(string key, string title, string target, params string[] requiredColumns)
        : this(key, title, target, requiredColumns, requiredColumns)
    {
    }

    /// <summary>
    /// The arrays are stored as passed, not copied, so later changes by the caller show through
    /// these properties.
    /// </summary>
    public ImportDefinition(string key, string title, string target, string[] templateColumns, string[] requiredColumns)
    {
        Key = key;
        Title = title;
        Target = target;
        TemplateColumns = templateColumns;
        RequiredColumns = requiredColumns;
    }

    public string Key { get; }
    public string Title { get; }
    public string Target { get; }
    public string[] TemplateColumns { get; }
    public string[] RequiredColumns { get; }
}

public sealed class ImportResult
{
    public ImportResult(int processedRows, string stagedFilePath)
    {
        ProcessedRows = processedRows;
        StagedFilePath = stagedFilePath;
    }

    public int ProcessedRows { get; }
    public string StagedFilePath { get; }
}

public sealed class frmUserSetup : Form
{
    private readonly CustomerSettingsRepository settingsRepository = new();
    private readonly UserRepository userRepository = new();
    private readonly TextBox txtUserName = new();
    private readonly TextBox txtDisplayName = new();
    private readonly TextBox txtPassword = new();
    private readonly TextBox txtConfirmPassword = new();
    private readonly Label lblStatus = new();
    /// <summary>
    /// Set only by a successful create; the FormClosed handler reads it to decide whether closing
    /// this form ends the application.
    /// </summary>
    private bool setupCompleted;

    public frmUserSetup()
    {
        BuildForm();
    }

    private void BuildForm()
    {
        Text = "Create First User";
        StartPosition = FormStartPosition.CenterScreen;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ClientSize = new Size(590, 400);
        BackColor = SystemColors.InactiveCaption;
        // Hide does not raise FormClosed, so this handler fires only when the dialog is actually
        // closed, for example by the user before finishing.
        FormClosed += (_, _) =>
        {
            if (!setupCompleted) Application.Exit();
        };

        // This 82-high header, docked to the top, is the panel AddHelpButton chooses as the
        // container for the Help button.
        Panel header = new() { BackColor = Color.Navy, Dock = DockStyle.Top, Height = 82 };
        Controls.Add(header);
        var title = new Label
        {
            Text = "Create First User",
            ForeColor = Color.Lavender,
            Font = new System.Drawing.Font("Times New Roman", 24, System.Drawing.FontStyle.Bold),
            Location = new Point(145, 18),
            AutoSize = true
        };
        header.Controls.Add(title);

        Controls.Add(new Label { Text = "User Name", Location = new Point(72, 120), Size = new Size(120, 24) });
        txtUserName.Name = "txtUserName";
        txtUserName.BorderStyle = BorderStyle.FixedSingle;
        txtUserName.Location = new Point(240, 117);
        txtUserName.Size = new Size(270, 27);
        Controls.Add(txtUserName);

        Controls.Add(new Label { Text = "Display Name", Location = new Point(72, 164), Size = new Size(140, 24) });
        txtDisplayName.Name = "txtDisplayName";
        txtDisplayName.BorderStyle = BorderStyle.FixedSingle;
        txtDisplayName.Location = new Point(240, 161);
        txtDisplayName.Size = new Size(270, 27);
        Controls.Add(txtDisplayName);

        Controls.Add(new Label { Text = "Password", Location = new Point(72, 208), Size = new Size(120, 24) });
        txtPassword.Name = "txtPassword";
        txtPassword.BorderStyle = BorderStyle.FixedSingle;
        txtPassword.Location = new Point(240, 205);
        txtPassword.Size = new Size(270, 27);
        txtPassword.UseSystemPasswordChar = true;
        Controls.Add(txtPassword);

        Controls.Add(new Label { Text = "Confirm Password", Location = new Point(72, 252), Size = new Size(150, 24) });
        txtConfirmPassword.Name = "txtConfirmPassword";
        txtConfirmPassword.BorderStyle = BorderStyle.FixedSingle;
        txtConfirmPassword.Location = new Point(240, 249);
        txtConfirmPassword.Size = new Size(270, 27);
        txtConfirmPassword.UseSystemPasswordChar = true;
        Controls.Add(txtConfirmPassword);

        var create = new Button { Name = "btnCreateUser", Text = "Create User", Location = new Point(290, 305), Size = new Size(105, 36) };
        create.Click += (_, _) => CreateUser();
        // Pressing Enter in any box triggers Create User.
        AcceptButton = create;
        Controls.Add(create);

        var exit = new Button { Name = "btnExit", Text = "Exit", Location = new Point(405, 305), Size = new Size(105, 36) };
        exit.Click += (_, _) => Application.Exit();
        Controls.Add(exit);

        lblStatus.Location = new Point(72, 355);
        lblStatus.Size = new Size(438, 24);
        lblStatus.ForeColor = Color.DarkRed;
        Controls.Add(lblStatus);
        // Called last so the header panel already exists. This form counts as a small dialog, so
        // its size and position are left alone and it gets no New Session button.
        HelpButtonHelper.AddHelpButton(this);
    }

    private void CreateUser()
    {
        if (!ValidateUser()) return;
        try
        {
            // A blank display name falls back to the trimmed user name: " admin " with no display
            // name is saved as "admin" for both. The password is passed untrimmed.
            var userId = userRepository.SaveUser(
                null,
                txtUserName.Text.Trim(),
                string.IsNullOrWhiteSpace(txtDisplayName.Text) ? txtUserName.Text.Trim() : txtDisplayName.Text.Trim(),
                txtPassword.Text,
                true,
                ["Administrator"],
                false);
            settingsRepository.SaveSettings(new Dictionary<string, string>
            {
                ["LoginUserName"] = txtUserName.Text.Trim(),
                ["LoginPassword"] = txtPassword.Text
            });
            // If the read-back returns null, setup still completes but no one is signed in.
            var createdUser = userRepository.GetUser(userId);
            if (createdUser != null) CurrentUserSession.SignIn(createdUser);
            // Set before the menu opens, so a later close of this hidden form does not exit the
            // application; the menu's own close handler ends it instead.
            setupCompleted = true;
            Hide();
            var menu = new frmMainMenu();
            menu.FormClosed += (_, _) => Application.Exit();
            menu.Show();
        }
        catch (Exception ex)
        {
            // A failure before setupCompleted is set leaves the dialog open so the user can try
            // again.
            MessageBox.Show("Could not create the first user. " + ex.Message, "Create First User", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Checks run in order and stop at the first problem, showing its message in the status label
    /// and focusing the matching box. The display name is optional. Success clears the status text.
    /// </summary>
    private bool ValidateUser()
    {
        if (string.IsNullOrWhiteSpace(txtUserName.Text))
        {
            lblStatus.Text = "Enter a user name.";
            txtUserName.Focus();
            return false;
        }
        if (!UserRepository.IsValidPassword(txtPassword.Text))
        {
            lblStatus.Text = "Password must be 8+ characters, include letters and numbers, and no spaces.";
            txtPassword.Focus();
            return false;
        }
        if (txtPassword.Text != txtConfirmPassword.Text)
        {
            lblStatus.Text = "The password and confirmation do not match.";
            txtConfirmPassword.Focus();
            return false;
        }
        lblStatus.Text = string.Empty;
        return true;
    }
}
