/*
 * A modal dialog for changing one account's password, with all of its controls built in code. On
 * Save, the new password must pass UserRepository's rule and then match the confirmation field.
 * Only then is the repository asked to change the password for the account given to the
 * constructor. Success sets DialogResult to OK, which closes a dialog shown modally, and Cancel
 * sets Cancel. Any failure keeps the dialog open, with validation messages in the status label and
 * repository exceptions in a message box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalneFen
{
    sealed class frmChangePassword : Form
    {
        /// <summary>
        /// The account whose UserID is passed to ChangePassword; it is fixed for the dialog's
        /// lifetime.
        /// </summary>
        private readonly UserAccount user;
        /// <summary>
        /// A repository instance created for this dialog, used only by SavePassword.
        /// </summary>
        private readonly UserRepository userRepository = new();
        /// <summary>
        /// Kept as fields rather than locals so SavePassword can read them after BuildForm has
        /// placed them.
        /// </summary>
        private readonly TextBox txtPassword = new();
        private readonly TextBox txtConfirmPassword = new();
        /// <summary>
        /// Shows the latest validation message; each failed check overwrites the previous text.
        /// </summary>
        private readonly Label lblStatus = new();

        public frmChangePassword(UserAccount user)
        {
            this.user = user;
            // Runs in the constructor so every control exists before the form is shown.
            BuildForm();
        }

        private void BuildForm()
        {
            Text = "Change Password";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(560, 285);
            BackColor = SystemColors.InactiveCaption;

            var banner = new Panel
            {
                BackColor = Color.Navy,
                Dock = DockStyle.Top,
                Height = 76
            };
            // Docked to the top with height 76, so the input rows start lower, at y = 109.
            Controls.Add(banner);

            var heading = new Label
            {
                Text = "Choose Your Password",
                ForeColor = Color.Lavender,
                Font = new Font("Times New Roman", 22F, FontStyle.Bold),
                Location = new Point(110, 18),
                AutoSize = true
            };
            banner.Controls.Add(heading);

            Controls.Add(new Label { Text = "New Password", Location = new Point(60, 112), Size = new Size(150, 24) });
            txtPassword.Name = "txtPassword";
            txtPassword.BorderStyle = BorderStyle.FixedSingle;
            txtPassword.Location = new Point(230, 109);
            txtPassword.Size = new Size(260, 27);
            txtPassword.UseSystemPasswordChar = true;
            Controls.Add(txtPassword);

            Controls.Add(new Label { Text = "Confirm Password", Location = new Point(60, 154), Size = new Size(150, 24) });
            txtConfirmPassword.Name = "txtConfirmPassword";
            txtConfirmPassword.BorderStyle = BorderStyle.FixedSingle;
            txtConfirmPassword.Location = new Point(230, 151);
            txtConfirmPassword.Size = new Size(260, 27);
            txtConfirmPassword.UseSystemPasswordChar = true;
            Controls.Add(txtConfirmPassword);

            var save = new Button
            {
                Name = "btnSavePassword",
                Text = "Save",
                Location = new Point(300, 205),
                Size = new Size(90, 36)
            };
            save.Click += (_, _) => SavePassword();
            // Pressing Enter in either text box triggers the Save button's Click, which runs the
            // same validation path.
            AcceptButton = save;
            Controls.Add(save);

            var cancel = new Button
            {
                Name = "btnCancel",
                Text = "Cancel",
                Location = new Point(400, 205),
                Size = new Size(90, 36)
            };
            cancel.Click += (_, _) => DialogResult = DialogResult.Cancel;
            Controls.Add(cancel);

            lblStatus.Location = new Point(60, 250);
            lblStatus.Size = new Size(430, 24);
            lblStatus.ForeColor = Color.DarkRed;
            Controls.Add(lblStatus);
        }

        private void SavePassword()
        {
            // The rule check comes first; on failure focus returns to the new password box so it
            // can be retyped.
            if (!UserRepository.IsValidPassword(txtPassword.Text))
            {
                lblStatus.Text = "Password must be 8+ characters, include letters and numbers, and no spaces.";
                txtPassword.Focus();
                return;
            }

            // An ordinal comparison needs an exact character match, so "Abc12345" and "abc12345"
            // do not match.
            if (!txtPassword.Text.Equals(txtConfirmPassword.Text, StringComparison.Ordinal))
            {
                lblStatus.Text = "The password and confirmation do not match.";
                txtConfirmPassword.Focus();
                return;
            }

            try
            {
                // This is reached only after both checks pass, and DialogResult becomes OK only if
                // ChangePassword returns without throwing.
                userRepository.ChangePassword(user.UserID, txtPassword.Text);
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // The exception message is appended to the prompt, and the dialog stays open so
                // the user can retry or cancel.
                MessageBox.Show(this, "Could not change password. " + ex.Message, "Change Password", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
