/*
 * Runs a CSV import in three steps: choose an import definition, validate a file, then import it.
 * The result of the last validation is cached in currentValidation, and it acts as the gate for
 * Import. Changing the path, browsing to a file or switching definitions clears that cache, so
 * Import has to validate again. ImportService reads files, writes templates and performs the
 * import, while the form handles the status label, the preview grid and the message boxes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace TalneFen
{
    /// <summary>
    /// Imports records from CSV files using the selected import definition.
    /// </summary>
    public class frmImportUtility : Form
    {
        /// <summary>
        /// Null means nothing has been validated for the current definition and path.
        /// ValidateSelectedFile sets it, and a path edit, a browse, a definition change or a failed
        /// validation clears it.
        /// </summary>
        private ImportValidationResult currentValidation;
        /// <summary>
        /// Rebinding DataSource raises SelectedIndexChanged, so this flag makes the handler ignore
        /// those events until the list is fully bound.
        /// </summary>
        private bool loadingDefinitions;

        public frmImportUtility()
        {
            // Must run first, because the TextChanged hookup and LoadDefinitions both use controls
            // that are created here.
            InitializeComponent();
            // A path typed over the validated one needs its own validation before Import.
            txtFilePath.TextChanged += delegate { currentValidation = null; };
            HelpButtonHelper.AddHelpButton(this);
            // LoadDefinitions ends by calling the selection handler, which fills lblTarget for the
            // first definition.
            LoadDefinitions();
        }

        /// <summary>
        /// The as cast gives null when no item is selected, so each action checks this before it
        /// calls ImportService.
        /// </summary>
        private ImportDefinition SelectedDefinition => cmbImportObject.SelectedItem as ImportDefinition;

        private void LoadDefinitions()
        {
            // The current key is saved before rebinding so the same definition can be selected
            // again. On the first load there is no selection, so this is null.
            string selectedKey = cmbImportObject.SelectedValue?.ToString();

            loadingDefinitions = true;
            cmbImportObject.DataSource = ImportService.GetDefinitions()
                .OrderBy(definition => definition.Title)
                .ToList();
            cmbImportObject.DisplayMember = "Title";
            cmbImportObject.ValueMember = "Key";

            if (!string.IsNullOrWhiteSpace(selectedKey))
            {
                cmbImportObject.SelectedValue = selectedKey;
            }

            loadingDefinitions = false;
            // Called by hand once the flag is cleared, so the cache reset and the target label
            // refresh happen once for the final selection.
            cmbImportObject_SelectedIndexChanged(cmbImportObject, EventArgs.Empty);
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using OpenFileDialog dialog = new OpenFileDialog
            {
                Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*",
                Title = "Select import CSV file",
            };

            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                txtFilePath.Text = dialog.FileName;
                currentValidation = null;
                // Removes rows previewed from an earlier file so they are not mistaken for this
                // file's rows.
                dgvPreview.DataSource = null;
                SetStatus("File selected. Click Validate before Import.");
            }
        }

        private void btnTemplate_Click(object sender, EventArgs e)
        {
            if (SelectedDefinition == null)
            {
                MessageBox.Show("Select an import object first.", "Template", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            using SaveFileDialog dialog = new SaveFileDialog
            {
                Filter = "CSV files (*.csv)|*.csv",
                FileName = SelectedDefinition.Key + "_Import_Template.csv",
                Title = "Create import template",
            };

            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    // Any failure here is reported in a message box, and the status label keeps
                    // its earlier text.
                    ImportService.WriteTemplate(SelectedDefinition, dialog.FileName);
                    SetStatus("Template created: " + System.IO.Path.GetFileName(dialog.FileName));
                    MessageBox.Show("Import template created.", "Template", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Could not create the template. " + ex.Message, "Template", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void btnValidateImport_Click(object sender, EventArgs e)
        {
            // The returned flag is ignored, because the Validate button only shows counts and the
            // preview.
            ValidateSelectedFile();
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            if (SelectedDefinition == null)
            {
                MessageBox.Show("Select an import object first.", "Import", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // With no cached result, validation runs now and a false result stops the import. A
            // cached result from a Validate click skips this step and goes straight to the error
            // check below.
            if (currentValidation == null && !ValidateSelectedFile())
            {
                return;
            }

            if (currentValidation == null)
            {
                return;
            }

            // A cached result can still contain errors, because Validate keeps failing results so
            // their preview rows stay visible.
            if (currentValidation.ErrorCount > 0)
            {
                MessageBox.Show("The file has validation errors. Correct the file and validate again before importing.", "Import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            DialogResult answer = MessageBox.Show(
                $"Import {currentValidation.ReadyCount} row(s) for {SelectedDefinition.Title}?",
                "Confirm Import",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);

            if (answer != DialogResult.Yes)
            {
                return;
            }

            try
            {
                // The service receives the path, not the cached result. The TextChanged handler
                // ensures the path is the one that was validated.
                ImportResult result = ImportService.ImportValidatedFile(SelectedDefinition, txtFilePath.Text);
                SetStatus($"Import complete. Processed {result.ProcessedRows} row(s). Staged copy: {result.StagedFilePath}");
                MessageBox.Show(
                    $"Import complete.\n\nProcessed {result.ProcessedRows} row(s).",
                    "Import",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                SetStatus("Import failed.");
                MessageBox.Show("Could not import the file. " + ex.Message, "Import Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private bool ValidateSelectedFile()
        {
            if (SelectedDefinition == null)
            {
                MessageBox.Show("Select an import object first.", "Validate", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            // Stops before calling the service when the path is blank or names no existing file.
            // Any earlier cached result is left in place.
            if (string.IsNullOrWhiteSpace(txtFilePath.Text) || !System.IO.File.Exists(txtFilePath.Text))
            {
                MessageBox.Show("Select a valid CSV file first.", "Validate", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            try
            {
                currentValidation = ImportService.ValidateFile(SelectedDefinition, txtFilePath.Text);
                dgvPreview.DataSource = currentValidation.Preview;
                SetStatus($"Validation complete. Ready: {currentValidation.ReadyCount}; Errors: {currentValidation.ErrorCount}.");
                // The result and preview are kept even when there are errors. Only an error count
                // of zero returns true, so a file with 3 errors returns false.
                return currentValidation.ErrorCount == 0;
            }
            catch (Exception ex)
            {
                // Cleared so that a validation exception can never leave an earlier passing result
                // behind for Import to use.
                currentValidation = null;
                dgvPreview.DataSource = null;
                MessageBox.Show("Could not validate the file. " + ex.Message, "Validation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                SetStatus("Validation failed.");
                return false;
            }
        }

        private void cmbImportObject_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips the events raised during rebinding, so the cache is not cleared once for each
            // intermediate item.
            if (loadingDefinitions)
            {
                return;
            }

            currentValidation = null;
            dgvPreview.DataSource = null;
            // When the definition list is empty, lblTarget and the status label keep their earlier
            // text.
            if (SelectedDefinition != null)
            {
                lblTarget.Text = "Target: " + SelectedDefinition.Target;
                SetStatus("Create a template or select a CSV file to import.");
            }
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void SetStatus(string message)
        {
            lblStatus.Text = message;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the components container only during an explicit dispose, and then lets the
            // base Form release its controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Docked controls are laid out in reverse order of addition. pnlTitle, added last, takes
        /// the top edge, then pnlTools sits below it and pnlStatus takes the bottom edge.
        /// dgvPreview, docked Fill, gets the remaining space.
        /// </summary>
        private void InitializeComponent()
        {
            pnlTitle = new Panel();
            lblTitle = new Label();
            pnlTools = new Panel();
            btnExit = new Button();
            btnImport = new Button();
            btnValidateImport = new Button();
            btnBrowse = new Button();
            btnTemplate = new Button();
            lblObject = new Label();
            cmbImportObject = new ComboBox();
            lblTarget = new Label();
            lblFile = new Label();
            txtFilePath = new TextBox();
            dgvPreview = new DataGridView();
            pnlStatus = new Panel();
            lblStatus = new Label();

            pnlTitle.SuspendLayout();
            pnlTools.SuspendLayout();
            ((ISupportInitialize)dgvPreview).BeginInit();
            pnlStatus.SuspendLayout();
            SuspendLayout();

            pnlTitle.BackColor = System.Drawing.Color.Navy;
            pnlTitle.Controls.Add(lblTitle);
            pnlTitle.Dock = DockStyle.Top;
            pnlTitle.Location = new System.Drawing.Point(0, 0);
            pnlTitle.Name = "pnlTitle";
            pnlTitle.Size = new System.Drawing.Size(1353, 77);
            pnlTitle.TabIndex = 0;

            lblTitle.Dock = DockStyle.Fill;
            lblTitle.Font = new System.Drawing.Font("Segoe UI", 18F, System.Drawing.FontStyle.Bold);
            lblTitle.ForeColor = System.Drawing.Color.Lavender;
            lblTitle.Location = new System.Drawing.Point(0, 0);
            lblTitle.Name = "lblTitle";
            lblTitle.Size = new System.Drawing.Size(1353, 77);
            lblTitle.TabIndex = 0;
            lblTitle.Text = "Import Utility";
            lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            pnlTools.BackColor = System.Drawing.Color.White;
            pnlTools.Controls.Add(btnExit);
            pnlTools.Controls.Add(btnImport);
            pnlTools.Controls.Add(btnValidateImport);
            pnlTools.Controls.Add(btnBrowse);
            pnlTools.Controls.Add(btnTemplate);
            pnlTools.Controls.Add(lblObject);
            pnlTools.Controls.Add(cmbImportObject);
            pnlTools.Controls.Add(lblTarget);
            pnlTools.Controls.Add(lblFile);
            pnlTools.Controls.Add(txtFilePath);
            pnlTools.Dock = DockStyle.Top;
            pnlTools.Location = new System.Drawing.Point(0, 77);
            pnlTools.Name = "pnlTools";
            pnlTools.Size = new System.Drawing.Size(1353, 153);
            pnlTools.TabIndex = 1;

            btnExit.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnExit.Location = new System.Drawing.Point(1246, 23);
            btnExit.Name = "btnExit";
            btnExit.Size = new System.Drawing.Size(94, 43);
            btnExit.TabIndex = 9;
            btnExit.Text = "Exit";
            btnExit.UseVisualStyleBackColor = true;
            btnExit.Click += btnExit_Click;

            btnImport.Location = new System.Drawing.Point(984, 73);
            btnImport.Name = "btnImport";
            btnImport.Size = new System.Drawing.Size(119, 59);
            btnImport.TabIndex = 8;
            btnImport.Text = "Import";
            btnImport.UseVisualStyleBackColor = true;
            btnImport.Click += btnImport_Click;

            btnValidateImport.Location = new System.Drawing.Point(838, 73);
            btnValidateImport.Name = "btnValidateImport";
            btnValidateImport.Size = new System.Drawing.Size(119, 59);
            btnValidateImport.TabIndex = 7;
            btnValidateImport.Text = "Validate";
            btnValidateImport.UseVisualStyleBackColor = true;
            btnValidateImport.Click += btnValidateImport_Click;

            btnBrowse.Location = new System.Drawing.Point(687, 73);
            btnBrowse.Name = "btnBrowse";
            btnBrowse.Size = new System.Drawing.Size(119, 59);
            btnBrowse.TabIndex = 6;
            btnBrowse.Text = "Browse";
            btnBrowse.UseVisualStyleBackColor = true;
            btnBrowse.Click += btnBrowse_Click;

            btnTemplate.Location = new System.Drawing.Point(607, 4);
            btnTemplate.Name = "btnTemplate";
            btnTemplate.Size = new System.Drawing.Size(199, 59);
            btnTemplate.TabIndex = 5;
            btnTemplate.Text = "Create Template";
            btnTemplate.UseVisualStyleBackColor = true;
            btnTemplate.Click += btnTemplate_Click;

            lblObject.AutoSize = true;
            lblObject.Location = new System.Drawing.Point(18, 23);
            lblObject.Name = "lblObject";
            lblObject.Size = new System.Drawing.Size(103, 20);
            lblObject.TabIndex = 0;
            lblObject.Text = "Import object:";

            cmbImportObject.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbImportObject.FormattingEnabled = true;
            cmbImportObject.Location = new System.Drawing.Point(150, 20);
            cmbImportObject.Name = "cmbImportObject";
            cmbImportObject.Size = new System.Drawing.Size(415, 28);
            cmbImportObject.TabIndex = 1;
            cmbImportObject.SelectedIndexChanged += cmbImportObject_SelectedIndexChanged;

            lblTarget.AutoSize = true;
            lblTarget.Location = new System.Drawing.Point(838, 23);
            lblTarget.Name = "lblTarget";
            lblTarget.Size = new System.Drawing.Size(53, 20);
            lblTarget.TabIndex = 2;
            lblTarget.Text = "Target:";

            lblFile.AutoSize = true;
            lblFile.Location = new System.Drawing.Point(18, 92);
            lblFile.Name = "lblFile";
            lblFile.Size = new System.Drawing.Size(63, 20);
            lblFile.TabIndex = 3;
            lblFile.Text = "CSV file:";

            txtFilePath.BorderStyle = BorderStyle.FixedSingle;
            txtFilePath.Location = new System.Drawing.Point(150, 89);
            txtFilePath.Name = "txtFilePath";
            txtFilePath.Size = new System.Drawing.Size(474, 27);
            txtFilePath.TabIndex = 4;

            dgvPreview.AllowUserToAddRows = false;
            dgvPreview.AllowUserToDeleteRows = false;
            dgvPreview.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells;
            dgvPreview.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvPreview.Dock = DockStyle.Fill;
            dgvPreview.Location = new System.Drawing.Point(0, 230);
            dgvPreview.Name = "dgvPreview";
            dgvPreview.ReadOnly = true;
            dgvPreview.RowHeadersWidth = 35;
            dgvPreview.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvPreview.Size = new System.Drawing.Size(1353, 598);
            dgvPreview.TabIndex = 2;

            pnlStatus.Controls.Add(lblStatus);
            pnlStatus.Dock = DockStyle.Bottom;
            pnlStatus.Location = new System.Drawing.Point(0, 828);
            pnlStatus.Name = "pnlStatus";
            pnlStatus.Size = new System.Drawing.Size(1353, 53);
            pnlStatus.TabIndex = 3;

            lblStatus.Dock = DockStyle.Fill;
            lblStatus.Location = new System.Drawing.Point(0, 0);
            lblStatus.Name = "lblStatus";
            lblStatus.Padding = new System.Windows.Forms.Padding(14, 0, 0, 0);
            lblStatus.Size = new System.Drawing.Size(1353, 53);
            lblStatus.TabIndex = 0;
            lblStatus.Text = "Create a template or select a CSV file to import.";
            lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1353, 881);
            Controls.Add(dgvPreview);
            Controls.Add(pnlStatus);
            Controls.Add(pnlTools);
            Controls.Add(pnlTitle);
            Name = "frmImportUtility";
            Text = "Import Utility";
            WindowState = FormWindowState.Maximized;

            pnlTitle.ResumeLayout(false);
            pnlTools.ResumeLayout(false);
            pnlTools.PerformLayout();
            ((ISupportInitialize)dgvPreview).EndInit();
            pnlStatus.ResumeLayout(false);
            ResumeLayout(false);
        }

        private Panel pnlTitle;
        private Label lblTitle;
        private Panel pnlTools;
        private Button btnExit;
        private Button btnImport;
        private Button btnValidateImport;
        private Button btnBrowse;
        private Button btnTemplate;
        private Label lblObject;
        private ComboBox cmbImportObject;
        private Label lblTarget;
        private Label lblFile;
        private TextBox txtFilePath;
        /// <summary>
        /// Bound to the Preview of each validation and set to null whenever the cache is cleared.
        /// </summary>
        private DataGridView dgvPreview;
        private Panel pnlStatus;
        private Label lblStatus;
        private IContainer components;
    }
}
