namespace TalneFen
{
    partial class frmRegister
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            txtDateTime = new TextBox();
            lblMainMenuTitle = new Label();
            pnlMainMenuTitleHeader = new Panel();
            lblFolderNr = new Label();
            lblRegisterID = new Label();
            lblDocOrigin = new Label();
            lblDocumentDate = new Label();
            lblRecordedDate = new Label();
            lblDueDate = new Label();
            lblActionType = new Label();
            lblSubject = new Label();
            lblPages = new Label();
            lblCategory = new Label();
            cmbCat = new ComboBox();
            txtCategoryName = new TextBox();
            cmbFolderNr = new ComboBox();
            txtFolderName = new TextBox();
            txtDocumentType = new TextBox();
            lblDocType = new Label();
            cmbDocumentType = new ComboBox();
            txtDocumentFrom = new ComboBox();
            dtpDocumentDate = new DateTimePicker();
            dtpDocumentRecordDate = new DateTimePicker();
            dtpDateActionDue = new DateTimePicker();
            nudPages = new NumericUpDown();
            txtSubject = new TextBox();
            txtAction = new TextBox();
            txtRegisterID = new TextBox();
            pnlIconStrip = new Panel();
            btnExitRegister = new Button();
            btnClearForm = new Button();
            btnCancel = new Button();
            dgvDocuments = new DataGridView();
            ricNotes = new RichTextBox();
            lblNotesLists = new Label();
            pnlMainMenuTitleHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)nudPages).BeginInit();
            pnlIconStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dgvDocuments).BeginInit();
            SuspendLayout();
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
            lblMainMenuTitle.Size = new Size(201, 57);
            lblMainMenuTitle.TabIndex = 1;
            lblMainMenuTitle.Text = "Register";
            // 
            // pnlMainMenuTitleHeader
            // 
            pnlMainMenuTitleHeader.BackColor = Color.Navy;
            pnlMainMenuTitleHeader.Controls.Add(txtDateTime);
            pnlMainMenuTitleHeader.Controls.Add(lblMainMenuTitle);
            pnlMainMenuTitleHeader.Dock = DockStyle.Top;
            pnlMainMenuTitleHeader.Location = new Point(0, 0);
            pnlMainMenuTitleHeader.Name = "pnlMainMenuTitleHeader";
            pnlMainMenuTitleHeader.Size = new Size(2500, 125);
            pnlMainMenuTitleHeader.TabIndex = 2;
            // 
            // lblFolderNr
            // 
            lblFolderNr.AutoSize = true;
            lblFolderNr.Font = new Font("Segoe UI", 10F);
            lblFolderNr.Location = new Point(45, 330);
            lblFolderNr.Name = "lblFolderNr";
            lblFolderNr.Size = new Size(85, 23);
            lblFolderNr.TabIndex = 3;
            lblFolderNr.Text = "Folder Nr:";
            // 
            // lblRegisterID
            // 
            lblRegisterID.AutoSize = true;
            lblRegisterID.Font = new Font("Segoe UI", 10F);
            lblRegisterID.Location = new Point(45, 232);
            lblRegisterID.Name = "lblRegisterID";
            lblRegisterID.Size = new Size(97, 23);
            lblRegisterID.TabIndex = 4;
            lblRegisterID.Text = "Register ID:";
            // 
            // lblDocOrigin
            // 
            lblDocOrigin.AutoSize = true;
            lblDocOrigin.Font = new Font("Segoe UI", 10F);
            lblDocOrigin.Location = new Point(45, 428);
            lblDocOrigin.Name = "lblDocOrigin";
            lblDocOrigin.Size = new Size(146, 23);
            lblDocOrigin.TabIndex = 5;
            lblDocOrigin.Text = "Document Origin:";
            // 
            // lblDocumentDate
            // 
            lblDocumentDate.AutoSize = true;
            lblDocumentDate.Font = new Font("Segoe UI", 10F);
            lblDocumentDate.Location = new Point(45, 526);
            lblDocumentDate.Name = "lblDocumentDate";
            lblDocumentDate.Size = new Size(135, 23);
            lblDocumentDate.TabIndex = 6;
            lblDocumentDate.Text = "Document Date:";
            // 
            // lblRecordedDate
            // 
            lblRecordedDate.AutoSize = true;
            lblRecordedDate.Font = new Font("Segoe UI", 10F);
            lblRecordedDate.Location = new Point(45, 575);
            lblRecordedDate.Name = "lblRecordedDate";
            lblRecordedDate.Size = new Size(132, 23);
            lblRecordedDate.TabIndex = 7;
            lblRecordedDate.Text = "Recording Date:";
            // 
            // lblDueDate
            // 
            lblDueDate.AutoSize = true;
            lblDueDate.Font = new Font("Segoe UI", 10F);
            lblDueDate.Location = new Point(45, 624);
            lblDueDate.Name = "lblDueDate";
            lblDueDate.Size = new Size(86, 23);
            lblDueDate.TabIndex = 8;
            lblDueDate.Text = "Due Date:";
            // 
            // lblActionType
            // 
            lblActionType.AutoSize = true;
            lblActionType.Font = new Font("Segoe UI", 10F);
            lblActionType.Location = new Point(341, 624);
            lblActionType.Name = "lblActionType";
            lblActionType.Size = new Size(128, 23);
            lblActionType.TabIndex = 9;
            lblActionType.Text = "Action Needed:";
            // 
            // lblSubject
            // 
            lblSubject.AutoSize = true;
            lblSubject.Font = new Font("Segoe UI", 10F);
            lblSubject.Location = new Point(45, 477);
            lblSubject.Name = "lblSubject";
            lblSubject.Size = new Size(70, 23);
            lblSubject.TabIndex = 10;
            lblSubject.Text = "Subject:";
            // 
            // lblPages
            // 
            lblPages.AutoSize = true;
            lblPages.Font = new Font("Segoe UI", 10F);
            lblPages.Location = new Point(45, 673);
            lblPages.Name = "lblPages";
            lblPages.Size = new Size(58, 23);
            lblPages.TabIndex = 11;
            lblPages.Text = "Pages:";
            // 
            // lblCategory
            // 
            lblCategory.AutoSize = true;
            lblCategory.Font = new Font("Segoe UI", 10F);
            lblCategory.Location = new Point(45, 281);
            lblCategory.Name = "lblCategory";
            lblCategory.Size = new Size(83, 23);
            lblCategory.TabIndex = 13;
            lblCategory.Text = "Category:";
            // 
            // cmbCat
            // 
            cmbCat.DropDownWidth = 200;
            cmbCat.FormattingEnabled = true;
            cmbCat.Location = new Point(197, 277);
            cmbCat.Name = "cmbCat";
            cmbCat.Size = new Size(79, 28);
            cmbCat.TabIndex = 15;
            // 
            // txtCategoryName
            // 
            txtCategoryName.BorderStyle = BorderStyle.FixedSingle;
            txtCategoryName.Location = new Point(281, 278);
            txtCategoryName.Name = "txtCategoryName";
            txtCategoryName.Size = new Size(323, 27);
            txtCategoryName.TabIndex = 16;
            // 
            // cmbFolderNr
            // 
            cmbFolderNr.FormattingEnabled = true;
            cmbFolderNr.Location = new Point(197, 322);
            cmbFolderNr.Name = "cmbFolderNr";
            cmbFolderNr.Size = new Size(79, 28);
            cmbFolderNr.TabIndex = 17;
            // 
            // txtFolderName
            // 
            txtFolderName.BorderStyle = BorderStyle.FixedSingle;
            txtFolderName.Location = new Point(281, 323);
            txtFolderName.Name = "txtFolderName";
            txtFolderName.Size = new Size(323, 27);
            txtFolderName.TabIndex = 18;
            // 
            // txtDocumentType
            // 
            txtDocumentType.BorderStyle = BorderStyle.FixedSingle;
            txtDocumentType.Location = new Point(281, 376);
            txtDocumentType.Name = "txtDocumentType";
            txtDocumentType.Size = new Size(323, 27);
            txtDocumentType.TabIndex = 19;
            // 
            // lblDocType
            // 
            lblDocType.AutoSize = true;
            lblDocType.Font = new Font("Segoe UI", 10F);
            lblDocType.Location = new Point(45, 379);
            lblDocType.Name = "lblDocType";
            lblDocType.Size = new Size(134, 23);
            lblDocType.TabIndex = 20;
            lblDocType.Text = "Document Type:";
            // 
            // cmbDocumentType
            // 
            cmbDocumentType.FormattingEnabled = true;
            cmbDocumentType.Location = new Point(197, 375);
            cmbDocumentType.Name = "cmbDocumentType";
            cmbDocumentType.Size = new Size(79, 28);
            cmbDocumentType.TabIndex = 21;
            // 
            // txtDocumentFrom
            // 
            txtDocumentFrom.FormattingEnabled = true;
            txtDocumentFrom.Location = new Point(197, 425);
            txtDocumentFrom.Name = "txtDocumentFrom";
            txtDocumentFrom.Size = new Size(407, 28);
            txtDocumentFrom.TabIndex = 22;
            // 
            // dtpDocumentDate
            // 
            dtpDocumentDate.Format = DateTimePickerFormat.Short;
            dtpDocumentDate.Location = new Point(197, 523);
            dtpDocumentDate.Name = "dtpDocumentDate";
            dtpDocumentDate.ShowCheckBox = true;
            dtpDocumentDate.Size = new Size(130, 27);
            dtpDocumentDate.TabIndex = 23;
            // 
            // dtpDocumentRecordDate
            // 
            dtpDocumentRecordDate.Format = DateTimePickerFormat.Short;
            dtpDocumentRecordDate.Location = new Point(197, 572);
            dtpDocumentRecordDate.Name = "dtpDocumentRecordDate";
            dtpDocumentRecordDate.ShowCheckBox = true;
            dtpDocumentRecordDate.Size = new Size(130, 27);
            dtpDocumentRecordDate.TabIndex = 24;
            // 
            // dtpDateActionDue
            // 
            dtpDateActionDue.Format = DateTimePickerFormat.Short;
            dtpDateActionDue.Location = new Point(197, 621);
            dtpDateActionDue.Name = "dtpDateActionDue";
            dtpDateActionDue.ShowCheckBox = true;
            dtpDateActionDue.Size = new Size(130, 27);
            dtpDateActionDue.TabIndex = 25;
            // 
            // nudPages
            // 
            nudPages.Location = new Point(197, 670);
            nudPages.Name = "nudPages";
            nudPages.Size = new Size(86, 27);
            nudPages.TabIndex = 26;
            // 
            // txtSubject
            // 
            txtSubject.BorderStyle = BorderStyle.FixedSingle;
            txtSubject.Location = new Point(197, 474);
            txtSubject.Name = "txtSubject";
            txtSubject.Size = new Size(407, 27);
            txtSubject.TabIndex = 27;
            // 
            // txtAction
            // 
            txtAction.BorderStyle = BorderStyle.FixedSingle;
            txtAction.Location = new Point(474, 621);
            txtAction.Multiline = true;
            txtAction.Name = "txtAction";
            txtAction.Size = new Size(407, 27);
            txtAction.TabIndex = 28;
            // 
            // txtRegisterID
            // 
            txtRegisterID.BorderStyle = BorderStyle.FixedSingle;
            txtRegisterID.Location = new Point(197, 229);
            txtRegisterID.Name = "txtRegisterID";
            txtRegisterID.Size = new Size(323, 27);
            txtRegisterID.TabIndex = 29;
            // 
            // pnlIconStrip
            // 
            pnlIconStrip.BackColor = Color.White;
            pnlIconStrip.Controls.Add(btnExitRegister);
            pnlIconStrip.Controls.Add(btnClearForm);
            pnlIconStrip.Controls.Add(btnCancel);
            pnlIconStrip.Location = new Point(0, 125);
            pnlIconStrip.Name = "pnlIconStrip";
            pnlIconStrip.Size = new Size(2500, 70);
            pnlIconStrip.TabIndex = 30;
            // 
            // btnExitRegister
            // 
            btnExitRegister.BackColor = Color.Transparent;
            btnExitRegister.FlatAppearance.BorderSize = 0;
            btnExitRegister.Image = Properties.Resources.exit_50;
            btnExitRegister.Location = new Point(1074, 9);
            btnExitRegister.Name = "btnExitRegister";
            btnExitRegister.Size = new Size(51, 51);
            btnExitRegister.TabIndex = 2;
            btnExitRegister.UseVisualStyleBackColor = false;
            // 
            // btnClearForm
            // 
            btnClearForm.BackColor = Color.Transparent;
            btnClearForm.FlatAppearance.BorderSize = 0;
            btnClearForm.Image = Properties.Resources.Cancel_B_50png;
            btnClearForm.Location = new Point(987, 9);
            btnClearForm.Name = "btnClearForm";
            btnClearForm.Size = new Size(53, 53);
            btnClearForm.TabIndex = 1;
            btnClearForm.UseVisualStyleBackColor = false;
            // 
            // btnCancel
            // 
            btnCancel.BackColor = Color.Transparent;
            btnCancel.FlatAppearance.BorderSize = 0;
            btnCancel.Image = Properties.Resources.Save_50;
            btnCancel.Location = new Point(900, 9);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(51, 51);
            btnCancel.TabIndex = 0;
            btnCancel.UseVisualStyleBackColor = false;
            // 
            // dgvDocuments
            // 
            dgvDocuments.AllowUserToAddRows = false;
            dgvDocuments.AllowUserToDeleteRows = false;
            dgvDocuments.AllowUserToOrderColumns = true;
            dgvDocuments.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgvDocuments.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvDocuments.Location = new Point(45, 717);
            dgvDocuments.MultiSelect = false;
            dgvDocuments.Name = "dgvDocuments";
            dgvDocuments.ReadOnly = true;
            dgvDocuments.RowHeadersWidth = 51;
            dgvDocuments.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvDocuments.Size = new Size(1400, 526);
            dgvDocuments.TabIndex = 31;
            // 
            // ricNotes
            // 
            ricNotes.BorderStyle = BorderStyle.FixedSingle;
            ricNotes.BulletIndent = 3;
            ricNotes.Font = new Font("Segoe UI", 10F);
            ricNotes.Location = new Point(697, 277);
            ricNotes.Name = "ricNotes";
            ricNotes.Size = new Size(707, 273);
            ricNotes.TabIndex = 32;
            ricNotes.Text = "";
            // 
            // lblNotesLists
            // 
            lblNotesLists.AutoSize = true;
            lblNotesLists.Font = new Font("Segoe UI", 12F, FontStyle.Bold);
            lblNotesLists.Location = new Point(704, 247);
            lblNotesLists.Name = "lblNotesLists";
            lblNotesLists.Size = new Size(148, 28);
            lblNotesLists.TabIndex = 33;
            lblNotesLists.Text = "Note and Lists";
            // 
            // frmRegister
            // 
            AutoScaleDimensions = new SizeF(8F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            AutoScrollMargin = new Size(0, 200);
            BackColor = SystemColors.InactiveCaption;
            ClientSize = new Size(1481, 1056);
            Controls.Add(lblNotesLists);
            Controls.Add(ricNotes);
            Controls.Add(dgvDocuments);
            Controls.Add(pnlIconStrip);
            Controls.Add(txtRegisterID);
            Controls.Add(txtAction);
            Controls.Add(txtSubject);
            Controls.Add(nudPages);
            Controls.Add(dtpDateActionDue);
            Controls.Add(dtpDocumentRecordDate);
            Controls.Add(dtpDocumentDate);
            Controls.Add(txtDocumentFrom);
            Controls.Add(cmbDocumentType);
            Controls.Add(lblDocType);
            Controls.Add(txtDocumentType);
            Controls.Add(txtFolderName);
            Controls.Add(cmbFolderNr);
            Controls.Add(txtCategoryName);
            Controls.Add(cmbCat);
            Controls.Add(lblCategory);
            Controls.Add(lblPages);
            Controls.Add(lblSubject);
            Controls.Add(lblActionType);
            Controls.Add(lblDueDate);
            Controls.Add(lblRecordedDate);
            Controls.Add(lblDocumentDate);
            Controls.Add(lblDocOrigin);
            Controls.Add(lblRegisterID);
            Controls.Add(lblFolderNr);
            Controls.Add(pnlMainMenuTitleHeader);
            Name = "frmRegister";
            Text = "Register";
            WindowState = FormWindowState.Maximized;
            pnlMainMenuTitleHeader.ResumeLayout(false);
            pnlMainMenuTitleHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)nudPages).EndInit();
            pnlIconStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)dgvDocuments).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private TextBox txtDateTime;
        private Label lblMainMenuTitle;
        private Panel pnlMainMenuTitleHeader;
        private Label lblFolderNr;
        private Label lblRegisterID;
        private Label lblDocOrigin;
        private Label lblDocumentDate;
        private Label lblRecordedDate;
        private Label lblDueDate;
        private Label lblActionType;
        private Label lblSubject;
        private Label lblPages;
        private ComboBox cmbCat;
        private TextBox txtCategoryName;
        private ComboBox cmbFolderNr;
        private TextBox txtFolderName;
        private ComboBox cmbDocumentType;
        private ComboBox txtDocumentFrom;
        private DateTimePicker dtpDocumentDate;
        private DateTimePicker dtpDocumentRecordDate;
        private DateTimePicker dtpDateActionDue;
        private NumericUpDown nudPages;
        private TextBox txtSubject;
        private Button btnCancel;
        private Button btnExitRegister;
        private Button btnClearForm;
        private DataGridView dgvDocuments;
        private Label lblCategory;
        private Label lblDocType;
        private TextBox txtDocumentType;
        private TextBox txtAction;
        private TextBox txtRegisterID;
        private Panel pnlIconStrip;
        private RichTextBox ricNotes;
        private Label lblNotesLists;
    }
}
