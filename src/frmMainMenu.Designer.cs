namespace TalneFen
{
    partial class frmMainMenu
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
            components = new System.ComponentModel.Container();
            pnlMainMenuTitleHeader = new System.Windows.Forms.Panel();
            txtDateTime = new System.Windows.Forms.TextBox();
            lblMainMenuTitle = new System.Windows.Forms.Label();
            btnLogNewDoc = new System.Windows.Forms.Button();
            ttpMainMenu = new System.Windows.Forms.ToolTip(components);
            btnEditLog = new System.Windows.Forms.Button();
            btnViewLog = new System.Windows.Forms.Button();
            btnPrintCoverPage = new System.Windows.Forms.Button();
            btnPrintDocList = new System.Windows.Forms.Button();
            btnPrintFolderLabels = new System.Windows.Forms.Button();
            btnSearchDocuments = new System.Windows.Forms.Button();
            btnCertfyCopy = new System.Windows.Forms.Button();
            btnTaxDocuments = new System.Windows.Forms.Button();
            btnImportUtility = new System.Windows.Forms.Button();
            pbxCusomLogo = new System.Windows.Forms.PictureBox();
            btnLogOut = new System.Windows.Forms.Button();
            btnMasterData = new System.Windows.Forms.Button();
            lblNameIstitution = new System.Windows.Forms.Label();
            btnCustomSetting = new System.Windows.Forms.Button();
            btnNotary = new System.Windows.Forms.Button();
            btnCorporateSeal = new System.Windows.Forms.Button();
            btnArchiveLabel = new System.Windows.Forms.Button();
            btnFileCirculation = new System.Windows.Forms.Button();
            btnEmployees = new System.Windows.Forms.Button();
            btnUsers = new System.Windows.Forms.Button();
            btnLicenseGenerator = new System.Windows.Forms.Button();
            btnDueList = new System.Windows.Forms.Button();
            btnAbout = new System.Windows.Forms.Button();
            pnlMainMenuTitleHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pbxCusomLogo).BeginInit();
            SuspendLayout();
            // 
            // pnlMainMenuTitleHeader
            // 
            pnlMainMenuTitleHeader.BackColor = System.Drawing.Color.Navy;
            pnlMainMenuTitleHeader.Controls.Add(btnAbout);
            pnlMainMenuTitleHeader.Controls.Add(txtDateTime);
            pnlMainMenuTitleHeader.Controls.Add(lblMainMenuTitle);
            pnlMainMenuTitleHeader.Dock = System.Windows.Forms.DockStyle.Top;
            pnlMainMenuTitleHeader.Location = new System.Drawing.Point(0, 0);
            pnlMainMenuTitleHeader.Name = "pnlMainMenuTitleHeader";
            pnlMainMenuTitleHeader.Size = new System.Drawing.Size(1942, 125);
            pnlMainMenuTitleHeader.TabIndex = 1;
            // 
            // txtDateTime
            // 
            txtDateTime.BackColor = System.Drawing.Color.Navy;
            txtDateTime.BorderStyle = System.Windows.Forms.BorderStyle.None;
            txtDateTime.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold);
            txtDateTime.ForeColor = System.Drawing.Color.AliceBlue;
            txtDateTime.Location = new System.Drawing.Point(955, 48);
            txtDateTime.Name = "txtDateTime";
            txtDateTime.ReadOnly = true;
            txtDateTime.Size = new System.Drawing.Size(280, 32);
            txtDateTime.TabIndex = 2;
            txtDateTime.TabStop = false;
            txtDateTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblMainMenuTitle
            // 
            lblMainMenuTitle.AutoSize = true;
            lblMainMenuTitle.Font = new System.Drawing.Font("Times New Roman", 30F, System.Drawing.FontStyle.Bold);
            lblMainMenuTitle.ForeColor = System.Drawing.Color.Lavender;
            lblMainMenuTitle.Location = new System.Drawing.Point(467, 34);
            lblMainMenuTitle.Name = "lblMainMenuTitle";
            lblMainMenuTitle.Size = new System.Drawing.Size(279, 57);
            lblMainMenuTitle.TabIndex = 1;
            lblMainMenuTitle.Text = "Main Menu";
            // 
            // btnLogNewDoc
            // 
            btnLogNewDoc.BackColor = System.Drawing.SystemColors.ActiveCaption;
            btnLogNewDoc.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            btnLogNewDoc.FlatAppearance.BorderSize = 3;
            btnLogNewDoc.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnLogNewDoc.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnLogNewDoc.Image = Properties.Resources.NewRecord_50;
            btnLogNewDoc.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnLogNewDoc.Location = new System.Drawing.Point(121, 231);
            btnLogNewDoc.Name = "btnLogNewDoc";
            btnLogNewDoc.Size = new System.Drawing.Size(224, 65);
            btnLogNewDoc.TabIndex = 2;
            btnLogNewDoc.Text = "Log New Document";
            btnLogNewDoc.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            btnLogNewDoc.UseVisualStyleBackColor = false;
            // 
            // ttpMainMenu
            // 
            ttpMainMenu.BackColor = System.Drawing.SystemColors.ControlDark;
            // 
            // btnEditLog
            // 
            btnEditLog.BackColor = System.Drawing.SystemColors.ActiveCaption;
            btnEditLog.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            btnEditLog.FlatAppearance.BorderSize = 3;
            btnEditLog.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnEditLog.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnEditLog.Image = Properties.Resources.EditRecord_50;
            btnEditLog.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnEditLog.Location = new System.Drawing.Point(386, 231);
            btnEditLog.Name = "btnEditLog";
            btnEditLog.Size = new System.Drawing.Size(224, 65);
            btnEditLog.TabIndex = 3;
            btnEditLog.Text = "Edit Log";
            btnEditLog.UseVisualStyleBackColor = false;
            // 
            // btnViewLog
            // 
            btnViewLog.BackColor = System.Drawing.SystemColors.ActiveCaption;
            btnViewLog.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            btnViewLog.FlatAppearance.BorderSize = 3;
            btnViewLog.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnViewLog.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnViewLog.Image = Properties.Resources.ViewLog_50;
            btnViewLog.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnViewLog.Location = new System.Drawing.Point(641, 231);
            btnViewLog.Name = "btnViewLog";
            btnViewLog.Size = new System.Drawing.Size(224, 65);
            btnViewLog.TabIndex = 4;
            btnViewLog.Text = "View Log";
            btnViewLog.UseVisualStyleBackColor = false;
            // 
            // btnPrintCoverPage
            // 
            btnPrintCoverPage.BackColor = System.Drawing.Color.DarkOrange;
            btnPrintCoverPage.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            btnPrintCoverPage.FlatAppearance.BorderSize = 3;
            btnPrintCoverPage.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnPrintCoverPage.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnPrintCoverPage.Image = Properties.Resources.PrintCoverPage_50;
            btnPrintCoverPage.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnPrintCoverPage.Location = new System.Drawing.Point(121, 342);
            btnPrintCoverPage.Name = "btnPrintCoverPage";
            btnPrintCoverPage.Size = new System.Drawing.Size(224, 65);
            btnPrintCoverPage.TabIndex = 5;
            btnPrintCoverPage.Text = "    Print Cover Page";
            btnPrintCoverPage.UseVisualStyleBackColor = false;
            // 
            // btnPrintDocList
            // 
            btnPrintDocList.BackColor = System.Drawing.Color.DarkOrange;
            btnPrintDocList.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            btnPrintDocList.FlatAppearance.BorderSize = 3;
            btnPrintDocList.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnPrintDocList.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnPrintDocList.Image = Properties.Resources.PrintList_50;
            btnPrintDocList.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnPrintDocList.Location = new System.Drawing.Point(386, 342);
            btnPrintDocList.Name = "btnPrintDocList";
            btnPrintDocList.Size = new System.Drawing.Size(224, 65);
            btnPrintDocList.TabIndex = 6;
            btnPrintDocList.Text = "Print Doc. List";
            btnPrintDocList.UseVisualStyleBackColor = false;
            // 
            // btnPrintFolderLabels
            // 
            btnPrintFolderLabels.BackColor = System.Drawing.Color.DarkOrange;
            btnPrintFolderLabels.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            btnPrintFolderLabels.FlatAppearance.BorderSize = 3;
            btnPrintFolderLabels.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnPrintFolderLabels.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnPrintFolderLabels.Image = Properties.Resources.PrintLabel_50;
            btnPrintFolderLabels.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnPrintFolderLabels.Location = new System.Drawing.Point(641, 342);
            btnPrintFolderLabels.Name = "btnPrintFolderLabels";
            btnPrintFolderLabels.Size = new System.Drawing.Size(224, 65);
            btnPrintFolderLabels.TabIndex = 7;
            btnPrintFolderLabels.Text = "       Print Folders Labels";
            btnPrintFolderLabels.UseVisualStyleBackColor = false;
            // 
            // btnSearchDocuments
            // 
            btnSearchDocuments.BackColor = System.Drawing.SystemColors.ControlLight;
            btnSearchDocuments.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            btnSearchDocuments.FlatAppearance.BorderSize = 3;
            btnSearchDocuments.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnSearchDocuments.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnSearchDocuments.Image = Properties.Resources.SearchDocument_50;
            btnSearchDocuments.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnSearchDocuments.Location = new System.Drawing.Point(121, 452);
            btnSearchDocuments.Name = "btnSearchDocuments";
            btnSearchDocuments.Size = new System.Drawing.Size(224, 65);
            btnSearchDocuments.TabIndex = 8;
            btnSearchDocuments.Text = "Search Document";
            btnSearchDocuments.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            btnSearchDocuments.UseVisualStyleBackColor = false;
            // 
            // btnCertfyCopy
            // 
            btnCertfyCopy.BackColor = System.Drawing.SystemColors.ControlLight;
            btnCertfyCopy.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            btnCertfyCopy.FlatAppearance.BorderSize = 3;
            btnCertfyCopy.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnCertfyCopy.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnCertfyCopy.Image = Properties.Resources.Certified_50;
            btnCertfyCopy.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnCertfyCopy.Location = new System.Drawing.Point(386, 452);
            btnCertfyCopy.Name = "btnCertfyCopy";
            btnCertfyCopy.Size = new System.Drawing.Size(224, 65);
            btnCertfyCopy.TabIndex = 9;
            btnCertfyCopy.Text = "Certify Doc. Stamp";
            btnCertfyCopy.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            btnCertfyCopy.UseVisualStyleBackColor = false;
            // 
            // btnTaxDocuments
            // 
            btnTaxDocuments.BackColor = System.Drawing.SystemColors.ControlLight;
            btnTaxDocuments.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            btnTaxDocuments.FlatAppearance.BorderSize = 3;
            btnTaxDocuments.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnTaxDocuments.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnTaxDocuments.Image = Properties.Resources.TaxStamp_50;
            btnTaxDocuments.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnTaxDocuments.Location = new System.Drawing.Point(641, 452);
            btnTaxDocuments.Name = "btnTaxDocuments";
            btnTaxDocuments.Size = new System.Drawing.Size(224, 65);
            btnTaxDocuments.TabIndex = 10;
            btnTaxDocuments.Text = "    Tax Doc. Stamp";
            btnTaxDocuments.UseVisualStyleBackColor = false;
            // 
            // btnImportUtility
            // 
            btnImportUtility.BackColor = System.Drawing.Color.MediumSeaGreen;
            btnImportUtility.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            btnImportUtility.FlatAppearance.BorderSize = 3;
            btnImportUtility.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnImportUtility.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnImportUtility.Image = Properties.Resources.ImportData_50;
            btnImportUtility.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnImportUtility.Location = new System.Drawing.Point(121, 562);
            btnImportUtility.Name = "btnImportUtility";
            btnImportUtility.Size = new System.Drawing.Size(224, 65);
            btnImportUtility.TabIndex = 11;
            btnImportUtility.Text = "Import Utility";
            btnImportUtility.UseVisualStyleBackColor = false;
            // 
            // pbxCusomLogo
            // 
            pbxCusomLogo.Image = Properties.Resources.PoliziaStradale1;
            pbxCusomLogo.InitialImage = Properties.Resources.PoliziaStradale1;
            pbxCusomLogo.Location = new System.Drawing.Point(1161, 138);
            pbxCusomLogo.Name = "pbxCusomLogo";
            pbxCusomLogo.Size = new System.Drawing.Size(392, 489);
            pbxCusomLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            pbxCusomLogo.TabIndex = 11;
            pbxCusomLogo.TabStop = false;
            // 
            // btnLogOut
            // 
            btnLogOut.BackColor = System.Drawing.Color.Red;
            btnLogOut.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            btnLogOut.FlatAppearance.BorderSize = 3;
            btnLogOut.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnLogOut.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnLogOut.Image = Properties.Resources.Cancel_50;
            btnLogOut.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnLogOut.Location = new System.Drawing.Point(386, 883);
            btnLogOut.Name = "btnLogOut";
            btnLogOut.Size = new System.Drawing.Size(224, 65);
            btnLogOut.TabIndex = 12;
            btnLogOut.Text = "Log Out";
            btnLogOut.UseVisualStyleBackColor = false;
            // 
            // btnMasterData
            // 
            btnMasterData.BackColor = System.Drawing.Color.MediumSeaGreen;
            btnMasterData.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            btnMasterData.FlatAppearance.BorderSize = 3;
            btnMasterData.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnMasterData.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnMasterData.Image = Properties.Resources.DocumentList50;
            btnMasterData.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnMasterData.Location = new System.Drawing.Point(641, 562);
            btnMasterData.Name = "btnMasterData";
            btnMasterData.Size = new System.Drawing.Size(224, 65);
            btnMasterData.TabIndex = 13;
            btnMasterData.Text = "Master Data";
            btnMasterData.UseVisualStyleBackColor = false;
            // 
            // lblNameIstitution
            // 
            lblNameIstitution.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblNameIstitution.AutoSize = true;
            lblNameIstitution.Font = new System.Drawing.Font("Segoe UI", 36F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            lblNameIstitution.ForeColor = System.Drawing.Color.Blue;
            lblNameIstitution.Location = new System.Drawing.Point(1007, 640);
            lblNameIstitution.Name = "lblNameIstitution";
            lblNameIstitution.Size = new System.Drawing.Size(700, 81);
            lblNameIstitution.TabIndex = 14;
            lblNameIstitution.Text = "Northfield Records Office";
            lblNameIstitution.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnCustomSetting
            // 
            btnCustomSetting.BackColor = System.Drawing.Color.MediumSeaGreen;
            btnCustomSetting.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            btnCustomSetting.FlatAppearance.BorderSize = 3;
            btnCustomSetting.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnCustomSetting.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnCustomSetting.Image = Properties.Resources.Setting_50;
            btnCustomSetting.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnCustomSetting.Location = new System.Drawing.Point(386, 562);
            btnCustomSetting.Name = "btnCustomSetting";
            btnCustomSetting.Size = new System.Drawing.Size(224, 65);
            btnCustomSetting.TabIndex = 16;
            btnCustomSetting.Text = "      Custom Settings";
            btnCustomSetting.UseVisualStyleBackColor = false;
            // 
            // btnNotary
            // 
            btnNotary.BackColor = System.Drawing.Color.Blue;
            btnNotary.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            btnNotary.FlatAppearance.BorderSize = 3;
            btnNotary.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnNotary.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnNotary.ForeColor = System.Drawing.Color.White;
            btnNotary.Image = Properties.Resources.Notary_50;
            btnNotary.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnNotary.Location = new System.Drawing.Point(121, 670);
            btnNotary.Name = "btnNotary";
            btnNotary.Size = new System.Drawing.Size(224, 65);
            btnNotary.TabIndex = 17;
            btnNotary.Text = "     Notary Public";
            btnNotary.UseVisualStyleBackColor = false;
            // 
            // btnCorporateSeal
            // 
            btnCorporateSeal.BackColor = System.Drawing.Color.Blue;
            btnCorporateSeal.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            btnCorporateSeal.FlatAppearance.BorderSize = 3;
            btnCorporateSeal.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnCorporateSeal.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnCorporateSeal.ForeColor = System.Drawing.Color.White;
            btnCorporateSeal.Image = Properties.Resources.CorporateSea_50;
            btnCorporateSeal.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnCorporateSeal.Location = new System.Drawing.Point(386, 670);
            btnCorporateSeal.Name = "btnCorporateSeal";
            btnCorporateSeal.Size = new System.Drawing.Size(224, 65);
            btnCorporateSeal.TabIndex = 18;
            btnCorporateSeal.Text = "   Corporate Seal";
            btnCorporateSeal.UseVisualStyleBackColor = false;
            // 
            // btnArchiveLabel
            // 
            btnArchiveLabel.BackColor = System.Drawing.Color.Blue;
            btnArchiveLabel.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            btnArchiveLabel.FlatAppearance.BorderSize = 3;
            btnArchiveLabel.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnArchiveLabel.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnArchiveLabel.ForeColor = System.Drawing.Color.White;
            btnArchiveLabel.Image = Properties.Resources.Archive_50;
            btnArchiveLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnArchiveLabel.Location = new System.Drawing.Point(641, 670);
            btnArchiveLabel.Name = "btnArchiveLabel";
            btnArchiveLabel.Size = new System.Drawing.Size(224, 65);
            btnArchiveLabel.TabIndex = 19;
            btnArchiveLabel.Text = "    Archive Label";
            btnArchiveLabel.UseVisualStyleBackColor = false;
            // 
            // btnFileCirculation
            // 
            btnFileCirculation.BackColor = System.Drawing.Color.Lime;
            btnFileCirculation.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            btnFileCirculation.FlatAppearance.BorderSize = 3;
            btnFileCirculation.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnFileCirculation.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnFileCirculation.Image = Properties.Resources.FileCirculation_50;
            btnFileCirculation.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnFileCirculation.Location = new System.Drawing.Point(121, 776);
            btnFileCirculation.Name = "btnFileCirculation";
            btnFileCirculation.Size = new System.Drawing.Size(224, 65);
            btnFileCirculation.TabIndex = 21;
            btnFileCirculation.Text = "     Circulate Files";
            btnFileCirculation.UseVisualStyleBackColor = false;
            // 
            // btnEmployees
            // 
            btnEmployees.BackColor = System.Drawing.Color.Lime;
            btnEmployees.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            btnEmployees.FlatAppearance.BorderSize = 3;
            btnEmployees.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnEmployees.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnEmployees.Image = Properties.Resources.Emploe_50y;
            btnEmployees.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnEmployees.Location = new System.Drawing.Point(386, 776);
            btnEmployees.Name = "btnEmployees";
            btnEmployees.Size = new System.Drawing.Size(224, 65);
            btnEmployees.TabIndex = 22;
            btnEmployees.Text = "Employees";
            btnEmployees.UseVisualStyleBackColor = false;
            // 
            // btnUsers
            // 
            btnUsers.BackColor = System.Drawing.Color.Lime;
            btnUsers.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            btnUsers.FlatAppearance.BorderSize = 3;
            btnUsers.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnUsers.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnUsers.Image = Properties.Resources.Users_50;
            btnUsers.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnUsers.Location = new System.Drawing.Point(641, 776);
            btnUsers.Name = "btnUsers";
            btnUsers.Size = new System.Drawing.Size(224, 65);
            btnUsers.TabIndex = 23;
            btnUsers.Text = "  Users";
            btnUsers.UseVisualStyleBackColor = false;
            // 
            // btnLicenseGenerator
            // 
            btnLicenseGenerator.BackColor = System.Drawing.Color.FromArgb(255, 128, 128);
            btnLicenseGenerator.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            btnLicenseGenerator.FlatAppearance.BorderSize = 3;
            btnLicenseGenerator.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnLicenseGenerator.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnLicenseGenerator.Image = Properties.Resources.License_50;
            btnLicenseGenerator.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnLicenseGenerator.Location = new System.Drawing.Point(121, 883);
            btnLicenseGenerator.Name = "btnLicenseGenerator";
            btnLicenseGenerator.Size = new System.Drawing.Size(224, 65);
            btnLicenseGenerator.TabIndex = 24;
            btnLicenseGenerator.Text = "License Gen.";
            btnLicenseGenerator.UseVisualStyleBackColor = false;
            // 
            // btnDueList
            // 
            btnDueList.BackColor = System.Drawing.Color.FromArgb(255, 128, 128);
            btnDueList.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            btnDueList.FlatAppearance.BorderSize = 3;
            btnDueList.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            btnDueList.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnDueList.Image = Properties.Resources.upcomingRvents_50;
            btnDueList.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnDueList.Location = new System.Drawing.Point(641, 883);
            btnDueList.Name = "btnDueList";
            btnDueList.Size = new System.Drawing.Size(224, 65);
            btnDueList.TabIndex = 25;
            btnDueList.Text = "Upcoming Actions";
            btnDueList.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            btnDueList.UseVisualStyleBackColor = false;
            // 
            // btnAbout
            // 
            btnAbout.ForeColor = System.Drawing.Color.Yellow;
            btnAbout.Location = new System.Drawing.Point(1459, 48);
            btnAbout.Name = "btnAbout";
            btnAbout.Size = new System.Drawing.Size(94, 29);
            btnAbout.TabIndex = 3;
            btnAbout.Text = "About / Version";
            btnAbout.UseVisualStyleBackColor = false;
            // 
            // frmMainMenu
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.SystemColors.InactiveCaption;
            ClientSize = new System.Drawing.Size(1942, 1222);
            Controls.Add(btnDueList);
            Controls.Add(btnLicenseGenerator);
            Controls.Add(btnUsers);
            Controls.Add(btnEmployees);
            Controls.Add(btnFileCirculation);
            Controls.Add(btnArchiveLabel);
            Controls.Add(btnCorporateSeal);
            Controls.Add(btnNotary);
            Controls.Add(btnCustomSetting);
            Controls.Add(lblNameIstitution);
            Controls.Add(btnMasterData);
            Controls.Add(btnLogOut);
            Controls.Add(pnlMainMenuTitleHeader);
            Controls.Add(pbxCusomLogo);
            Controls.Add(btnImportUtility);
            Controls.Add(btnTaxDocuments);
            Controls.Add(btnCertfyCopy);
            Controls.Add(btnSearchDocuments);
            Controls.Add(btnPrintFolderLabels);
            Controls.Add(btnPrintDocList);
            Controls.Add(btnPrintCoverPage);
            Controls.Add(btnViewLog);
            Controls.Add(btnEditLog);
            Controls.Add(btnLogNewDoc);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            Name = "frmMainMenu";
            Text = "frmMainMenu";
            WindowState = System.Windows.Forms.FormWindowState.Maximized;
            pnlMainMenuTitleHeader.ResumeLayout(false);
            pnlMainMenuTitleHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)pbxCusomLogo).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private System.Windows.Forms.Panel pnlMainMenuTitleHeader;
        private System.Windows.Forms.Label lblMainMenuTitle;
        private System.Windows.Forms.TextBox txtDateTime;
        private System.Windows.Forms.Button btnLogNewDoc;
        private System.Windows.Forms.ToolTip ttpMainMenu;
        private System.Windows.Forms.Button btnCertfyCopy;
        private System.Windows.Forms.Button btnViewLog;
        private System.Windows.Forms.Button btnPrintCoverPage;
        private System.Windows.Forms.Button btnPrintDocList;
        private System.Windows.Forms.Button btnPrintFolderLabels;
        private System.Windows.Forms.Button btnSearchDocuments;
        private System.Windows.Forms.Button btnEditLog;
        private System.Windows.Forms.Button btnTaxDocuments;
        private System.Windows.Forms.Button btnImportUtility;
        private System.Windows.Forms.PictureBox pbxCusomLogo;
        private System.Windows.Forms.Button btnLogOut;
        private System.Windows.Forms.Button btnMasterData;
        private System.Windows.Forms.Label lblNameIstitution;
        private System.Windows.Forms.Button btnCustomSetting;
        private System.Windows.Forms.Button btnNotary;
        private System.Windows.Forms.Button btnCorporateSeal;
        private System.Windows.Forms.Button btnArchiveLabel;
        private System.Windows.Forms.Button btnFileCirculation;
        private System.Windows.Forms.Button btnEmployees;
        private System.Windows.Forms.Button btnUsers;
        private System.Windows.Forms.Button btnLicenseGenerator;
        private System.Windows.Forms.Button btnDueList;
        private System.Windows.Forms.Button btnAbout;
    }
}
