/*
 * A dialog that shows a caller-supplied table of due actions, colours each row by the days left
 * until its due date, and lets the user pick one row's category code and folder number. The
 * constructor builds the controls, then binds the table; formatting and colouring run after every
 * binding and every sort. A pick can come from the button, a double-click or Enter, and all three
 * go through ChooseSelectedFolder. That method fills the two Selected properties and closes with
 * DialogResult.OK, so the caller should read them only after an OK result.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace TalneFen
{
    public sealed class frmDueActionList : Form
    {
        private readonly DataGridView dgvDueActions = new();
        private readonly Button btnOpenCirculation = new();

        /// <summary>
        /// Both values are checked as non-blank only when the dialog closes with OK.
        /// </summary>
        public string SelectedCategoryCode { get; private set; } = string.Empty;
        public string SelectedFolderNumber { get; private set; } = string.Empty;

        /// <summary>
        /// The table must have CategoryCode and FolderNumber columns for a pick to work, because
        /// ChooseSelectedFolder indexes them by name.
        /// </summary>
        public frmDueActionList(DataTable dueActions, bool canCirculateFiles)
        {
            ArgumentNullException.ThrowIfNull(dueActions);
            BuildForm(canCirculateFiles);
            // Mono generates the columns again when the form is first shown, so the formatting
            // follows every binding.
            dgvDueActions.DataBindingComplete += (_, _) =>
            {
                FormatColumns();
                ColorRows();
            };
            // Sorting rebuilds the rows, so they are coloured again.
            dgvDueActions.Sorted += (_, _) => ColorRows();
            dgvDueActions.DataSource = dueActions;
            // These direct calls cover the columns that setting DataSource has just created, even
            // when no later binding event arrives.
            FormatColumns();
            ColorRows();
        }

        /// <summary>
        /// Every docked control is added to the form's controls first. The BringToFront calls then
        /// set the docking order, so the instructions sit under the header and the grid fills only
        /// the space that is left.
        /// </summary>
        private void BuildForm(bool canCirculateFiles)
        {
            Name = "frmDueActionList";
            Text = "Actions Due Within 30 Days";
            StartPosition = FormStartPosition.CenterParent;
            MinimumSize = new Size(900, 520);
            ClientSize = new Size(1180, 650);
            BackColor = SystemColors.Control;

            Panel header = new();
            header.BackColor = Color.Navy;
            header.Dock = DockStyle.Top;
            header.Height = 74;
            Controls.Add(header);

            Label title = new();
            title.AutoSize = false;
            title.Dock = DockStyle.Fill;
            title.Font = new Font("Segoe UI", 20F, FontStyle.Bold);
            title.ForeColor = Color.White;
            title.Text = "Actions Due Within 30 Days";
            title.TextAlign = ContentAlignment.MiddleLeft;
            header.Controls.Add(title);

            Label instructions = new();
            instructions.AutoSize = true;
            instructions.Dock = DockStyle.Top;
            instructions.Padding = new Padding(18, 14, 12, 10);
            instructions.Text = canCirculateFiles
                ? "Select an action and click Check Out Folder, or double-click the action."
                : "Select an action to review it. File check-out requires circulation authorization.";
            Controls.Add(instructions);
            instructions.BringToFront();

            FlowLayoutPanel buttonPanel = new();
            buttonPanel.Dock = DockStyle.Bottom;
            // Right-to-left flow puts Close, added first, at the far right and Check Out Folder to
            // its left.
            buttonPanel.FlowDirection = FlowDirection.RightToLeft;
            buttonPanel.Height = 58;
            buttonPanel.Padding = new Padding(10);
            Controls.Add(buttonPanel);

            Button closeButton = new();
            closeButton.Text = "Close";
            closeButton.Size = new Size(105, 34);
            closeButton.Click += (_, _) => Close();
            buttonPanel.Controls.Add(closeButton);

            btnOpenCirculation.Text = "Check Out Folder";
            btnOpenCirculation.Size = new Size(155, 34);
            // This one flag also gates the double-click and Enter routes below, so a user without
            // circulation rights has no way to pick.
            btnOpenCirculation.Enabled = canCirculateFiles;
            btnOpenCirculation.Click += (_, _) => ChooseSelectedFolder();
            buttonPanel.Controls.Add(btnOpenCirculation);

            dgvDueActions.Dock = DockStyle.Fill;
            dgvDueActions.ReadOnly = true;
            dgvDueActions.AllowUserToAddRows = false;
            dgvDueActions.AllowUserToDeleteRows = false;
            dgvDueActions.AllowUserToResizeRows = false;
            dgvDueActions.AutoGenerateColumns = true;
            dgvDueActions.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgvDueActions.MultiSelect = false;
            dgvDueActions.RowHeadersVisible = false;
            dgvDueActions.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvDueActions.CellDoubleClick += (_, e) =>
            {
                // A RowIndex of -1 is a header double-click, which must not count as a pick.
                if (e.RowIndex >= 0 && btnOpenCirculation.Enabled)
                {
                    ChooseSelectedFolder();
                }
            };
            dgvDueActions.KeyDown += (_, e) =>
            {
                if (e.KeyCode == Keys.Enter && btnOpenCirculation.Enabled)
                {
                    // Marking Enter handled keeps the grid from also acting on the key while the
                    // pick is made.
                    e.Handled = true;
                    ChooseSelectedFolder();
                }
            };
            Controls.Add(dgvDueActions);
            dgvDueActions.BringToFront();
            HelpButtonHelper.AddHelpButton(this);
        }

        private void ChooseSelectedFolder()
        {
            // CurrentRow is null when the table is empty; a row that isn't bound to a DataRowView
            // is also rejected here.
            if (dgvDueActions.CurrentRow?.DataBoundItem is not DataRowView row)
            {
                MessageBox.Show(this, "Select an action first.", "Upcoming Actions",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Convert.ToString turns DBNull into an empty string, so a missing database value
            // fails the blank check below.
            SelectedCategoryCode = Convert.ToString(row.Row["CategoryCode"], System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
            SelectedFolderNumber = Convert.ToString(row.Row["FolderNumber"], System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
            if (string.IsNullOrWhiteSpace(SelectedCategoryCode) || string.IsNullOrWhiteSpace(SelectedFolderNumber))
            {
                MessageBox.Show(this, "The selected action does not identify a folder.", "Upcoming Actions",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // With OK set, Close ends the dialog with a result the caller can test.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void FormatColumns()
        {
            // Names that the bound table lacks are skipped, so the same list also serves narrower
            // queries.
            SetColumn("RecordID", "ID", 70);
            SetColumn("CategoryCode", "Category", 80);
            SetColumn("FolderNumber", "Folder", 90);
            SetColumn("FolderName", "Folder Name", 190);
            SetColumn("DocumentDate", "Document Date", 110, "MM/dd/yyyy");
            SetColumn("ActionRequiredDate", "Due Date", 110, "MM/dd/yyyy");
            SetColumn("OriginatingEntity", "Document Origin", 160);
            SetColumn("Subject", "Subject", 210);
            SetColumn("Action", "Required Action", 260);
            HideColumn("DocumentTypeCode");
            HideColumn("RecordedDate");
            HideColumn("DateSequence");
            HideColumn("Pages");
            HideColumn("Notes");
            HideColumn("IsArchived");
            HideColumn("ArchivedDate");
            HideColumn("ArchiveReason");
            HideColumn("CirculationStatus");
            HideColumn("CheckedOutTo");
        }

        /// <summary>
        /// Visible is set to true so a listed column shows even if it was hidden before. The format
        /// only applies when given, and "MM/dd/yyyy" shows a DateTime cell as two-digit month,
        /// two-digit day and four-digit year.
        /// </summary>
        private void SetColumn(string name, string header, int width, string? format = null)
        {
            DataGridViewColumn? column = dgvDueActions.Columns[name];
            if (column is null)
            {
                return;
            }
            column.HeaderText = header;
            column.Width = width;
            column.Visible = true;
            if (!string.IsNullOrWhiteSpace(format))
            {
                column.DefaultCellStyle.Format = format;
            }
        }

        private void HideColumn(string name)
        {
            DataGridViewColumn? column = dgvDueActions.Columns[name];
            if (column is not null)
            {
                column.Visible = false;
            }
        }

        private void ColorRows()
        {
            // A narrower query without a due date has nothing to colour.
            if (!dgvDueActions.Columns.Contains("ActionRequiredDate"))
            {
                return;
            }

            foreach (DataGridViewRow row in dgvDueActions.Rows)
            {
                // Cells holding DBNull or any non-DateTime value are skipped and keep whatever
                // style they already had.
                if (row.IsNewRow || row.Cells["ActionRequiredDate"].Value is not DateTime dueDate)
                {
                    continue;
                }

                // Date drops the time part, so only calendar days count. A due date 15 days ahead
                // gives 15.
                int remainingDays = (dueDate.Date - DateTime.Today).Days;
                // The bands cover every whole number from 0 to 30 without gaps. For example, 25 is
                // light green, 15 is khaki and 10 is light pink. An overdue row (-3) or one more
                // than 30 days out (31) falls through to white.
                Color backgroundColor = remainingDays is >= 20 and <= 30
                    ? Color.LightGreen
                    : remainingDays is >= 11 and <= 19
                        ? Color.Khaki
                        : remainingDays is >= 0 and <= 10
                            ? Color.LightPink
                            : Color.White;

                // Only the 0–10 band gets dark red text, matching its pink background.
                Color foregroundColor = remainingDays is >= 0 and <= 10
                    ? Color.DarkRed
                    : Color.Black;

                row.DefaultCellStyle.BackColor = backgroundColor;
                row.DefaultCellStyle.ForeColor = foregroundColor;
                // A darker shade of the band colour keeps a selected row's urgency visible instead
                // of showing the default selection colour.
                row.DefaultCellStyle.SelectionBackColor = ControlPaint.Dark(backgroundColor);
                row.DefaultCellStyle.SelectionForeColor = foregroundColor;
            }
        }
    }
}
