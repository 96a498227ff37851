/*
 * Maintains employee records in a Windows Forms screen. A read-only grid lists the employees that
 * EmployeeRepository returns, selecting a row copies it into the edit fields, and the buttons
 * save, clear or deactivate. Each control is looked up by name on every access, with alternate
 * names, so either the designer layout or a layout built in code can serve. The department text
 * box is replaced at run time by an editable combo box filled from the repository.
 * selectedEmployeeID is the shared state: it is set from the row loaded into the fields, reset to
 * null whenever they are cleared, and passed to every save.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace TalneFen
{
    public class frmEmployees : Form
    {
        /// <summary>
        /// Null means the fields hold a new, unsaved employee. LoadSelectedEmployee sets it and
        /// ClearEmployeeFields resets it.
        /// </summary>
        private int? selectedEmployeeID;
        private readonly EmployeeRepository repository = new();
        /// <summary>
        /// Null until ConfigureDepartmentDropdown finds or creates a combo box. DepartmentControl
        /// falls back to the plain department control while it is null.
        /// </summary>
        private ComboBox? departmentComboBox;
        private System.ComponentModel.IContainer? components;
        private Panel pnlMainMenuTitleHeader;
        private TextBox txtDateTime;
        private Label lblMainMenuTitle;
        private Label label1;
        /// <summary>
        /// FindRequired looks this control up by the Name "txtEmpoyeeCode" and does not use this
        /// field, so that Name must stay unless TxtEmployeeCode lists the new one.
        /// </summary>
        private TextBox txtEmpoyeeCode;
        private TextBox txtLastName;
        private Label lblLastName;
        private TextBox txtFirstName;
        private Label lblFirstName;
        private TextBox txtDisplayName;
        private Label lblDisplayName;
        private TextBox txtDepartment;
        private Label label5;
        private TextBox txtPhone;
        private Label lblPhone;
        private TextBox txtEmail;
        private Label lblEmail;
        private RichTextBox richTextBox1;
        private Label label2;
        private Button button1;
        private DataGridView dgvEmployees;
        private CheckBox chkIsActive;
        private Button btnNewEmployee;
        private Button btnSaveEmployee;
        private Button btnDeactivateEmployee;
        private Button btnClose;
        /// <summary>
        /// Each accessor searches the control tree on every read, trying the designer name first
        /// and then the name the code-built layout uses.
        /// </summary>
        private TextBox TxtEmployeeCode => FindRequired<TextBox>("txtEmpoyeeCode", "txtEmployeeCode");
        private TextBox TxtFirstName => FindRequired<TextBox>("txtFirstName");
        private TextBox TxtLastName => FindRequired<TextBox>("txtLastName");
        private TextBox TxtDisplayName => FindRequired<TextBox>("txtDisplayName");
        /// <summary>
        /// Once the combo box exists, department text is read and written through it rather than
        /// the hidden text box.
        /// </summary>
        private Control DepartmentControl => departmentComboBox ?? FindRequired<Control>("txtDepartment", "cmbDepartment");
        private TextBox TxtPhone => FindRequired<TextBox>("txtPhone");
        private TextBox TxtEmail => FindRequired<TextBox>("txtEmail");
        private RichTextBox RicEmployeeNotes => FindRequired<RichTextBox>("richTextBox1", "ricEmployeeNotes");
        private CheckBox ChkEmployeeActive => FindRequired<CheckBox>("chkIsActive", "chkEmployeeActive");
        private DataGridView DgvEmployees => FindRequired<DataGridView>("dgvEmployees");

        public frmEmployees()
        {
            InitializeComponent();
            // InitializeComponent has already created the controls, so the lookups below find them
            // by name; the check adds the code-built layout only when no grid named dgvEmployees
            // exists.
            EnsureDesignedOrFallbackControls();
            Text = "Employees";
            WindowState = FormWindowState.Maximized;
            HelpButtonHelper.AddHelpButton(this);
            // Handlers and grid settings must be in place before LoadEmployees so the first
            // binding is formatted and raises SelectionChanged. The department dropdown is set up
            // before the first clear so SetDepartmentText reaches the combo box.
            ConfigureDesignedControls();
            ConfigureDisplayName();
            ConfigureDepartmentDropdown();
            LoadEmployees();
            // This runs after LoadEmployees because binding can make the first row current and
            // fill the fields through SelectionChanged. Clearing afterwards opens the form on a
            // blank new record; Mono makes the first row current again when the form is shown.
            ClearEmployeeFields();
            Shown += (_, _) => ClearEmployeeFields();
        }

        private void EnsureDesignedOrFallbackControls()
        {
            if (Controls.Find("dgvEmployees", true).Length > 0)
            {
                return;
            }

            BuildFallbackLayout();
        }

        private void ConfigureDesignedControls()
        {
            // Buttons that are not present are skipped rather than causing an error.
            FindOptional<Button>("btnNewEmployee")?.Click += BtnNewEmployee_Click;
            FindOptional<Button>("btnSaveEmployee")?.Click += BtnSaveEmployee_Click;
            FindOptional<Button>("btnDeactivateEmployee")?.Click += BtnDeactivateEmployee_Click;
            FindOptional<Button>("btnClose")?.Click += (_, _) => Close();

            DgvEmployees.SelectionChanged += (_, _) => LoadSelectedEmployee();
            // Mono generates the columns again when the form is first shown, so the formatting
            // follows every binding.
            DgvEmployees.DataBindingComplete += (_, _) => FormatEmployeeGrid();
            DgvEmployees.AllowUserToAddRows = false;
            DgvEmployees.AllowUserToDeleteRows = false;
            DgvEmployees.AllowUserToOrderColumns = true;
            // Columns come from the data source's fields, so FormatEmployeeGrid adjusts them by
            // column name after each binding.
            DgvEmployees.AutoGenerateColumns = true;
            DgvEmployees.MultiSelect = false;
            // The grid is for choosing a row only; edits are made in the fields and written by
            // Save.
            DgvEmployees.ReadOnly = true;
            DgvEmployees.RowHeadersVisible = false;
            DgvEmployees.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

            // The check by name keeps a second notes toolbar from being added if one already
            // exists.
            if (Controls.Find("pnlEmployeeNotesToolbar", true).Length == 0)
            {
                RichTextFormattingHelper.AddToolbar(this, RicEmployeeNotes, "pnlEmployeeNotesToolbar");
            }
        }

        private void ConfigureDisplayName()
        {
            TxtDisplayName.ReadOnly = true;
            TxtDisplayName.TabStop = false;
            TxtDisplayName.BackColor = SystemColors.Control;
            // The display name is derived, never typed, so it is recomputed whenever either name
            // part changes.
            TxtFirstName.TextChanged += (_, _) => UpdateDisplayName();
            TxtLastName.TextChanged += (_, _) => UpdateDisplayName();
            UpdateDisplayName();
        }

        private void ConfigureDepartmentDropdown()
        {
            if (FindOptional<ComboBox>("cmbDepartment") is ComboBox comboBox)
            {
                departmentComboBox = comboBox;
            }
            else
            {
                TextBox? textBox = FindOptional<TextBox>("txtDepartment");
                if (textBox is not null)
                {
                    // The new combo box takes the text box's position, size, anchor, font and tab
                    // order. The DropDown style still lets a department name that is not in the
                    // list be typed.
                    departmentComboBox = new ComboBox
                    {
                        Name = "cmbDepartment",
                        Location = textBox.Location,
                        Size = textBox.Size,
                        Anchor = textBox.Anchor,
                        Font = textBox.Font,
                        DropDownStyle = ComboBoxStyle.DropDown,
                        TabIndex = textBox.TabIndex
                    };
                    textBox.Visible = false;
                    // It goes into the text box's parent, so it sits in the same container, and
                    // BringToFront draws it over the hidden box.
                    textBox.Parent?.Controls.Add(departmentComboBox);
                    departmentComboBox.BringToFront();
                }
            }

            if (departmentComboBox == null)
            {
                return;
            }

            // These member names must match the columns of the department data that
            // LoadDepartments binds.
            departmentComboBox.DisplayMember = "DepartmentName";
            departmentComboBox.ValueMember = "DepartmentID";
            departmentComboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            departmentComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
            LoadDepartments();
        }

        private void LoadDepartments()
        {
            if (departmentComboBox == null)
            {
                return;
            }

            // Setting DataSource can replace the text with the first list item, so the typed or
            // selected text is kept and restored. An empty field stays empty after the refresh
            // that follows a save.
            string currentText = departmentComboBox.Text;
            departmentComboBox.DataSource = repository.GetDepartments();
            departmentComboBox.Text = currentText;
        }

        private void BuildFallbackLayout()
        {
            BackColor = Color.AliceBlue;
            AutoScroll = true;
            // A code-built layout used when the form has no designed grid; control names match the
            // alternate names the accessors search for.
            var titlePanel = new Panel
            {
                BackColor = Color.Navy,
                Dock = DockStyle.Top,
                Height = 92,
                Name = "pnlTitlePannel"
            };
            Controls.Add(titlePanel);
            titlePanel.Controls.Add(new Label
            {
                Dock = DockStyle.Fill,
                Font = new Font("Times New Roman", 28F, FontStyle.Bold),
                ForeColor = Color.Lavender,
                Text = "Employees / Borrowers",
                TextAlign = ContentAlignment.MiddleCenter
            });

            int labelLeft = 34;
            int top = 122;
            int labelWidth = 128;
            // Fields start at 34 + 128 + 14 = 176. Each row is 34 pixels apart, so the seven text
            // rows start at 122, 156, and so on, leaving top at 360 for the checkbox.
            int fieldLeft = labelLeft + labelWidth + 14;
            int fieldWidth = 360;
            int rowHeight = 34;

            AddTextBox("txtEmployeeCode", "Employee Code:", labelLeft, fieldLeft, top, labelWidth, fieldWidth);
            top += rowHeight;
            AddTextBox("txtFirstName", "First Name:", labelLeft, fieldLeft, top, labelWidth, fieldWidth);
            top += rowHeight;
            AddTextBox("txtLastName", "Last Name:", labelLeft, fieldLeft, top, labelWidth, fieldWidth);
            top += rowHeight;
            AddTextBox("txtDisplayName", "Display Name:", labelLeft, fieldLeft, top, labelWidth, fieldWidth);
            top += rowHeight;
            AddTextBox("txtDepartment", "Department:", labelLeft, fieldLeft, top, labelWidth, fieldWidth);
            top += rowHeight;
            AddTextBox("txtPhone", "Phone:", labelLeft, fieldLeft, top, labelWidth, fieldWidth);
            top += rowHeight;
            AddTextBox("txtEmail", "Email:", labelLeft, fieldLeft, top, labelWidth, fieldWidth);
            top += rowHeight;

            var activeCheckBox = new CheckBox
            {
                Checked = true,
                Location = new Point(fieldLeft, top + 4),
                Name = "chkEmployeeActive",
                Size = new Size(160, 26),
                Text = "Active"
            };
            Controls.Add(activeCheckBox);

            // The notes row starts at 394, so with a height of 210 its bottom is 604 and the
            // buttons sit at 622.
            top += rowHeight;
            Controls.Add(new Label
            {
                Location = new Point(labelLeft, top + 4),
                Size = new Size(labelWidth, 24),
                Text = "Notes:",
                TextAlign = ContentAlignment.MiddleRight
            });
            var notesTextBox = new RichTextBox
            {
                BorderStyle = BorderStyle.FixedSingle,
                Font = new Font("Segoe UI", 10F),
                Location = new Point(fieldLeft, top),
                Name = "ricEmployeeNotes",
                Size = new Size(760, 210),
                TabIndex = 8
            };
            Controls.Add(notesTextBox);

            int buttonTop = notesTextBox.Bottom + 18;
            // Buttons at offsets 0, 116, 232 and 370, with widths 104, 104, 124 and 104, leave
            // gaps of 12, 12 and 14 pixels.
            AddButton("btnNewEmployee", "New", fieldLeft, buttonTop, BtnNewEmployee_Click);
            AddButton("btnSaveEmployee", "Save", fieldLeft + 116, buttonTop, BtnSaveEmployee_Click);
            AddButton("btnDeactivateEmployee", "Deactivate", fieldLeft + 232, buttonTop, BtnDeactivateEmployee_Click, 124);
            AddButton("btnClose", "Close", fieldLeft + 370, buttonTop, (_, _) => Close());

            // The grid starts at 622 + 66 = 688 and is anchored on all sides, so it grows with the
            // window.
            Controls.Add(new DataGridView
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                Location = new Point(labelLeft, buttonTop + 66),
                Name = "dgvEmployees",
                Size = new Size(1380, 430)
            });
        }

        /// <summary>
        /// Adds a right-aligned label and its text box on one row; the label is 3 pixels lower so
        /// its text lines up with the box.
        /// </summary>
        private void AddTextBox(string name, string labelText, int labelLeft, int fieldLeft, int top, int labelWidth, int fieldWidth)
        {
            Controls.Add(new Label
            {
                Location = new Point(labelLeft, top + 3),
                Size = new Size(labelWidth, 24),
                Text = labelText,
                TextAlign = ContentAlignment.MiddleRight
            });
            Controls.Add(new TextBox
            {
                BorderStyle = BorderStyle.FixedSingle,
                Location = new Point(fieldLeft, top),
                Name = name,
                Size = new Size(fieldWidth, 27)
            });
        }

        private void AddButton(string name, string text, int left, int top, EventHandler clickHandler, int width = 104)
        {
            var button = new Button
            {
                BackColor = Color.Gold,
                FlatStyle = FlatStyle.Standard,
                Font = new Font("Segoe UI", 10F, FontStyle.Bold),
                Location = new Point(left, top),
                Name = name,
                Size = new Size(width, 36),
                Text = text,
                UseVisualStyleBackColor = false
            };
            button.Click += clickHandler;
            Controls.Add(button);
        }

        /// <summary>
        /// Names are tried in order and the first control of type T wins. A control with a matching
        /// name but a different type is passed over. If none match, it throws, e.g. "Missing
        /// required control: txtEmpoyeeCode or txtEmployeeCode".
        /// </summary>
        private T FindRequired<T>(params string[] names) where T : Control
        {
            foreach (string name in names)
            {
                if (Controls.Find(name, true).FirstOrDefault() is T typed)
                {
                    return typed;
                }
            }

            throw new InvalidOperationException("Missing required control: " + string.Join(" or ", names));
        }

        /// <summary>
        /// Returns null both when no control has that name and when it has a different type.
        /// </summary>
        private T? FindOptional<T>(string name) where T : Control
        {
            return Controls.Find(name, true).FirstOrDefault() as T;
        }

        private void LoadEmployees()
        {
            try
            {
                // Binding raises DataBindingComplete, which formats the grid too; the direct call
                // covers a binding that does not raise it.
                DgvEmployees.DataSource = repository.GetEmployees();
                FormatEmployeeGrid();
            }
            catch (Exception ex)
            {
                // On failure the grid keeps whatever it was bound to before.
                MessageBox.Show("Could not load employees. " + ex.Message, "Employees", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void FormatEmployeeGrid()
        {
            SetColumn("EmployeeID", "ID", 70);
            SetColumn("EmployeeCode", "Code", 110);
            SetColumn("FirstName", "First Name", 140);
            SetColumn("LastName", "Last Name", 140);
            SetColumn("DisplayName", "Display Name", 220);
            SetColumn("Department", "Department", 150);
            SetColumn("Phone", "Phone", 130);
            SetColumn("Email", "Email", 220);
            SetColumn("IsActive", "Active", 70);
            // Notes are shown in the rich text box instead of the grid.
            if (DgvEmployees.Columns["Notes"] is DataGridViewColumn notesColumn)
            {
                notesColumn.Visible = false;
            }
        }

        private void SetColumn(string name, string header, int width)
        {
            // Columns missing from the data are skipped, so a schema without one of these fields
            // still loads.
            if (DgvEmployees.Columns[name] is not DataGridViewColumn column)
            {
                return;
            }

            column.HeaderText = header;
            column.Width = width;
        }

        private void LoadSelectedEmployee()
        {
            // Only rows backed by a DataRowView are read. With no current row, or other bound
            // items, the fields keep their current values.
            if (DgvEmployees.CurrentRow?.DataBoundItem is not System.Data.DataRowView rowView)
            {
                return;
            }

            var row = rowView.Row;
            // EmployeeID must hold a value; the other text columns convert null to an empty
            // string.
            selectedEmployeeID = Convert.ToInt32(row["EmployeeID"], CultureInfo.InvariantCulture);
            TxtEmployeeCode.Text = Convert.ToString(row["EmployeeCode"], CultureInfo.InvariantCulture) ?? string.Empty;
            TxtFirstName.Text = Convert.ToString(row["FirstName"], CultureInfo.InvariantCulture) ?? string.Empty;
            TxtLastName.Text = Convert.ToString(row["LastName"], CultureInfo.InvariantCulture) ?? string.Empty;
            UpdateDisplayName();
            SetDepartmentText(Convert.ToString(row["Department"], CultureInfo.InvariantCulture) ?? string.Empty);
            TxtPhone.Text = Convert.ToString(row["Phone"], CultureInfo.InvariantCulture) ?? string.Empty;
            TxtEmail.Text = Convert.ToString(row["Email"], CultureInfo.InvariantCulture) ?? string.Empty;
            // A DBNull IsActive shows as inactive rather than failing the conversion.
            ChkEmployeeActive.Checked = row["IsActive"] != DBNull.Value && Convert.ToBoolean(row["IsActive"], CultureInfo.InvariantCulture);
            RichTextFormattingHelper.SetContent(RicEmployeeNotes, Convert.ToString(row["Notes"], CultureInfo.InvariantCulture));
        }

        private void BtnNewEmployee_Click(object? sender, EventArgs e)
        {
            ClearEmployeeFields();
        }

        private void BtnSaveEmployee_Click(object? sender, EventArgs e)
        {
            try
            {
                // A null ID is passed when the fields were cleared or never loaded from a row. The
                // display name is composed again here instead of being read from its box.
                repository.SaveEmployee(
                    selectedEmployeeID,
                    TxtEmployeeCode.Text,
                    TxtFirstName.Text,
                    TxtLastName.Text,
                    ComposeDisplayName(),
                    GetDepartmentText(),
                    TxtPhone.Text,
                    TxtEmail.Text,
                    ChkEmployeeActive.Checked,
                    RichTextFormattingHelper.GetContent(RicEmployeeNotes));
                // The grid is reloaded before the clear because rebinding can make a row current
                // and fill the fields; clearing last leaves a blank form. If SaveEmployee throws,
                // none of these steps run and the typed values stay.
                LoadEmployees();
                LoadDepartments();
                ClearEmployeeFields();
                MessageBox.Show("Employee saved.", "Employees", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not save employee. " + ex.Message, "Employees", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void BtnDeactivateEmployee_Click(object? sender, EventArgs e)
        {
            // With no row loaded there is nothing to deactivate, so the click does nothing.
            if (!selectedEmployeeID.HasValue)
            {
                return;
            }

            try
            {
                // The record is marked inactive rather than removed, then the list is reloaded.
                repository.SetEmployeeActive(selectedEmployeeID.Value, false);
                LoadEmployees();
                ClearEmployeeFields();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not deactivate employee. " + ex.Message, "Employees", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ClearEmployeeFields()
        {
            // With no current cell, CurrentRow is null, so the SelectionChanged that clearing the
            // selection raises leaves the fields alone; they are reset after it.
            DgvEmployees.CurrentCell = null;
            DgvEmployees.ClearSelection();
            selectedEmployeeID = null;
            TxtEmployeeCode.Clear();
            TxtFirstName.Clear();
            TxtLastName.Clear();
            UpdateDisplayName();
            SetDepartmentText(string.Empty);
            TxtPhone.Clear();
            TxtEmail.Clear();
            RicEmployeeNotes.Clear();
            // New records default to active, and focus moves to the first field for typing.
            ChkEmployeeActive.Checked = true;
            TxtEmployeeCode.Focus();
        }

        private void UpdateDisplayName()
        {
            TxtDisplayName.Text = ComposeDisplayName();
        }

        private string ComposeDisplayName()
        {
            // Each part is trimmed and blank parts are dropped, so "  Ana " and "Silva" give "Ana
            // Silva", "Ana" with an empty last name gives "Ana", and two blanks give an empty
            // string.
            return string.Join(" ", new[] { TxtFirstName.Text.Trim(), TxtLastName.Text.Trim() }
                .Where(part => !string.IsNullOrWhiteSpace(part)));
        }

        private string GetDepartmentText()
        {
            // Surrounding spaces are removed before the department is saved.
            return DepartmentControl.Text.Trim();
        }

        private void SetDepartmentText(string value)
        {
            DepartmentControl.Text = value;
        }

        /// <summary>
        /// Releases the components container if one was created, then lets the base form dispose
        /// its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the designed layout. Layout is suspended while the controls are placed and
        /// resumed at the end, and the grid's BeginInit and EndInit bracket its setup.
        /// </summary>
        private void InitializeComponent()
        {
            pnlMainMenuTitleHeader = new Panel();
            txtDateTime = new TextBox();
            lblMainMenuTitle = new Label();
            label1 = new Label();
            txtEmpoyeeCode = new TextBox();
            txtLastName = new TextBox();
            lblLastName = new Label();
            txtFirstName = new TextBox();
            lblFirstName = new Label();
            txtDisplayName = new TextBox();
            lblDisplayName = new Label();
            txtDepartment = new TextBox();
            label5 = new Label();
            txtPhone = new TextBox();
            lblPhone = new Label();
            txtEmail = new TextBox();
            lblEmail = new Label();
            richTextBox1 = new RichTextBox();
            label2 = new Label();
            button1 = new Button();
            dgvEmployees = new DataGridView();
            chkIsActive = new CheckBox();
            btnNewEmployee = new Button();
            btnSaveEmployee = new Button();
            btnDeactivateEmployee = new Button();
            btnClose = new Button();
            pnlMainMenuTitleHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dgvEmployees).BeginInit();
            SuspendLayout();
            // 
            // pnlMainMenuTitleHeader
            // 
            pnlMainMenuTitleHeader.BackColor = Color.Navy;
            pnlMainMenuTitleHeader.Controls.Add(btnClose);
            pnlMainMenuTitleHeader.Controls.Add(button1);
            pnlMainMenuTitleHeader.Controls.Add(txtDateTime);
            pnlMainMenuTitleHeader.Controls.Add(lblMainMenuTitle);
            pnlMainMenuTitleHeader.Dock = DockStyle.Top;
            pnlMainMenuTitleHeader.Location = new Point(0, 0);
            pnlMainMenuTitleHeader.Name = "pnlMainMenuTitleHeader";
            pnlMainMenuTitleHeader.Size = new Size(1682, 125);
            pnlMainMenuTitleHeader.TabIndex = 3;
            // 
            // txtDateTime
            // 
            txtDateTime.BackColor = Color.Navy;
            txtDateTime.BorderStyle = BorderStyle.None;
            txtDateTime.Font = new Font("Segoe UI", 14F, FontStyle.Bold);
            txtDateTime.ForeColor = Color.AliceBlue;
            txtDateTime.Location = new Point(955, 48);
            txtDateTime.Name = "txtDateTime";
            txtDateTime.ReadOnly = true;
            txtDateTime.Size = new Size(280, 32);
            txtDateTime.TabIndex = 2;
            txtDateTime.TabStop = false;
            txtDateTime.TextAlign = HorizontalAlignment.Right;
            // 
            // lblMainMenuTitle
            // 
            lblMainMenuTitle.AutoSize = true;
            lblMainMenuTitle.Font = new Font("Times New Roman", 30F, FontStyle.Bold);
            lblMainMenuTitle.ForeColor = Color.Lavender;
            lblMainMenuTitle.Location = new Point(467, 34);
            lblMainMenuTitle.Name = "lblMainMenuTitle";
            lblMainMenuTitle.Size = new Size(253, 57);
            lblMainMenuTitle.TabIndex = 1;
            lblMainMenuTitle.Text = "Employees";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(18, 202);
            label1.Name = "label1";
            label1.Size = new Size(117, 20);
            label1.TabIndex = 4;
            label1.Text = "Employee Code:";
            // 
            // txtEmpoyeeCode
            // 
            txtEmpoyeeCode.BorderStyle = BorderStyle.FixedSingle;
            txtEmpoyeeCode.Location = new Point(140, 202);
            txtEmpoyeeCode.Name = "txtEmpoyeeCode";
            txtEmpoyeeCode.Size = new Size(145, 27);
            txtEmpoyeeCode.TabIndex = 5;
            // 
            // txtLastName
            // 
            txtLastName.BorderStyle = BorderStyle.FixedSingle;
            txtLastName.Location = new Point(140, 245);
            txtLastName.Name = "txtLastName";
            txtLastName.Size = new Size(245, 27);
            txtLastName.TabIndex = 7;
            // 
            // lblLastName
            // 
            lblLastName.AutoSize = true;
            lblLastName.Location = new Point(53, 245);
            lblLastName.Name = "lblLastName";
            lblLastName.Size = new Size(82, 20);
            lblLastName.TabIndex = 6;
            lblLastName.Text = "Last Name:";
            // 
            // txtFirstName
            // 
            txtFirstName.BorderStyle = BorderStyle.FixedSingle;
            txtFirstName.Location = new Point(510, 245);
            txtFirstName.Name = "txtFirstName";
            txtFirstName.Size = new Size(245, 27);
            txtFirstName.TabIndex = 9;
            // 
            // lblFirstName
            // 
            lblFirstName.AutoSize = true;
            lblFirstName.Location = new Point(421, 245);
            lblFirstName.Name = "lblFirstName";
            lblFirstName.Size = new Size(83, 20);
            lblFirstName.TabIndex = 8;
            lblFirstName.Text = "First Name:";
            // 
            // txtDisplayName
            // 
            txtDisplayName.BorderStyle = BorderStyle.FixedSingle;
            txtDisplayName.Location = new Point(140, 286);
            txtDisplayName.Name = "txtDisplayName";
            txtDisplayName.Size = new Size(615, 27);
            txtDisplayName.TabIndex = 11;
            // 
            // lblDisplayName
            // 
            lblDisplayName.AutoSize = true;
            lblDisplayName.Location = new Point(30, 286);
            lblDisplayName.Name = "lblDisplayName";
            lblDisplayName.Size = new Size(105, 20);
            lblDisplayName.TabIndex = 10;
            lblDisplayName.Text = "Display Name:";
            // 
            // txtDepartment
            // 
            txtDepartment.BorderStyle = BorderStyle.FixedSingle;
            txtDepartment.Location = new Point(140, 326);
            txtDepartment.Name = "txtDepartment";
            txtDepartment.Size = new Size(245, 27);
            txtDepartment.TabIndex = 13;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(43, 326);
            label5.Name = "label5";
            label5.Size = new Size(92, 20);
            label5.TabIndex = 12;
            label5.Text = "Department:";
            // 
            // txtPhone
            // 
            txtPhone.BorderStyle = BorderStyle.FixedSingle;
            txtPhone.Location = new Point(140, 368);
            txtPhone.Name = "txtPhone";
            txtPhone.Size = new Size(245, 27);
            txtPhone.TabIndex = 15;
            // 
            // lblPhone
            // 
            lblPhone.AutoSize = true;
            lblPhone.Location = new Point(82, 368);
            lblPhone.Name = "lblPhone";
            lblPhone.Size = new Size(53, 20);
            lblPhone.TabIndex = 14;
            lblPhone.Text = "Phone:";
            // 
            // txtEmail
            // 
            txtEmail.BorderStyle = BorderStyle.FixedSingle;
            txtEmail.Location = new Point(140, 403);
            txtEmail.Name = "txtEmail";
            txtEmail.Size = new Size(245, 27);
            txtEmail.TabIndex = 17;
            // 
            // lblEmail
            // 
            lblEmail.AutoSize = true;
            lblEmail.Location = new Point(80, 403);
            lblEmail.Name = "lblEmail";
            lblEmail.Size = new Size(55, 20);
            lblEmail.TabIndex = 16;
            lblEmail.Text = "E-Mail:";
            // 
            // richTextBox1
            // 
            richTextBox1.Location = new Point(140, 475);
            richTextBox1.Name = "richTextBox1";
            richTextBox1.Size = new Size(615, 120);
            richTextBox1.TabIndex = 18;
            richTextBox1.Text = "";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(12, 475);
            label2.Name = "label2";
            label2.Size = new Size(121, 20);
            label2.TabIndex = 19;
            label2.Text = "Employee Notes:";
            // 
            // button1
            // 
            button1.BackColor = Color.Yellow;
            button1.Font = new Font("Segoe UI", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            button1.Location = new Point(78, 40);
            button1.Name = "button1";
            button1.Size = new Size(94, 45);
            button1.TabIndex = 3;
            button1.Text = "Help";
            button1.UseVisualStyleBackColor = false;
            // 
            // dgvEmployees
            // 
            dgvEmployees.BackgroundColor = SystemColors.InactiveCaption;
            dgvEmployees.BorderStyle = BorderStyle.None;
            dgvEmployees.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvEmployees.Location = new Point(18, 748);
            dgvEmployees.Name = "dgvEmployees";
            dgvEmployees.RowHeadersWidth = 51;
            dgvEmployees.Size = new Size(1094, 415);
            dgvEmployees.TabIndex = 20;
            // 
            // chkIsActive
            // 
            chkIsActive.AutoSize = true;
            chkIsActive.CheckAlign = ContentAlignment.MiddleRight;
            chkIsActive.Location = new Point(0, 718);
            chkIsActive.Name = "chkIsActive";
            chkIsActive.Size = new Size(156, 24);
            chkIsActive.TabIndex = 21;
            chkIsActive.Text = "Employee is Active";
            chkIsActive.UseVisualStyleBackColor = true;
            // 
            // btnNewEmployee
            // 
            btnNewEmployee.BackColor = Color.Lime;
            btnNewEmployee.Font = new Font("Segoe UI", 12F, FontStyle.Bold);
            btnNewEmployee.Image = Properties.Resources.Emploe_50y;
            btnNewEmployee.ImageAlign = ContentAlignment.MiddleLeft;
            btnNewEmployee.Location = new Point(141, 637);
            btnNewEmployee.Name = "btnNewEmployee";
            btnNewEmployee.Size = new Size(223, 75);
            btnNewEmployee.TabIndex = 22;
            btnNewEmployee.Text = "       New Employee";
            btnNewEmployee.UseVisualStyleBackColor = false;
            // 
            // btnSaveEmployee
            // 
            btnSaveEmployee.BackColor = Color.Lime;
            btnSaveEmployee.Font = new Font("Segoe UI", 12F, FontStyle.Bold);
            btnSaveEmployee.Image = Properties.Resources.Save_50;
            btnSaveEmployee.ImageAlign = ContentAlignment.MiddleLeft;
            btnSaveEmployee.Location = new Point(370, 637);
            btnSaveEmployee.Name = "btnSaveEmployee";
            btnSaveEmployee.Size = new Size(223, 75);
            btnSaveEmployee.TabIndex = 23;
            btnSaveEmployee.Text = " Save";
            btnSaveEmployee.UseVisualStyleBackColor = false;
            // 
            // btnDeactivateEmployee
            // 
            btnDeactivateEmployee.BackColor = Color.Lime;
            btnDeactivateEmployee.Font = new Font("Segoe UI", 12F, FontStyle.Bold);
            btnDeactivateEmployee.Image = Properties.Resources.Cancel_B_50png;
            btnDeactivateEmployee.ImageAlign = ContentAlignment.MiddleLeft;
            btnDeactivateEmployee.Location = new Point(599, 637);
            btnDeactivateEmployee.Name = "btnDeactivateEmployee";
            btnDeactivateEmployee.Size = new Size(223, 75);
            btnDeactivateEmployee.TabIndex = 24;
            btnDeactivateEmployee.Text = "   Deactivate";
            btnDeactivateEmployee.UseVisualStyleBackColor = false;
            // 
            // btnClose
            // 
            btnClose.BackColor = Color.FromArgb(192, 192, 255);
            btnClose.Font = new Font("Segoe UI", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            btnClose.Location = new Point(1159, 40);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(94, 45);
            btnClose.TabIndex = 4;
            btnClose.Text = "Close";
            btnClose.UseVisualStyleBackColor = false;
            // 
            // frmEmployees
            // 
            AutoScaleDimensions = new SizeF(8F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.InactiveCaption;
            ClientSize = new Size(1682, 1175);
            Controls.Add(btnDeactivateEmployee);
            Controls.Add(btnSaveEmployee);
            Controls.Add(btnNewEmployee);
            Controls.Add(chkIsActive);
            Controls.Add(dgvEmployees);
            Controls.Add(label2);
            Controls.Add(richTextBox1);
            Controls.Add(txtEmail);
            Controls.Add(lblEmail);
            Controls.Add(txtPhone);
            Controls.Add(lblPhone);
            Controls.Add(txtDepartment);
            Controls.Add(label5);
            Controls.Add(txtDisplayName);
            Controls.Add(lblDisplayName);
            Controls.Add(txtFirstName);
            Controls.Add(lblFirstName);
            Controls.Add(txtLastName);
            Controls.Add(lblLastName);
            Controls.Add(txtEmpoyeeCode);
            Controls.Add(label1);
            Controls.Add(pnlMainMenuTitleHeader);
            FormBorderStyle = FormBorderStyle.None;
            Name = "frmEmployees";
            Text = "frmEmployees";
            pnlMainMenuTitleHeader.ResumeLayout(false);
            pnlMainMenuTitleHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dgvEmployees).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
