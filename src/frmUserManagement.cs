/*
 * Builds a fixed-layout dialog in code, fills the role list and user grid from one UserRepository,
 * and edits one user at a time in the fields above the grid. selectedUserID ties the fields to a
 * user: a grid click loads that user and sets it, New clears it, and Save passes it to the
 * repository and keeps the ID that comes back. Because of that, a second Save of a user just added
 * updates it and does not add another. The constructor loads the roles before anything reads the
 * checked list, since ClearForm and LoadSelectedUser both walk its items. Loading users, saving
 * and deactivating catch their errors and show them in the status label or a message box; loading
 * roles does not.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TalneFen
{
    /// <summary>
    /// Window for listing the active users, adding and editing users with their roles and password, and
    /// deactivating them.
    /// </summary>
    internal sealed class frmUserManagement : Form
    {
        private readonly TextBox txtUserName = new();
        private readonly TextBox txtDisplayName = new();
        private readonly TextBox txtPassword = new();
        private readonly CheckedListBox clbRoles = new();
        private readonly CheckBox chkIsActive = new();
        private readonly CheckBox chkMustChangePassword = new();
        private readonly DataGridView dgvUsers = new();
        private readonly Label lblStatus = new();
        private readonly UserRepository repository = new();
        /// <summary>
        /// Null means the fields hold a new, unsaved user.
        /// </summary>
        private int? selectedUserID;

        public frmUserManagement()
        {
            BuildForm();
            LoadRoles();
            LoadUsers();
            ClearForm();
        }

        private void BuildForm()
        {
            Name = nameof(frmUserManagement);
            Text = "Users";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(1080, 780);
            BackColor = SystemColors.InactiveCaption;

            Panel panelTop = new Panel { Dock = DockStyle.Top, Height = 76, BackColor = Color.Navy };
            Controls.Add(panelTop);
            panelTop.Controls.Add(new Label
            {
                Text = "Users, Passwords, and Roles",
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                ForeColor = Color.Lavender,
                Font = new Font("Times New Roman", 24.0f, FontStyle.Bold)
            });

            // Field rows are 48 pixels apart from y = 112: user name at 112, display name at 160,
            // password at 208 and the two check boxes at 256. Each text box sits 3 pixels above
            // its label to line up with it.
            const int labelX = 58;
            const int controlX = 240;
            int y = 112;
            AddLabel("User Name", labelX, y);
            AddTextBox(txtUserName, "txtUserName", controlX, y - 3);
            y += 48;
            AddLabel("Display Name", labelX, y);
            AddTextBox(txtDisplayName, "txtDisplayName", controlX, y - 3);
            y += 48;
            AddLabel("Password", labelX, y);
            AddTextBox(txtPassword, "txtPassword", controlX, y - 3);
            txtPassword.UseSystemPasswordChar = true;
            y += 48;

            chkIsActive.Name = "chkIsActive";
            chkIsActive.Text = "Active";
            chkIsActive.Location = new Point(controlX, y - 2);
            chkIsActive.Size = new Size(120, 27);
            Controls.Add(chkIsActive);
            chkMustChangePassword.Name = "chkMustChangePassword";
            chkMustChangePassword.Text = "Must change password at next login";
            chkMustChangePassword.Location = new Point(controlX + 130, y - 2);
            chkMustChangePassword.Size = new Size(330, 27);
            Controls.Add(chkMustChangePassword);

            AddLabel("Roles", 780, 112);
            clbRoles.Name = "clbRoles";
            clbRoles.Location = new Point(780, 140);
            clbRoles.Size = new Size(260, 130);
            clbRoles.CheckOnClick = true;
            Controls.Add(clbRoles);

            // Buttons start at x = 136 and step by 122, a 110-pixel button plus a 12-pixel gap, so
            // New, Save, Deactivate and Close sit at 136, 258, 380 and 502 in one row at y = 320.
            int buttonX = 136;
            foreach (var (text, action) in new (string, Action)[]
            {
                ("New", ClearForm),
                ("Save", SaveUser),
                ("Deactivate", DeactivateUser),
                ("Close", Close)
            })
            {
                Button button = new Button
                {
                    Text = text,
                    Name = "btn" + text,
                    Location = new Point(buttonX, 320),
                    Size = new Size(110, 36),
                    BackColor = Color.Lavender
                };
                // Each handler calls its own action, because a foreach variable is a fresh
                // variable in every iteration.
                button.Click += (_, _) => action();
                Controls.Add(button);
                buttonX += 122;
            }

            dgvUsers.Name = "dgvUsers";
            dgvUsers.Location = new Point(28, 380);
            dgvUsers.Size = new Size(1024, 340);
            dgvUsers.AllowUserToAddRows = false;
            dgvUsers.AllowUserToDeleteRows = false;
            // The grid only selects; all edits go through the fields and SaveUser.
            dgvUsers.ReadOnly = true;
            dgvUsers.MultiSelect = false;
            dgvUsers.RowHeadersVisible = false;
            dgvUsers.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvUsers.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            // Only a click loads a row, so rebinding the grid after a save leaves the fields alone.
            dgvUsers.CellClick += (_, e) =>
            {
                // A click on a column header has row index -1 and is ignored.
                if (e.RowIndex >= 0) LoadSelectedUser();
            };
            Controls.Add(dgvUsers);

            lblStatus.Location = new Point(28, 736);
            lblStatus.Size = new Size(1024, 26);
            lblStatus.ForeColor = Color.DarkRed;
            Controls.Add(lblStatus);

            HelpButtonHelper.AddHelpButton(this);
        }

        private void AddLabel(string text, int x, int y)
        {
            Controls.Add(new Label { Text = text, Location = new Point(x, y), AutoSize = true });
        }

        private void AddTextBox(TextBox textBox, string name, int x, int y)
        {
            textBox.Name = name;
            textBox.Location = new Point(x, y);
            textBox.Size = new Size(460, 27);
            Controls.Add(textBox);
        }

        private void LoadRoles()
        {
            // Clearing first lets the list be reloaded without duplicate entries.
            clbRoles.Items.Clear();
            foreach (DataRow row in repository.GetRoles().Rows)
            {
                // The item text is the role name as SaveUser later sends it back through
                // CheckedItems and as LoadSelectedUser matches it.
                clbRoles.Items.Add(Convert.ToString(row["RoleName"]) ?? string.Empty);
            }
        }

        private void LoadUsers()
        {
            try
            {
                // If GetUsers throws, the assignment never happens and the grid keeps its previous
                // rows.
                dgvUsers.DataSource = repository.GetUsers();
            }
            catch (Exception ex)
            {
                lblStatus.Text = "Could not load the users. " + ex.Message;
            }
        }

        private void ClearForm()
        {
            // A null ID is what makes the next Save add a new user.
            selectedUserID = null;
            txtUserName.Text = string.Empty;
            txtDisplayName.Text = string.Empty;
            txtPassword.Text = string.Empty;
            // A new user defaults to active and not forced to change the password.
            chkIsActive.Checked = true;
            chkMustChangePassword.Checked = false;
            for (int i = 0; i < clbRoles.Items.Count; i++)
            {
                clbRoles.SetItemChecked(i, false);
            }

            // Removes only the highlight; the grid's current row can stay set.
            dgvUsers.ClearSelection();
            txtUserName.Focus();
        }

        private void LoadSelectedUser()
        {
            // CurrentRow is null when the grid has no rows, and a bound row gives a DataRowView
            // only when the source is a DataTable or DataView; in either other case the fields are
            // left as they are.
            if (dgvUsers.CurrentRow?.DataBoundItem is not DataRowView row)
            {
                return;
            }

            selectedUserID = Convert.ToInt32(row["UserID"]);
            txtUserName.Text = Convert.ToString(row["UserName"]);
            txtDisplayName.Text = Convert.ToString(row["DisplayName"]);
            // The stored password is never shown; leaving the box empty on Save keeps it.
            txtPassword.Text = string.Empty;
            // A DBNull or any value that is not a boolean true leaves the box unchecked.
            chkIsActive.Checked = row["IsActive"] is true;
            chkMustChangePassword.Checked = row["MustChangePassword"] is true;
            // Roles arrive as one semicolon-separated string, so "Admin; Clerk" becomes ["Admin",
            // "Clerk"] after trimming. Each listed role is checked ignoring case; listed names
            // with no matching item are ignored, and items not listed are unchecked.
            var roles = (Convert.ToString(row["Roles"]) ?? string.Empty).Split(';').Select(role => role.Trim()).ToList();
            for (int i = 0; i < clbRoles.Items.Count; i++)
            {
                clbRoles.SetItemChecked(i, roles.Contains((string)clbRoles.Items[i], StringComparer.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// A new user needs a valid password; an edited user keeps the old one when the box is left empty.
        /// </summary>
        private void SaveUser()
        {
            lblStatus.ForeColor = Color.DarkRed;
            // Only the presence of a name is checked; the text goes to the repository as typed,
            // spaces included.
            if (string.IsNullOrWhiteSpace(txtUserName.Text))
            {
                lblStatus.Text = "Enter a user name.";
                txtUserName.Focus();
                return;
            }

            // With selectedUserID 5 and an empty box the check is skipped. With a null ID and an
            // empty box, IsValidPassword is still called on the empty text.
            if ((selectedUserID is null || txtPassword.Text.Length > 0) && !UserRepository.IsValidPassword(txtPassword.Text))
            {
                lblStatus.Text = "The password needs at least 8 characters with letters and numbers and no spaces.";
                txtPassword.Focus();
                return;
            }

            if (clbRoles.CheckedItems.Count == 0)
            {
                lblStatus.Text = "Select at least one role.";
                return;
            }

            try
            {
                // Read before the call below replaces selectedUserID.
                bool isNew = selectedUserID is null;
                // The returned ID becomes the selection, so after an add the fields stay tied to
                // the new user.
                selectedUserID = repository.SaveUser(
                    selectedUserID,
                    txtUserName.Text,
                    txtDisplayName.Text,
                    txtPassword.Text,
                    chkIsActive.Checked,
                    clbRoles.CheckedItems.Cast<string>().ToList(),
                    chkMustChangePassword.Checked);
                // Clearing the box means a repeated Save keeps the password just set and does not
                // send it again.
                txtPassword.Text = string.Empty;
                LoadUsers();
                lblStatus.ForeColor = Color.DarkGreen;
                lblStatus.Text = isNew ? "User added." : "User updated.";
            }
            catch (Exception ex)
            {
                // When SaveUser throws, the assignment never runs, so a new user's fields keep a
                // null ID and the next Save tries the insert again.
                MessageBox.Show(this, "Could not save the user. " + ex.Message, "Users", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void DeactivateUser()
        {
            if (selectedUserID is null)
            {
                lblStatus.ForeColor = Color.DarkRed;
                lblStatus.Text = "Select a user to deactivate.";
                return;
            }

            try
            {
                // This sets only the active flag; the user's name, roles and password are not
                // changed here.
                repository.SetUserActive(selectedUserID.Value, false);
                LoadUsers();
                // Clearing drops the deactivated user's ID, so a following Save adds a new user.
                ClearForm();
                lblStatus.ForeColor = Color.DarkGreen;
                lblStatus.Text = "User deactivated.";
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Could not deactivate the user. " + ex.Message, "Users", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
