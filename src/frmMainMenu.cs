/*
 * Runs the main menu window: the constructor builds the designer layout, then connects each menu
 * button to a handler that opens another form through FormNavigationHelper.Open with a factory
 * lambda. After wiring, buttons are enabled or hidden from the CurrentUserSession permissions, and
 * stored customer settings replace the institution name, header colour and logo. A one-second
 * timer keeps the header clock current. Once the window is shown, a deferred step repaints the
 * surface and pops up the upcoming-actions list if anything is due. Choosing a row there and
 * confirming opens file circulation for that category and folder.
 */
using System.Data;

namespace TalneFen
{
    public partial class frmMainMenu : Form
    {
        /// <summary>
        /// UI-thread timer owned by this form; its Tick handler rewrites the header clock once per
        /// second.
        /// </summary>
        private readonly System.Windows.Forms.Timer dateTimeTimer = new();
        /// <summary>
        /// One repository instance serves every due-actions load, both at login and from the
        /// Upcoming Actions button.
        /// </summary>
        private readonly DocumentLogRepository documentLogRepository = new();

        public frmMainMenu()
        {
            // Must run first: every later step looks controls up by name or sets their properties,
            // and none of them exist before this call.
            InitializeComponent();
            ConfigureMainMenuSurface();
            HelpButtonHelper.AddHelpButton(this);
            ConfigureDateTimeClock();
            WireDesignerDueListButton();
            btnLogNewDoc.Click += BtnLogNewDoc_Click;
            btnEditLog.Click += BtnEditLog_Click;
            btnViewLog.Click += BtnViewLog_Click;
            btnSearchDocuments.Click += BtnSearchDocuments_Click;
            btnImportUtility.Click += BtnImportUtility_Click;
            btnLogOut.Click += BtnLogOut_Click;
            btnPrintCoverPage.Click += BtnPrintCoverPage_Click;
            btnPrintFolderLabels.Click += BtnPrintFolderLabels_Click;
            btnPrintDocList.Click += BtnPrintDocList_Click;
            btnMasterData.Click += BtnMasterData_Click;
            btnFileCirculation.Click += BtnFileCirculation_Click;
            btnEmployees.Click += BtnEmployees_Click;
            WireDesignerCustomizationButton();
            WireDesignerNotaryButton();
            WireDesignerCertifiedCopyButton();
            WireDesignerTaxDocumentButton();
            WireDesignerCorporateSealButton();
            WireDesignerArchiveLabelButton();
            WireDesignerUsersButton();
            WireDesignerLicenseGeneratorButton();
            WireDesignerAboutButton();
            // Permissions are applied after all handlers are attached, so a disabled button keeps
            // its handler but cannot raise it.
            ApplyUserPermissions();
            ApplyCustomerSettings();
            // Runs after the customer settings so the institution label is placed under whichever
            // logo ended up in the picture box.
            AlignLogoAndInstitutionTitle();
            Shown += FrmMainMenu_Shown;
            // Every activation re-asserts scrolling and background and forces a repaint.
            Activated += (_, _) => RefreshMenuSurface();
            // Recomputes the label bounds against the new client width on each resize.
            Resize += (_, _) => AlignLogoAndInstitutionTitle();
        }

        private void ConfigureMainMenuSurface()
        {
            // Scrolling is switched off and the minimum scroll area cleared so the maximized
            // borderless window never shows scrollbars.
            AutoScroll = false;
            AutoScrollMinSize = Size.Empty;
            BackColor = SystemColors.InactiveCaption;
            DoubleBuffered = true;
        }

        private void FrmMainMenu_Shown(object? sender, EventArgs e)
        {
            // BeginInvoke queues the work on the message loop, so it runs after the Shown handlers
            // return and the menu has been drawn before the modal due-actions dialog can appear.
            BeginInvoke(new Action(() =>
            {
                RefreshMenuSurface();
                ShowDueListAtLogin();
            }));
        }

        private void WireDesignerDueListButton()
        {
            var dueListButton = Controls.Find("btnDueList", true).FirstOrDefault() as Button;
            if (dueListButton == null)
                return;

            // Removing the handler before adding it keeps exactly one subscription even if this
            // method runs more than once.
            dueListButton.Click -= BtnDueList_Click;
            dueListButton.Click += BtnDueList_Click;
        }

        /// <summary>
        /// At login the popup appears only when at least one row is due; an empty result or a load
        /// failure shows nothing more.
        /// </summary>
        private void ShowDueListAtLogin()
        {
            DataTable dueActions = LoadDueActions();
            if (dueActions.Rows.Count > 0)
                ShowDueActionPopup(dueActions);
        }

        private void BtnDueList_Click(object? sender, EventArgs e)
        {
            DataTable dueActions = LoadDueActions();
            // With no rows, the user is asked whether to open the empty list anyway; any answer
            // but Yes stops here.
            if (dueActions.Rows.Count == 0 &&
                MessageBox.Show(this,
                    "There is nothing due in one month or less. Do you still want to see the list?",
                    "Upcoming Actions",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Asterisk) != DialogResult.Yes)
            {
                return;
            }

            ShowDueActionPopup(dueActions);
        }

        private DataTable LoadDueActions()
        {
            try
            {
                // The result's row count decides whether the popup is shown, in both callers.
                return documentLogRepository.GetUpcomingActionDocuments();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Could not load upcoming action requirements. " + ex.Message,
                    "Upcoming Actions", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // On failure the error is shown and an empty table returned, so callers treat it
                // like "nothing due" instead of seeing an exception.
                return new DataTable();
            }
        }

        private void ShowDueActionPopup(DataTable dueActions)
        {
            // The popup receives the user's circulation right; the using declaration disposes it
            // when this method ends.
            using var popup = new frmDueActionList(dueActions, CurrentUserSession.CanCirculateFiles);
            // Only an OK result continues; cancelling or closing the dialog leaves the menu as it
            // was.
            if (popup.ShowDialog(this) != DialogResult.OK)
                return;

            // The category code and folder number chosen in the popup are passed into the file
            // circulation form so it opens on that folder.
            FormNavigationHelper.Open(this, () =>
            {
                return new frmFileCirculation(
                    popup.SelectedCategoryCode,
                    popup.SelectedFolderNumber);
            });
        }

        private void RefreshMenuSurface()
        {
            AutoScroll = false;
            AutoScrollMinSize = Size.Empty;
            BackColor = SystemColors.InactiveCaption;
            // The header panel and its children are invalidated along with the form, and Update
            // paints them right away instead of waiting for the next idle paint.
            pnlMainMenuTitleHeader.Invalidate(true);
            Invalidate(true);
            Update();
        }

        private void AlignLogoAndInstitutionTitle()
        {
            // Guards against running after the controls were disposed, for example a late Resize
            // while the form closes.
            if (pbxCusomLogo.IsDisposed || lblNameIstitution.IsDisposed)
                return;

            // The label width is the client width minus 24, clamped to 300..700. At the designed
            // width of 1942 this gives 700.
            int titleWidth = Math.Min(700, Math.Max(300, ClientSize.Width - 24));
            // Centres the label under the logo: 1161 + 392/2 - 700/2 = 1007.
            int centeredLeft = pbxCusomLogo.Left + (pbxCusomLogo.Width / 2) - (titleWidth / 2);
            // The furthest-right start that keeps a 12-pixel right margin: 1942 - 700 - 12 = 1230,
            // so 1007 stays. At a 500-pixel client width the label is 476 wide, this limit is 12,
            // and the label moves to x = 12.
            int maximumLeft = Math.Max(12, ClientSize.Width - titleWidth - 12);

            // AutoSize is turned off so SetBounds can impose the fixed width and 90-pixel height;
            // otherwise the label would resize itself to its text.
            lblNameIstitution.AutoSize = false;
            // Top is placed 8 pixels below the logo, which by the designer layout is 138 + 489 + 8
            // = 635.
            lblNameIstitution.SetBounds(
                Math.Max(12, Math.Min(centeredLeft, maximumLeft)),
                pbxCusomLogo.Bottom + 8,
                titleWidth,
                90);
            lblNameIstitution.TextAlign = ContentAlignment.MiddleCenter;
        }

        private void ConfigureDateTimeClock()
        {
            txtDateTime.ReadOnly = true;
            txtDateTime.TabStop = false;
            dateTimeTimer.Interval = 1000;
            dateTimeTimer.Tick += DateTimeTimer_Tick;
            dateTimeTimer.Start();
            // Fills the text immediately so the clock is not blank for the first second before the
            // first tick.
            UpdateDateTimeDisplay();
        }

        private void DateTimeTimer_Tick(object? sender, EventArgs e)
        {
            UpdateDateTimeDisplay();
        }

        private void UpdateDateTimeDisplay()
        {
            // Month/day/year with 24-hour time, read from the local clock on every tick.
            txtDateTime.Text = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
        }

        private void BtnLogNewDoc_Click(object? sender, EventArgs e)
        {
            FormNavigationHelper.Open(this, () => new frmRegister(RegisterMode.EnterNewRecord));
        }

        private void BtnEditLog_Click(object? sender, EventArgs e)
        {
            FormNavigationHelper.Open(this, () => new frmDocumentLogSelector(RegisterMode.EditRecord));
        }

        private void BtnViewLog_Click(object? sender, EventArgs e)
        {
            FormNavigationHelper.Open(this, () => new frmDocumentLogSelector(RegisterMode.ViewRecord));
        }

        private void BtnSearchDocuments_Click(object? sender, EventArgs e)
        {
            // Uses the same selector and mode as View Log.
            FormNavigationHelper.Open(this, () => new frmDocumentLogSelector(RegisterMode.ViewRecord));
        }

        private void BtnImportUtility_Click(object? sender, EventArgs e)
        {
            FormNavigationHelper.Open(this, () => new frmImportUtility());
        }

        private void BtnMasterData_Click(object? sender, EventArgs e)
        {
            // Anyone allowed to open Master Data gets in, but the form itself receives the edit
            // right and decides whether changes are allowed.
            FormNavigationHelper.Open(this, () => new frmMasterData(CurrentUserSession.CanEditMasterData));
        }

        private void BtnFileCirculation_Click(object? sender, EventArgs e)
        {
            FormNavigationHelper.Open(this, () => new frmFileCirculation());
        }

        private void BtnEmployees_Click(object? sender, EventArgs e)
        {
            FormNavigationHelper.Open(this, () => new frmEmployees());
        }

        private void WireDesignerUsersButton()
        {
            if (Controls.Find("btnUsers", true).FirstOrDefault() is Button b)
            {
                b.Click -= BtnUsers_Click;
                b.Click += BtnUsers_Click;
            }
        }

        private void BtnUsers_Click(object? sender, EventArgs e)
        {
            FormNavigationHelper.Open(this, () => new frmUserManagement());
        }

        private void WireDesignerLicenseGeneratorButton()
        {
            var b = Controls.Find("btnLicenseGenerator", true).FirstOrDefault() as Button;
            if (b == null)
            {
                // When no button of that name exists, one is created in code at a fixed position
                // and brought to the front so it is not hidden behind the logo area.
                b = new Button
                {
                    BackColor = Color.Gold,
                    FlatStyle = FlatStyle.Popup,
                    Font = new Font("Segoe UI", 9.5F, FontStyle.Bold),
                    Location = new Point(897, 776),
                    Name = "btnLicenseGenerator",
                    Size = new Size(224, 65),
                    Text = "License Generator",
                    UseVisualStyleBackColor = false
                };
                Controls.Add(b);
                b.BringToFront();
            }
            b.Click -= BtnLicenseGenerator_Click;
            b.Click += BtnLicenseGenerator_Click;
        }

        private void BtnLicenseGenerator_Click(object? sender, EventArgs e)
        {
            // The generator opens only in the licensing administrator copy; any other copy shows
            // an information box and returns.
            if (!LicenseService.IsLicensingAdministratorCopy())
            {
                MessageBox.Show(this, "The License Generator is available only in the Veldelin licensing administrator copy.",
                    "License Generator", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            FormNavigationHelper.Open(this, () => new frmLicenseGenerator());
        }

        private void WireDesignerAboutButton()
        {
            var button = Controls.Find("btnAbout", true).FirstOrDefault() as Button;
            if (button == null)
                return;

            button.Click -= BtnAbout_Click;
            button.Click += BtnAbout_Click;
        }

        private void BtnAbout_Click(object? sender, EventArgs e)
        {
            FormNavigationHelper.Open(this, () => new frmAbout());
        }

        private void ApplyUserPermissions()
        {
            bool canEnterDocuments = CurrentUserSession.CanEnterDocuments;
            bool canCirculateFiles = CurrentUserSession.CanCirculateFiles;
            bool canManageUsers = CurrentUserSession.CanManageUsers;
            bool canEditMasterData = CurrentUserSession.CanEditMasterData;

            // New entries and edits both require the document-entry right.
            btnLogNewDoc.Enabled = canEnterDocuments;
            btnEditLog.Enabled = canEnterDocuments;
            btnImportUtility.Enabled = canEditMasterData;
            // Master Data also opens for users holding the Viewer or Auditor role, even without
            // edit rights.
            btnMasterData.Enabled = canEditMasterData || CurrentUserSession.HasRole("Viewer") || CurrentUserSession.HasRole("Auditor");
            btnFileCirculation.Enabled = canCirculateFiles;
            // Employees is available to anyone who can either edit master data or circulate files.
            btnEmployees.Enabled = canEditMasterData || canCirculateFiles;

            // The due list is always enabled, whatever the user's permissions.
            if (Controls.Find("btnDueList", true).FirstOrDefault() is Button dueListButton)
                dueListButton.Enabled = true;

            if (Controls.Find("btnUsers", true).FirstOrDefault() is Button b)
            {
                b.Enabled = canManageUsers;
                // Without the user-management right the Users button is hidden, not just disabled.
                b.Visible = canManageUsers;
            }

            if (Controls.Find("btnLicenseGenerator", true).FirstOrDefault() is Button generator)
            {
                // The generator button is shown and enabled only in the licensing administrator
                // copy, independent of the user's roles.
                bool visible = LicenseService.IsLicensingAdministratorCopy();
                generator.Enabled = visible;
                generator.Visible = visible;
            }
        }

        private void ApplyCustomerSettings()
        {
            try
            {
                var repository = new CustomerSettingsRepository();
                Dictionary<string, string> settings = repository.GetSettings();

                // The subtitle is updated only when a control named label1 is found; otherwise the
                // subtitle and its colour are skipped.
                var subtitle = Controls.Find("label1", true).FirstOrDefault() as Label;
                // Empty or whitespace settings are ignored, keeping the label's current text.
                if (settings.TryGetValue("CompanyName", out string? companyName) && !string.IsNullOrWhiteSpace(companyName))
                    lblNameIstitution.Text = companyName;
                if (subtitle != null && settings.TryGetValue("CompanySubtitle", out string? companySubtitle) && !string.IsNullOrWhiteSpace(companySubtitle))
                    subtitle.Text = companySubtitle;

                if (settings.TryGetValue("PrimaryColor", out string? primaryColorHex))
                {
                    // FromHtml accepts HTML colour strings; a value it cannot parse throws, and
                    // the empty catch below then also skips the logo step, leaving any earlier
                    // changes in place.
                    Color primaryColor = ColorTranslator.FromHtml(primaryColorHex);
                    pnlMainMenuTitleHeader.BackColor = primaryColor;
                    txtDateTime.BackColor = primaryColor;
                    lblNameIstitution.ForeColor = primaryColor;
                    if (subtitle != null)
                        subtitle.ForeColor = primaryColor;
                }

                // The old image is kept so it can be disposed once the picture box no longer shows
                // it.
                Image? previousImage = pbxCusomLogo.Image;
                Image? replacementLogo = CustomerSettingsRepository.LoadConfiguredLogoOrDefault();
                if (replacementLogo != null)
                {
                    pbxCusomLogo.Image = replacementLogo;
                    // The designer's InitialImage is never disposed, because it is the fallback
                    // restored when no custom logo is configured.
                    if (previousImage != null && !ReferenceEquals(previousImage, pbxCusomLogo.InitialImage))
                        previousImage.Dispose();
                }
                else if (!ReferenceEquals(pbxCusomLogo.Image, pbxCusomLogo.InitialImage))
                {
                    // No logo came back, so the box reverts to InitialImage and the custom image
                    // it was showing is disposed.
                    pbxCusomLogo.Image = pbxCusomLogo.InitialImage;
                    previousImage?.Dispose();
                }
            }
            catch
            {
            }
        }

        private void BtnCustomerSettings_Click(object? sender, EventArgs e)
        {
            FormNavigationHelper.Open(this, () =>
            {
                var form = new frmCustomization();
                // When the customization form closes, branding is reapplied and the label
                // realigned, so changes show without restarting.
                form.FormClosed += (_, _) =>
                {
                    ApplyCustomerSettings();
                    AlignLogoAndInstitutionTitle();
                };
                return form;
            });
        }

        private void WireDesignerCustomizationButton()
        {
            // The first of the three names found is wired; if none exists, the customization form
            // cannot be opened from this menu.
            var button = Controls.Find("btnCustumSettings", true).FirstOrDefault() as Button
                ?? Controls.Find("btnCustomSettings", true).FirstOrDefault() as Button
                ?? Controls.Find("btnCustomSetting", true).FirstOrDefault() as Button;
            if (button != null)
                button.Click += BtnCustomerSettings_Click;
        }

        private void WireDesignerNotaryButton()
        {
            var button = Controls.Find("btnNotary", true).FirstOrDefault() as Button
                ?? Controls.Find("btnNotaryStamp", true).FirstOrDefault() as Button;
            if (button != null)
                button.Click += BtnNotaryStamp_Click;
        }

        private void BtnNotaryStamp_Click(object? sender, EventArgs e)
        {
            FormNavigationHelper.Open(this, () => new frmNotaryStamp());
        }

        private void WireDesignerCertifiedCopyButton()
        {
            var button = Controls.Find("btnCertfyCopy", true).FirstOrDefault() as Button
                ?? Controls.Find("btnCertifiedCopy", true).FirstOrDefault() as Button;
            // The certified-copy, tax and corporate-seal buttons all open the stamp form, each
            // with its own purpose string; the notary button uses the form's parameterless
            // constructor.
            if (button != null)
                button.Click += (_, _) => OpenStampForm("CertifiedCopy");
        }

        private void WireDesignerTaxDocumentButton()
        {
            var button = Controls.Find("btnTaxDocuments", true).FirstOrDefault() as Button
                ?? Controls.Find("btnTaxDocument", true).FirstOrDefault() as Button;
            if (button != null)
                button.Click += (_, _) => OpenStampForm("TaxDocument");
        }

        private void WireDesignerCorporateSealButton()
        {
            var button = Controls.Find("btnCorporateSeal", true).FirstOrDefault() as Button;
            if (button != null)
                button.Click += (_, _) => OpenStampForm("CorporateSeal");
        }

        private void WireDesignerArchiveLabelButton()
        {
            var button = Controls.Find("btnArchiveLabel", true).FirstOrDefault() as Button
                ?? Controls.Find("btnPrintArchiveLabels", true).FirstOrDefault() as Button;
            if (button == null)
            {
                button = new Button
                {
                    BackColor = Color.DarkOrange,
                    FlatStyle = FlatStyle.Popup,
                    Font = new Font("Segoe UI", 9.5F, FontStyle.Bold),
                    Location = new Point(641, 415),
                    Name = "btnPrintArchiveLabels",
                    Size = new Size(224, 65),
                    Text = "Print Archive Labels",
                    UseVisualStyleBackColor = false
                };
                Controls.Add(button);
                button.BringToFront();
            }
            // Whichever button was found or created opens the archive label selector.
            button.Click += BtnPrintArchiveLabels_Click;
        }

        private void OpenStampForm(string stampPurpose)
        {
            FormNavigationHelper.Open(this, () => new frmNotaryStamp(stampPurpose));
        }

        private void BtnPrintCoverPage_Click(object? sender, EventArgs e)
        {
            // The extra true argument sets this selector apart from the plain View Log one.
            FormNavigationHelper.Open(this, () => new frmDocumentLogSelector(RegisterMode.ViewRecord, true));
        }

        private void BtnPrintFolderLabels_Click(object? sender, EventArgs e)
        {
            FormNavigationHelper.Open(this, () => new frmFolderLabelSelector());
        }

        private void BtnPrintArchiveLabels_Click(object? sender, EventArgs e)
        {
            FormNavigationHelper.Open(this, () => new frmArchiveLabelSelector());
        }

        private void BtnPrintDocList_Click(object? sender, EventArgs e)
        {
            FormNavigationHelper.Open(this, () => new frmDocumentListCriteria());
        }

        private void BtnLogOut_Click(object? sender, EventArgs e)
        {
            if (MessageBox.Show("Do you want to log out?", "Log Out",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            // The session is signed out before Application.Exit closes all open forms and ends the
            // message loop.
            CurrentUserSession.SignOut();
            Application.Exit();
        }
    }
}
