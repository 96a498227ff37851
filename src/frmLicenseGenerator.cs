/*
 * A fixed-size WinForms dialog, built entirely in code, for issuing license codes and keeping a
 * register of them. Generate passes the owner, customer number, issue date and optional trial
 * length to LicenseCodeGenerator and shows the returned serial number and unlock key. Save and
 * Copy All first run Generate when either code is still empty. Saved rows come back from
 * IssuedLicenseRepository into a grid, and a loaded row can be edited and saved again. The
 * selectedIssuedLicenseId field is shared state: it is set when a row is loaded, cleared by Clear,
 * and passed with every save.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace TalneFen
{
    internal sealed class frmLicenseGenerator : Form
    {
        private readonly TextBox txtRegisteredOwner = new();
        private readonly NumericUpDown nudCustomerNumber = new();
        private readonly DateTimePicker dtpIssueDate = new();
        private readonly CheckBox chkTrialLicense = new();
        private readonly NumericUpDown nudTrialDays = new();
        private readonly TextBox txtSerialNumber = new();
        private readonly TextBox txtUnlockKey = new();
        private readonly TextBox txtNotes = new();
        private readonly DataGridView dgvIssuedLicenses = new();
        private readonly Label lblStatus = new();
        private readonly IssuedLicenseRepository repository = new();
        /// <summary>
        /// Null while the form holds a license that was not loaded from the grid. Otherwise it
        /// holds the register ID of the loaded row, and it is sent to SaveIssuedLicense. Generating
        /// new codes does not reset it, so a later save still reports an update.
        /// </summary>
        private int? selectedIssuedLicenseId;

        public frmLicenseGenerator()
        {
            BuildForm();
        }

        private void BuildForm()
        {
            Name = nameof(frmLicenseGenerator);
            Text = "License Generator";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            // Layout is absolute, so every coordinate below assumes this fixed client size.
            ClientSize = new Size(1080, 780);
            BackColor = SystemColors.InactiveCaption;

            Panel panelTop = new Panel
            {
                Dock = DockStyle.Top,
                Height = 76,
                BackColor = Color.Navy
            };
            Controls.Add(panelTop);

            Label lblTitle = new Label
            {
                Text = "License Generator",
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                ForeColor = Color.Lavender,
                Font = new Font("Times New Roman", 24.0f, FontStyle.Bold)
            };
            panelTop.Controls.Add(lblTitle);

            const int labelX = 58;
            const int controlX = 240;
            // Vertical cursor for the input rows. Most rows advance 48 pixels, and the issue-date
            // row advances 56. Traced: owner 112, customer 160, issue date 208, serial 264, key
            // 312, notes 360. Inputs sit 3 pixels higher so they line up with the 24-pixel labels.
            int y = 112;

            AddLabel("Registered Owner", labelX, y);
            ConfigureTextBox(txtRegisteredOwner, "txtRegisteredOwner", controlX, y - 3, 520, false);
            y += 48;

            AddLabel("Customer Number", labelX, y);
            nudCustomerNumber.Name = "nudCustomerNumber";
            nudCustomerNumber.Location = new Point(controlX, y - 3);
            nudCustomerNumber.Size = new Size(150, 27);
            nudCustomerNumber.Minimum = 1;
            nudCustomerNumber.Maximum = 99999;
            nudCustomerNumber.Value = 1;
            Controls.Add(nudCustomerNumber);
            y += 48;

            AddLabel("Issue Date", labelX, y);
            dtpIssueDate.Name = "dtpIssueDate";
            dtpIssueDate.Location = new Point(controlX, y - 3);
            dtpIssueDate.Size = new Size(150, 27);
            dtpIssueDate.Format = DateTimePickerFormat.Custom;
            dtpIssueDate.CustomFormat = "MM/dd/yyyy";
            Controls.Add(dtpIssueDate);

            chkTrialLicense.Name = "chkTrialLicense";
            chkTrialLicense.Text = "Trial License";
            // The trial check box and trial-days box share the issue-date row instead of using a
            // row of their own.
            chkTrialLicense.Location = new Point(420, y - 2);
            chkTrialLicense.Size = new Size(120, 27);
            chkTrialLicense.CheckedChanged += (_, _) => UpdateTrialDaysEnabled();
            Controls.Add(chkTrialLicense);

            AddLabel("Trial Days", 540, y);
            nudTrialDays.Name = "nudTrialDays";
            nudTrialDays.Location = new Point(710, y - 3);
            nudTrialDays.Size = new Size(70, 27);
            nudTrialDays.Minimum = 1;
            nudTrialDays.Maximum = 999;
            nudTrialDays.Value = 30;
            Controls.Add(nudTrialDays);

            // CheckedChanged only fires on a change, so this call is what disables the trial-days
            // box while the box starts unchecked.
            UpdateTrialDaysEnabled();

            y += 56;
            AddLabel("Serial Number", labelX, y);
            // The serial number and unlock key are read-only, so they change only through
            // Generate, Load or Clear.
            ConfigureTextBox(txtSerialNumber, "txtSerialNumber", controlX, y - 3, 520, true);
            y += 48;

            AddLabel("Unlock Key", labelX, y);
            ConfigureTextBox(txtUnlockKey, "txtUnlockKey", controlX, y - 3, 520, true);
            y += 48;

            AddLabel("Notes", labelX, y);
            ConfigureTextBox(txtNotes, "txtNotes", controlX, y - 3, 520, false);

            // Buttons form one row at y 408 with 12-pixel gaps. For example, Generate spans 136 to
            // 241, so Save starts at 253.
            Button btnGenerate = CreateButton("Generate", 136, 408, 105);
            btnGenerate.Click += (_, _) => GenerateLicense();
            Controls.Add(btnGenerate);

            Button btnSave = CreateButton("Save", 253, 408, 90);
            btnSave.Click += (_, _) => SaveLicense();
            Controls.Add(btnSave);

            Button btnLoad = CreateButton("Load Selected", 355, 408, 125);
            btnLoad.Click += (_, _) => LoadSelectedLicense();
            Controls.Add(btnLoad);

            Button btnCopy = CreateButton("Copy All", 492, 408, 90);
            btnCopy.Click += (_, _) => CopyLicense();
            Controls.Add(btnCopy);

            Button btnCopySerial = CreateButton("Copy Serial", 594, 408, 105);
            btnCopySerial.Click += (_, _) => CopySingleValue(txtSerialNumber, "Serial number copied to clipboard.");
            Controls.Add(btnCopySerial);

            Button btnCopyKey = CreateButton("Copy Key", 711, 408, 90);
            btnCopyKey.Click += (_, _) => CopySingleValue(txtUnlockKey, "Unlock key copied to clipboard.");
            Controls.Add(btnCopyKey);

            Button btnClear = CreateButton("Clear", 813, 408, 90);
            btnClear.Click += (_, _) => ClearForm();
            Controls.Add(btnClear);

            Button btnClose = CreateButton("Close", 915, 408, 90);
            btnClose.Click += (_, _) => Close();
            Controls.Add(btnClose);

            dgvIssuedLicenses.Location = new Point(28, 462);
            dgvIssuedLicenses.Size = new Size(1024, 260);
            dgvIssuedLicenses.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
            dgvIssuedLicenses.AllowUserToAddRows = false;
            dgvIssuedLicenses.AllowUserToDeleteRows = false;
            dgvIssuedLicenses.AllowUserToOrderColumns = true;
            dgvIssuedLicenses.ReadOnly = true;
            dgvIssuedLicenses.MultiSelect = false;
            dgvIssuedLicenses.RowHeadersVisible = false;
            dgvIssuedLicenses.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvIssuedLicenses.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            // Copying from the grid with Ctrl+C includes the column headers.
            dgvIssuedLicenses.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText;
            // Double-clicking a row and pressing Enter (below) both load the current row into the
            // inputs.
            dgvIssuedLicenses.CellDoubleClick += (_, _) => LoadSelectedLicense();
            // Mono generates the columns again when the form is first shown, so the formatting
            // follows every binding.
            dgvIssuedLicenses.DataBindingComplete += (_, _) => FormatGrid();
            dgvIssuedLicenses.KeyDown += (_, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    // Marking Enter as handled keeps the grid from also acting on the key as its
                    // own navigation before the row is loaded.
                    e.Handled = true;
                    LoadSelectedLicense();
                }
            };
            Controls.Add(dgvIssuedLicenses);

            lblStatus.Location = new Point(28, 736);
            lblStatus.Size = new Size(1024, 26);
            lblStatus.ForeColor = Color.DarkRed;
            Controls.Add(lblStatus);

            HelpButtonHelper.AddHelpButton(this);
            // Exceptions from the first register load are caught inside LoadIssuedLicenses and
            // shown in the status label, so the form still opens.
            LoadIssuedLicenses();
            txtRegisteredOwner.Focus();
        }

        private void GenerateLicense()
        {
            // Only the owner is required. The customer number and trial days cannot be empty,
            // because their controls enforce a 1-based minimum.
            if (string.IsNullOrWhiteSpace(txtRegisteredOwner.Text))
            {
                lblStatus.Text = "Enter the exact registered owner name.";
                txtRegisteredOwner.Focus();
                return;
            }

            LicenseCodeResult result;

            // The check box picks the generator. Only the trial path receives a day count, and
            // both receive the issue date with its time stripped.
            if (chkTrialLicense.Checked)
            {
                result = LicenseCodeGenerator.CreateTrialLicense(
                    txtRegisteredOwner.Text.Trim(),
                    decimal.ToInt32(nudCustomerNumber.Value),
                    decimal.ToInt32(nudTrialDays.Value),
                    dtpIssueDate.Value.Date);
            }
            else
            {
                result = LicenseCodeGenerator.CreateLicense(
                    txtRegisteredOwner.Text.Trim(),
                    decimal.ToInt32(nudCustomerNumber.Value),
                    dtpIssueDate.Value.Date);
            }

            // The owner box is overwritten with the owner the generator returned, so later saves
            // and copies use exactly that text.
            txtRegisteredOwner.Text = result.RegisteredOwner;
            txtSerialNumber.Text = result.SerialNumber;
            txtUnlockKey.Text = result.UnlockKey;

            lblStatus.ForeColor = Color.DarkGreen;
            lblStatus.Text = chkTrialLicense.Checked
                ? "Trial license generated. Click Save to add it to your licensing register."
                : "License generated. Click Save to add it to your licensing register.";
        }

        private void SaveLicense()
        {
            // Saving with missing codes generates them first.
            if (string.IsNullOrWhiteSpace(txtSerialNumber.Text) || string.IsNullOrWhiteSpace(txtUnlockKey.Text))
            {
                GenerateLicense();
            }

            // Checked again because GenerateLicense returns early when the owner is blank, which
            // leaves the codes empty and ends the save here.
            if (string.IsNullOrWhiteSpace(txtSerialNumber.Text) || string.IsNullOrWhiteSpace(txtUnlockKey.Text))
            {
                return;
            }

            // Built from the text boxes rather than from a fresh generation, so a loaded license
            // is saved with the codes it already has.
            LicenseCodeResult result = new(
                txtRegisteredOwner.Text.Trim(),
                txtSerialNumber.Text.Trim(),
                txtUnlockKey.Text.Trim());

            try
            {
                // The license type and trial days are read from the serial number, not from the
                // check box or the trial-days box. Toggling Trial without generating again does
                // not change what is saved.
                repository.SaveIssuedLicense(
                    result,
                    decimal.ToInt32(nudCustomerNumber.Value),
                    dtpIssueDate.Value.Date,
                    txtNotes.Text.Trim(),
                    LicenseService.GetLicenseType(result.SerialNumber),
                    LicenseService.GetTrialDays(result.SerialNumber),
                    selectedIssuedLicenseId);

                // Reloading the grid reselects the row whose ID is in selectedIssuedLicenseId.
                LoadIssuedLicenses();
                lblStatus.ForeColor = Color.DarkGreen;
                lblStatus.Text = selectedIssuedLicenseId is null
                    ? "License saved in the licensing register."
                    : "License updated in the licensing register.";
            }
            catch (Exception ex)
            {
                // On failure the status label turns red but keeps its previous text. The error
                // appears only in the message box.
                lblStatus.ForeColor = Color.DarkRed;
                MessageBox.Show(
                    this,
                    "Could not save the license record. " + ex.Message,
                    "License Generator",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        private void CopyLicense()
        {
            // Same rule as Save: empty codes trigger a generation, and a blank owner stops the
            // copy.
            if (string.IsNullOrWhiteSpace(txtSerialNumber.Text) || string.IsNullOrWhiteSpace(txtUnlockKey.Text))
            {
                GenerateLicense();

                if (string.IsNullOrWhiteSpace(txtSerialNumber.Text) || string.IsNullOrWhiteSpace(txtUnlockKey.Text))
                {
                    return;
                }
            }

            // Each field is a heading line, then its value, then a blank line. The Trial Days
            // section is added only when the serial number reads as a trial, and both the type and
            // the days come from the serial number.
            string copyText =
                "Registered Owner:" + Environment.NewLine +
                txtRegisteredOwner.Text.Trim() + Environment.NewLine + Environment.NewLine +
                "Serial Number:" + Environment.NewLine +
                txtSerialNumber.Text.Trim() + Environment.NewLine + Environment.NewLine +
                "Unlock Key:" + Environment.NewLine +
                txtUnlockKey.Text.Trim() + Environment.NewLine + Environment.NewLine +
                "License Type:" + Environment.NewLine +
                LicenseService.GetLicenseType(txtSerialNumber.Text.Trim()) +
                (LicenseService.IsTrialSerialNumber(txtSerialNumber.Text.Trim())
                    ? Environment.NewLine + Environment.NewLine + "Trial Days:" + Environment.NewLine + LicenseService.GetTrialDays(txtSerialNumber.Text.Trim()).ToString()
                    : string.Empty);

            Clipboard.SetText(copyText);

            lblStatus.ForeColor = Color.DarkGreen;
            lblStatus.Text = "License copied to clipboard.";
        }

        private void CopySingleValue(TextBox source, string successMessage)
        {
            // Whitespace-only text counts as empty, and focus moves to that box.
            if (string.IsNullOrWhiteSpace(source.Text))
            {
                lblStatus.ForeColor = Color.DarkRed;
                lblStatus.Text = "There is nothing to copy yet.";
                source.Focus();
                return;
            }

            Clipboard.SetText(source.Text.Trim());

            lblStatus.ForeColor = Color.DarkGreen;
            lblStatus.Text = successMessage;
        }

        private void LoadSelectedLicense()
        {
            // The grid row must be backed by a DataRowView, meaning the repository returned a
            // DataTable or DataView. Without a current row nothing is loaded.
            if (dgvIssuedLicenses.CurrentRow?.DataBoundItem is not DataRowView row)
            {
                lblStatus.ForeColor = Color.DarkRed;
                lblStatus.Text = "Select a license from the list first.";
                return;
            }

            // A missing or non-numeric ID gives null, so that license is then saved as a new one.
            selectedIssuedLicenseId = ToNullableInt(row["IssuedLicenseID"]);
            txtRegisteredOwner.Text = ToText(row["RegisteredOwner"]);
            // Stored customer numbers are clamped to the control's range, and null becomes 1. For
            // example, 0 becomes 1 and 150000 becomes 99999.
            nudCustomerNumber.Value = Math.Clamp(ToNullableInt(row["CustomerNumber"]) ?? 1, decimal.ToInt32(nudCustomerNumber.Minimum), decimal.ToInt32(nudCustomerNumber.Maximum));
            // The row counts as a trial if its LicenseType says Trial in any letter case, or if
            // its serial number is recognized as a trial.
            chkTrialLicense.Checked = ToText(row["LicenseType"]).Equals("Trial", StringComparison.OrdinalIgnoreCase) || LicenseService.IsTrialSerialNumber(ToText(row["SerialNumber"]));
            // Trial days follow the same clamping, with 30 as the default. For example, null gives
            // 30, 0 gives 1, and 1200 gives 999.
            nudTrialDays.Value = Math.Clamp(ToNullableInt(row["TrialDays"]) ?? 30, decimal.ToInt32(nudTrialDays.Minimum), decimal.ToInt32(nudTrialDays.Maximum));
            // Called explicitly because CheckedChanged does not fire when the check box already
            // had the loaded value.
            UpdateTrialDaysEnabled();

            // Only a real DateTime is applied. A null or other value leaves the picker on its
            // previous date.
            if (row["IssueDate"] is DateTime issueDate)
            {
                dtpIssueDate.Value = issueDate;
            }

            txtSerialNumber.Text = ToText(row["SerialNumber"]);
            txtUnlockKey.Text = ToText(row["UnlockKey"]);
            txtNotes.Text = ToText(row["Notes"]);

            lblStatus.ForeColor = Color.DarkGreen;
            lblStatus.Text = "License loaded. You can edit it, save it, or copy the serial number and key.";
            txtRegisteredOwner.Focus();
        }

        private void ClearForm()
        {
            // Clearing the ID means the next save is reported as a new license.
            selectedIssuedLicenseId = null;
            txtRegisteredOwner.Clear();
            // These values match the defaults set in BuildForm.
            nudCustomerNumber.Value = 1;
            dtpIssueDate.Value = DateTime.Today;
            chkTrialLicense.Checked = false;
            nudTrialDays.Value = 30;
            UpdateTrialDaysEnabled();
            txtSerialNumber.Clear();
            txtUnlockKey.Clear();
            txtNotes.Clear();
            dgvIssuedLicenses.ClearSelection();
            lblStatus.ForeColor = Color.DarkRed;
            lblStatus.Text = string.Empty;
            txtRegisteredOwner.Focus();
        }

        private void LoadIssuedLicenses()
        {
            try
            {
                // The ID is captured before rebinding so the same license can be reselected after
                // the grid refreshes.
                int? selectedId = selectedIssuedLicenseId;
                dgvIssuedLicenses.DataSource = repository.GetIssuedLicenses();
                FormatGrid();
                SelectIssuedLicense(selectedId);
            }
            catch (Exception ex)
            {
                lblStatus.ForeColor = Color.DarkRed;
                lblStatus.Text = "Could not load licensing register. " + ex.Message;
            }
        }

        private void FormatGrid()
        {
            // These calls only touch columns that exist, so they run harmlessly before any data is
            // bound.
            SetColumn("IssuedLicenseID", "ID", 55);
            SetColumn("RegisteredOwner", "Registered Owner", 210);
            SetColumn("CustomerNumber", "Customer", 85);
            SetColumn("SerialNumber", "Serial Number", 150);
            SetColumn("UnlockKey", "Unlock Key", 210);
            SetColumn("LicenseType", "Type", 80);
            SetColumn("TrialDays", "Trial Days", 75);
            SetColumn("IssueDate", "Issue Date", 95, "MM/dd/yyyy");
            SetColumn("Notes", "Notes", 150);
        }

        private void UpdateTrialDaysEnabled()
        {
            nudTrialDays.Enabled = chkTrialLicense.Checked;
        }

        private void SelectIssuedLicense(int? issuedLicenseId)
        {
            // With no license being edited, rebinding should leave no row highlighted, so the
            // selection is cleared.
            if (issuedLicenseId is null)
            {
                dgvIssuedLicenses.ClearSelection();
                return;
            }

            foreach (DataGridViewRow row in dgvIssuedLicenses.Rows)
            {
                // IDs are compared through ToNullableInt, which avoids type mismatches between the
                // cell value and int. Moving the current cell to the owner column makes the
                // matched row current as well as selected.
                if (ToNullableInt(row.Cells["IssuedLicenseID"].Value) == issuedLicenseId)
                {
                    row.Selected = true;
                    dgvIssuedLicenses.CurrentCell = row.Cells["RegisteredOwner"];
                    break;
                }
            }
        }

        private void SetColumn(string name, string header, int width, string? format = null)
        {
            // Looking a column up by name gives null when it does not exist, and such columns are
            // skipped.
            DataGridViewColumn? column = dgvIssuedLicenses.Columns[name];
            if (column is null)
            {
                return;
            }

            column.HeaderText = header;
            column.Width = width;

            if (!string.IsNullOrWhiteSpace(format))
            {
                // The format only affects values that support format strings, such as the DateTime
                // issue dates.
                column.DefaultCellStyle.Format = format;
            }
        }

        private void AddLabel(string text, int x, int y)
        {
            Controls.Add(new Label
            {
                Text = text,
                Location = new Point(x, y),
                Size = new Size(160, 24),
                TextAlign = ContentAlignment.MiddleRight
            });
        }

        private void ConfigureTextBox(TextBox textBox, string name, int x, int y, int width, bool readOnly)
        {
            textBox.Name = name;
            textBox.Location = new Point(x, y);
            textBox.Size = new Size(width, 27);
            textBox.BorderStyle = BorderStyle.FixedSingle;
            textBox.ReadOnly = readOnly;

            if (readOnly)
            {
                // A read-only TextBox normally takes the control background color. White keeps the
                // generated codes looking like normal fields.
                textBox.BackColor = Color.White;
            }

            Controls.Add(textBox);
        }

        private static Button CreateButton(string text, int x, int y, int width)
        {
            return new Button
            {
                Text = text,
                Location = new Point(x, y),
                Size = new Size(width, 36)
            };
        }

        private static string ToText(object? value)
        {
            // Null and DBNull both become an empty string, so callers can compare and trim without
            // null checks.
            return value is null || value == DBNull.Value ? string.Empty : Convert.ToString(value) ?? string.Empty;
        }

        private static int? ToNullableInt(object? value)
        {
            if (value is null || value == DBNull.Value)
            {
                return null;
            }

            // Conversion goes through the value's string form. For example, 42 and "42" give 42,
            // while "abc" or 3.5 give null.
            return int.TryParse(Convert.ToString(value), out int result) ? result : null;
        }
    }
}
