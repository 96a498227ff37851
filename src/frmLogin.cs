/*
 * Shows a fixed-size login dialog. On a successful check it signs the user into CurrentUserSession
 * and hands control to the main menu. The Login button, which is also the Enter-key accept button,
 * calls TryLogin. TryLogin either builds an in-memory administrator account for the recovery name
 * and configured password, or asks a lazily created UserRepository to validate the credentials. An
 * account flagged MustChangePassword must finish a modal password change and is then reloaded
 * before sign-in.
 */
namespace TalneFen;

public sealed class frmLogin : Form
{
    /// <summary>
    /// Created on first use in TryLogin, not in the constructor, so building the form touches no
    /// repository. It is then reused across login attempts.
    /// </summary>
    private UserRepository? userRepository;
    private readonly TextBox txtUserName = new();
    private readonly TextBox txtPassword = new();
    private readonly Label lblStatus = new();

    public frmLogin()
    {
        this.BuildForm();
    }

    private void BuildForm()
    {
        this.Name = nameof(frmLogin);
        this.Text = "TalneFen Login";
        this.StartPosition = FormStartPosition.CenterScreen;
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.ClientSize = new Size(520, 300);
        this.BackColor = SystemColors.InactiveCaption;
        // The login button is created early so it can become AcceptButton. It is positioned and
        // added to Controls further down by casting AcceptButton back to a Button.
        this.AcceptButton = this.CreateLoginButton();

        Panel pnlHeader = new Panel();
        pnlHeader.BackColor = Color.Navy;
        pnlHeader.Dock = DockStyle.Top;
        pnlHeader.Height = 82;
        this.Controls.Add(pnlHeader);
        Label lblTitle = new Label()
        {
            Text = "User Login",
            ForeColor = Color.Lavender,
            Font = new Font("Times New Roman", 26F, FontStyle.Bold),
            Location = new Point(165, 18),
            AutoSize = true
        };
        pnlHeader.Controls.Add(lblTitle);

        this.Controls.Add(new Label
        {
            Text = "User Name",
            Location = new Point(72, 120),
            Size = new Size(110, 24)
        });
        this.txtUserName.Name = nameof(this.txtUserName);
        this.txtUserName.BorderStyle = BorderStyle.FixedSingle;
        this.txtUserName.Location = new Point(190, 117);
        this.txtUserName.Size = new Size(260, 27);
        this.Controls.Add(this.txtUserName);

        this.Controls.Add(new Label
        {
            Text = "Password",
            Location = new Point(72, 162),
            Size = new Size(110, 24)
        });
        this.txtPassword.Name = nameof(this.txtPassword);
        this.txtPassword.BorderStyle = BorderStyle.FixedSingle;
        this.txtPassword.Location = new Point(190, 159);
        this.txtPassword.Size = new Size(260, 27);
        this.txtPassword.UseSystemPasswordChar = true;
        this.Controls.Add(this.txtPassword);

        // This cast relies on AcceptButton having been assigned the Button returned by
        // CreateLoginButton earlier in this method.
        Button btnLogin = (Button)this.AcceptButton;
        btnLogin.Name = "btnLogin";
        btnLogin.Location = new Point(270, 212);
        btnLogin.Size = new Size(85, 36);
        this.Controls.Add(btnLogin);

        Button btnExit = new Button();
        btnExit.Name = "btnExit";
        btnExit.Text = "Exit";
        btnExit.Location = new Point(365, 212);
        btnExit.Size = new Size(85, 36);
        btnExit.Click += delegate
        {
            // Application.Exit ends the message loop for every open form, not only this dialog.
            Application.Exit();
        };
        this.Controls.Add(btnExit);

        this.lblStatus.Location = new Point(72, 258);
        this.lblStatus.Size = new Size(378, 24);
        this.lblStatus.ForeColor = Color.DarkRed;
        this.Controls.Add(this.lblStatus);

        HelpButtonHelper.AddHelpButton(this);
    }

    private Button CreateLoginButton()
    {
        Button button = new Button();
        button.Text = "Login";
        button.Click += delegate
        {
            this.TryLogin();
        };
        return button;
    }

    private void TryLogin()
    {
        UserAccount? user;

        // The recovery path never calls UserRepository. The account exists only in memory, with
        // UserID 1 and the Administrator role.
        if (this.IsTemporaryRecoveryLogin())
        {
            user = new UserAccount
            {
                UserID = 1,
                UserName = "recoveryadmin",
                DisplayName = "recoveryadmin",
                IsActive = true,
                Roles = ["Administrator"]
            };
        }
        else
        {
            try
            {
                this.userRepository ??= new UserRepository();
                user = this.userRepository.ValidateLogin(txtUserName.Text, txtPassword.Text);
            }
            catch (Exception ex)
            {
                // On failure the password is selected and focused, so retyping replaces it.
                MessageBox.Show(this, "Could not verify the login. " + GetFriendlyError(ex), "Login", MessageBoxButtons.OK, MessageBoxIcon.Error);
                txtPassword.SelectAll();
                txtPassword.Focus();
                return;
            }
        }

        // A null result means the name and password did not match. This case is reported in
        // lblStatus rather than in a message box.
        if (user is null)
        {
            lblStatus.Text = "Invalid user name or password.";
            txtPassword.SelectAll();
            txtPassword.Focus();
            return;
        }

        // If the change is refused, the method returns without signing in. RequirePasswordChange
        // has already set the status text.
        if (user.MustChangePassword && !this.RequirePasswordChange(user))
        {
            return;
        }

        // Reloads the account after a completed change so the session gets the updated record. If
        // GetUser returns null, the existing object is kept. The ??= covers the recovery path,
        // which never created the repository.
        if (user.MustChangePassword)
        {
            this.userRepository ??= new UserRepository();
            user = this.userRepository.GetUser(user.UserID) ?? user;
        }

        CurrentUserSession.SignIn(user);
        // The login form is hidden rather than closed and stays alive. The menu's FormClosed
        // handler closes it once the menu is closed.
        this.Hide();
        frmMainMenu mainMenu = new frmMainMenu();
        mainMenu.FormClosed += delegate
        {
            this.Close();
        };
        mainMenu.Show();
    }

    private bool IsTemporaryRecoveryLogin()
    {
        // The user name is trimmed and compared case-insensitively. The password must match the
        // RecoveryPassword setting exactly, including case. The second argument is the default
        // passed to GetSettingValue.
        return txtUserName.Text.Trim().Equals("recoveryadmin", StringComparison.OrdinalIgnoreCase)
            && txtPassword.Text == CustomerSettingsRepository.GetSettingValue("RecoveryPassword", "<RECOVERY_PASSWORD>");
    }

    private static string GetFriendlyError(Exception ex)
    {
        // An empty or whitespace-only message is replaced by a fixed hint to check that SQL Server
        // Express and DocumentationDB are available.
        if (!string.IsNullOrWhiteSpace(ex.Message))
        {
            return ex.Message;
        }

        return "SQL Server did not return an error message. Verify that SQL Server Express is running and that DocumentationDB is available.";
    }

    private bool RequirePasswordChange(UserAccount user)
    {
        MessageBox.Show(
            this,
            "You are using a temporary password. Please choose your own password now.",
            "Change Password",
            MessageBoxButtons.OK,
            MessageBoxIcon.Information);

        using frmChangePassword changePassword = new frmChangePassword(user);
        // Any result other than OK, including closing the dialog, counts as a refusal. The using
        // declaration disposes the dialog when the method returns.
        if (changePassword.ShowDialog(this) != DialogResult.OK)
        {
            this.lblStatus.Text = "Password change is required before login.";
            this.txtPassword.SelectAll();
            this.txtPassword.Focus();
            return false;
        }

        return true;
    }
}
