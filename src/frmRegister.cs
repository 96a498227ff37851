/*
 * Runs the register screen, where one document record is entered, edited or viewed; the mode is
 * fixed when the form is constructed. The constructor adds code-built controls beside the designer
 * ones, binds the lookup tables and applies the mode. Only then does it hook the date and page
 * handlers, so values set while loading are not taken as user edits. Saving turns the controls
 * into a record through BuildRecordFromForm, writes it through the repositories, rebinds the
 * lookups and selects the saved values again. A collection filters the categories and a category
 * filters the folders, both in memory, and loadingLookups mutes the change handlers while the
 * lists are rebound. A scan or file can be read by the analysis service, reviewed in a dialog and
 * applied to the fields, and the accepted values are audited after the next save.
 */
using System.Data;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Resources;

namespace TalneFen
{
    public partial class frmRegister : Form
    {
        /// <summary>
        /// Fixed for the life of the form; the button handlers, the read-only state and the
        /// visibility of the electronic file panel all branch on it.
        /// </summary>
        public RegisterMode CurrentMode { get; }
        private readonly MasterDataRepository masterDataRepository = new();
        private readonly DocumentLogRepository documentLogRepository = new();
        private readonly ClassificationRepository classificationRepository = new();
        private readonly DocumentAnalysisAuditRepository documentAnalysisAuditRepository = new();
        /// <summary>
        /// Suggestions the user accepted from the last applied analysis. They are held until the
        /// next successful save writes them to the audit, and dropped when the form is cleared,
        /// reloaded or analysed again.
        /// </summary>
        private readonly List<DocumentFieldSuggestion> pendingAnalysisAuditSuggestions = [];
        /// <summary>
        /// Copy of the result list passed in for View mode, walked by the Previous and Next
        /// buttons.
        /// </summary>
        private readonly List<DocumentLogRecord> searchResultRecords = [];
        /// <summary>
        /// Position of the shown record in searchResultRecords. -1 means no valid position, which
        /// disables both navigation buttons and leaves the title without a count.
        /// </summary>
        private int searchResultIndex = -1;
        /// <summary>
        /// Full folder table from the repository; each category change builds a filtered DataView
        /// over it instead of querying again.
        /// </summary>
        private DataTable folderLookup = new();
        /// <summary>
        /// Full category table. ConfigureCategoryCombo filters it by collection, and the
        /// select-by-code and select-by-id helpers search it to find a category's collection.
        /// </summary>
        private DataTable categoryLookup = new();
        /// <summary>
        /// These controls are not in the designer file; CreateClassificationControls places them,
        /// wires their events and adds them to the form.
        /// </summary>
        private readonly ComboBox cmbCollection = new();
        private readonly ComboBox cmbMediaType = new();
        private readonly Panel pnlElectronicFile = new();
        private readonly Label lblAnalysisSource = new();
        private readonly RadioButton rbUploadFile = new();
        private readonly RadioButton rbLinkFile = new();
        private readonly TextBox txtElectronicFile = new();
        private readonly Button btnBrowseElectronicFile = new();
        private readonly Button btnOpenElectronicFile = new();
        private readonly Button btnStartScanner = new();
        private readonly Button btnAnalyzeDocument = new();
        private readonly ComboBox cmbRetention = new();
        /// <summary>
        /// The three notes toolbar fields are assigned in CreateNotesToolbar, which the constructor
        /// calls before anything reads them.
        /// </summary>
        private ComboBox cmbNotesFont;
        private ComboBox cmbNotesSize;
        private Panel pnlNotesToolbar;
        /// <summary>
        /// Path of a scan kept only for reading. Only StartScanner sets it, in read-only mode.
        /// DeleteTemporaryAnalysisFile removes the file on save, clear, browse, a new scan or
        /// close.
        /// </summary>
        private string? temporaryAnalysisFilePath;
        /// <summary>
        /// True while ApplyDocumentAnalysis writes fields, so the date and pages ValueChanged
        /// handlers do not count those writes as user edits.
        /// </summary>
        private bool applyingDocumentAnalysis;
        /// <summary>
        /// Tells GetCurrentRegistrationValue whether the document date in a new record holds a real
        /// value, since the picker otherwise just shows today.
        /// </summary>
        private bool documentDateEditedByUser;
        private bool pagesEditedByUser;
        /// <summary>
        /// The record being edited or viewed. BtnSave_Click passes it to SaveDocument as the
        /// previous version and then replaces it with the saved values; MoveSearchResult swaps it
        /// for another result.
        /// </summary>
        private DocumentLogRecord? loadedRecord;
        /// <summary>
        /// Set during LoadLookupData so the change handlers and LoadFolderDocuments skip the work
        /// that rebinding would otherwise trigger.
        /// </summary>
        private bool loadingLookups;
        private readonly IDocumentAnalysisService documentAnalysisService = new DocumentAnalysisService();

        /// <summary>
        /// The parameterless constructor opens an empty new-record form.
        /// </summary>
        public frmRegister()
            : this(RegisterMode.EnterNewRecord)
        {
        }

        public frmRegister(RegisterMode mode)
            : this(mode, null)
        {
        }

        public frmRegister(RegisterMode mode, DocumentLogRecord? record)
            : this(mode, record, null, -1)
        {
        }

        /// <summary>
        /// Full constructor; the shorter ones forward here with no record, no result list and index
        /// -1.
        /// </summary>
        public frmRegister(
            RegisterMode mode,
            DocumentLogRecord? record,
            IReadOnlyList<DocumentLogRecord>? resultRecords,
            int selectedIndex)
        {
            CurrentMode = mode;
            loadedRecord = record;

            // An index outside the list is stored as -1 rather than rejected; for example, index 5
            // with three results gives -1.
            if (resultRecords is not null)
            {
                searchResultRecords.AddRange(resultRecords);
                searchResultIndex = selectedIndex >= 0 && selectedIndex < searchResultRecords.Count
                    ? selectedIndex
                    : -1;
            }

            // The designer controls must exist before the code-built controls are positioned
            // relative to them.
            InitializeComponent();

            // Deletes a read-only scan however the window is closed.
            FormClosed += (_, _) => DeleteTemporaryAnalysisFile();

            // Shifts the designer fields down 49 pixels and adds the collection, media, retention
            // and file controls. It must run before LoadLookupData binds cmbCollection and
            // cmbMediaType.
            CreateClassificationControls();

            HelpButtonHelper.AddHelpButton(this);

            btnExitRegister.Click += BtnExitRegister_Click;
            btnClearForm.Click += BtnClearForm_Click;
            // btnCancel carries the save icon in the designer, and its click runs the save
            // handler.
            btnCancel.Click += BtnSave_Click;

            ConfigureDateEntry();

            ricNotes.AcceptsTab = true;
            ricNotes.WordWrap = true;
            ricNotes.ScrollBars = RichTextBoxScrollBars.Vertical;
            // Built after the notes box settings, so the toolbar sits at the box's original top
            // and the box is pushed down beneath it.
            CreateNotesToolbar();

            cmbCat.SelectedIndexChanged += CmbCategory_SelectedIndexChanged;
            cmbFolderNr.SelectedIndexChanged += CmbFolderNr_SelectedIndexChanged;
            cmbDocumentType.SelectedIndexChanged += CmbDocumentType_SelectedIndexChanged;
            cmbDocumentType.Leave += CmbDocumentType_Leave;
            cmbCollection.SelectedIndexChanged += CmbCollection_SelectedIndexChanged;
            cmbMediaType.SelectedIndexChanged += (_, _) => UpdateElectronicFileVisibility();

            // Each lookup combo draws 'code - name' in its list and only the code in its edit box.
            ConfigureLookupComboDrawing(cmbCat, "CategoryCode", "CategoryName");
            ConfigureLookupComboDrawing(cmbFolderNr, "FolderNumber", "FolderName");
            ConfigureLookupComboDrawing(cmbDocumentType, "DocumentTypeCode", "DocumentTypeName");
            // Set after ConfigureLookupComboDrawing, which forces DropDownList, so a new document
            // type code can still be typed.
            cmbDocumentType.DropDownStyle = ComboBoxStyle.DropDown;

            // ConfigureDocumentGrid replaces the designer's Fill column sizing with fixed widths
            // and hooks the cell formatting and row highlighting.
            ConfigureDocumentGrid(dgvDocuments);
            // Lookups are bound before the mode is applied, because loading a record selects items
            // by code from these lists.
            LoadLookupData();
            ApplyRegisterMode();
            // Runs after ApplyRegisterMode so its 'View Record N of M' title replaces the plain
            // View Record title.
            ConfigureSearchResultNavigation();

            // Hooked last, after the initial clear or load has set the pickers, so those
            // assignments do not mark the date or pages as edited.
            dtpDocumentDate.ValueChanged += (_, _) =>
            {
                if (!applyingDocumentAnalysis)
                    documentDateEditedByUser = true;
            };

            nudPages.ValueChanged += (_, _) =>
            {
                if (!applyingDocumentAnalysis)
                    pagesEditedByUser = true;
            };
        }

        /// <summary>
        /// The action due picker gets different helper flags from the document and recorded date
        /// pickers; only it is later blanked when unchecked.
        /// </summary>
        private void ConfigureDateEntry()
        {
            DatePickerTypingHelper.Configure(dtpDocumentDate, false, false);
            DatePickerTypingHelper.Configure(dtpDocumentRecordDate, false, false);
            DatePickerTypingHelper.Configure(dtpDateActionDue, true, true);
        }

        /// <summary>
        /// Sets the title and fills the fields for the chosen mode. Only Edit and View load
        /// loadedRecord; New clears the form and leaves the designer's editable state.
        /// </summary>
        private void ApplyRegisterMode()
        {
            if (CurrentMode == RegisterMode.EnterNewRecord)
            {
                Text = "Register - Enter New Record";
                lblMainMenuTitle.Text = "Enter New Record";
                ClearRecordEntryFields();
                return;
            }

            if (CurrentMode == RegisterMode.EditRecord)
            {
                Text = "Register - Edit Record";
                lblMainMenuTitle.Text = "Edit Record";
                LoadRecordIntoForm();
                SetRecordEntryReadOnly(false);
                return;
            }

            if (CurrentMode == RegisterMode.ViewRecord)
            {
                Text = "Register - View Record";
                lblMainMenuTitle.Text = "View Record";
                LoadRecordIntoForm();
                SetRecordEntryReadOnly(true);
            }
        }

        /// <summary>
        /// Saves the form as a new record or over loadedRecord, then rebinds the lookups, selects
        /// the saved values again and refreshes the folder grid. Validation failures from
        /// BuildRecordFromForm arrive as exceptions and end in the error box below, so nothing is
        /// saved.
        /// </summary>
        private void BtnSave_Click(object? sender, EventArgs e)
        {
            // View mode never saves, even if the button were enabled.
            if (CurrentMode == RegisterMode.ViewRecord)
                return;

            try
            {
                // The typed name goes to the type lookup; the code itself comes from the
                // normalised combo text.
                string typedDocumentType = txtDocumentType.Text.Trim();
                // A code cannot be saved without a name. This is checked before the record is
                // built, because building it copies or renames an electronic file.
                if (!string.IsNullOrWhiteSpace(NormalizeDocumentTypeCode(cmbDocumentType.Text)) && string.IsNullOrWhiteSpace(typedDocumentType))
                {
                    MessageBox.Show(
                        "Enter the document type name before saving a new document type.",
                        "Save Document",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);

                    return;
                }

                // Throws InvalidOperationException with a message for the user for each missing
                // value; the catch below shows it.
                DocumentLogRecord record = BuildRecordFromForm();
                // Any non-blank code, whether listed or typed, is sent to SaveDocumentType
                // together with the name box text.
                if (!string.IsNullOrWhiteSpace(record.DocumentTypeCode))
                {
                    documentLogRepository.SaveDocumentType(record.DocumentTypeCode, typedDocumentType);
                }

                // In Edit mode the previous version is passed so the repository can find the
                // stored row; a new record passes null.
                documentLogRepository.SaveDocument(record, CurrentMode == RegisterMode.EditRecord ? loadedRecord : null);
                // The saved values become the loaded record, so a second save finds the row by its new key.
                if (CurrentMode == RegisterMode.EditRecord)
                    loadedRecord = record;
                // A read-only scan has served its purpose once the record is written.
                DeleteTemporaryAnalysisFile();
                // Uses the record's ID so the accepted analysis values are tied to the saved
                // registration.
                SavePendingAnalysisAudit(record.RecordID);
                RefreshDocumentFromLookup();
                // Rebinding resets every lookup selection to none, so the saved codes are selected
                // again below.
                LoadLookupData();

                // The collection is chosen first so the category list is filtered to one that
                // contains the saved code.
                SelectCollectionAndCategory(record.CategoryCode);
                SelectComboItemByColumn(cmbFolderNr, "FolderNumber", record.FolderNumber);
                SelectComboItemByColumn(cmbDocumentType, "DocumentTypeCode", record.DocumentTypeCode);
                SelectComboItemByColumn(cmbMediaType, "MediaTypeCode", record.MediaTypeCode);
                // The rebound lookups lose the rest of an edited record, so the saved record is loaded back.
                if (CurrentMode == RegisterMode.EditRecord)
                    LoadRecordIntoForm();

                // Refreshes the grid so the folder list shows the new or changed entry.
                LoadFolderDocuments();

                // Paper records offer a cover page; electronic ones report where the file was
                // stored.
                if (!record.IsElectronicMedia)
                {
                    DialogResult printCover = MessageBox.Show(
                        "Document saved. Print the cover page now?",
                        "Cover Page",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question);

                    if (printCover == DialogResult.Yes)
                    {
                        // A preview is opened first to prevent an unexpected immediate print dialog.
                        CoverSheetPrinter.ShowPreview(
                            this,
                            CreateCoverSheetData(record, txtFolderName.Text, txtDocumentType.Text));
                    }
                }
                else
                {
                    MessageBox.Show(
                        this,
                        $"Electronic document saved here:{Environment.NewLine}{record.StoredFilePath}",
                        "Register",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                }

                // The form is cleared only for new entries; clearing reserves the next ID. An edited
                // record stays on screen.
                if (CurrentMode == RegisterMode.EnterNewRecord)
                {
                    ClearRecordEntryFields();
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether validation or database, ends here. The fields are cleared
                // only after a successful save, so they keep their values for correction.
                MessageBox.Show(
                    "Could not save the document. " + ex.Message,
                    "Save Document",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        private void BtnExitRegister_Click(object? sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// New mode empties the form, Edit mode discards changes by reloading loadedRecord, and
        /// View mode does nothing.
        /// </summary>
        private void BtnClearForm_Click(object? sender, EventArgs e)
        {
            if (CurrentMode == RegisterMode.EnterNewRecord)
            {
                ClearRecordEntryFields();
                return;
            }

            if (CurrentMode == RegisterMode.EditRecord)
                LoadRecordIntoForm();
        }

        /// <summary>
        /// Resets every field for a fresh entry and ends by filling the register ID with the next
        /// record ID from the repository. The edit flags are reset last, after the pickers and
        /// pages are assigned, because the ValueChanged handlers set them during those assignments.
        /// </summary>
        private void ClearRecordEntryFields()
        {
            // A read-only scan from the previous entry is deleted and its path removed from the
            // file box.
            DeleteTemporaryAnalysisFile();
            pendingAnalysisAuditSuggestions.Clear();
            // Mono moves a bound combo's first -1 onto its first item, so each is cleared twice.
            cmbCat.SelectedIndex = cmbCat.SelectedIndex = -1;
            cmbFolderNr.SelectedIndex = cmbFolderNr.SelectedIndex = -1;
            cmbDocumentType.SelectedIndex = cmbDocumentType.SelectedIndex = -1;
            // The collection goes back to the first entry; when the index changes, its handler
            // filters the categories again.
            if (cmbCollection.Items.Count > 0) cmbCollection.SelectedIndex = 0;
            SelectComboItemByColumn(cmbMediaType, "MediaTypeCode", "PAPER");
            rbUploadFile.Checked = true;
            txtElectronicFile.Clear();
            // With paper selected this hides the link choices, shows the folder fields again and
            // disables Open and Read for the emptied path.
            UpdateElectronicFileVisibility();
            // Index 0 is 'Not set', which BuildRecordFromForm refuses, so a retention must be
            // picked for each entry.
            cmbRetention.SelectedIndex = 0;
            txtCategoryName.Clear();
            txtFolderName.Clear();
            txtDocumentType.Clear();
            txtSubject.Clear();
            txtAction.Clear();
            ricNotes.Clear();
            txtRegisterID.Clear();

            // Both the index and the text are reset, because the origin combo accepts typed text
            // that is not in the list.
            txtDocumentFrom.SelectedIndex = -1;
            txtDocumentFrom.Text = string.Empty;

            dgvDocuments.DataSource = null;

            dtpDocumentDate.Value = DateTime.Today;
            dtpDocumentDate.Checked = true;

            dtpDocumentRecordDate.Value = DateTime.Today;
            dtpDocumentRecordDate.Checked = true;

            dtpDateActionDue.Value = DateTime.Today;
            // The due date is optional: unchecked means no action date is saved.
            dtpDateActionDue.Checked = false;
            DatePickerTypingHelper.ApplyBlankFormat(dtpDateActionDue, blankWhenUnchecked: true);

            // Zero pages shows as blank and is rejected at save, which forces a real count.
            nudPages.Minimum = 0;
            nudPages.Value = 0;
            nudPages.Text = string.Empty;
            txtRegisterID.Text = documentLogRepository.GetNextRecordID().ToString();
            documentDateEditedByUser = false;
            pagesEditedByUser = false;
            cmbCat.Focus();
        }

        /// <summary>
        /// Fills the fields from loadedRecord; with no record it only clears the pending
        /// suggestions. Lookups are selected by code, so a code missing from the bound list falls
        /// back to the combo text through SelectComboItemByColumn.
        /// </summary>
        private void LoadRecordIntoForm()
        {
            pendingAnalysisAuditSuggestions.Clear();
            if (loadedRecord is null)
                return;

            txtRegisterID.Text = loadedRecord.RecordID.ToString();
            // Selects the owning collection first so the category list contains the record's code.
            SelectCollectionAndCategory(loadedRecord.CategoryCode);
            SelectComboItemByColumn(cmbFolderNr, "FolderNumber", loadedRecord.FolderNumber);
            SelectComboItemByColumn(cmbDocumentType, "DocumentTypeCode", loadedRecord.DocumentTypeCode);
            txtDocumentFrom.Text = loadedRecord.OriginatingEntity;
            SelectComboItemByColumn(cmbMediaType, "MediaTypeCode", loadedRecord.MediaTypeCode);
            // Both radio buttons are set from the stored mode; a mode that is neither leaves both
            // unchecked.
            rbUploadFile.Checked = loadedRecord.FileStorageMode.Equals("Managed", StringComparison.OrdinalIgnoreCase);
            rbLinkFile.Checked = loadedRecord.FileStorageMode.Equals("Linked", StringComparison.OrdinalIgnoreCase);
            txtElectronicFile.Text = loadedRecord.StoredFilePath;
            UpdateElectronicFileVisibility();
            txtSubject.Text = loadedRecord.Subject;
            txtAction.Text = loadedRecord.Action;
            // Maps the record to the retention list: Lifetime is index 101, and 1 to 100 years use
            // the index of the same number. For example, 10 years selects '10 years', while 0 or
            // 150 selects 'Not set'.
            cmbRetention.SelectedIndex = loadedRecord.RetainPermanently
                ? 101
                : (loadedRecord.RetentionYears is >= 1 and <= 100 ? loadedRecord.RetentionYears.Value : 0);
            // Notes may be stored as RTF or plain text; SetRichTextBoxContent handles both.
            SetRichTextBoxContent(ricNotes, loadedRecord.Notes);
            dtpDocumentDate.Value = loadedRecord.DocumentDate;
            // In Edit mode the date pickers start unchecked; GetSavedDate then keeps the stored
            // date unless the user ticks the box and picks a new one.
            dtpDocumentDate.Checked = CurrentMode != RegisterMode.EditRecord;
            dtpDocumentRecordDate.Value = loadedRecord.RecordedDate;
            dtpDocumentRecordDate.Checked = CurrentMode != RegisterMode.EditRecord;
            // A missing due date shows today but stays unchecked, so nothing is saved for it.
            dtpDateActionDue.Value = loadedRecord.ActionRequiredDate ?? DateTime.Today;
            dtpDateActionDue.Checked = loadedRecord.ActionRequiredDate.HasValue;
            DatePickerTypingHelper.ApplyBlankFormat(dtpDateActionDue, blankWhenUnchecked: true);
            nudPages.Minimum = 0;
            // Maximum is raised first, because NumericUpDown rejects a Value above Maximum with an
            // exception.
            nudPages.Maximum = Math.Max(nudPages.Maximum, loadedRecord.Pages ?? 0);
            nudPages.Value = loadedRecord.Pages ?? 0;
            // The grid shows the folder of the loaded record.
            LoadFolderDocuments();
        }

        /// <summary>
        /// Adds Previous and Next buttons only in View mode with more than one result; otherwise
        /// the strip is left as designed.
        /// </summary>
        private void ConfigureSearchResultNavigation()
        {
            if (CurrentMode != RegisterMode.ViewRecord || searchResultRecords.Count <= 1)
                return;

            Button btnPreviousSearchResult = new()
            {
                Name = "btnPreviousSearchResult",
                Text = "Previous",
                Location = new Point(20, 16),
                Size = new Size(95, 36)
            };
            btnPreviousSearchResult.Click += (_, _) => MoveSearchResult(-1);

            Button btnNextSearchResult = new()
            {
                Name = "btnNextSearchResult",
                Text = "Next",
                Location = new Point(125, 16),
                Size = new Size(95, 36)
            };
            btnNextSearchResult.Click += (_, _) => MoveSearchResult(1);

            pnlIconStrip.Controls.Add(btnPreviousSearchResult);
            pnlIconStrip.Controls.Add(btnNextSearchResult);
            UpdateSearchResultNavigation();
        }

        /// <summary>
        /// Moves through the results by offset. A step past either end is ignored: index 0 with
        /// offset -1 gives -1 and returns. The new record is loaded read-only, and the buttons and
        /// title are updated.
        /// </summary>
        private void MoveSearchResult(int offset)
        {
            int newIndex = searchResultIndex + offset;
            if (newIndex < 0 || newIndex >= searchResultRecords.Count)
                return;

            searchResultIndex = newIndex;
            loadedRecord = searchResultRecords[searchResultIndex];
            LoadRecordIntoForm();
            SetRecordEntryReadOnly(true);
            UpdateSearchResultNavigation();
        }

        /// <summary>
        /// Finds the buttons by name in the strip, so it is harmless when
        /// ConfigureSearchResultNavigation did not create them. Previous needs an index above 0;
        /// Next needs a valid index below the last, so position 2 of 3 enables both.
        /// </summary>
        private void UpdateSearchResultNavigation()
        {
            if (CurrentMode == RegisterMode.ViewRecord &&
                searchResultRecords.Count > 1 &&
                searchResultIndex >= 0)
            {
                lblMainMenuTitle.Text =
                    $"View Record {searchResultIndex + 1} of {searchResultRecords.Count}";
            }

            Control[] previous = pnlIconStrip.Controls.Find("btnPreviousSearchResult", true);
            if (previous.FirstOrDefault() is Button btnPrevious)
                btnPrevious.Enabled = searchResultIndex > 0;

            Control[] next = pnlIconStrip.Controls.Find("btnNextSearchResult", true);
            if (next.FirstOrDefault() is Button btnNext)
                btnNext.Enabled = searchResultIndex >= 0 && searchResultIndex < searchResultRecords.Count - 1;
        }

        /// <summary>
        /// The register ID and file path boxes stay read-only in every mode; the ID comes from the
        /// repository and the path only from Browse or the scanner.
        /// </summary>
        private void SetRecordEntryReadOnly(bool readOnly)
        {
            txtRegisterID.ReadOnly = true;
            txtCategoryName.ReadOnly = readOnly;
            txtFolderName.ReadOnly = readOnly;
            txtDocumentType.ReadOnly = readOnly;
            txtSubject.ReadOnly = readOnly;
            txtAction.ReadOnly = readOnly;
            ricNotes.ReadOnly = readOnly;

            cmbCat.Enabled = !readOnly;
            cmbFolderNr.Enabled = !readOnly;
            cmbDocumentType.Enabled = !readOnly;
            txtDocumentFrom.Enabled = !readOnly;
            dtpDocumentDate.Enabled = !readOnly;
            dtpDocumentRecordDate.Enabled = !readOnly;
            dtpDateActionDue.Enabled = !readOnly;
            nudPages.Enabled = !readOnly;
            cmbCollection.Enabled = !readOnly;
            cmbMediaType.Enabled = !readOnly;
            cmbRetention.Enabled = !readOnly;
            rbUploadFile.Enabled = !readOnly;
            rbLinkFile.Enabled = !readOnly;
            btnBrowseElectronicFile.Enabled = !readOnly;
            // Reading a document needs an editable form and a file that exists at this moment.
            btnAnalyzeDocument.Enabled = !readOnly && File.Exists(txtElectronicFile.Text);
            txtElectronicFile.ReadOnly = true;
            // Opening the file is allowed even when read-only, as long as a path is set.
            btnOpenElectronicFile.Enabled = !string.IsNullOrWhiteSpace(txtElectronicFile.Text);
            btnStartScanner.Enabled = !readOnly;
            btnCancel.Enabled = !readOnly;
            btnClearForm.Enabled = !readOnly;
            SetNotesToolbarEnabled(!readOnly);
        }

        /// <summary>
        /// Builds the formatting bar above the notes box. Controls are laid out left to right, with
        /// x advancing by each width plus a gap: the font combo sits at 3 and the size combo at
        /// 157.
        /// </summary>
        private void CreateNotesToolbar()
        {
            pnlNotesToolbar = new Panel
            {
                BackColor = Color.Gainsboro,
                BorderStyle = BorderStyle.FixedSingle,
                Location = new Point(ricNotes.Left, ricNotes.Top),
                Name = "pnlNotesToolbar",
                Size = new Size(760, 31),
                TabIndex = ricNotes.TabIndex
            };

            // The box moves down by the bar height plus 4 pixels and shrinks by the same amount,
            // but never below 160 pixels; a box 273 high becomes 238 and its top moves from 277 to
            // 312.
            ricNotes.Top += pnlNotesToolbar.Height + 4;
            ricNotes.Height = Math.Max(160, ricNotes.Height - pnlNotesToolbar.Height - 4);

            int x = 3;
            cmbNotesFont = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(x, 3), Size = new Size(150, 28) };
            foreach (FontFamily family in FontFamily.Families)
                cmbNotesFont.Items.Add(family.Name);
            // Starts on the notes box font; if that family is not in the list, the selection stays
            // empty.
            cmbNotesFont.SelectedItem = ricNotes.Font.FontFamily.Name;
            cmbNotesFont.SelectedIndexChanged += (_, _) => ApplyNotesFontName();
            pnlNotesToolbar.Controls.Add(cmbNotesFont);
            x += cmbNotesFont.Width + 4;

            cmbNotesSize = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(x, 3), Size = new Size(58, 28) };
            cmbNotesSize.Items.AddRange(["8", "9", "10", "11", "12", "14", "16", "18", "20", "22", "24", "28", "32", "36", "48"]);
            // Starts on 10, matching the box's 10 point font from the designer.
            cmbNotesSize.SelectedItem = "10";
            cmbNotesSize.SelectedIndexChanged += (_, _) => ApplyNotesFontSize();
            pnlNotesToolbar.Controls.Add(cmbNotesSize);
            x += cmbNotesSize.Width + 4;

            AddNotesButton("B", "Bold", x, ToggleNotesBold, FontStyle.Bold);
            x += 32;
            AddNotesButton("I", "Italic", x, ToggleNotesItalic, FontStyle.Italic);
            x += 32;
            AddNotesButton("U", "Underline", x, ToggleNotesUnderline, FontStyle.Underline);
            x += 32;
            AddNotesButton("S", "Strikeout", x, ToggleNotesStrikeout, FontStyle.Strikeout);
            x += 36;
            AddNotesButton("A", "Text color", x, SetNotesTextColor);
            x += 32;
            AddNotesButton("HL", "Highlight", x, SetNotesHighlightColor);
            x += 38;
            AddNotesButton("*", "Bullets", x, ToggleNotesBullet);
            x += 32;
            AddNotesButton("<", "Outdent", x, OutdentNotes);
            x += 32;
            AddNotesButton(">", "Indent", x, IndentNotes);
            x += 36;
            AddNotesButton("L", "Align left", x, () => ricNotes.SelectionAlignment = HorizontalAlignment.Left);
            x += 32;
            AddNotesButton("C", "Center", x, () => ricNotes.SelectionAlignment = HorizontalAlignment.Center);
            x += 32;
            AddNotesButton("R", "Align right", x, () => ricNotes.SelectionAlignment = HorizontalAlignment.Right);
            x += 36;
            AddNotesButton("Clear", "Clear formatting", x, ClearNotesFormatting, width: 54);

            // The bar is a child of the form, not of the notes box, and is brought to the front so
            // it draws above neighbouring controls.
            Controls.Add(pnlNotesToolbar);
            pnlNotesToolbar.BringToFront();
        }

        /// <summary>
        /// Creates one toolbar button at x. Style buttons show their letter in that style, and the
        /// others use bold 8 point. Each click runs the action and then returns focus to the notes
        /// box so the selection stays active. The name drops the spaces from the tooltip, so 'Align
        /// left' gives btnNotesAlignleft.
        /// </summary>
        private Button AddNotesButton(
            string text,
            string toolTip,
            int x,
            Action clickAction,
            FontStyle? buttonStyle = null,
            int width = 28)
        {
            Button button = new()
            {
                FlatStyle = FlatStyle.Standard,
                Font = buttonStyle is null ? new("Segoe UI", 8, FontStyle.Bold) : new("Segoe UI", 9, buttonStyle.Value),
                Location = new Point(x, 3),
                Name = "btnNotes" + toolTip.Replace(" ", string.Empty),
                Size = new Size(width, 24),
                TabStop = false,
                Text = text,
                UseVisualStyleBackColor = true
            };
            new ToolTip().SetToolTip(button, toolTip);
            button.Click += (_, _) =>
            {
                clickAction();
                ricNotes.Focus();
            };
            pnlNotesToolbar?.Controls.Add(button);
            return button;
        }

        /// <summary>
        /// Every toolbar child follows the flag; SetRecordEntryReadOnly calls this.
        /// </summary>
        private void SetNotesToolbarEnabled(bool enabled)
        {
            if (pnlNotesToolbar is null)
                return;

            foreach (Control control in pnlNotesToolbar.Controls)
                control.Enabled = enabled;
        }

        private void ApplyNotesFontName()
        {
            if (cmbNotesFont?.SelectedItem is null)
                return;

            // SelectionFont is null when the selection mixes fonts; the box font then supplies the
            // size and style.
            Font current = ricNotes.SelectionFont ?? ricNotes.Font;
            ricNotes.SelectionFont = new(cmbNotesFont.SelectedItem.ToString() ?? current.Name, current.Size, current.Style);
        }

        private void ApplyNotesFontSize()
        {
            // A missing selection, or one that is not a number, leaves the font unchanged.
            if (cmbNotesSize?.SelectedItem is null || !float.TryParse(cmbNotesSize.SelectedItem.ToString(), out float size))
                return;

            Font current = ricNotes.SelectionFont ?? ricNotes.Font;
            ricNotes.SelectionFont = new(current.FontFamily, size, current.Style);
        }

        private void ToggleNotesBold() => ToggleNotesFontStyle(FontStyle.Bold);
        private void ToggleNotesItalic() => ToggleNotesFontStyle(FontStyle.Italic);
        private void ToggleNotesUnderline() => ToggleNotesFontStyle(FontStyle.Underline);
        private void ToggleNotesStrikeout() => ToggleNotesFontStyle(FontStyle.Strikeout);

        /// <summary>
        /// Flips one flag and keeps the others: Bold|Italic toggling Bold gives Italic. A mixed
        /// selection is toggled starting from the box font.
        /// </summary>
        private void ToggleNotesFontStyle(FontStyle style)
        {
            Font current = ricNotes.SelectionFont ?? ricNotes.Font;
            FontStyle newStyle = current.Style.HasFlag(style)
                ? current.Style & ~style
                : current.Style | style;
            ricNotes.SelectionFont = new(current, newStyle);
        }

        /// <summary>
        /// The dialog opens on the selection colour, or on the box text colour when no selection
        /// colour is reported.
        /// </summary>
        private void SetNotesTextColor()
        {
            using ColorDialog dialog = new() { Color = ricNotes.SelectionColor.IsEmpty ? ricNotes.ForeColor : ricNotes.SelectionColor };
            if (dialog.ShowDialog(this) == DialogResult.OK)
                ricNotes.SelectionColor = dialog.Color;
        }

        /// <summary>
        /// The highlight defaults to yellow when the selection has no back colour.
        /// </summary>
        private void SetNotesHighlightColor()
        {
            using ColorDialog dialog = new() { Color = ricNotes.SelectionBackColor.IsEmpty ? Color.Yellow : ricNotes.SelectionBackColor };
            if (dialog.ShowDialog(this) == DialogResult.OK)
                ricNotes.SelectionBackColor = dialog.Color;
        }

        /// <summary>
        /// BulletIndent is a setting of the whole box, so turning bullets on sets it for every
        /// bulleted paragraph.
        /// </summary>
        private void ToggleNotesBullet()
        {
            ricNotes.SelectionBullet = !ricNotes.SelectionBullet;
            if (ricNotes.SelectionBullet)
                ricNotes.BulletIndent = 18;
        }

        /// <summary>
        /// Indent steps are 20 pixels; outdent stops at 0, so an indent of 10 becomes 0.
        /// </summary>
        private void IndentNotes() => ricNotes.SelectionIndent += 20;
        private void OutdentNotes() => ricNotes.SelectionIndent = Math.Max(0, ricNotes.SelectionIndent - 20);

        /// <summary>
        /// Resets the selection to the box defaults: font, colours, bullets, all three indents and
        /// left alignment.
        /// </summary>
        private void ClearNotesFormatting()
        {
            ricNotes.SelectionFont = ricNotes.Font;
            ricNotes.SelectionColor = ricNotes.ForeColor;
            ricNotes.SelectionBackColor = ricNotes.BackColor;
            ricNotes.SelectionBullet = false;
            ricNotes.SelectionIndent = 0;
            ricNotes.SelectionHangingIndent = 0;
            ricNotes.SelectionRightIndent = 0;
            ricNotes.SelectionAlignment = HorizontalAlignment.Left;
        }

        /// <summary>
        /// Binds every lookup combo with the change handlers muted, so rebinding neither cascades
        /// nor loads the grid. An error is shown and leaves whatever was bound before the failure;
        /// the flag is reset in finally either way.
        /// </summary>
        private void LoadLookupData()
        {
            // Loads all categories once and all folders once.
            // The folder lookup is filtered in memory when a category is selected,
            // avoiding a database reselect every time the category changes.
            try
            {
                loadingLookups = true;
                // Both full tables are kept in fields for in-memory filtering later.
                categoryLookup = masterDataRepository.GetCategories();
                folderLookup = masterDataRepository.GetFolders();
                cmbCollection.DisplayMember = "CollectionName";
                cmbCollection.ValueMember = "CollectionID";
                cmbCollection.DataSource = classificationRepository.GetCollections(true);
                // The first collection is selected, and the categories are filtered to it below.
                cmbCollection.SelectedIndex = cmbCollection.Items.Count > 0 ? 0 : -1;
                cmbMediaType.DisplayMember = "MediaTypeName";
                cmbMediaType.ValueMember = "MediaTypeCode";
                cmbMediaType.DataSource = classificationRepository.GetMediaTypes(true);
                // Media defaults to paper when the list has that code.
                SelectComboItemByColumn(cmbMediaType, "MediaTypeCode", "PAPER");
                // Filters the categories to the selected collection, or shows them all when none
                // is selected.
                ConfigureCategoryCombo(cmbCollection.SelectedValue is null ? null : Convert.ToInt32(cmbCollection.SelectedValue));
                ConfigureFolderCombo(null);

                // The closed box shows only the code, while the drawn list adds the name.
                cmbDocumentType.DisplayMember = "DocumentTypeCode";
                cmbDocumentType.ValueMember = "DocumentTypeCode";
                cmbDocumentType.DropDownWidth = 240;
                cmbDocumentType.DataSource = documentLogRepository.GetDocumentTypes();
                // No type is preselected, so a new record starts without one.
                cmbDocumentType.SelectedIndex = -1;

                RefreshDocumentFromLookup();
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "Could not load register lookup data. " + ex.Message,
                    "Register",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            finally
            {
                loadingLookups = false;
            }
        }

        /// <summary>
        /// Rebinds the folder combo to the folders of one category, or to all folders when
        /// categoryID is null, sorted by name and then number, with nothing selected. The folder
        /// name box is cleared so it does not show a folder that is no longer chosen.
        /// </summary>
        private void ConfigureFolderCombo(int? categoryID)
        {
            DataView view = new(folderLookup)
            {
                Sort = "FolderName ASC, FolderNumber ASC"
            };

            if (categoryID is not null)
            {
                // The ID is an int, so the filter expression is built from a number, for example
                // 'CategoryID = 4'.
                view.RowFilter = $"CategoryID = {categoryID.Value}";
            }

            cmbFolderNr.DisplayMember = "FolderNumber";
            cmbFolderNr.ValueMember = "FolderID";
            cmbFolderNr.DropDownWidth = 360;
            cmbFolderNr.DataSource = view;
            cmbFolderNr.SelectedIndex = -1;
            txtFolderName.Clear();
        }

        /// <summary>
        /// The same pattern one level up: the categories of one collection, nothing selected, and
        /// the folder list reset to unfiltered because no category is chosen.
        /// </summary>
        private void ConfigureCategoryCombo(int? collectionID)
        {
            DataView view = new(categoryLookup)
            {
                Sort = "CategoryName ASC, CategoryCode ASC"
            };

            if (collectionID is not null)
                view.RowFilter = $"CollectionID = {collectionID.Value}";

            cmbCat.DisplayMember = "CategoryCode";
            cmbCat.ValueMember = "CategoryID";
            cmbCat.DropDownWidth = 360;
            cmbCat.DataSource = view;
            cmbCat.SelectedIndex = -1;
            txtCategoryName.Clear();
            ConfigureFolderCombo(null);
        }

        private void CmbCollection_SelectedIndexChanged(object? sender, EventArgs e)
        {
            // Skipped during LoadLookupData, which filters the categories itself.
            if (loadingLookups)
                return;
            ConfigureCategoryCombo(cmbCollection.SelectedValue is null ? null : Convert.ToInt32(cmbCollection.SelectedValue));
        }

        /// <summary>
        /// Shows the chosen category's name and narrows the folders to it; with no category, the
        /// folder list shows every folder.
        /// </summary>
        private void CmbCategory_SelectedIndexChanged(object? sender, EventArgs e)
        {
            if (loadingLookups)
                return;

            if (cmbCat.SelectedItem is DataRowView row)
            {
                txtCategoryName.Text = Convert.ToString(row["CategoryName"]) ?? string.Empty;
                ConfigureFolderCombo(Convert.ToInt32(row["CategoryID"]));
            }
            else
            {
                txtCategoryName.Clear();
                ConfigureFolderCombo(null);
            }
        }

        /// <summary>
        /// A chosen folder fills in its name and loads its documents into the grid; no folder
        /// empties the grid.
        /// </summary>
        private void CmbFolderNr_SelectedIndexChanged(object? sender, EventArgs e)
        {
            if (loadingLookups)
                return;

            if (cmbFolderNr.SelectedItem is DataRowView row)
            {
                txtFolderName.Text = Convert.ToString(row["FolderName"]) ?? string.Empty;
                LoadFolderDocuments();
            }
            else
            {
                txtFolderName.Clear();
                dgvDocuments.DataSource = null;
            }
        }

        /// <summary>
        /// Fills the name box from the selected type row; a typed code that is not in the list
        /// blanks the name box, and the user then types the name.
        /// </summary>
        private void CmbDocumentType_SelectedIndexChanged(object? sender, EventArgs e)
        {
            if (loadingLookups)
                return;

            // A selected item displays code - name. Save only the code in DocumentTypeCode;
            // keep the name in its normal read-only field, never inside the code column.
            txtDocumentType.Text = cmbDocumentType.SelectedItem is DataRowView row
                ? Convert.ToString(row["DocumentTypeName"]) ?? string.Empty
                : string.Empty;
        }

        /// <summary>
        /// Typed text is cut to the code form when focus leaves, so 'ltr' becomes 'LTR'.
        /// </summary>
        private void CmbDocumentType_Leave(object? sender, EventArgs e)
        {
            cmbDocumentType.Text = NormalizeDocumentTypeCode(cmbDocumentType.Text);
        }

        /// <summary>
        /// Reloads the origin suggestions from the repository while keeping whatever is typed;
        /// autocomplete then suggests and completes from these items.
        /// </summary>
        private void RefreshDocumentFromLookup()
        {
            // The typed text is saved here and restored at the end, so rebuilding the list does
            // not lose it.
            string currentText = txtDocumentFrom.Text;
            txtDocumentFrom.Items.Clear();

            txtDocumentFrom.Items.AddRange(
                documentLogRepository.GetOriginatingEntities().Cast<object>().ToArray());

            txtDocumentFrom.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            txtDocumentFrom.AutoCompleteSource = AutoCompleteSource.ListItems;
            txtDocumentFrom.DropDownStyle = ComboBoxStyle.DropDown;
            txtDocumentFrom.Text = currentText;
        }

        /// <summary>
        /// Selects the first item whose column equals value, ignoring case. When none matches,
        /// value is written to the combo text instead, which is how a typed document type code is
        /// restored.
        /// </summary>
        private static void SelectComboItemByColumn(ComboBox comboBox, string columnName, string value)
        {
            for (int i = 0; i < comboBox.Items.Count; i++)
            {
                if (comboBox.Items[i] is not DataRowView row)
                    continue;

                string text = Convert.ToString(row[columnName]) ?? string.Empty;
                if (string.Equals(text, value, StringComparison.OrdinalIgnoreCase))
                {
                    comboBox.SelectedIndex = i;
                    return;
                }
            }

            comboBox.Text = value;
        }

        private static void ConfigureLookupComboDrawing(
            ComboBox comboBox,
            string codeColumn,
            string nameColumn)
        {
            // Owner drawing lets the list show the code and name while the box shows only the
            // code.
            comboBox.DrawMode = DrawMode.OwnerDrawFixed;
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.DrawItem += (_, e) =>
                DrawLookupComboItem(comboBox, e, codeColumn, nameColumn);
        }

        /// <summary>
        /// Draws one item. The edit area and items without a name show just the code; list rows
        /// show 'code - name', so code 'ABC' with name 'Letters' shows 'ABC - Letters'.
        /// </summary>
        private static void DrawLookupComboItem(
            ComboBox comboBox,
            DrawItemEventArgs e,
            string codeColumn,
            string nameColumn)
        {
            e.DrawBackground();

            // Index -1 occurs when nothing is selected; only the background is drawn.
            if (e.Index < 0 || e.Index >= comboBox.Items.Count)
                return;

            string codeText = string.Empty;
            string nameText = string.Empty;

            if (comboBox.Items[e.Index] is DataRowView row)
            {
                codeText = Convert.ToString(row[codeColumn]) ?? string.Empty;
                nameText = Convert.ToString(row[nameColumn]) ?? string.Empty;
            }

            string text = (e.State & DrawItemState.ComboBoxEdit) == DrawItemState.ComboBoxEdit
                || string.IsNullOrWhiteSpace(nameText)
                    ? codeText
                    : codeText + " - " + nameText;

            using SolidBrush brush = new(e.ForeColor);
            e.Graphics.DrawString(text, e.Font ?? comboBox.Font, brush, e.Bounds);
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Fills the grid with the documents of the selected category and folder. Both codes come
        /// from the selected rows, or from the typed text when no row is selected; a blank in
        /// either empties the grid.
        /// </summary>
        private void LoadFolderDocuments()
        {
            if (loadingLookups)
                return;

            string categoryCode = GetSelectedComboColumnValue(cmbCat, "CategoryCode");
            string folderNumber = GetSelectedComboColumnValue(cmbFolderNr, "FolderNumber");

            if (string.IsNullOrWhiteSpace(categoryCode) ||
                string.IsNullOrWhiteSpace(folderNumber))
            {
                dgvDocuments.DataSource = null;
                return;
            }

            try
            {
                dgvDocuments.DataSource = documentLogRepository.GetDocumentsByFolder(
                    categoryCode,
                    folderNumber);

                // Widths are applied here as well as in the DataBindingComplete handler.
                ApplyDocumentGridColumnWidths(dgvDocuments);
            }
            catch (Exception ex)
            {
                dgvDocuments.DataSource = null;
                MessageBox.Show(
                    "Could not load documents for this folder. " + ex.Message,
                    "Register",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Uses the selected row's column, or the combo text when the selection is not a data row.
        /// </summary>
        private static string GetSelectedComboColumnValue(ComboBox comboBox, string columnName)
        {
            if (comboBox.SelectedItem is DataRowView row)
                return Convert.ToString(row[columnName]) ?? string.Empty;

            return comboBox.Text;
        }

        /// <summary>
        /// Sets up a document grid with fixed widths, a single read-only full-row selection and
        /// column reordering by the user. Notes cells show plain text instead of the stored RTF,
        /// clicking a file name opens the file, and each binding reapplies the widths and row
        /// colours.
        /// </summary>
        public static void ConfigureDocumentGrid(DataGridView grid)
        {
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            grid.RowHeadersWidth = 24;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.MultiSelect = false;
            grid.ReadOnly = true;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.AllowUserToOrderColumns = true;
            grid.CellFormatting += (_, e) =>
            {
                if (e.RowIndex >= 0 &&
                    e.ColumnIndex >= 0 &&
                    string.Equals(grid.Columns[e.ColumnIndex].Name, "Notes", StringComparison.OrdinalIgnoreCase) &&
                    e.Value is string rtf)
                {
                    e.Value = ToPlainNotes(rtf);
                    e.FormattingApplied = true;
                }
            };
            grid.CellContentClick += DocumentGrid_CellContentClick;

            grid.DataBindingComplete += (_, _) =>
            {
                ApplyDocumentGridColumnWidths(grid);
                ApplyDocumentAgeHighlight(grid);
            };
        }

        /// <summary>
        /// Sets headers, widths and date formats for whichever columns the source has, skipping
        /// absent ones. It also turns the file name into a link, moves the archive ID next to the
        /// first column, and hides the storage and retention fields that only the code uses.
        /// </summary>
        public static void ApplyDocumentGridColumnWidths(DataGridView grid)
        {
            EnsureElectronicFileLinkColumn(grid);

            SetColumn(grid, "RecordID", "ID", 95);
            SetColumn(grid, "CollectionName", "Collection", 130);
            SetColumn(grid, "CategoryCode", "Cat", 38);
            SetColumn(grid, "FolderNumber", "Folder", 50);
            SetColumn(grid, "FolderName", "Folder Name", 150);
            SetColumn(grid, "DocumentTypeCode", "Type", 42);
            SetColumn(grid, "DocumentDate", "Doc Date", 95, "MM/dd/yyyy");
            SetColumn(grid, "RecordedDate", "Recorded", 95, "MM/dd/yyyy");
            SetColumn(grid, "DateSequence", "Sequence", 95, "yyyy-MM-dd");
            SetColumn(grid, "Pages", "Pg", 35);
            SetColumn(grid, "OriginatingEntity", "Document Origin", 150);
            SetColumn(grid, "Subject", "Subject", 220);
            SetColumn(grid, "Notes", "Notes", 65);
            SetColumn(grid, "ActionRequiredDate", "Due", 95, "MM/dd/yyyy");
            SetColumn(grid, "Action", "Action", 105);
            SetColumn(grid, "IsArchived", "Archived", 55);
            SetColumn(grid, "ArchivedDate", "Arch Date", 95, "MM/dd/yyyy");
            SetColumn(grid, "ArchiveRecordID", "Container Archive ID", 125);
            SetColumn(grid, "ArchiveReason", "Archive Reason", 130);
            SetColumn(grid, "CirculationStatus", "Out Status", 95);
            SetColumn(grid, "CheckedOutTo", "Out To", 130);
            SetColumn(grid, "MediaTypeName", "Media", 120);
            SetColumn(grid, "FileStorageMode", "File Mode", 80);
            SetColumn(grid, "OriginalFileName", "Electronic File", 160);
            SetColumn(grid, "RetentionDescription", "Retention", 90);
            SetColumn(grid, "RetentionUntil", "Keep Until", 95, "MM/dd/yyyy");

            DataGridViewColumn? archiveId = grid.Columns["ArchiveRecordID"];
            // Display index 1 puts the archive ID second; Math.Min keeps it in range for a grid
            // with one column.
            if (archiveId is not null)
                archiveId.DisplayIndex = Math.Min(1, grid.Columns.Count - 1);

            if (grid.Columns.Contains("StoredFilePath"))
                grid.Columns["StoredFilePath"].Visible = false;

            if (grid.Columns.Contains("IsElectronicMedia"))
                grid.Columns["IsElectronicMedia"].Visible = false;

            if (grid.Columns.Contains("MediaTypeCode"))
                grid.Columns["MediaTypeCode"].Visible = false;

            if (grid.Columns.Contains("RetentionYears"))
                grid.Columns["RetentionYears"].Visible = false;

            if (grid.Columns.Contains("RetainPermanently"))
                grid.Columns["RetainPermanently"].Visible = false;
        }

        /// <summary>
        /// Swaps the bound file name column for a link column once; later calls find the link
        /// column and return. The position, display order and visibility are copied from the old
        /// column.
        /// </summary>
        private static void EnsureElectronicFileLinkColumn(DataGridView grid)
        {
            if (!grid.Columns.Contains("OriginalFileName") ||
                grid.Columns["OriginalFileName"] is DataGridViewLinkColumn)
                return;

            DataGridViewColumn existing = grid.Columns["OriginalFileName"];
            int index = existing.Index;
            int displayIndex = existing.DisplayIndex;
            bool visible = existing.Visible;
            grid.Columns.Remove(existing);

            DataGridViewLinkColumn link = new()
            {
                Name = "OriginalFileName",
                DataPropertyName = "OriginalFileName",
                HeaderText = "Electronic File",
                ReadOnly = true,
                Visible = visible
            };

            // Inserted at the old index so the bound column order is preserved.
            grid.Columns.Insert(index, link);
            // Set once the column is in the grid: Mono's link column reads its grid in these setters.
            link.TrackVisitedState = false;
            link.LinkBehavior = LinkBehavior.HoverUnderline;
            link.UseColumnTextForLinkValue = false;
            link.DisplayIndex = Math.Min(displayIndex, grid.Columns.Count - 1);
        }

        /// <summary>
        /// Opens the file behind a clicked file name link, using the hidden StoredFilePath cell of
        /// the same row. Clicks in other columns or in the header are ignored, and an empty path or
        /// a failure to open is reported to the user.
        /// </summary>
        private static void DocumentGrid_CellContentClick(object? sender, DataGridViewCellEventArgs e)
        {
            if (sender is not DataGridView grid ||
                e.RowIndex < 0 ||
                e.ColumnIndex < 0 ||
                !string.Equals(grid.Columns[e.ColumnIndex].Name, "OriginalFileName", StringComparison.OrdinalIgnoreCase))
                return;

            string storedPath = grid.Columns.Contains("StoredFilePath")
                ? Convert.ToString(grid.Rows[e.RowIndex].Cells["StoredFilePath"].Value) ?? string.Empty
                : string.Empty;
            if (string.IsNullOrWhiteSpace(storedPath))
            {
                MessageBox.Show(
                    grid.FindForm(),
                    "No electronic file is attached to this record.",
                    "Electronic File",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);

                return;
            }

            try
            {
                ElectronicFileStorage.Open(storedPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    grid.FindForm(),
                    ex.Message,
                    "Electronic File",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Formats a column if it is present. The width is capped at 192 and the minimum is 35, so
        /// Subject asks for 220 and gets 192.
        /// </summary>
        private static void SetColumn(
            DataGridView grid,
            string columnName,
            string headerText,
            int width,
            string? format = null)
        {
            if (!grid.Columns.Contains(columnName))
                return;

            DataGridViewColumn? column = grid.Columns[columnName];
            if (column is null)
                return;

            column.HeaderText = headerText;
            column.Width = Math.Min(width, 192);
            column.MinimumWidth = 35;
            column.DefaultCellStyle.WrapMode = DataGridViewTriState.False;

            if (!string.IsNullOrWhiteSpace(format))
                column.DefaultCellStyle.Format = format;
        }

        /// <summary>
        /// Writes the accepted analysis suggestions into the form with applyingDocumentAnalysis
        /// set, so these writes are not treated as user edits. Only fields the user accepted are
        /// touched, and each applied field is added to pendingAnalysisAuditSuggestions for auditing
        /// on the next save.
        /// </summary>
        private void ApplyDocumentAnalysis(DocumentAnalysisResult result)
        {
            ArgumentNullException.ThrowIfNull(result);

            // Suggestions are keyed by field name, ignoring case. With duplicates the last one
            // wins, and suggestions without a name are dropped.
            var accepted = result.FieldSuggestions
                .Where(suggestion => !string.IsNullOrWhiteSpace(suggestion.FieldName))
                .GroupBy(suggestion => suggestion.FieldName, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(group => group.Key, group => group.Last(), StringComparer.OrdinalIgnoreCase);

            pendingAnalysisAuditSuggestions.Clear();
            applyingDocumentAnalysis = true;
            // Returns null when the field was not accepted; otherwise the suggestion's value, or
            // fallback when that value is null.
            string? Accept(string fieldName, string? fallback)
            {
                if (!accepted.TryGetValue(fieldName, out DocumentFieldSuggestion? suggestion))
                    return null;

                return suggestion.Value ?? fallback;
            }

            void RecordAccepted(string fieldName)
            {
                if (accepted.TryGetValue(fieldName, out DocumentFieldSuggestion? suggestion))
                    pendingAnalysisAuditSuggestions.Add(suggestion);
            }

            try
            {
                string? subject = Accept("Subject", result.Subject);
                if (subject is not null)
                {
                    txtSubject.Text = subject;
                    RecordAccepted("Subject");
                }

                string? reviewedDescription = Accept("Description", result.Description);
                if (reviewedDescription is not null)
                {
                    AppendNotesText(reviewedDescription);
                    RecordAccepted("Description");
                }

                // Notes have no fallback from the result, so only a suggestion value fills them.
                string? reviewedNotes = Accept("Notes", null);
                if (reviewedNotes is not null)
                {
                    AppendNotesText(reviewedNotes);
                    RecordAccepted("Notes");
                }

                string? documentDate = Accept("Document Date", result.DocumentDate?.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture));
                // Accepted only if the reviewed text parses as a date, MM/dd/yyyy first as offered, or
                // the result carries a date. When the text parses it wins; otherwise the result's
                // date is used.
                if (documentDate is not null &&
                    (result.DocumentDate is not null || frmDocumentListCriteria.TryParseDate(documentDate, out _)))
                {
                    DateTime selectedDate = frmDocumentListCriteria.TryParseDate(documentDate, out DateTime reviewedDate)
                        ? reviewedDate.Date
                        : result.DocumentDate!.Value.Date;
                    dtpDocumentDate.Value = selectedDate;
                    dtpDocumentDate.Checked = true;
                    RecordAccepted("Document Date");
                }

                // Only a positive whole number is applied: '12' sets 12 pages, while '0' or
                // 'twelve' leaves the pages alone and is not audited.
                string? pages = Accept("Pages", result.Pages?.ToString());
                if (pages is not null && int.TryParse(pages, out int pageCount) && pageCount > 0)
                {
                    // Maximum is raised first so a large count fits.
                    nudPages.Maximum = Math.Max(nudPages.Maximum, pageCount);
                    nudPages.Value = pageCount;
                    RecordAccepted("Pages");
                }

                string? originator = Accept("Originator", result.Originator);
                if (originator is not null)
                {
                    txtDocumentFrom.Text = originator;
                    RecordAccepted("Originator");
                }

                string? documentType = Accept("Document Type", result.DocumentType);
                if (documentType is not null)
                {
                    ApplyDocumentTypeSuggestion(documentType);
                    RecordAccepted("Document Type");
                }

                // Category and folder come from IDs on the result, not from the suggestion text;
                // accepting the field only permits them.
                if (accepted.ContainsKey("Category") && result.SuggestedCategoryId is not null)
                {
                    // Selecting the collection and then the category rebinds the folder list, so
                    // the folder has to be set after this.
                    SelectCategoryById(result.SuggestedCategoryId.Value);
                    RecordAccepted("Category");
                }

                // A folder is applied only while the folder combo is visible, which is the case
                // for paper media.
                if (accepted.ContainsKey("Folder") &&
                    result.SuggestedFolderId is not null &&
                    cmbFolderNr.Visible)
                {
                    // SelectedValue matches against FolderID, the combo's value member.
                    cmbFolderNr.SelectedValue = result.SuggestedFolderId.Value;
                    RecordAccepted("Folder");
                }
            }
            finally
            {
                applyingDocumentAnalysis = false;
            }
        }

        /// <summary>
        /// Writes the accepted suggestions against the saved record ID, and returns at once when
        /// there is nothing to write. The list is cleared only on success; a failure is shown as a
        /// warning, because the document itself is already saved.
        /// </summary>
        private void SavePendingAnalysisAudit(long registrationNr)
        {
            if (pendingAnalysisAuditSuggestions.Count == 0)
                return;

            try
            {
                // Records the signed-in user's name, or the session display name when no user is
                // set.
                string user = CurrentUserSession.CurrentUser?.UserName ?? CurrentUserSession.DisplayName;
                documentAnalysisAuditRepository.SaveAcceptedValues(
                    registrationNr,
                    pendingAnalysisAuditSuggestions,
                    user);
                pendingAnalysisAuditSuggestions.Clear();
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    this,
                    "The document was saved, but its analysis audit could not be recorded. " + ex.Message,
                    "Document Analysis Audit",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Finds the category row by ID to learn its collection; selecting the collection first
        /// filters the category list so that the ID is present. An unknown ID changes nothing.
        /// </summary>
        private void SelectCategoryById(int categoryId)
        {
            DataRow? row = categoryLookup.AsEnumerable().FirstOrDefault(
                candidate => Convert.ToInt32(candidate["CategoryID"]) == categoryId);
            if (row is null)
                return;

            cmbCollection.SelectedValue = Convert.ToInt32(row["CollectionID"]);
            cmbCat.SelectedValue = categoryId;
        }

        /// <summary>
        /// Selects the type whose code or name equals the suggested value, ignoring case. With no
        /// match the combo is emptied and the value goes into the name box, leaving the code to be
        /// typed.
        /// </summary>
        private void ApplyDocumentTypeSuggestion(string value)
        {
            for (int index = 0; index < cmbDocumentType.Items.Count; index++)
            {
                if (cmbDocumentType.Items[index] is not DataRowView row)
                    continue;

                string code = Convert.ToString(row["DocumentTypeCode"]) ?? string.Empty;
                string name = Convert.ToString(row["DocumentTypeName"]) ?? string.Empty;
                if (!code.Equals(value, StringComparison.OrdinalIgnoreCase) &&
                    !name.Equals(value, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                cmbDocumentType.SelectedIndex = index;
                return;
            }

            cmbDocumentType.SelectedIndex = -1;
            cmbDocumentType.Text = string.Empty;
            txtDocumentType.Text = value;
        }

        /// <summary>
        /// Validates the form and turns it into a record, throwing InvalidOperationException with a
        /// message for each problem. For electronic media it also stores or renames the file, so
        /// the record holds the file's final path and name.
        /// </summary>
        private DocumentLogRecord BuildRecordFromForm()
        {
            string categoryCode = GetSelectedComboColumnValue(cmbCat, "CategoryCode");
            string documentTypeCode = NormalizeDocumentTypeCode(cmbDocumentType.Text);
            string mediaTypeCode = GetSelectedComboColumnValue(cmbMediaType, "MediaTypeCode");
            // Media counts as electronic only when the selected media row says so; typed or
            // missing media is treated as paper.
            bool isElectronicMedia = cmbMediaType.SelectedItem is DataRowView row &&
                Convert.ToBoolean(row["IsElectronic"]);

            // The parent folder belongs only to physical paper material. Electronic
            // registrations carry no paper folder number.
            string folderNumber = isElectronicMedia
                ? string.Empty
                : GetSelectedComboColumnValue(cmbFolderNr, "FolderNumber");

            if (string.IsNullOrWhiteSpace(categoryCode))
                throw new InvalidOperationException("Select a category.");

            if (!isElectronicMedia && string.IsNullOrWhiteSpace(folderNumber))
                throw new InvalidOperationException("Select a folder number for the physical record.");

            if (string.IsNullOrWhiteSpace(txtSubject.Text))
                throw new InvalidOperationException("Subject is required.");

            // Index 0 is 'Not set'; indexes 1 to 100 and 101 are the valid choices.
            if (cmbRetention.SelectedIndex <= 0)
            {
                cmbRetention.Focus();
                throw new InvalidOperationException("Retention is required. Select a number of years or Lifetime.");
            }

            if (nudPages.Value <= 0)
            {
                nudPages.Focus();
                throw new InvalidOperationException("Number of pages is required and must be greater than zero.");
            }

            // The ID shown in the form is used; if it is not a number, a fresh one is fetched.
            long recordID = long.TryParse(txtRegisterID.Text.Trim(), out long parsedRecordID)
                ? parsedRecordID
                : documentLogRepository.GetNextRecordID();

            // In Edit mode an unchecked picker keeps the stored date; otherwise the picker's date
            // is used.
            DateTime documentDate = GetSavedDate(dtpDocumentDate, loadedRecord?.DocumentDate);
            DateTime recordedDate = GetSavedDate(dtpDocumentRecordDate, loadedRecord?.RecordedDate);

            string storageMode = string.Empty;
            string storedPath = string.Empty;
            string originalFileName = string.Empty;

            if (isElectronicMedia)
            {
                if (string.IsNullOrWhiteSpace(txtElectronicFile.Text) ||
                    !File.Exists(txtElectronicFile.Text))
                {
                    throw new InvalidOperationException("Select an electronic file that is available on this computer.");
                }

                // The link radio selects linked storage; anything else is managed.
                storageMode = rbLinkFile.Checked ? "Linked" : "Managed";
                // The stored name is built from the date, category, ID, subject and the source
                // file's extension.
                string neutralFileName = ElectronicFileStorage.BuildStructuredFileName(
                    documentDate,
                    categoryCode,
                    recordID,
                    txtSubject.Text,
                    Path.GetExtension(txtElectronicFile.Text));

                if (storageMode == "Managed")
                {
                    // A managed file already stored for this record is renamed in place; any other
                    // file goes through StoreManagedCopy.
                    storedPath = loadedRecord?.FileStorageMode == "Managed" &&
                        loadedRecord.StoredFilePath.Equals(txtElectronicFile.Text, StringComparison.OrdinalIgnoreCase)
                            ? ElectronicFileStorage.RenameFile(txtElectronicFile.Text, neutralFileName)
                            : ElectronicFileStorage.StoreManagedCopy(recordID, txtElectronicFile.Text, neutralFileName);
                }
                else
                {
                    string fullPath = Path.GetFullPath(txtElectronicFile.Text);
                    string currentDirectory = Path.GetDirectoryName(fullPath) ?? string.Empty;
                    string targetPath = Path.Combine(currentDirectory, neutralFileName);

                    // A linked file that already has its target name is kept. Otherwise the user
                    // chooses between renaming it within its folder and keeping the current name.
                    if (!fullPath.Equals(targetPath, StringComparison.OrdinalIgnoreCase))
                    {
                        DialogResult confirm = MessageBox.Show(
                            this,
                            "Trovalo will rename the linked file:" + Environment.NewLine + Environment.NewLine +
                            Path.GetFileName(fullPath) + Environment.NewLine + "to" + Environment.NewLine +
                            neutralFileName + Environment.NewLine + Environment.NewLine +
                            "The file will remain in the same directory. Continue?",
                            "Rename Linked File",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question);

                        storedPath = confirm == DialogResult.Yes
                            ? ElectronicFileStorage.RenameFile(fullPath, neutralFileName)
                            : fullPath;
                    }
                    else
                    {
                        storedPath = fullPath;
                    }
                }

                // The record's file name is taken from the final stored path, after any rename.
                originalFileName = Path.GetFileName(storedPath);
            }

            // DateSequence follows the document date. Retention becomes years for indexes 1 to
            // 100, or the permanent flag for index 101.
            return new DocumentLogRecord
            {
                RecordID = recordID,
                CategoryCode = categoryCode,
                FolderNumber = folderNumber,
                DocumentTypeCode = documentTypeCode,
                MediaTypeCode = string.IsNullOrWhiteSpace(mediaTypeCode) ? "PAPER" : mediaTypeCode,
                IsElectronicMedia = isElectronicMedia,
                FileStorageMode = storageMode,
                StoredFilePath = storedPath,
                OriginalFileName = originalFileName,
                DocumentDate = documentDate,
                RecordedDate = recordedDate,
                DateSequence = documentDate,
                Pages = nudPages.Value > 0
                    ? Convert.ToInt32(nudPages.Value)
                    : null,
                OriginatingEntity = txtDocumentFrom.Text.Trim(),
                Subject = txtSubject.Text.Trim(),
                Notes = GetRichTextBoxContent(ricNotes),
                ActionRequiredDate = dtpDateActionDue.Checked
                    ? dtpDateActionDue.Value.Date
                    : (DateTime?)null,
                Action = txtAction.Text.Trim(),
                RetentionYears = cmbRetention.SelectedIndex is >= 1 and <= 100 ? cmbRetention.SelectedIndex : null,
                RetainPermanently = cmbRetention.SelectedIndex == 101
            };
        }

        /// <summary>
        /// Selects the collection that owns categoryCode, which filters the categories again
        /// through the change handler, and then selects the category itself. An unknown code leaves
        /// the collection unchanged and falls back to the text assignment in
        /// SelectComboItemByColumn.
        /// </summary>
        private void SelectCollectionAndCategory(string categoryCode)
        {
            DataRow? row = categoryLookup.AsEnumerable().FirstOrDefault(
                candidate => string.Equals(Convert.ToString(candidate["CategoryCode"]), categoryCode, StringComparison.OrdinalIgnoreCase));
            if (row is not null)
                cmbCollection.SelectedValue = Convert.ToInt32(row["CollectionID"]);
            SelectComboItemByColumn(cmbCat, "CategoryCode", categoryCode);
        }
        /// <summary>
        /// Lays out the code-built controls. The designer fields move down 49 pixels so the
        /// collection row can take the old register ID row at y 232. Media sits at the top of the
        /// right column, retention beside the pages, and the file panel under the notes.
        /// </summary>
        private void CreateClassificationControls()
        {
            foreach (Control control in
                     new Control[]
                     {
                lblRegisterID, txtRegisterID,
                lblCategory, cmbCat, txtCategoryName,
                lblFolderNr, cmbFolderNr, txtFolderName,
                lblDocType, cmbDocumentType, txtDocumentType,
                lblDocOrigin, txtDocumentFrom,
                lblSubject, txtSubject,
                lblDocumentDate, dtpDocumentDate,
                lblRecordedDate, dtpDocumentRecordDate,
                lblDueDate, dtpDateActionDue,
                lblActionType, txtAction,
                lblPages, nudPages
                     })
            {
                // The register ID label goes from 232 to 281, and the pages label from 673 to 722,
                // the row where retention is placed.
                control.Top += 49;
            }

            // The grid moves by the same 49 pixels to stay below the fields.
            dgvDocuments.Top += 49;

            Label lblCollection = new()
            {
                AutoSize = true,
                Location = new Point(45, 232),
                Text = "Collection:",
                Font = new("Segoe UI", 10)
            };
            // Takes the y 232 slot freed by the register ID row.
            cmbCollection.Location = new Point(197, 229);
            cmbCollection.Size = new Size(407, 28);
            cmbCollection.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbCollection.Name = "cmbCollection";

            Label lblMediaType = new()
            {
                AutoSize = true,
                Location = new Point(697, 208),
                Text = "Media Type:",
                Font = new("Segoe UI", 10)
            };
            cmbMediaType.Location = new Point(810, 205);
            cmbMediaType.Size = new Size(260, 28);
            cmbMediaType.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbMediaType.Name = "cmbMediaType";

            Label lblRetention = new()
            {
                AutoSize = true,
                Location = new Point(341, 722),
                Text = "Retention *:",
                Font = new("Segoe UI", 10)
            };
            cmbRetention.Location = new Point(438, 718);
            cmbRetention.Size = new Size(166, 28);
            cmbRetention.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbRetention.Name = "cmbRetention";
            // The list has 102 items: index 0 is 'Not set', indexes 1 to 100 are the matching
            // numbers of years, and index 101 is 'Lifetime'. LoadRecordIntoForm and
            // BuildRecordFromForm rely on this mapping.
            cmbRetention.Items.Add("Not set");
            for (int years = 1; years <= 100; years++)
                cmbRetention.Items.Add(years == 1 ? "1 year" : $"{years} years");
            cmbRetention.Items.Add("Lifetime");
            cmbRetention.SelectedIndex = 0;

            // The asterisk marks the pages as required, matching the check in BuildRecordFromForm.
            lblPages.Text = "Pages *:";

            pnlElectronicFile.Location = new Point(697, 575);
            pnlElectronicFile.Size = new Size(748, 86);
            pnlElectronicFile.BorderStyle = BorderStyle.FixedSingle;
            pnlElectronicFile.Name = "pnlElectronicFile";

            // The label and the upload radio share a location; UpdateElectronicFileVisibility
            // shows only one of them.
            lblAnalysisSource.Location = new Point(12, 8);
            lblAnalysisSource.AutoSize = true;
            lblAnalysisSource.Text = "Optional scan - choose temporary reading or permanent saving";
            lblAnalysisSource.Name = "lblAnalysisSource";

            rbUploadFile.Location = new Point(12, 8);
            rbUploadFile.AutoSize = true;
            rbUploadFile.Text = "Upload into Trovalo";
            rbUploadFile.Name = "rbUploadFile";

            rbLinkFile.Location = new Point(185, 8);
            rbLinkFile.AutoSize = true;
            rbLinkFile.Text = "Link to a file on this computer";
            rbLinkFile.Name = "rbLinkFile";

            txtElectronicFile.Location = new Point(12, 43);
            txtElectronicFile.Size = new Size(286, 27);
            txtElectronicFile.ReadOnly = true;
            txtElectronicFile.Name = "txtElectronicFile";

            btnBrowseElectronicFile.Location = new Point(306, 39);
            btnBrowseElectronicFile.Size = new Size(86, 34);
            btnBrowseElectronicFile.Text = "Browse...";
            btnBrowseElectronicFile.Name = "btnBrowseElectronicFile";

            btnAnalyzeDocument.Location = new Point(400, 39);
            btnAnalyzeDocument.Size = new Size(108, 34);
            btnAnalyzeDocument.Text = "Read Document";
            btnAnalyzeDocument.Name = "btnAnalyzeDocument";
            btnAnalyzeDocument.AccessibleName = "Read and analyze document";

            btnOpenElectronicFile.Location = new Point(516, 39);
            btnOpenElectronicFile.Size = new Size(92, 34);
            btnOpenElectronicFile.Text = "Open File";
            btnOpenElectronicFile.Name = "btnOpenElectronicFile";

            btnStartScanner.Location = new Point(616, 39);
            btnStartScanner.Size = new Size(106, 34);
            btnStartScanner.Text = "Start Scanner";
            btnStartScanner.Name = "btnStartScanner";
            btnStartScanner.AccessibleName = "Start the Windows scanner";

            btnBrowseElectronicFile.Click += (_, _) => BrowseElectronicFile();
            // An async handler, so the form stays responsive while the document is read.
            btnAnalyzeDocument.Click += async (_, _) => await AnalyzeElectronicFileAsync();
            btnOpenElectronicFile.Click += (_, _) => OpenElectronicFile();
            btnStartScanner.Click += (_, _) => StartScanner();
            pnlElectronicFile.Controls.AddRange(new Control[]
            {
                lblAnalysisSource, rbUploadFile, rbLinkFile, txtElectronicFile,
                btnBrowseElectronicFile, btnAnalyzeDocument, btnOpenElectronicFile, btnStartScanner
            });

            Controls.AddRange(new Control[]
            {
                lblCollection, cmbCollection, lblMediaType, cmbMediaType,
                lblRetention, cmbRetention, pnlElectronicFile
            });
            pnlElectronicFile.BringToFront();
        }

        /// <summary>
        /// Switches the file panel between electronic mode, with the upload and link choices, and
        /// paper mode, with the scan button. Electronic records hide the folder fields and clear
        /// the folder selection, since they carry no folder. In View mode the panel shows only for
        /// electronic media.
        /// </summary>
        private void UpdateElectronicFileVisibility()
        {
            bool isElectronicMedia = cmbMediaType.SelectedItem is DataRowView row &&
                Convert.ToBoolean(row["IsElectronic"]);
            pnlElectronicFile.Visible = isElectronicMedia ||
                CurrentMode != RegisterMode.ViewRecord;
            lblAnalysisSource.Visible = !isElectronicMedia;
            rbUploadFile.Visible = isElectronicMedia;
            rbLinkFile.Visible = isElectronicMedia;
            btnStartScanner.Visible = !isElectronicMedia;
            btnStartScanner.Enabled = !isElectronicMedia && CurrentMode != RegisterMode.ViewRecord;
            lblFolderNr.Visible = !isElectronicMedia;
            cmbFolderNr.Visible = !isElectronicMedia;
            txtFolderName.Visible = !isElectronicMedia;
            btnOpenElectronicFile.Text = isElectronicMedia ? "Open File" : "Open Scan";
            // Open and Read depend on the file existing now, not merely on a path being set.
            btnOpenElectronicFile.Enabled = File.Exists(txtElectronicFile.Text);
            btnAnalyzeDocument.Enabled = CurrentMode != RegisterMode.ViewRecord &&
                File.Exists(txtElectronicFile.Text);

            if (isElectronicMedia)
            {
                cmbFolderNr.SelectedIndex = -1;
                txtFolderName.Clear();
            }
        }

        /// <summary>
        /// Picks a file to register or to read; the dialog title depends on the media. The chosen
        /// file replaces any read-only scan, which is deleted first.
        /// </summary>
        private void BrowseElectronicFile()
        {
            using OpenFileDialog dialog = new()
            {
                Title = IsElectronicMediaSelected()
                    ? "Select electronic record"
                    : "Select a scan or image of the paper document",
                Filter = "Documents and images (*.pdf;*.docx;*.doc;*.png;*.jpg;*.jpeg;*.tif;*.tiff;*.bmp;*.gif;*.webp)|*.pdf;*.docx;*.doc;*.png;*.jpg;*.jpeg;*.tif;*.tiff;*.bmp;*.gif;*.webp|All files (*.*)|*.*",
                CheckFileExists = true
            };

            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                DeleteTemporaryAnalysisFile();
                txtElectronicFile.Text = dialog.FileName;
                // The dialog requires an existing file, so both buttons can be enabled.
                btnOpenElectronicFile.Enabled = true;
                btnAnalyzeDocument.Enabled = true;
            }
        }

        /// <summary>
        /// Reads the file with the analysis service, lets the user review the suggestions and
        /// applies the accepted ones. Browse and Read are disabled during the await so a second run
        /// cannot start; finally restores them according to the mode and the file.
        /// </summary>
        private async Task AnalyzeElectronicFileAsync()
        {
            string path = txtElectronicFile.Text.Trim();
            if (!File.Exists(path))
            {
                MessageBox.Show(
                    this,
                    "Select an available document first.",
                    "Read Document",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            string originalButtonText = btnAnalyzeDocument.Text;
            try
            {
                UseWaitCursor = true;
                btnAnalyzeDocument.Enabled = false;
                btnBrowseElectronicFile.Enabled = false;
                btnAnalyzeDocument.Text = "Reading...";

                DocumentAnalysisResult result = await documentAnalysisService.AnalyzeAsync(path);
                // Each suggestion gets the form's current value for comparison, and is preselected
                // when it can auto-populate.
                PrepareSuggestionsForReview(result);
                // With no suggestions, the message shown is the first issue, else the status
                // message, else a fixed text.
                if (result.FieldSuggestions.Count == 0)
                {
                    string message = result.Issues.FirstOrDefault()?.Message ??
                        result.StatusMessage ?? "No registration values could be read from this document.";
                    MessageBox.Show(
                        this,
                        message + Environment.NewLine + Environment.NewLine +
                        "You can continue registration manually.",
                        "Document Analysis",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return;
                }

                using frmDocumentAnalysisReview review = new(result.FieldSuggestions);
                // Closing the review without OK applies nothing.
                if (review.ShowDialog(this) != DialogResult.OK)
                    return;

                // Only the reviewed and accepted suggestions are passed on.
                result.FieldSuggestions = [.. review.AcceptedSuggestions];
                ApplyDocumentAnalysis(result);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    this,
                    "Trovalo could not analyze this document. You can continue registration manually. " +
                    ex.Message,
                    "Document Analysis",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
            finally
            {
                UseWaitCursor = false;
                // Restored according to the mode, not to the state before the run.
                btnBrowseElectronicFile.Enabled = CurrentMode != RegisterMode.ViewRecord;
                btnAnalyzeDocument.Text = originalButtonText;
                btnAnalyzeDocument.Enabled = CurrentMode != RegisterMode.ViewRecord &&
                    File.Exists(txtElectronicFile.Text);
            }
        }

        private void PrepareSuggestionsForReview(DocumentAnalysisResult result)
        {
            foreach (DocumentFieldSuggestion suggestion in result.FieldSuggestions)
            {
                suggestion.CurrentValue = GetCurrentRegistrationValue(suggestion.FieldName);
                suggestion.IsSelectedByDefault = suggestion.CanAutoPopulate;
            }
        }

        /// <summary>
        /// The value shown beside each suggestion as the current entry, or null for none.
        /// Description and Notes both compare against the notes text. In a new record the date and
        /// pages count only after the user has edited them, so the defaults of today and 0 are not
        /// presented as existing values.
        /// </summary>
        private string? GetCurrentRegistrationValue(string fieldName) => fieldName switch
        {
            "Subject" => NullIfBlank(txtSubject.Text),
            "Description" => NullIfBlank(ricNotes.Text),
            "Notes" => NullIfBlank(ricNotes.Text),
            "Document Date" => CurrentMode != RegisterMode.EnterNewRecord || documentDateEditedByUser
                ? dtpDocumentDate.Value.ToString("MM/dd/yyyy")
                : null,
            "Pages" => CurrentMode != RegisterMode.EnterNewRecord || pagesEditedByUser
                ? nudPages.Value.ToString()
                : null,
            "Originator" => NullIfBlank(txtDocumentFrom.Text),
            "Document Type" => NullIfBlank(txtDocumentType.Text),
            "Category" => FormatCurrentLookupValue(cmbCat, "CategoryCode", "CategoryName"),
            "Folder" => FormatCurrentLookupValue(cmbFolderNr, "FolderNumber", "FolderName"),
            _ => null
        };

        /// <summary>
        /// Formats the selected lookup row as 'code - name', or as just the code when the name is
        /// blank; returns null when nothing is selected.
        /// </summary>
        private static string? FormatCurrentLookupValue(ComboBox comboBox, string codeColumn, string nameColumn)
        {
            if (comboBox.SelectedItem is not DataRowView row)
                return null;

            string code = Convert.ToString(row[codeColumn]) ?? string.Empty;
            string name = Convert.ToString(row[nameColumn]) ?? string.Empty;
            return NullIfBlank(string.IsNullOrWhiteSpace(name) ? code : $"{code} - {name}");
        }

        private static string? NullIfBlank(string? value) =>
            string.IsNullOrWhiteSpace(value) ? null : value.Trim();

        /// <summary>
        /// Adds reviewed text to the notes after a blank line, unless the text is empty or already
        /// present, ignoring case. An empty notes box is replaced outright; otherwise AppendText
        /// keeps the existing formatting.
        /// </summary>
        private void AppendNotesText(string value)
        {
            string reviewedText = value.Trim();
            if (reviewedText.Length == 0 ||
                ricNotes.Text.Contains(reviewedText, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(ricNotes.Text))
                ricNotes.Text = reviewedText;
            else
                ricNotes.AppendText(Environment.NewLine + Environment.NewLine + reviewedText);
        }

        private bool IsElectronicMediaSelected() =>
            cmbMediaType.SelectedItem is DataRowView row && Convert.ToBoolean(row["IsElectronic"]);

        private void OpenElectronicFile()
        {
            try
            {
                ElectronicFileStorage.Open(txtElectronicFile.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Electronic File", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Acquires one page from a scanner through the WIA common dialog, created late-bound from
        /// its ProgID, and saves it as JPEG. The chosen mode decides whether the image is a
        /// temporary file for reading or a file the user names. The COM objects are released in
        /// finally on every path.
        /// </summary>
        private void StartScanner()
        {
            object? scanner = null;
            object? image = null;
            try
            {
                ScanUseMode mode = ShowScanUseDialog();
                if (mode == ScanUseMode.Cancel)
                    return;

                // The file name uses the ID shown in the form, or a freshly fetched one when the
                // shown ID is not a number.
                long recordID = long.TryParse(txtRegisterID.Text.Trim(), out long reservedRecordID)
                    ? reservedRecordID
                    : documentLogRepository.GetNextRecordID();
                // The extension is fixed to .jpg because the image is acquired as JPEG.
                string suggestedFileName = ElectronicFileStorage.BuildStructuredFileName(
                    dtpDocumentDate.Value.Date,
                    GetSelectedComboColumnValue(cmbCat, "CategoryCode"),
                    recordID,
                    txtSubject.Text,
                    ".jpg");

                string destination;
                if (mode == ScanUseMode.SavePermanently)
                {
                    using SaveFileDialog saveDialog = new()
                    {
                        Title = "Choose where Trovalo should save the scan",
                        InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                        FileName = suggestedFileName,
                        Filter = "JPEG image (*.jpg)|*.jpg",
                        DefaultExt = "jpg",
                        AddExtension = true,
                        OverwritePrompt = true,
                        RestoreDirectory = true
                    };
                    if (saveDialog.ShowDialog(this) != DialogResult.OK)
                        return;
                    destination = Path.GetFullPath(saveDialog.FileName);
                }
                else
                {
                    // Temporary scans go into a subfolder of the user's temp directory under a
                    // unique name; DeleteTemporaryAnalysisFile removes the folder once it is
                    // empty.
                    string scanDirectory = Path.Combine(
                        Path.GetTempPath(),
                        "Trovalo",
                        "DocumentAnalysis");
                    Directory.CreateDirectory(scanDirectory);
                    destination = Path.Combine(scanDirectory, $"Scan_{Guid.NewGuid():N}.jpg");
                }

                Type? wiaType = Type.GetTypeFromProgID("WIA.CommonDialog");
                // Null means the WIA ProgID is not registered.
                if (wiaType is null)
                    throw new InvalidOperationException("Windows Image Acquisition (WIA) is not available on this computer.");

                scanner = Activator.CreateInstance(wiaType)
                    ?? throw new InvalidOperationException("Windows could not create the scanner dialog.");
                // A late-bound call, so argument errors show up only at run time.
                dynamic dynamicScanner = scanner;
                image = dynamicScanner.ShowAcquireImage(
                    1,
                    0,
                    0,
                    "{B96B3CAB-0728-11D3-9D7B-0000F81EF32E}", // JPEG
                    true,
                    true,
                    false);
                if (image is null)
                    return; // The user cancelled the Windows scanner dialog.

                // The save dialog has already asked about overwriting; the old file is removed
                // before the image is written.
                if (File.Exists(destination))
                    File.Delete(destination);

                dynamic dynamicImage = image;
                dynamicImage.SaveFile(destination);

                // Any earlier read-only scan is deleted before this one takes its place.
                DeleteTemporaryAnalysisFile();
                // Only a read-only scan is remembered for deletion; a saved scan stays.
                temporaryAnalysisFilePath = mode == ScanUseMode.ReadOnlyTemporary ? destination : null;
                txtElectronicFile.Text = destination;
                btnOpenElectronicFile.Enabled = true;
                btnAnalyzeDocument.Enabled = CurrentMode != RegisterMode.ViewRecord;
                MessageBox.Show(
                    this,
                    mode == ScanUseMode.ReadOnlyTemporary
                        ? "The scan is ready for reading. Trovalo will delete this temporary image after you save or clear the registration, or close this window." + Environment.NewLine + Environment.NewLine +
                            "Click Read Document to populate the fields. The paper document can then be registered and its cover page printed."
                        : "The scan was saved here:" + Environment.NewLine + destination + Environment.NewLine + Environment.NewLine +
                            "Click Read Document to analyze it.",
                    mode == ScanUseMode.ReadOnlyTemporary ? "Temporary Scan Ready" : "Scan Saved",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }
            catch (COMException ex) when (ex.ErrorCode == unchecked((int)0x80210064))
            {
                // The user closed the scanner program from Windows.
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    this,
                    "Windows could not acquire the scan. Confirm that the scanner is connected and its WIA driver is installed. " +
                    "You can also use the scanner manufacturer's program and then select the saved file with Browse. " + ex.Message,
                    "Start Scanner",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
            finally
            {
                // Released in the reverse order of creation; ReleaseComObject ignores null and
                // non-COM values.
                ReleaseComObject(image);
                ReleaseComObject(scanner);
            }
        }

        private enum ScanUseMode
        {
            Cancel,
            ReadOnlyTemporary,
            SavePermanently
        }

        /// <summary>
        /// A modal choice whose Yes, No and Cancel results map to the three modes. Enter picks Read
        /// Only, and Escape or the close box gives Cancel.
        /// </summary>
        private ScanUseMode ShowScanUseDialog()
        {
            using Form dialog = new()
            {
                Text = "How should Trovalo use this scan?",
                StartPosition = FormStartPosition.CenterParent,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MinimizeBox = false,
                MaximizeBox = false,
                ShowInTaskbar = false,
                ClientSize = new Size(560, 225),
                Font = new Font("Segoe UI", 10)
            };

            Label lblQuestion = new()
            {
                AutoSize = true,
                Location = new Point(22, 20),
                Font = new Font("Segoe UI Semibold", 12),
                Text = "Choose what happens to the scanned image"
            };
            Label lblDescription = new()
            {
                Location = new Point(22, 55),
                Size = new Size(516, 82),
                Text = "Read Only creates a temporary scan so Trovalo can extract information and populate the registration fields. " +
                    "The image is deleted after the registration is saved or cleared, or this window is closed.\r\n\r\n" +
                    "Save Scan lets you choose a permanent file name and location."
            };
            Button btnReadOnly = new()
            {
                Text = "Read Only",
                DialogResult = DialogResult.Yes,
                Location = new Point(196, 166),
                Size = new Size(108, 36)
            };
            Button btnSavePermanently = new()
            {
                Text = "Save Scan",
                DialogResult = DialogResult.No,
                Location = new Point(312, 166),
                Size = new Size(108, 36)
            };
            Button btnCancel = new()
            {
                Text = "Cancel",
                DialogResult = DialogResult.Cancel,
                Location = new Point(428, 166),
                Size = new Size(108, 36)
            };

            dialog.Controls.AddRange([lblQuestion, lblDescription, btnReadOnly, btnSavePermanently, btnCancel]);
            dialog.AcceptButton = btnReadOnly;
            dialog.CancelButton = btnCancel;

            return dialog.ShowDialog(this) switch
            {
                DialogResult.Yes => ScanUseMode.ReadOnlyTemporary,
                DialogResult.No => ScanUseMode.SavePermanently,
                _ => ScanUseMode.Cancel
            };
        }

        /// <summary>
        /// Deletes the read-only scan, if any, and its folder once that folder is empty. The field
        /// is cleared before deleting, so a second call does nothing, and file errors are ignored.
        /// If the file box still shows that path, it is cleared and Open and Read are disabled.
        /// </summary>
        private void DeleteTemporaryAnalysisFile()
        {
            string? path = temporaryAnalysisFilePath;
            temporaryAnalysisFilePath = null;
            if (string.IsNullOrWhiteSpace(path))
                return;

            try
            {
                if (File.Exists(path))
                    File.Delete(path);

                string? directory = Path.GetDirectoryName(path);
                if (!string.IsNullOrWhiteSpace(directory) &&
                    Directory.Exists(directory) &&
                    !Directory.EnumerateFileSystemEntries(directory).Any())
                {
                    Directory.Delete(directory);
                }
            }
            catch
            {
                // Do not block saving or closing.
            }

            if (string.Equals(txtElectronicFile.Text, path, StringComparison.OrdinalIgnoreCase))
            {
                txtElectronicFile.Clear();
                btnOpenElectronicFile.Enabled = false;
                btnAnalyzeDocument.Enabled = false;
            }
        }

        private static void ReleaseComObject(object? value)
        {
            if (value is not null && Marshal.IsComObject(value))
                Marshal.FinalReleaseComObject(value);
        }

        /// <summary>
        /// Edit mode with a stored date and an unchecked picker keeps the stored date; every other
        /// case takes the picker's date with the time dropped.
        /// </summary>
        private DateTime GetSavedDate(DateTimePicker picker, DateTime? originalDate)
        {
            if (CurrentMode == RegisterMode.EditRecord &&
                originalDate.HasValue &&
                !picker.Checked)
            {
                return originalDate.Value.Date;
            }

            return picker.Value.Date;
        }

        /// <summary>
        /// Fills in the cover page. The file number is 'category-folder', so 'A' and '12' give
        /// 'A-12'. The type shows 'code - name', or only the name when there is no code, and the
        /// notes become plain text. The configured logo is used, or else a built-in resource image.
        /// </summary>
        private CoverSheetData CreateCoverSheetData(
            DocumentLogRecord record,
            string folderName,
            string documentTypeName)
        {
            return new CoverSheetData
            {
                FileNumber = record.CategoryCode + "-" + record.FolderNumber,
                RecordID = record.RecordID.ToString(),
                Pages = record.Pages ?? 0,
                DocumentDate = record.DocumentDate,
                RecordedDate = record.RecordedDate,
                DisposeDate = record.RetentionUntil,
                DoNotDispose = record.RetainPermanently,
                FileName = folderName,
                DocumentType = string.IsNullOrWhiteSpace(record.DocumentTypeCode)
                    ? documentTypeName
                    : record.DocumentTypeCode + " - " + documentTypeName,
                Description = record.OriginatingEntity,
                Subject = record.Subject,
                Content = ToPlainNotes(record.Notes),
                Logo = CustomerSettingsRepository.LoadConfiguredLogoOrDefault()
                    ?? Properties.Resources.Stemma_Marina_Militare_Italiana
            };
        }

        /// <summary>
        /// Stores RTF only when the box has visible text, so an empty box saves an empty string
        /// rather than an empty RTF document.
        /// </summary>
        private static string GetRichTextBoxContent(RichTextBox box)
        {
            return string.IsNullOrWhiteSpace(box.Text)
                ? string.Empty
                : box.Rtf ?? string.Empty;
        }

        /// <summary>
        /// Loads stored notes: RTF is loaded with its formatting and plain text as is. RTF that the
        /// box rejects is shown as the readable text stripped out of it.
        /// </summary>
        private static void SetRichTextBoxContent(RichTextBox box, string? value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                box.Clear();
                return;
            }

            if (IsRtf(value))
            {
                try
                {
                    box.Rtf = value;
                    return;
                }
                catch (ArgumentException)
                {
                }
                catch (InvalidOperationException)
                {
                }
            }

            box.Text = IsRtf(value) ? StripReadableTextFromBrokenRtf(value) : value;
        }

        /// <summary>
        /// Plain text of stored notes for the grid and the cover page; text that is not RTF passes
        /// through unchanged. A throwaway RichTextBox does the conversion, and RTF it rejects is
        /// stripped with regular expressions.
        /// </summary>
        internal static string? ToPlainNotes(string? value)
        {
            if (string.IsNullOrWhiteSpace(value) || !IsRtf(value))
                return value;

            using RichTextBox converter = new();
            try
            {
                converter.Rtf = value;
                return converter.Text ?? string.Empty;
            }
            catch (ArgumentException)
            {
                return StripReadableTextFromBrokenRtf(value);
            }
            catch (InvalidOperationException)
            {
                return StripReadableTextFromBrokenRtf(value);
            }
        }

        /// <summary>
        /// Leading whitespace is allowed, and the header match ignores case.
        /// </summary>
        private static bool IsRtf(string value)
        {
            return value.TrimStart().StartsWith("{\\rtf", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Best-effort text from RTF the control cannot parse. Font tables and starred groups go
        /// first, hex escapes become spaces, paragraph marks become line breaks, tab and bullet
        /// words become a tab and '*', and the remaining control words and braces are removed. For
        /// example, '{\rtf1\b Hi\b0\par Bye}' yields 'Hi', a line break, then ' Bye'.
        /// </summary>
        private static string StripReadableTextFromBrokenRtf(string value)
        {
            string text = Regex.Replace(
                value,
                @"\{\\fonttbl.*?\}",
                string.Empty,
                RegexOptions.Singleline);

            text = Regex.Replace(
                text,
                @"\{\\\*.*?\}",
                string.Empty,
                RegexOptions.Singleline);

            text = Regex.Replace(text, @"\\'[0-9a-fA-F]{2}", " ");
            // Paragraph marks are converted before the general control-word removal below, which
            // would otherwise delete them.
            text = Regex.Replace(text, @"\\par(?![a-zA-Z])", Environment.NewLine);
            text = text.Replace(@"\tab", "\t");
            text = text.Replace(@"\bullet", "*");
            text = Regex.Replace(text, @"\\[a-zA-Z]+\d* ?", string.Empty);
            text = text.Replace("{", string.Empty);
            text = text.Replace("}", string.Empty);
            // Spaces or tabs left just before a line break are removed.
            text = Regex.Replace(text, @"[ \t]+\r?\n", Environment.NewLine);

            return text.Trim();
        }

        /// <summary>
        /// Upper-cases the text and keeps its first three letters, dropping digits and punctuation:
        /// ' inv-2x ' gives 'INV', and 'a1b' gives 'AB'.
        /// </summary>
        private static string NormalizeDocumentTypeCode(string code)
        {
            string normalized = code.Trim().ToUpperInvariant();
            return new string(normalized.Where(char.IsLetter).Take(3).ToArray());
        }

        /// <summary>
        /// Colours each row by priority: archived rows grey, checked-out rows cyan, rows whose
        /// document date is more than seven years before today gold, and the rest plain. Every
        /// branch sets all four colours, so a row never keeps colours from an earlier pass. The
        /// date test is strict, so a document dated exactly seven years ago stays plain.
        /// </summary>
        private static void ApplyDocumentAgeHighlight(DataGridView grid)
        {
            if (!grid.Columns.Contains("DocumentDate"))
                return;

            DateTime archiveThreshold = DateTime.Today.AddYears(-7);

            foreach (DataGridViewRow row in grid.Rows)
            {
                // Null or DBNull archive values count as not archived.
                bool isArchived = grid.Columns.Contains("IsArchived") &&
                    row.Cells["IsArchived"].Value is not null &&
                    row.Cells["IsArchived"].Value != DBNull.Value &&
                    Convert.ToBoolean(row.Cells["IsArchived"].Value);

                // Any non-blank circulation status counts as checked out.
                bool isCheckedOut = grid.Columns.Contains("CirculationStatus") &&
                    !string.IsNullOrWhiteSpace(Convert.ToString(row.Cells["CirculationStatus"].Value));

                object? value = row.Cells["DocumentDate"].Value;

                if (isArchived)
                {
                    row.DefaultCellStyle.BackColor = Color.Gainsboro;
                    row.DefaultCellStyle.ForeColor = Color.DimGray;
                    row.DefaultCellStyle.SelectionBackColor = Color.DarkGray;
                    row.DefaultCellStyle.SelectionForeColor = Color.White;
                    continue;
                }

                if (isCheckedOut)
                {
                    row.DefaultCellStyle.BackColor = Color.LightCyan;
                    row.DefaultCellStyle.ForeColor = Color.DarkSlateGray;
                    row.DefaultCellStyle.SelectionBackColor = Color.SteelBlue;
                    row.DefaultCellStyle.SelectionForeColor = Color.White;
                    continue;
                }

                if (value is DateTime documentDate && documentDate.Date < archiveThreshold)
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
    }
}
