using Microsoft.Data.SqlClient;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TalneFen
{
    partial class frmFileCirculation
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Panel pnlTitlePannel;
        
        private Label lblFirstLogInTitle;
        private Label lblSearch;
        private TextBox textBox1;
        private TextBox txtCategoryCode;
        private Label lblCategory;
        private TextBox txtFolderNumber;
        private Label label2;
        private TextBox txtRecordID;
        private Label label3;
        private TextBox txtSubject;
        private Label lblSubject;
        private TextBox txtCheckedOutTo;
        private Label lblCheckedOutTo;
        private TextBox txtCheckedOutBy;
        private Label lblCheckedOutBy;
        private Label lblPurpose;
        private TextBox txtCheckedInBy;
        private Label lblCheckedInBy;
        private Label label9;
        private DataGridView dataGridView1;
        private RichTextBox ricPurpose;
        private RichTextBox ricReturnNote;
        private DateTimePicker dtpCheckedOutDate;
        private Label lblCheckOutDate;
        private Label lblReturnedDate;
        private DateTimePicker dtpReturnedDate;
        private Label lblDueDate;
        private DateTimePicker dtpDueBackDate;
        private DataGridView dgvCurrentlyOut;
        private DataGridView dgvHistory;
        private Button btnSearch;
        private Button btnSelectFile;
        private Button btnCheckOut;
        private Button btnCheckIn;
        private Button btnClear;
        private Button btnClose;
        private Panel panel1;
        private Panel panel2;

        private readonly DocumentLogRepository documentRepository = new();
        private readonly FileCirculationRepository circulationRepository = new();
        private readonly EmployeeRepository employeeRepository = new();
        private readonly MasterDataRepository masterDataRepository = new();
        private readonly ComboBox cmbCheckedOutTo = new();
        private readonly Panel pnlFileSearch = new();
        private readonly ComboBox cmbSearchIn = new();
        private readonly ComboBox cmbSearchCategory = new();
        private readonly ComboBox cmbSearchFolder = new();
        private readonly Label lblSearchStatus = new();
        private DataTable allSearchFolders = new();
        private bool loadingSearchChoices;
        private bool searchingFiles;
        private bool loadingCurrentlyOut;
        private string initialCategoryCode = string.Empty;
        private string initialFolderNumber = string.Empty;

        public frmFileCirculation()
        {
            InitializeComponent();
            HelpButtonHelper.AddHelpButton(this);
            ConfigureForm();
            LoadCurrentlyOut();
        }

        public frmFileCirculation(string categoryCode, string folderNumber)
            : this()
        {
            initialCategoryCode = categoryCode?.Trim() ?? string.Empty;
            initialFolderNumber = folderNumber?.Trim() ?? string.Empty;
        }

        private void txtCategoryCode_TextChanged(object? sender, EventArgs e)
        {

        }

        private void lblCategory_Click(object? sender, EventArgs e)
        {

        }

        private void ConfigureForm()
        {
            WindowState = FormWindowState.Maximized;
            AutoScroll = true;
            AutoScrollMinSize = new Size(1700, 1285);
            ConfigureFileSearch();
            textBox1.KeyDown += TxtSearch_KeyDown;
            btnSearch.Click += BtnSearch_Click;
            btnSelectFile.Click += BtnSelectFile_Click;
            btnCheckOut.Click += BtnCheckOut_Click;
            btnCheckIn.Click += BtnCheckIn_Click;
            btnClear.Click += BtnClear_Click;
            btnClose.Click += (_, _) => Close();
            Shown += FrmFileCirculation_Shown;
            dataGridView1.CellDoubleClick += DgvSearchResults_CellDoubleClick;
            dgvCurrentlyOut.CellClick += DgvCurrentlyOut_CellClick;
            dgvCurrentlyOut.CellDoubleClick += DgvCurrentlyOut_CellDoubleClick;
            // Mono generates the columns again when the form is first shown, so the formatting
            // follows every binding.
            dgvCurrentlyOut.DataBindingComplete += (_, _) =>
            {
                FormatCirculationGrid(dgvCurrentlyOut);
                ColorCurrentlyOutRows();
            };
            dgvHistory.DataBindingComplete += (_, _) => FormatCirculationGrid(dgvHistory);

            ConfigureDatePicker(dtpCheckedOutDate, false);
            ConfigureDatePicker(dtpDueBackDate, true);
            ConfigureDatePicker(dtpReturnedDate, true);
            ConfigureGrid(dataGridView1);
            ConfigureGrid(dgvCurrentlyOut);
            ConfigureGrid(dgvHistory);
            ConfigureCheckedOutToCombo();
            RichTextFormattingHelper.AddToolbar(this, ricPurpose, "pnlPurposeToolbar");
            RichTextFormattingHelper.AddToolbar(this, ricReturnNote, "pnlReturnNoteToolbar");

            txtCategoryCode.ReadOnly = true;
            txtFolderNumber.ReadOnly = true;
            txtRecordID.ReadOnly = true;
            txtSubject.ReadOnly = true;
            txtRecordID.Visible = false;
            label3.Visible = false;
            txtCheckedOutBy.Text = CurrentUserSession.DisplayName;
            txtCheckedInBy.Text = CurrentUserSession.DisplayName;
        }

        private void ConfigureFileSearch()
        {
            pnlFileSearch.Name = nameof(pnlFileSearch);
            pnlFileSearch.Location = new Point(16, 137);
            pnlFileSearch.Size = new Size(1860, 64);
            pnlFileSearch.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            pnlFileSearch.BackColor = Color.FromArgb(224, 245, 250);
            pnlFileSearch.BorderStyle = BorderStyle.FixedSingle;

            ConfigureSearchCombo(cmbSearchIn, new Point(10, 27), new Size(160, 28));
            cmbSearchIn.Items.AddRange(["All fields", "Record ID", "Category", "Folder number or name", "Document subject or file name", "Document origin"]);
            cmbSearchIn.SelectedIndex = 0;
            ConfigureSearchCombo(cmbSearchCategory, new Point(182, 27), new Size(280, 28));
            ConfigureSearchCombo(cmbSearchFolder, new Point(474, 27), new Size(320, 28));
            cmbSearchCategory.SelectedIndexChanged += (_, _) => FilterSearchFolders();

            lblSearch.Text = "Keywords";
            lblSearch.Location = new Point(806, 4);
            lblSearch.AutoSize = true;

            textBox1.Location = new Point(806, 27);
            textBox1.Size = new Size(290, 28);
            // net48 text boxes have no placeholder text, so the hint is kept as the accessible description.
            textBox1.AccessibleDescription = "ID, subject, origin, or file name";

            btnSearch.Location = new Point(1108, 24);
            btnSearch.Size = new Size(94, 32);
            btnSearch.TextAlign = ContentAlignment.MiddleCenter;

            btnClear.Location = new Point(1212, 24);
            btnClear.Size = new Size(110, 32);
            btnClear.Text = "Clear Search";
            btnClear.TextAlign = ContentAlignment.MiddleCenter;

            btnSelectFile.Location = new Point(1332, 24);
            btnSelectFile.Size = new Size(110, 32);
            btnSelectFile.TextAlign = ContentAlignment.MiddleCenter;

            lblSearchStatus.Name = nameof(lblSearchStatus);
            lblSearchStatus.Location = new Point(1455, 27);
            lblSearchStatus.Size = new Size(380, 28);
            lblSearchStatus.ForeColor = Color.DarkSlateGray;
            lblSearchStatus.Text = "Choose filters or enter keywords, then select Search.";

            pnlFileSearch.Controls.Add(CreateSearchLabel("Search in", new Point(10, 4)));
            pnlFileSearch.Controls.Add(CreateSearchLabel("Category", new Point(182, 4)));
            pnlFileSearch.Controls.Add(CreateSearchLabel("Folder", new Point(474, 4)));
            pnlFileSearch.Controls.Add(cmbSearchIn);
            pnlFileSearch.Controls.Add(cmbSearchCategory);
            pnlFileSearch.Controls.Add(cmbSearchFolder);
            pnlFileSearch.Controls.Add(lblSearch);
            pnlFileSearch.Controls.Add(textBox1);
            pnlFileSearch.Controls.Add(btnSearch);
            pnlFileSearch.Controls.Add(btnClear);
            pnlFileSearch.Controls.Add(btnSelectFile);
            pnlFileSearch.Controls.Add(lblSearchStatus);
            Controls.Add(pnlFileSearch);
            pnlFileSearch.BringToFront();
            LoadSearchChoices();
        }

        private static void ConfigureSearchCombo(ComboBox comboBox, Point location, Size size)
        {
            comboBox.Location = location;
            comboBox.Size = size;
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.IntegralHeight = false;
            comboBox.MaxDropDownItems = 16;
        }

        private static Label CreateSearchLabel(string text, Point location)
        {
            return new Label
            {
                AutoSize = true,
                Location = location,
                Text = text
            };
        }

        private void LoadSearchChoices()
        {
            try
            {
                loadingSearchChoices = true;
                DataTable categories = new();
                categories.Columns.Add(nameof(FilingCategory.CategoryCode), typeof(string));
                categories.Columns.Add("DisplayText", typeof(string));
                categories.Rows.Add(string.Empty, "(All categories)");
                foreach (DataRow row in masterDataRepository.GetCategories().Rows)
                {
                    if (!Convert.ToBoolean(row[nameof(FilingCategory.IsActive)], System.Globalization.CultureInfo.InvariantCulture))
                    {
                        continue;
                    }
                    string code = Convert.ToString(row[nameof(FilingCategory.CategoryCode)], System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
                    string name = Convert.ToString(row[nameof(FilingCategory.CategoryName)], System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
                    categories.Rows.Add(code, string.IsNullOrWhiteSpace(name) ? code : $"{code} - {name}");
                }
                cmbSearchCategory.DisplayMember = "DisplayText";
                cmbSearchCategory.ValueMember = nameof(FilingCategory.CategoryCode);
                cmbSearchCategory.DataSource = categories;

                allSearchFolders = new DataTable();
                allSearchFolders.Columns.Add("SearchKey", typeof(string));
                allSearchFolders.Columns.Add(nameof(Folder.CategoryCode), typeof(string));
                allSearchFolders.Columns.Add(nameof(Folder.FolderNumber), typeof(string));
                allSearchFolders.Columns.Add("DisplayText", typeof(string));
                foreach (DataRow row in masterDataRepository.GetFolders().Rows)
                {
                    if (!Convert.ToBoolean(row[nameof(Folder.IsActive)], System.Globalization.CultureInfo.InvariantCulture))
                    {
                        continue;
                    }
                    string categoryCode = Convert.ToString(row[nameof(Folder.CategoryCode)], System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
                    string folderNumber = Convert.ToString(row[nameof(Folder.FolderNumber)], System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
                    string folderName = Convert.ToString(row[nameof(Folder.FolderName)], System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
                    allSearchFolders.Rows.Add(
                        categoryCode + "|" + folderNumber,
                        categoryCode,
                        folderNumber,
                        $"{categoryCode} - {folderNumber} | {folderName}");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Could not load the circulation search lists. {ex.Message}", "File Circulation", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                loadingSearchChoices = false;
                FilterSearchFolders();
            }
        }

        private void FilterSearchFolders()
        {
            if (loadingSearchChoices || allSearchFolders.Columns.Count == 0)
            {
                return;
            }

            string selectedCategory = Convert.ToString(cmbSearchCategory.SelectedValue, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
            DataTable folders = allSearchFolders.Clone();
            folders.Rows.Add(string.Empty, string.Empty, string.Empty, "(All folders)");
            foreach (DataRow source in allSearchFolders.Rows)
            {
                string categoryCode = Convert.ToString(source[nameof(Folder.CategoryCode)], System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
                if (string.IsNullOrWhiteSpace(selectedCategory)
                    || categoryCode.Equals(selectedCategory, StringComparison.OrdinalIgnoreCase))
                {
                    folders.ImportRow(source);
                }
            }
            cmbSearchFolder.DisplayMember = "DisplayText";
            cmbSearchFolder.ValueMember = "SearchKey";
            cmbSearchFolder.DataSource = folders;
            cmbSearchFolder.SelectedIndex = 0;
        }

        private void ConfigureCheckedOutToCombo()
        {
            cmbCheckedOutTo.Name = nameof(cmbCheckedOutTo);
            cmbCheckedOutTo.Location = txtCheckedOutTo.Location;
            cmbCheckedOutTo.Size = txtCheckedOutTo.Size;
            cmbCheckedOutTo.Anchor = txtCheckedOutTo.Anchor;
            cmbCheckedOutTo.Font = txtCheckedOutTo.Font;
            cmbCheckedOutTo.DropDownStyle = ComboBoxStyle.DropDown;
            cmbCheckedOutTo.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            cmbCheckedOutTo.AutoCompleteSource = AutoCompleteSource.ListItems;
            cmbCheckedOutTo.DisplayMember = nameof(EmployeeRecord.DisplayName);
            cmbCheckedOutTo.ValueMember = nameof(EmployeeRecord.EmployeeID);

            Controls.Add(cmbCheckedOutTo);
            cmbCheckedOutTo.BringToFront();
            txtCheckedOutTo.Visible = false;
            LoadEmployees();
        }

        private void LoadEmployees()
        {
            try
            {
                string typedName = cmbCheckedOutTo.Text;
                cmbCheckedOutTo.DataSource = employeeRepository.GetActiveEmployees();
                cmbCheckedOutTo.SelectedIndex = -1;
                cmbCheckedOutTo.Text = typedName;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Could not load employees. {ex.Message}", "File Circulation", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void FrmFileCirculation_Shown(object? sender, EventArgs e)
        {
            StartNewCirculationTransaction();
            SelectInitialFolder();
        }

        private void SelectInitialFolder()
        {
            if (string.IsNullOrWhiteSpace(initialCategoryCode)
                || string.IsNullOrWhiteSpace(initialFolderNumber))
            {
                return;
            }

            textBox1.Text = $"{initialCategoryCode}-{initialFolderNumber}";
            SearchDocuments();
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                if (row.DataBoundItem is not DataRowView selectedView)
                {
                    continue;
                }

                string categoryCode = Convert.ToString(
                    selectedView.Row[nameof(Folder.CategoryCode)],
                    System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
                string folderNumber = Convert.ToString(
                    selectedView.Row[nameof(Folder.FolderNumber)],
                    System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
                if (!categoryCode.Equals(initialCategoryCode, StringComparison.OrdinalIgnoreCase)
                    || !folderNumber.Equals(initialFolderNumber, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                row.Selected = true;
                dataGridView1.CurrentCell = row.Cells.Cast<DataGridViewCell>()
                    .FirstOrDefault(cell => cell.Visible);
                SelectSearchResult();
                break;
            }

            initialCategoryCode = string.Empty;
            initialFolderNumber = string.Empty;
        }

        private static void ConfigureDatePicker(DateTimePicker picker, bool allowBlank)
        {
            DatePickerTypingHelper.Configure(picker, allowBlank, allowBlank);
            if (allowBlank)
            {
                picker.Checked = false;
                DatePickerTypingHelper.ApplyBlankFormat(picker, true);
            }
        }

        private static void ConfigureGrid(DataGridView grid)
        {
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.AllowUserToOrderColumns = true;
            grid.AutoGenerateColumns = true;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            grid.MultiSelect = false;
            grid.ReadOnly = true;
            grid.RowHeadersVisible = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        }

        private void TxtSearch_KeyDown(object? sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter)
            {
                return;
            }

            e.Handled = true;
            SearchDocuments();
        }

        private void BtnSearch_Click(object? sender, EventArgs e)
        {
            SearchDocuments();
        }

        private void SearchDocuments()
        {
            if (searchingFiles)
            {
                return;
            }

            try
            {
                searchingFiles = true;
                btnSearch.Enabled = false;
                btnSearch.Text = "Searching...";
                lblSearchStatus.Text = "Searching the file index...";
                UseWaitCursor = true;
                pnlFileSearch.Refresh();

                string categoryCode = Convert.ToString(cmbSearchCategory.SelectedValue, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
                string folderNumber = string.Empty;
                if (cmbSearchFolder.SelectedItem is DataRowView folder)
                {
                    folderNumber = Convert.ToString(folder.Row[nameof(Folder.FolderNumber)], System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
                    string folderCategory = Convert.ToString(folder.Row[nameof(Folder.CategoryCode)], System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
                    if (string.IsNullOrWhiteSpace(categoryCode) && !string.IsNullOrWhiteSpace(folderNumber))
                    {
                        categoryCode = folderCategory;
                    }
                }

                DataTable folders = circulationRepository.SearchFolders(textBox1.Text, cmbSearchIn.Text, categoryCode, folderNumber);
                dataGridView1.DataSource = folders;
                FormatFolderSearchGrid();
                lblSearchStatus.Text = folders.Rows.Count == 1
                    ? "1 matching folder. Double-click it or choose Select File."
                    : $"{folders.Rows.Count:N0} matching folders. Double-click one or choose Select File.";
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Could not search folders. {ex.Message}", "File Circulation", MessageBoxButtons.OK, MessageBoxIcon.Error);
                lblSearchStatus.Text = "Search could not be completed.";
            }
            finally
            {
                searchingFiles = false;
                btnSearch.Enabled = true;
                btnSearch.Text = "Search";
                UseWaitCursor = false;
            }
        }

        private void FormatFolderSearchGrid()
        {
            SetGridColumn(dataGridView1, "RecordID", "ID", 70);
            SetGridColumn(dataGridView1, "CategoryCode", "Cat", 70);
            SetGridColumn(dataGridView1, "FolderNumber", "Folder", 90);
            SetGridColumn(dataGridView1, "DocumentDate", "Latest Doc", 95, "MM/dd/yyyy");
            SetGridColumn(dataGridView1, "Subject", "Folder Name", 300);
            SetGridColumn(dataGridView1, "OriginatingEntity", "Category", 220);
            SetGridColumn(dataGridView1, "CirculationStatus", "Out Status", 95);
            SetGridColumn(dataGridView1, "CheckedOutTo", "Out To", 150);
            ColorFolderSearchRows();
            HideGridColumn(dataGridView1, "RecordID");
            HideGridColumn(dataGridView1, "Notes");
            HideGridColumn(dataGridView1, "Action");
            HideGridColumn(dataGridView1, "IsArchived");
            HideGridColumn(dataGridView1, "ArchivedDate");
            HideGridColumn(dataGridView1, "ArchiveReason");
        }

        private void BtnSelectFile_Click(object? sender, EventArgs e)
        {
            SelectSearchResult();
        }

        private void DgvSearchResults_CellDoubleClick(object? sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                SelectSearchResult();
            }
        }

        private void SelectSearchResult()
        {
            if (dataGridView1.CurrentRow?.DataBoundItem is not DataRowView selected)
            {
                MessageBox.Show("Select a document first.", "File Circulation", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            DataRow row = selected.Row;
            txtCategoryCode.Text = Convert.ToString(row[nameof(FilingRecord.CategoryCode)], System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
            txtFolderNumber.Text = Convert.ToString(row[nameof(FilingRecord.FolderNumber)], System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
            txtSubject.Text = Convert.ToString(row[nameof(FilingRecord.Subject)], System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
            LoadHistoryForSelectedFile();
        }

        private void BtnCheckOut_Click(object? sender, EventArgs e)
        {
            if (!ValidateSelectedFile()
                || !ValidateRequiredCombo(cmbCheckedOutTo, "Select or enter who is taking the file.")
                || !ValidateRequiredText(txtCheckedOutBy, "Enter who is giving out the file."))
            {
                return;
            }

            if (IsSelectedFolderAlreadyOut())
            {
                return;
            }

            try
            {
                string takenBy = cmbCheckedOutTo.Text.Trim();
                int employeeId = employeeRepository.SaveEmployeeIfMissing(takenBy);
                LoadEmployees();
                cmbCheckedOutTo.Text = takenBy;
                circulationRepository.CheckOut(
                    txtCategoryCode.Text,
                    txtFolderNumber.Text,
                    txtSubject.Text,
                    employeeId > 0 ? employeeId : null,
                    takenBy,
                    txtCheckedOutBy.Text,
                    dtpCheckedOutDate.Value.Date,
                    dtpDueBackDate.Checked ? dtpDueBackDate.Value.Date : null,
                    RichTextFormattingHelper.GetContent(ricPurpose));

                MessageBox.Show("The file has been checked out.", "File Circulation", MessageBoxButtons.OK, MessageBoxIcon.Information);
                LoadCurrentlyOut();
                LoadHistoryForSelectedFile();
                ClearCheckoutFieldsOnly();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Could not check out the file. {ex.Message}", "File Circulation", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void BtnCheckIn_Click(object? sender, EventArgs e)
        {
            if (dgvCurrentlyOut.CurrentRow?.DataBoundItem is not DataRowView selected)
            {
                MessageBox.Show("Select the checked-out file from the Currently Out list.", "File Circulation", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (!ValidateRequiredText(txtCheckedInBy, "Enter who received the file back."))
            {
                return;
            }

            try
            {
                long circulationId = Convert.ToInt64(selected.Row[nameof(FileCirculationEntry.CirculationID)], System.Globalization.CultureInfo.InvariantCulture);
                DateTime returnedDate = dtpReturnedDate.Checked ? dtpReturnedDate.Value.Date : DateTime.Today;
                circulationRepository.CheckIn(circulationId, txtCheckedInBy.Text, returnedDate, RichTextFormattingHelper.GetContent(ricReturnNote));
                MessageBox.Show("The file has been checked in.", "File Circulation", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Found folders show their circulation status, so the results are searched again.
                if (dataGridView1.DataSource is not null)
                {
                    SearchDocuments();
                }

                LoadCurrentlyOut();
                LoadHistoryForSelectedFile();
                ClearCheckinFieldsOnly();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Could not check in the file. {ex.Message}", "File Circulation", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void LoadCurrentlyOut()
        {
            try
            {
                loadingCurrentlyOut = true;
                dgvCurrentlyOut.DataSource = circulationRepository.GetCurrentlyOut();
                FormatCirculationGrid(dgvCurrentlyOut);
                ColorCurrentlyOutRows();
                StartNewCirculationTransaction();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Could not load checked-out files. {ex.Message}", "File Circulation", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                loadingCurrentlyOut = false;
            }
        }

        private void LoadCurrentOutSelection()
        {
            if (loadingCurrentlyOut)
            {
                return;
            }

            if (dgvCurrentlyOut.CurrentRow?.DataBoundItem is not DataRowView selected)
            {
                return;
            }

            DataRow row = selected.Row;
            txtCategoryCode.Text = Convert.ToString(row[nameof(FileCirculationEntry.CategoryCode)], System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
            txtFolderNumber.Text = Convert.ToString(row[nameof(FileCirculationEntry.FolderNumber)], System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
            txtSubject.Text = Convert.ToString(row[nameof(FileCirculationEntry.Subject)], System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
            cmbCheckedOutTo.Text = Convert.ToString(row[nameof(FileCirculationEntry.CheckedOutTo)], System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
            txtCheckedOutBy.Text = Convert.ToString(row[nameof(FileCirculationEntry.CheckedOutBy)], System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
            LoadHistoryForSelectedFile();
        }

        private void DgvCurrentlyOut_CellClick(object? sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                LoadCurrentOutSelection();
            }
        }

        private void DgvCurrentlyOut_CellDoubleClick(object? sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                LoadCurrentOutSelection();
            }
        }

        private void LoadHistoryForSelectedFile()
        {
            if (string.IsNullOrWhiteSpace(txtCategoryCode.Text) || string.IsNullOrWhiteSpace(txtFolderNumber.Text))
            {
                dgvHistory.DataSource = null;
                return;
            }

            try
            {
                dgvHistory.DataSource = circulationRepository.GetHistory(txtCategoryCode.Text, txtFolderNumber.Text);
                FormatCirculationGrid(dgvHistory);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Could not load circulation history. {ex.Message}", "File Circulation", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void FormatCirculationGrid(DataGridView grid)
        {
            SetGridColumn(grid, "CirculationID", "ID", 70);
            SetGridColumn(grid, "CategoryCode", "Cat", 65);
            SetGridColumn(grid, "FolderNumber", "Folder", 85);
            SetGridColumn(grid, "Subject", "Folder Name", 240);
            SetGridColumn(grid, "CheckedOutTo", "Out To", 150);
            SetGridColumn(grid, "CheckedOutBy", "Out By", 150);
            SetGridColumn(grid, "CheckedOutDate", "Out Date", 95, "MM/dd/yyyy");
            SetGridColumn(grid, "DueBackDate", "Due Back", 95, "MM/dd/yyyy");
            SetGridColumn(grid, "Status", "Status", 95);
            HideGridColumn(grid, "RecordID");
        }

        private void ColorCurrentlyOutRows()
        {
            foreach (DataGridViewRow row in dgvCurrentlyOut.Rows)
            {
                if (row.IsNewRow)
                {
                    continue;
                }

                string status = Convert.ToString(row.Cells["Status"].Value, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
                if (status.Equals("Overdue", StringComparison.OrdinalIgnoreCase))
                {
                    row.DefaultCellStyle.BackColor = Color.LightPink;
                    row.DefaultCellStyle.ForeColor = Color.DarkRed;
                    row.DefaultCellStyle.SelectionBackColor = Color.IndianRed;
                    row.DefaultCellStyle.SelectionForeColor = Color.White;
                }
            }
        }

        private void ColorFolderSearchRows()
        {
            DateTime obsoleteCutoff = DateTime.Today.AddYears(-7);
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                if (row.IsNewRow || row.DataBoundItem is not DataRowView selectedRow)
                {
                    continue;
                }

                string circulationStatus = Convert.ToString(
                    selectedRow.Row["CirculationStatus"],
                    System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
                if (!string.IsNullOrWhiteSpace(circulationStatus))
                {
                    row.DefaultCellStyle.BackColor = Color.LightCyan;
                    row.DefaultCellStyle.ForeColor = Color.DarkSlateGray;
                    row.DefaultCellStyle.SelectionBackColor = Color.SteelBlue;
                    row.DefaultCellStyle.SelectionForeColor = Color.White;
                    continue;
                }

                if (selectedRow.Row.Table.Columns.Contains("DocumentDate")
                    && selectedRow.Row["DocumentDate"] is DateTime documentDate
                    && documentDate.Date < obsoleteCutoff)
                {
                    row.DefaultCellStyle.BackColor = Color.LightGoldenrodYellow;
                    row.DefaultCellStyle.ForeColor = Color.DarkGoldenrod;
                    row.DefaultCellStyle.SelectionBackColor = Color.Goldenrod;
                    row.DefaultCellStyle.SelectionForeColor = Color.White;
                    continue;
                }

                row.DefaultCellStyle.BackColor = Color.White;
                row.DefaultCellStyle.ForeColor = Color.Black;
                row.DefaultCellStyle.SelectionBackColor = SystemColors.Highlight;
                row.DefaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
            }
        }

        private bool IsSelectedFolderAlreadyOut()
        {
            if (string.IsNullOrWhiteSpace(txtCategoryCode.Text) || string.IsNullOrWhiteSpace(txtFolderNumber.Text))
            {
                return false;
            }

            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                if (row.DataBoundItem is not DataRowView selected)
                {
                    continue;
                }

                bool sameCategory = string.Equals(
                    Convert.ToString(selected.Row[nameof(FileCirculationEntry.CategoryCode)], System.Globalization.CultureInfo.InvariantCulture),
                    txtCategoryCode.Text,
                    StringComparison.OrdinalIgnoreCase);
                bool sameFolder = string.Equals(
                    Convert.ToString(selected.Row[nameof(FileCirculationEntry.FolderNumber)], System.Globalization.CultureInfo.InvariantCulture),
                    txtFolderNumber.Text,
                    StringComparison.OrdinalIgnoreCase);
                string status = Convert.ToString(selected.Row["CirculationStatus"], System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
                if (sameCategory && sameFolder && !string.IsNullOrWhiteSpace(status))
                {
                    string checkedOutTo = Convert.ToString(selected.Row[nameof(FileCirculationEntry.CheckedOutTo)], System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
                    MessageBox.Show($"This folder is already checked out{(string.IsNullOrWhiteSpace(checkedOutTo) ? "." : $" to {checkedOutTo}.")}", "File Circulation", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return true;
                }
            }

            foreach (DataGridViewRow row in dgvCurrentlyOut.Rows)
            {
                if (row.DataBoundItem is not DataRowView selected)
                {
                    continue;
                }

                bool sameCategory = string.Equals(
                    Convert.ToString(selected.Row[nameof(FileCirculationEntry.CategoryCode)], System.Globalization.CultureInfo.InvariantCulture),
                    txtCategoryCode.Text,
                    StringComparison.OrdinalIgnoreCase);
                bool sameFolder = string.Equals(
                    Convert.ToString(selected.Row[nameof(FileCirculationEntry.FolderNumber)], System.Globalization.CultureInfo.InvariantCulture),
                    txtFolderNumber.Text,
                    StringComparison.OrdinalIgnoreCase);
                if (sameCategory && sameFolder)
                {
                    string checkedOutTo = Convert.ToString(selected.Row[nameof(FileCirculationEntry.CheckedOutTo)], System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
                    MessageBox.Show($"This folder is already checked out{(string.IsNullOrWhiteSpace(checkedOutTo) ? "." : $" to {checkedOutTo}.")}", "File Circulation", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return true;
                }
            }

            return false;
        }

        private static void SetGridColumn(DataGridView grid, string name, string header, int width, string? format = null)
        {
            DataGridViewColumn? column = grid.Columns[name];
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

        private static void HideGridColumn(DataGridView grid, string name)
        {
            DataGridViewColumn? column = grid.Columns[name];
            if (column is not null)
            {
                column.Visible = false;
            }
        }

        private bool ValidateSelectedFile()
        {
            if (!string.IsNullOrWhiteSpace(txtCategoryCode.Text) && !string.IsNullOrWhiteSpace(txtFolderNumber.Text))
            {
                return true;
            }

            MessageBox.Show("Select a file first.", "File Circulation", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return false;
        }

        private static bool ValidateRequiredText(TextBox textBox, string message)
        {
            if (!string.IsNullOrWhiteSpace(textBox.Text))
            {
                return true;
            }

            MessageBox.Show(message, "File Circulation", MessageBoxButtons.OK, MessageBoxIcon.Information);
            textBox.Focus();
            return false;
        }

        private static bool ValidateRequiredCombo(ComboBox comboBox, string message)
        {
            if (!string.IsNullOrWhiteSpace(comboBox.Text))
            {
                return true;
            }

            MessageBox.Show(message, "File Circulation", MessageBoxButtons.OK, MessageBoxIcon.Information);
            comboBox.Focus();
            return false;
        }

        private void BtnClear_Click(object? sender, EventArgs e)
        {
            ClearAllFields();
        }

        private void ClearAllFields()
        {
            textBox1.Clear();
            cmbSearchIn.SelectedIndex = 0;
            cmbSearchCategory.SelectedIndex = 0;
            cmbSearchFolder.SelectedIndex = 0;
            lblSearchStatus.Text = "Choose filters or enter keywords, then select Search.";
            cmbCheckedOutTo.Text = string.Empty;
            StartNewCirculationTransaction();
            dataGridView1.DataSource = null;
            dgvHistory.DataSource = null;
        }

        private void StartNewCirculationTransaction()
        {
            dgvCurrentlyOut.ClearSelection();
            dgvCurrentlyOut.CurrentCell = null;
            ClearSelectedFileFields();
            ClearCheckoutFieldsOnly();
            ClearCheckinFieldsOnly();
            dgvHistory.DataSource = null;
        }

        private void ClearSelectedFileFields()
        {
            txtCategoryCode.Clear();
            txtFolderNumber.Clear();
            txtSubject.Clear();
        }

        private void ClearCheckoutFieldsOnly()
        {
            txtCheckedOutBy.Text = CurrentUserSession.DisplayName;
            cmbCheckedOutTo.Text = string.Empty;
            dtpCheckedOutDate.Value = DateTime.Today;
            dtpDueBackDate.Checked = false;
            ricPurpose.Clear();
        }

        private void ClearCheckinFieldsOnly()
        {
            txtCheckedInBy.Text = CurrentUserSession.DisplayName;
            dtpReturnedDate.Checked = false;
            ricReturnNote.Clear();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            pnlTitlePannel = new Panel();
            lblFirstLogInTitle = new Label();
            lblSearch = new Label();
            textBox1 = new TextBox();
            txtCategoryCode = new TextBox();
            lblCategory = new Label();
            txtFolderNumber = new TextBox();
            label2 = new Label();
            txtRecordID = new TextBox();
            label3 = new Label();
            txtSubject = new TextBox();
            lblSubject = new Label();
            txtCheckedOutTo = new TextBox();
            lblCheckedOutTo = new Label();
            txtCheckedOutBy = new TextBox();
            lblCheckedOutBy = new Label();
            txtCheckedInBy = new TextBox();
            lblCheckedInBy = new Label();
            label9 = new Label();
            dataGridView1 = new DataGridView();
            ricReturnNote = new RichTextBox();
            lblReturnedDate = new Label();
            dtpReturnedDate = new DateTimePicker();
            dgvCurrentlyOut = new DataGridView();
            dgvHistory = new DataGridView();
            btnSearch = new Button();
            btnSelectFile = new Button();
            btnCheckOut = new Button();
            btnCheckIn = new Button();
            btnClear = new Button();
            btnClose = new Button();
            panel1 = new Panel();
            lblPurpose = new Label();
            ricPurpose = new RichTextBox();
            dtpCheckedOutDate = new DateTimePicker();
            lblCheckOutDate = new Label();
            dtpDueBackDate = new DateTimePicker();
            lblDueDate = new Label();
            panel2 = new Panel();
            pnlTitlePannel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dataGridView1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dgvCurrentlyOut).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dgvHistory).BeginInit();
            panel1.SuspendLayout();
            panel2.SuspendLayout();
            SuspendLayout();
            // 
            // pnlTitlePannel
            // 
            pnlTitlePannel.BackColor = Color.Navy;
            pnlTitlePannel.Controls.Add(lblFirstLogInTitle);
            pnlTitlePannel.Controls.Add(btnClose);
            pnlTitlePannel.Dock = DockStyle.Top;
            pnlTitlePannel.Location = new Point(0, 0);
            pnlTitlePannel.Name = "pnlTitlePannel";
            pnlTitlePannel.Size = new Size(1942, 125);
            pnlTitlePannel.TabIndex = 1;
            // 
            // lblFirstLogInTitle
            // 
            lblFirstLogInTitle.AutoSize = true;
            lblFirstLogInTitle.Font = new Font("Times New Roman", 30F, FontStyle.Bold);
            lblFirstLogInTitle.ForeColor = Color.Lavender;
            lblFirstLogInTitle.Location = new Point(300, 36);
            lblFirstLogInTitle.Name = "lblFirstLogInTitle";
            lblFirstLogInTitle.Size = new Size(584, 57);
            lblFirstLogInTitle.TabIndex = 0;
            lblFirstLogInTitle.Text = "File Check Out / Check In";
            // 
            // lblSearch
            // 
            lblSearch.AutoSize = true;
            lblSearch.Location = new Point(76, 163);
            lblSearch.Name = "lblSearch";
            lblSearch.Size = new Size(53, 20);
            lblSearch.TabIndex = 2;
            lblSearch.Text = "Search";
            lblSearch.TextAlign = ContentAlignment.MiddleRight;
            // 
            // textBox1
            // 
            textBox1.BorderStyle = BorderStyle.FixedSingle;
            textBox1.Location = new Point(145, 162);
            textBox1.Name = "textBox1";
            textBox1.Size = new Size(339, 27);
            textBox1.TabIndex = 3;
            // 
            // txtCategoryCode
            // 
            txtCategoryCode.BorderStyle = BorderStyle.FixedSingle;
            txtCategoryCode.Location = new Point(145, 209);
            txtCategoryCode.Name = "txtCategoryCode";
            txtCategoryCode.Size = new Size(125, 27);
            txtCategoryCode.TabIndex = 5;
            txtCategoryCode.TextChanged += txtCategoryCode_TextChanged;
            // 
            // lblCategory
            // 
            lblCategory.AutoSize = true;
            lblCategory.Location = new Point(57, 212);
            lblCategory.Name = "lblCategory";
            lblCategory.Size = new Size(72, 20);
            lblCategory.TabIndex = 4;
            lblCategory.Text = "Category:";
            lblCategory.TextAlign = ContentAlignment.MiddleRight;
            lblCategory.Click += lblCategory_Click;
            // 
            // txtFolderNumber
            // 
            txtFolderNumber.BorderStyle = BorderStyle.FixedSingle;
            txtFolderNumber.Location = new Point(145, 242);
            txtFolderNumber.Name = "txtFolderNumber";
            txtFolderNumber.Size = new Size(125, 27);
            txtFolderNumber.TabIndex = 7;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(17, 245);
            label2.Name = "label2";
            label2.Size = new Size(112, 20);
            label2.TabIndex = 6;
            label2.Text = "Folder Number:";
            label2.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtRecordID
            // 
            txtRecordID.BorderStyle = BorderStyle.FixedSingle;
            txtRecordID.Location = new Point(145, 276);
            txtRecordID.Name = "txtRecordID";
            txtRecordID.Size = new Size(125, 27);
            txtRecordID.TabIndex = 9;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(51, 279);
            label3.Name = "label3";
            label3.Size = new Size(78, 20);
            label3.TabIndex = 8;
            label3.Text = "Record ID:";
            label3.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtSubject
            // 
            txtSubject.BorderStyle = BorderStyle.FixedSingle;
            txtSubject.Location = new Point(145, 309);
            txtSubject.Name = "txtSubject";
            txtSubject.Size = new Size(379, 27);
            txtSubject.TabIndex = 11;
            // 
            // lblSubject
            // 
            lblSubject.AutoSize = true;
            lblSubject.Location = new Point(68, 312);
            lblSubject.Name = "lblSubject";
            lblSubject.Size = new Size(61, 20);
            lblSubject.TabIndex = 10;
            lblSubject.Text = "Subject:";
            lblSubject.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtCheckedOutTo
            // 
            txtCheckedOutTo.BorderStyle = BorderStyle.FixedSingle;
            txtCheckedOutTo.Location = new Point(145, 342);
            txtCheckedOutTo.Name = "txtCheckedOutTo";
            txtCheckedOutTo.Size = new Size(379, 27);
            txtCheckedOutTo.TabIndex = 13;
            // 
            // lblCheckedOutTo
            // 
            lblCheckedOutTo.AutoSize = true;
            lblCheckedOutTo.Location = new Point(15, 345);
            lblCheckedOutTo.Name = "lblCheckedOutTo";
            lblCheckedOutTo.Size = new Size(114, 20);
            lblCheckedOutTo.TabIndex = 12;
            lblCheckedOutTo.Text = "Checked Out to:";
            lblCheckedOutTo.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtCheckedOutBy
            // 
            txtCheckedOutBy.BorderStyle = BorderStyle.FixedSingle;
            txtCheckedOutBy.Location = new Point(145, 375);
            txtCheckedOutBy.Name = "txtCheckedOutBy";
            txtCheckedOutBy.Size = new Size(379, 27);
            txtCheckedOutBy.TabIndex = 15;
            // 
            // lblCheckedOutBy
            // 
            lblCheckedOutBy.AutoSize = true;
            lblCheckedOutBy.Location = new Point(13, 378);
            lblCheckedOutBy.Name = "lblCheckedOutBy";
            lblCheckedOutBy.Size = new Size(116, 20);
            lblCheckedOutBy.TabIndex = 14;
            lblCheckedOutBy.Text = "Checked Out by:";
            lblCheckedOutBy.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtCheckedInBy
            // 
            txtCheckedInBy.BorderStyle = BorderStyle.FixedSingle;
            txtCheckedInBy.Location = new Point(129, 17);
            txtCheckedInBy.Name = "txtCheckedInBy";
            txtCheckedInBy.Size = new Size(394, 27);
            txtCheckedInBy.TabIndex = 19;
            // 
            // lblCheckedInBy
            // 
            lblCheckedInBy.AutoSize = true;
            lblCheckedInBy.Location = new Point(9, 20);
            lblCheckedInBy.Name = "lblCheckedInBy";
            lblCheckedInBy.Size = new Size(104, 20);
            lblCheckedInBy.TabIndex = 18;
            lblCheckedInBy.Text = "Checked In by:";
            lblCheckedInBy.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label9
            // 
            label9.AutoSize = true;
            label9.Location = new Point(24, 85);
            label9.Name = "label9";
            label9.Size = new Size(89, 20);
            label9.TabIndex = 20;
            label9.Text = "Return Note";
            label9.TextAlign = ContentAlignment.MiddleRight;
            // 
            // dataGridView1
            // 
            dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView1.Location = new Point(597, 210);
            dataGridView1.Name = "dataGridView1";
            dataGridView1.RowHeadersWidth = 51;
            dataGridView1.Size = new Size(1280, 316);
            dataGridView1.TabIndex = 22;
            // 
            // ricReturnNote
            // 
            ricReturnNote.BorderStyle = BorderStyle.FixedSingle;
            ricReturnNote.Location = new Point(129, 85);
            ricReturnNote.Name = "ricReturnNote";
            ricReturnNote.Size = new Size(394, 90);
            ricReturnNote.TabIndex = 24;
            ricReturnNote.Text = "";
            // 
            // lblReturnedDate
            // 
            lblReturnedDate.AutoSize = true;
            lblReturnedDate.Location = new Point(5, 55);
            lblReturnedDate.Name = "lblReturnedDate";
            lblReturnedDate.Size = new Size(108, 20);
            lblReturnedDate.TabIndex = 28;
            lblReturnedDate.Text = "Returned Date:";
            // 
            // dtpReturnedDate
            // 
            dtpReturnedDate.Format = DateTimePickerFormat.Short;
            dtpReturnedDate.Location = new Point(129, 52);
            dtpReturnedDate.Name = "dtpReturnedDate";
            dtpReturnedDate.Size = new Size(125, 27);
            dtpReturnedDate.TabIndex = 27;
            // 
            // dgvCurrentlyOut
            // 
            dgvCurrentlyOut.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvCurrentlyOut.Location = new Point(597, 545);
            dgvCurrentlyOut.Name = "dgvCurrentlyOut";
            dgvCurrentlyOut.RowHeadersWidth = 51;
            dgvCurrentlyOut.Size = new Size(1280, 223);
            dgvCurrentlyOut.TabIndex = 31;
            // 
            // dgvHistory
            // 
            dgvHistory.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvHistory.Location = new Point(598, 814);
            dgvHistory.Name = "dgvHistory";
            dgvHistory.RowHeadersWidth = 51;
            dgvHistory.Size = new Size(1279, 256);
            dgvHistory.TabIndex = 32;
            // 
            // btnSearch
            // 
            btnSearch.FlatAppearance.BorderColor = Color.Blue;
            btnSearch.FlatAppearance.BorderSize = 2;
            btnSearch.FlatStyle = FlatStyle.Flat;
            btnSearch.Location = new Point(608, 159);
            btnSearch.Name = "btnSearch";
            btnSearch.Size = new Size(94, 35);
            btnSearch.TabIndex = 33;
            btnSearch.Text = "Search";
            btnSearch.TextAlign = ContentAlignment.TopCenter;
            btnSearch.UseVisualStyleBackColor = true;
            // 
            // btnSelectFile
            // 
            btnSelectFile.FlatAppearance.BorderColor = Color.Blue;
            btnSelectFile.FlatAppearance.BorderSize = 2;
            btnSelectFile.FlatStyle = FlatStyle.Flat;
            btnSelectFile.Location = new Point(734, 159);
            btnSelectFile.Name = "btnSelectFile";
            btnSelectFile.Size = new Size(94, 35);
            btnSelectFile.TabIndex = 34;
            btnSelectFile.Text = "Select File";
            btnSelectFile.TextAlign = ContentAlignment.TopCenter;
            btnSelectFile.UseVisualStyleBackColor = true;
            // 
            // btnCheckOut
            // 
            btnCheckOut.BackColor = Color.Yellow;
            btnCheckOut.FlatAppearance.BorderColor = Color.White;
            btnCheckOut.FlatStyle = FlatStyle.Flat;
            btnCheckOut.Font = new Font("Segoe UI", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            btnCheckOut.Image = Properties.Resources.CheckOut_50;
            btnCheckOut.ImageAlign = ContentAlignment.MiddleLeft;
            btnCheckOut.Location = new Point(300, 577);
            btnCheckOut.Name = "btnCheckOut";
            btnCheckOut.Size = new Size(224, 51);
            btnCheckOut.TabIndex = 35;
            btnCheckOut.Text = "Chck Out";
            btnCheckOut.UseVisualStyleBackColor = false;
            // 
            // btnCheckIn
            // 
            btnCheckIn.BackColor = Color.FromArgb(255, 192, 128);
            btnCheckIn.FlatAppearance.BorderColor = Color.White;
            btnCheckIn.FlatStyle = FlatStyle.Flat;
            btnCheckIn.Font = new Font("Segoe UI", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            btnCheckIn.Image = Properties.Resources.CheckIn_50;
            btnCheckIn.ImageAlign = ContentAlignment.MiddleLeft;
            btnCheckIn.Location = new Point(303, 828);
            btnCheckIn.Name = "btnCheckIn";
            btnCheckIn.Size = new Size(221, 51);
            btnCheckIn.TabIndex = 36;
            btnCheckIn.Text = "Check In";
            btnCheckIn.UseVisualStyleBackColor = false;
            // 
            // btnClear
            // 
            btnClear.FlatAppearance.BorderColor = Color.Blue;
            btnClear.FlatAppearance.BorderSize = 2;
            btnClear.FlatStyle = FlatStyle.Flat;
            btnClear.Location = new Point(868, 159);
            btnClear.Name = "btnClear";
            btnClear.Size = new Size(94, 35);
            btnClear.TabIndex = 37;
            btnClear.Text = "Clear";
            btnClear.TextAlign = ContentAlignment.TopCenter;
            btnClear.UseVisualStyleBackColor = true;
            // 
            // btnClose
            // 
            btnClose.BackColor = Color.LightSkyBlue;
            btnClose.FlatAppearance.BorderColor = Color.Blue;
            btnClose.FlatAppearance.BorderSize = 2;
            btnClose.FlatStyle = FlatStyle.Flat;
            btnClose.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            btnClose.ForeColor = SystemColors.ActiveCaptionText;
            btnClose.Location = new Point(1783, 45);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(94, 35);
            btnClose.TabIndex = 38;
            btnClose.Text = "Close";
            btnClose.TextAlign = ContentAlignment.TopCenter;
            btnClose.UseVisualStyleBackColor = false;
            // 
            // panel1
            // 
            panel1.Controls.Add(lblReturnedDate);
            panel1.Controls.Add(dtpReturnedDate);
            panel1.Controls.Add(ricReturnNote);
            panel1.Controls.Add(label9);
            panel1.Controls.Add(txtCheckedInBy);
            panel1.Controls.Add(lblCheckedInBy);
            panel1.Location = new Point(1, 636);
            panel1.Name = "panel1";
            panel1.Size = new Size(548, 186);
            panel1.TabIndex = 39;
            // 
            // lblPurpose
            // 
            lblPurpose.AutoSize = true;
            lblPurpose.Location = new Point(66, 48);
            lblPurpose.Name = "lblPurpose";
            lblPurpose.Size = new Size(62, 20);
            lblPurpose.TabIndex = 16;
            lblPurpose.Text = "Purpose";
            lblPurpose.TextAlign = ContentAlignment.MiddleRight;
            // 
            // ricPurpose
            // 
            ricPurpose.BorderStyle = BorderStyle.FixedSingle;
            ricPurpose.Location = new Point(144, 48);
            ricPurpose.Name = "ricPurpose";
            ricPurpose.Size = new Size(379, 90);
            ricPurpose.TabIndex = 23;
            ricPurpose.Text = "";
            // 
            // dtpCheckedOutDate
            // 
            dtpCheckedOutDate.Format = DateTimePickerFormat.Short;
            dtpCheckedOutDate.Location = new Point(144, 11);
            dtpCheckedOutDate.Name = "dtpCheckedOutDate";
            dtpCheckedOutDate.Size = new Size(125, 27);
            dtpCheckedOutDate.TabIndex = 25;
            // 
            // lblCheckOutDate
            // 
            lblCheckOutDate.AutoSize = true;
            lblCheckOutDate.Location = new Point(13, 14);
            lblCheckOutDate.Name = "lblCheckOutDate";
            lblCheckOutDate.Size = new Size(115, 20);
            lblCheckOutDate.TabIndex = 26;
            lblCheckOutDate.Text = "Check Out Date:";
            // 
            // dtpDueBackDate
            // 
            dtpDueBackDate.Format = DateTimePickerFormat.Short;
            dtpDueBackDate.Location = new Point(398, 15);
            dtpDueBackDate.Name = "dtpDueBackDate";
            dtpDueBackDate.Size = new Size(125, 27);
            dtpDueBackDate.TabIndex = 29;
            // 
            // lblDueDate
            // 
            lblDueDate.AutoSize = true;
            lblDueDate.Location = new Point(307, 18);
            lblDueDate.Name = "lblDueDate";
            lblDueDate.Size = new Size(75, 20);
            lblDueDate.TabIndex = 30;
            lblDueDate.Text = "Due Date:";
            // 
            // panel2
            // 
            panel2.Controls.Add(lblDueDate);
            panel2.Controls.Add(dtpDueBackDate);
            panel2.Controls.Add(lblCheckOutDate);
            panel2.Controls.Add(dtpCheckedOutDate);
            panel2.Controls.Add(ricPurpose);
            panel2.Controls.Add(lblPurpose);
            panel2.Location = new Point(1, 408);
            panel2.Name = "panel2";
            panel2.Size = new Size(548, 163);
            panel2.TabIndex = 40;
            // 
            // frmFileCirculation
            // 
            AutoScaleDimensions = new SizeF(8F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Cyan;
            ClientSize = new Size(1942, 1222);
            Controls.Add(panel2);
            Controls.Add(panel1);
            Controls.Add(btnClear);
            Controls.Add(btnCheckIn);
            Controls.Add(btnCheckOut);
            Controls.Add(btnSelectFile);
            Controls.Add(btnSearch);
            Controls.Add(dgvHistory);
            Controls.Add(dgvCurrentlyOut);
            Controls.Add(dataGridView1);
            Controls.Add(txtCheckedOutBy);
            Controls.Add(lblCheckedOutBy);
            Controls.Add(txtCheckedOutTo);
            Controls.Add(lblCheckedOutTo);
            Controls.Add(txtSubject);
            Controls.Add(lblSubject);
            Controls.Add(txtRecordID);
            Controls.Add(label3);
            Controls.Add(txtFolderNumber);
            Controls.Add(label2);
            Controls.Add(txtCategoryCode);
            Controls.Add(lblCategory);
            Controls.Add(textBox1);
            Controls.Add(lblSearch);
            Controls.Add(pnlTitlePannel);
            FormBorderStyle = FormBorderStyle.None;
            Name = "frmFileCirculation";
            Text = "File Check Out / Check In";
            pnlTitlePannel.ResumeLayout(false);
            pnlTitlePannel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dataGridView1).EndInit();
            ((System.ComponentModel.ISupportInitialize)dgvCurrentlyOut).EndInit();
            ((System.ComponentModel.ISupportInitialize)dgvHistory).EndInit();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
