/*
 * Loads up to 500 saved document rows on a background task, then filters them locally against the
 * free-text box and per-column criteria controls before binding them to the grid. Search, Enter,
 * the archived toggle and Clear all re-run LoadDocumentsAsync, and so do successful archive and
 * restore actions. A request counter lets only the latest load update the screen. The
 * updatingCriteriaChoices flag mutes criteria change callbacks while the form itself repopulates
 * or clears those controls. Opening a row either previews a cover sheet or opens frmRegister in
 * view or edit mode, and edit is refused for checked-out folders.
 */
using System.Drawing;
using System.Data;
using TalneFen.Properties;

namespace TalneFen;

/// <summary>
/// Lists saved document records so an existing record can be opened for viewing or editing.
/// </summary>
public sealed class frmDocumentLogSelector : Form
{
    /// <summary>
    /// Cap passed to the repository search. When the unfiltered result reaches it, the status text
    /// warns that later documents may be missing.
    /// </summary>
    private const int MaximumDisplayedDocuments = 500;

    /// <summary>
    /// Created on first use through the Repository property, so building the form does no
    /// repository work.
    /// </summary>
    private DocumentLogRepository? repository;
    private readonly MasterDataRepository masterDataRepository = new();
    private readonly TextBox txtSearch = new();
    private readonly Button btnSearch = new();
    private readonly Button btnOpen = new();
    private readonly Button btnArchive = new();
    private readonly Button btnRestore = new();
    private readonly Button btnCancel = new();
    private readonly CheckBox chkShowArchived = new();
    private readonly DataGridView dgvDocuments = new();
    private readonly Label lblStatus = new();
    /// <summary>
    /// Keyed by column name, case-insensitively. MatchesCriteria looks controls up by printable
    /// column name, and PopulateComboChoices receives this map to fill choices.
    /// </summary>
    private readonly Dictionary<string, Control> criteriaBoxes = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Holds the last unfiltered search result. ApplyCriteria rebuilds the filtered table from it
    /// without another search.
    /// </summary>
    private DataTable allDocuments = new();
    /// <summary>
    /// Holds the subset bound to the grid. GetFilteredRecords turns it into the navigation list for
    /// view mode.
    /// </summary>
    private DataTable filteredDocuments = new();
    private readonly RegisterMode targetMode;
    private readonly bool printCoverOnly;
    /// <summary>
    /// Incremented by each load. A load whose captured number is no longer current discards its
    /// result and leaves the busy state to the newer load.
    /// </summary>
    private int loadRequestNumber;
    /// <summary>
    /// True while the form changes criteria controls itself, so their change callback skips
    /// ApplyCriteria.
    /// </summary>
    private bool updatingCriteriaChoices;

    private DocumentLogRepository Repository => repository ??= new DocumentLogRepository();

    public frmDocumentLogSelector(RegisterMode targetMode)
        : this(targetMode, printCoverOnly: false)
    {
    }

    public frmDocumentLogSelector(RegisterMode targetMode, bool printCoverOnly)
    {
        this.targetMode = targetMode;
        this.printCoverOnly = printCoverOnly;
        InitializeSelector();
        // The first search waits until Shown, so the window is visible before loading starts.
        Shown += (_, _) => LoadDocumentsAsync();
    }

    private void InitializeSelector()
    {
        // Print mode takes precedence for the title. Any target mode other than EditRecord is
        // labelled as viewing.
        Text = printCoverOnly
            ? "Select Document Cover Page to Print"
            : targetMode == RegisterMode.EditRecord
                ? "Select Document to Edit"
                : "Select Document to View";
        StartPosition = FormStartPosition.CenterParent;
        WindowState = FormWindowState.Maximized;
        MinimumSize = new Size(1200, 780);
        ClientSize = new Size(1560, 930);
        BackColor = SystemColors.InactiveCaption;

        var lblSearch = new Label
        {
            AutoSize = true,
            Location = new Point(18, 24),
            Text = "Search all:"
        };
        txtSearch.Location = new Point(105, 20);
        txtSearch.Size = new Size(192, 27);
        // Width is fixed at 192; a height of 0 sets no height limit.
        txtSearch.MaximumSize = new Size(192, 0);
        txtSearch.Anchor = AnchorStyles.Top | AnchorStyles.Left;
        txtSearch.KeyDown += TxtSearch_KeyDown;

        var criteriaPanel = CreateCriteriaPanel();
        btnSearch.Text = "Search";
        btnSearch.Location = new Point(315, 18);
        btnSearch.Size = new Size(110, 32);
        btnSearch.Click += BtnSearch_Click;

        var btnClear = new Button
        {
            Text = "Clear",
            Location = new Point(435, 18),
            Size = new Size(90, 32)
        };
        btnClear.Click += (_, _) => ClearCriteria();

        btnOpen.Text = printCoverOnly
            ? "Print Cover Page"
            : targetMode == RegisterMode.EditRecord ? "Edit Selected" : "View Selected";
        btnOpen.Location = new Point(545, 18);
        btnOpen.Size = new Size(140, 32);
        btnOpen.Click += BtnOpen_Click;

        btnArchive.Text = "Archive";
        btnArchive.Location = new Point(705, 18);
        btnArchive.Size = new Size(100, 32);
        // Archive and Restore appear only for editing, and never in cover-print mode.
        btnArchive.Visible = targetMode == RegisterMode.EditRecord && !printCoverOnly;
        btnArchive.Click += BtnArchive_Click;

        btnRestore.Text = "Restore";
        btnRestore.Location = new Point(815, 18);
        btnRestore.Size = new Size(100, 32);
        btnRestore.Visible = targetMode == RegisterMode.EditRecord && !printCoverOnly;
        btnRestore.Click += BtnRestore_Click;

        btnCancel.Text = "Close";
        btnCancel.Location = new Point(925, 18);
        btnCancel.Size = new Size(110, 32);
        btnCancel.Click += (_, _) => Close();

        // The check box is drawn as a toggle button. UpdateShowArchivedAppearance is called here
        // to set its initial text and colour, because CheckedChanged has not fired yet.
        chkShowArchived.Appearance = Appearance.Button;
        chkShowArchived.AutoSize = false;
        chkShowArchived.Location = new Point(1055, 18);
        chkShowArchived.Size = new Size(150, 32);
        chkShowArchived.TextAlign = ContentAlignment.MiddleCenter;
        chkShowArchived.CheckedChanged += ChkShowArchived_CheckedChanged;
        UpdateShowArchivedAppearance();

        lblStatus.AutoSize = true;
        lblStatus.Location = new Point(18, 230);

        dgvDocuments.AllowUserToAddRows = false;
        dgvDocuments.AllowUserToDeleteRows = false;
        dgvDocuments.AllowUserToOrderColumns = true;
        dgvDocuments.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        dgvDocuments.Location = new Point(18, 260);
        dgvDocuments.MultiSelect = false;
        dgvDocuments.ReadOnly = true;
        dgvDocuments.Size = new Size(1500, 660);
        dgvDocuments.CellDoubleClick += DgvDocuments_CellDoubleClick;
        // Grid styling is shared with frmRegister so both screens show documents the same way.
        frmRegister.ConfigureDocumentGrid(dgvDocuments);

        Controls.Add(lblSearch);
        Controls.Add(txtSearch);
        Controls.Add(criteriaPanel);
        Controls.Add(btnSearch);
        Controls.Add(btnClear);
        Controls.Add(btnOpen);
        Controls.Add(btnArchive);
        Controls.Add(btnRestore);
        Controls.Add(btnCancel);
        Controls.Add(chkShowArchived);
        Controls.Add(lblStatus);
        Controls.Add(dgvDocuments);
        HelpButtonHelper.AddHelpButton(this);
    }

    private TableLayoutPanel CreateCriteriaPanel()
    {
        // Four label and control pairs fit in each row of eight columns, and the row count rounds
        // up. For example, 10 columns gives Ceiling(2.5) = 3 rows.
        IReadOnlyList<DocumentListColumn> columns = frmDocumentListCriteria.GetPrintableColumns();
        var panel = new TableLayoutPanel
        {
            Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
            Location = new Point(18, 64),
            Size = new Size(1500, 150),
            ColumnCount = 8,
            RowCount = (int)Math.Ceiling(columns.Count / 4.0),
            AutoScroll = true
        };

        for (int index = 0; index < columns.Count; index++)
        {
            DocumentListColumn column = columns[index];
            var label = new Label
            {
                Text = column.Header,
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleRight,
                Margin = new Padding(4)
            };
            // A criteria change only re-filters the loaded rows locally without searching again,
            // unless the form is itself updating the controls.
            Control box = DocumentCriteriaControlHelper.CreateCriteriaControl(column, (_, _) =>
            {
                if (!updatingCriteriaChoices)
                    ApplyCriteria();
            });
            box.KeyDown += CriteriaTextBox_KeyDown;
            criteriaBoxes[column.Name] = box;
            // Example for index 5: row 1, label in column 2, control in column 3.
            int row = index / 4;
            int column2 = (index % 4) * 2;
            panel.Controls.Add(label, column2, row);
            panel.Controls.Add(box, column2 + 1, row);
        }

        // Even columns hold labels at 115 px and odd columns hold controls at 192 px.
        for (int column2 = 0; column2 < panel.ColumnCount; column2++)
        {
            panel.ColumnStyles.Add(column2 % 2 == 0
                ? new ColumnStyle(SizeType.Absolute, 115)
                : new ColumnStyle(SizeType.Absolute, 192));
        }
        for (int row = 0; row < panel.RowCount; row++)
            panel.RowStyles.Add(new RowStyle(SizeType.Absolute, 42));

        return panel;
    }

    private void TxtSearch_KeyDown(object? sender, KeyEventArgs e)
    {
        if (e.KeyCode != Keys.Enter)
            return;

        // Suppressing the key press keeps Enter from being passed on to the text box after the
        // reload is started.
        e.SuppressKeyPress = true;
        LoadDocumentsAsync();
    }

    private void BtnSearch_Click(object? sender, EventArgs e) => LoadDocumentsAsync();

    private void CriteriaTextBox_KeyDown(object? sender, KeyEventArgs e)
    {
        if (e.KeyCode != Keys.Enter)
            return;
        e.SuppressKeyPress = true;
        // Enter in a criteria control triggers a full reload, not just a local re-filter.
        LoadDocumentsAsync();
    }

    private void DgvDocuments_CellDoubleClick(object? sender, DataGridViewCellEventArgs e)
    {
        // RowIndex is -1 for the header row, which must not open anything.
        if (e.RowIndex >= 0)
            OpenSelectedDocument();
    }

    private void BtnOpen_Click(object? sender, EventArgs e) => OpenSelectedDocument();

    private void BtnArchive_Click(object? sender, EventArgs e)
    {
        DocumentLogRecord? record = GetSelectedRecord();
        if (record is null)
            return;
        if (record.IsArchived)
        {
            MessageBox.Show("This document is already archived.", "Archive", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        using var dialog = new frmArchiveDocumentDialog(record);
        if (dialog.ShowDialog(this) != DialogResult.OK)
            return;
        try
        {
            // The list reloads only after a successful archive. On failure the message is shown
            // and the current list stays.
            Repository.ArchiveDocument(record, dialog.ArchiveReason);
            LoadDocumentsAsync();
        }
        catch (Exception ex)
        {
            MessageBox.Show("Could not archive the document. " + ex.Message, "Archive", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private void BtnRestore_Click(object? sender, EventArgs e)
    {
        DocumentLogRecord? record = GetSelectedRecord();
        if (record is null)
            return;
        if (!record.IsArchived)
        {
            MessageBox.Show("This document is not archived.", "Restore", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        if (MessageBox.Show("Restore this document to the active log?", "Restore", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            return;
        try
        {
            // As with archiving, a reload follows only when the restore call does not throw.
            Repository.RestoreDocument(record);
            LoadDocumentsAsync();
        }
        catch (Exception ex)
        {
            MessageBox.Show("Could not restore the document. " + ex.Message, "Restore", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Runs as async void from event handlers. Its own try/catch is what keeps search failures from
    /// escaping as unhandled exceptions.
    /// </summary>
    private async void LoadDocumentsAsync()
    {
        // The number is captured before any await, so each call can later tell whether it is still
        // the latest.
        int requestNumber = ++loadRequestNumber;
        SetSearchBusy(true);
        // Yielding returns to the message loop, so the wait cursor, disabled buttons and loading
        // text can paint before the search starts.
        await Task.Yield();

        try
        {
            // Control values are read here on the UI thread, because the Task.Run body must not
            // touch controls.
            bool includeArchived = chkShowArchived.Checked;
            string searchText = txtSearch.Text.Trim();
            DataTable results = await Task.Run(() =>
                Repository.SearchDocumentsForScreen(searchText, includeArchived, MaximumDisplayedDocuments));
            // A newer load has started or the form was closed. The result is dropped, and the
            // finally block also skips clearing the busy state.
            if (requestNumber != loadRequestNumber || IsDisposed)
                return;

            allDocuments = results;
            // The flag stops each combo repopulation from re-filtering. A single ApplyCriteria
            // call follows instead.
            updatingCriteriaChoices = true;
            try
            {
                DocumentCriteriaControlHelper.PopulateComboChoices(
                    criteriaBoxes.Values,
                    criteriaBoxes,
                    allDocuments);
            }
            finally
            {
                updatingCriteriaChoices = false;
            }
            ApplyCriteria();
        }
        catch (Exception ex)
        {
            // After a failure, both tables are reset and the grid is unbound, so no stale rows
            // remain selectable.
            allDocuments = new DataTable();
            filteredDocuments = new DataTable();
            dgvDocuments.DataSource = null;
            lblStatus.Text = "Search failed.";
            MessageBox.Show("Could not load documents. " + ex.Message, "Document Search", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            if (requestNumber == loadRequestNumber && !IsDisposed)
                SetSearchBusy(false);
        }
    }

    private void SetSearchBusy(bool busy)
    {
        UseWaitCursor = busy;
        btnSearch.Enabled = !busy;
        chkShowArchived.Enabled = !busy;
        // When busy ends, the text is left unchanged so it keeps what ApplyCriteria or the failure
        // path wrote.
        lblStatus.Text = busy
            ? (chkShowArchived.Checked ? "Loading active and archived documents..." : "Loading active documents...")
            : lblStatus.Text;
    }

    private void ChkShowArchived_CheckedChanged(object? sender, EventArgs e)
    {
        UpdateShowArchivedAppearance();
        // Refresh repaints the toggle at once, before the reload begins.
        chkShowArchived.Refresh();
        LoadDocumentsAsync();
    }

    private void UpdateShowArchivedAppearance()
    {
        chkShowArchived.Text = chkShowArchived.Checked ? "Archived: Shown" : "Archived: Hidden";
        chkShowArchived.BackColor = chkShowArchived.Checked ? Color.LightGreen : SystemColors.Control;
        chkShowArchived.Font = new Font(chkShowArchived.Font, chkShowArchived.Checked ? FontStyle.Bold : FontStyle.Regular);
    }

    private void ApplyCriteria()
    {
        // Clone copies only the schema. Each row that passes both the free-text test and the
        // per-column test is then imported.
        filteredDocuments = allDocuments.Clone();
        foreach (DataRow row in allDocuments.Rows)
        {
            if (MatchesGlobalSearch(row) && MatchesCriteria(row))
                filteredDocuments.ImportRow(row);
        }

        dgvDocuments.SuspendLayout();
        try
        {
            dgvDocuments.DataSource = filteredDocuments;
            frmRegister.ApplyDocumentGridColumnWidths(dgvDocuments);
        }
        finally
        {
            dgvDocuments.ResumeLayout();
        }

        // The check uses the unfiltered count. For example, if 500 rows are returned and 12 match,
        // the status reads "12 document(s) shown from the first 500."
        lblStatus.Text = allDocuments.Rows.Count >= MaximumDisplayedDocuments
            ? filteredDocuments.Rows.Count + " document(s) shown from the first " + MaximumDisplayedDocuments + ". Add search criteria to narrow the results."
            : filteredDocuments.Rows.Count + " document(s) shown.";
    }

    /// <summary>
    /// Whitespace or empty text accepts every row. Otherwise a row is kept when the text appears,
    /// case-insensitively, in the display value of any of its columns.
    /// </summary>
    private bool MatchesGlobalSearch(DataRow row)
    {
        string query = txtSearch.Text.Trim();
        if (string.IsNullOrWhiteSpace(query))
            return true;

        foreach (DataColumn column in row.Table.Columns)
        {
            if (frmDocumentListCriteria.GetDisplayValue(row, column.ColumnName)
                .Contains(query, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Criteria combine with AND. Each non-empty criterion must be a case-insensitive substring of
    /// that column's display value. Columns with no control or a blank criterion are skipped.
    /// </summary>
    private bool MatchesCriteria(DataRow row)
    {
        foreach (DocumentListColumn column in frmDocumentListCriteria.GetPrintableColumns())
        {
            if (!criteriaBoxes.TryGetValue(column.Name, out Control? control))
                continue;
            string query = DocumentCriteriaControlHelper.GetCriteriaText(control);
            if (string.IsNullOrWhiteSpace(query))
                continue;
            if (!frmDocumentListCriteria.GetDisplayValue(row, column.Name)
                .Contains(query, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Clearing with the flag set avoids one re-filter per control. A single reload runs
    /// afterwards.
    /// </summary>
    private void ClearCriteria()
    {
        txtSearch.Clear();
        updatingCriteriaChoices = true;
        try
        {
            foreach (Control box in criteriaBoxes.Values)
                DocumentCriteriaControlHelper.ClearCriteria(box);
        }
        finally
        {
            updatingCriteriaChoices = false;
        }
        LoadDocumentsAsync();
    }

    private void OpenSelectedDocument()
    {
        // Handles both a missing current row and a row not backed by a DataRowView.
        if (dgvDocuments.CurrentRow?.DataBoundItem is not DataRowView rowView)
        {
            MessageBox.Show("Select a document first.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        var record = Repository.CreateRecordFromRow(rowView.Row);
        // The checked-out block applies only when targetMode is EditRecord. Viewing still proceeds
        // for such folders.
        if (targetMode == RegisterMode.EditRecord && IsFolderCheckedOut(rowView.Row))
        {
            // The holder's name is appended to the message only when it is non-blank.
            string checkedOutTo = Convert.ToString(rowView.Row["CheckedOutTo"]) ?? string.Empty;
            MessageBox.Show(
                "This folder is checked out" +
                (string.IsNullOrWhiteSpace(checkedOutTo) ? "." : " to " + checkedOutTo + ".") +
                Environment.NewLine +
                "It can be viewed, but it cannot be edited until it is checked back in.",
                "File Is Checked Out",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
            return;
        }

        // Cover-print mode previews the cover sheet and never opens the register window.
        if (printCoverOnly)
        {
            CoverSheetPrinter.ShowPreview(this, CreateCoverSheetData(record));
            return;
        }

        // In view mode, the register receives the filtered records and this row's index in its
        // table. Because the grid is bound to filteredDocuments, that index matches the order of
        // GetFilteredRecords.
        frmRegister window = targetMode == RegisterMode.ViewRecord
            ? new frmRegister(targetMode, record, GetFilteredRecords(), rowView.Row.Table.Rows.IndexOf(rowView.Row))
            : new frmRegister(targetMode, record);
        // Shown modeless with this form as owner, so the selector stays open.
        window.Show(this);
    }

    private List<DocumentLogRecord> GetFilteredRecords()
    {
        var records = new List<DocumentLogRecord>();
        // Records are built in table order so positions line up with row indexes.
        foreach (DataRow row in filteredDocuments.Rows)
            records.Add(Repository.CreateRecordFromRow(row));
        return records;
    }

    private DocumentLogRecord? GetSelectedRecord()
    {
        if (dgvDocuments.CurrentRow?.DataBoundItem is not DataRowView rowView)
        {
            MessageBox.Show("Select a document first.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return null;
        }

        return Repository.CreateRecordFromRow(rowView.Row);
    }

    /// <summary>
    /// A folder counts as checked out when a CirculationStatus column exists and has a non-blank
    /// value. If the column is missing, the result is false.
    /// </summary>
    private static bool IsFolderCheckedOut(DataRow row)
    {
        return row.Table.Columns.Contains("CirculationStatus")
            && !string.IsNullOrWhiteSpace(Convert.ToString(row["CirculationStatus"]));
    }

    private CoverSheetData CreateCoverSheetData(DocumentLogRecord record)
    {
        // FileNumber joins category and folder, so "A" and "12" give "A-12". Missing pages become
        // 0. When no configured logo is returned, the embedded resource image is used.
        return new CoverSheetData
        {
            FileNumber = record.CategoryCode + "-" + record.FolderNumber,
            RecordID = record.RecordID.ToString(),
            Pages = record.Pages ?? 0,
            DocumentDate = record.DocumentDate,
            RecordedDate = record.RecordedDate,
            DisposeDate = record.RetentionUntil,
            DoNotDispose = record.RetainPermanently,
            FileName = GetFolderName(record),
            DocumentType = GetDocumentTypeName(record),
            Description = record.OriginatingEntity,
            Subject = record.Subject,
            Content = frmRegister.ToPlainNotes(record.Notes),
            Logo = CustomerSettingsRepository.LoadConfiguredLogoOrDefault() ?? Resources.Stemma_Marina_Militare_Italiana
        };
    }

    /// <summary>
    /// Scans master folders for a case-insensitive match on both category and folder number. No
    /// match or any exception falls back to the folder number.
    /// </summary>
    private string GetFolderName(DocumentLogRecord record)
    {
        try
        {
            foreach (DataRow row in masterDataRepository.GetFolders().Rows)
            {
                bool sameCategory = string.Equals(Convert.ToString(row["CategoryCode"]), record.CategoryCode, StringComparison.OrdinalIgnoreCase);
                bool sameFolder = string.Equals(Convert.ToString(row["FolderNumber"]), record.FolderNumber, StringComparison.OrdinalIgnoreCase);
                if (sameCategory && sameFolder)
                    return Convert.ToString(row["FolderName"]) ?? record.FolderNumber;
            }
        }
        catch
        {
        }

        return record.FolderNumber;
    }

    /// <summary>
    /// A blank code gives an empty string. A match gives "code - name", such as "INV - Invoice". No
    /// match or an exception returns the bare code.
    /// </summary>
    private string GetDocumentTypeName(DocumentLogRecord record)
    {
        if (string.IsNullOrWhiteSpace(record.DocumentTypeCode))
            return string.Empty;

        try
        {
            foreach (DataRow row in Repository.GetDocumentTypes().Rows)
            {
                if (string.Equals(Convert.ToString(row["DocumentTypeCode"]), record.DocumentTypeCode, StringComparison.OrdinalIgnoreCase))
                {
                    string name = Convert.ToString(row["DocumentTypeName"]) ?? string.Empty;
                    return record.DocumentTypeCode + " - " + name;
                }
            }
        }
        catch
        {
        }

        return record.DocumentTypeCode;
    }
}
