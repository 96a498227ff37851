/*
 * Loads documents from the repository once per load, then filters those rows in memory against one
 * criteria control per column and sends the matching rows, with a summary of the criteria, to a
 * print preview. The constructor builds the controls, and the form's Shown event starts the first
 * load. Turning the archived toggle on or off starts a new load, and a request counter makes sure
 * only the newest load updates the form. ApplyCriteria rebuilds filteredDocuments from
 * allDocuments, and that table feeds both the grid and the printer. The static helpers
 * GetDisplayValue and TryParseDate are internal, so other types can share the same display text
 * and date parsing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows.Forms;

namespace TalneFen;

public sealed class frmDocumentListCriteria : Form
{
    // Column order requested for the criteria form and printed list.
    private static readonly DocumentListColumn[] Columns =
    [
        new("RecordID", "ID"),
        new("CollectionName", "Collection"),
        new("CategoryCode", "Category"),
        new("FolderNumber", "Folder"),
        new("FolderName", "Folder Name"),
        new("DocumentTypeCode", "Type"),
        new("MediaTypeName", "Media"),
        new("DocumentDate", "Doc Date"),
        new("RecordedDate", "Recorded"),
        new("DateSequence", "Sequence"),
        new("Pages", "Pages"),
        new("OriginatingEntity", "Document Origin"),
        new("Subject", "Subject"),
        new("Notes", "Notes"),
        new("ActionRequiredDate", "Action Due"),
        new("Action", "Action"),
        new("RetentionDescription", "Retention"),
        new("RetentionUntil", "Keep Until"),
        new("IsArchived", "Archived"),
        new("ArchivedDate", "Archived Date"),
        new("ArchiveRecordID", "Archive ID"),
        new("ArchiveReason", "Archive Reason"),
        new("CirculationStatus", "Out Status"),
        new("CheckedOutTo", "Out To"),
        new("FileStorageMode", "File Mode"),
        new("OriginalFileName", "Electronic File")
    ];

    private readonly DocumentLogRepository repository = new();
    /// <summary>
    /// Holds one criteria control per entry in Columns, keyed by column name and compared without
    /// regard to case.
    /// </summary>
    private readonly Dictionary<string, Control> criteriaBoxes =
        new(StringComparer.OrdinalIgnoreCase);
    private readonly DataGridView dgvDocuments = new();
    private readonly CheckBox chkShowArchived = new();
    private readonly Label lblStatus = new();
    /// <summary>
    /// allDocuments holds the rows from the latest successful load, and filteredDocuments is
    /// rebuilt from it each time ApplyCriteria runs.
    /// </summary>
    private DataTable allDocuments = new();
    private DataTable filteredDocuments = new();
    /// <summary>
    /// Each load increments this counter and keeps its own number, so a load that finishes after a
    /// newer one has started throws away its result.
    /// </summary>
    private int loadRequestNumber;

    public frmDocumentListCriteria()
    {
        InitializeCriteriaForm();
        // The first load waits for Shown so the form is already visible while it runs, and
        // LoadDocumentsAsync catches its own exceptions.
        Shown += async (_, _) => await LoadDocumentsAsync();
    }

    private void InitializeCriteriaForm()
    {
        // Build the criteria panel, action buttons, and matching documents grid.
        Text = "Print Document List";
        StartPosition = FormStartPosition.CenterParent;
        WindowState = FormWindowState.Maximized;
        BackColor = SystemColors.InactiveCaption;
        int columnCount = 8;
        // Four label/control pairs fit on each row, which is why there are eight columns: 26
        // columns / 4 = 6.5, rounded up to 7 rows.
        int rowCount = (int)Math.Ceiling(Columns.Length / 4m);
        var table = new TableLayoutPanel
        {
            Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
            Location = new Point(18, 64),
            Size = new Size(1500, 150),
            ColumnCount = columnCount,
            RowCount = rowCount,
            AutoScroll = true
        };

        for (var i = 0; i < Columns.Length; i++)
        {
            var column = Columns[i];
            var label = new Label
            {
                Text = column.Header,
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleLeft,
                Margin = new Padding(4)
            };
            // The helper is handed ApplyCriteria as a callback, so a criteria control can
            // re-filter the grid whenever the helper invokes it.
            var box = DocumentCriteriaControlHelper.CreateCriteriaControl(
                column,
                delegate
                {
                    ApplyCriteria();
                    return;
                });
            box.KeyDown += CriteriaTextBox_KeyDown;
            criteriaBoxes[column.Name] = box;
            // Index 9 (DateSequence) goes to row 2, with its label in column 2 and its control in
            // column 3.
            var row = i / 4;
            var column2 = (i % 4) * 2;
            table.Controls.Add(label, column2, row);
            table.Controls.Add(box, column2 + 1, row);
        }

        for (var i = 0; i < table.ColumnCount; i++)
        {
            // Even columns hold labels at 115 px and odd columns hold controls at 192 px, so four
            // pairs take 1228 px.
            table.ColumnStyles.Add(i % 2 == 0
                ? new ColumnStyle(SizeType.Absolute, 115)
                : new ColumnStyle(SizeType.Absolute, 192));
        }

        for (var i = 0; i < table.RowCount; i++)
        {
            table.RowStyles.Add(new RowStyle(SizeType.Absolute, 42));
        }

        var btnApply = CreateButton("Apply Criteria", 18, 18, 135);
        btnApply.Click += delegate
        {
            ApplyCriteria();
            return;
        };
        var btnClear = CreateButton("Clear", 165, 18, 90);
        btnClear.Click += delegate
        {
            ClearCriteria();
            return;
        };
        var btnPreview = CreateButton("Print Preview", 267, 18, 135);
        btnPreview.Click += BtnPrintPreview_Click;
        var btnClose = CreateButton("Close", 414, 18, 90);
        btnClose.Click += delegate
        {
            Close();
            return;
        };

        // The archived toggle triggers a new load instead of an in-memory filter, because the
        // archived flag is sent to the repository query.
        chkShowArchived.Appearance = Appearance.Button;
        chkShowArchived.AutoSize = false;
        chkShowArchived.Location = new Point(525, 18);
        chkShowArchived.Size = new Size(150, 34);
        chkShowArchived.TextAlign = ContentAlignment.MiddleCenter;
        chkShowArchived.CheckedChanged += delegate
        {
            UpdateShowArchivedAppearance();
            // Refresh repaints the new text and color right away, before the load starts; the load
            // runs without being awaited, and the request counter handles any overlap.
            chkShowArchived.Refresh();
            _ = LoadDocumentsAsync();
            return;
        };
        UpdateShowArchivedAppearance();

        lblStatus.AutoSize = true;
        lblStatus.Location = new Point(18, 255);

        dgvDocuments.AllowUserToAddRows = false;
        dgvDocuments.AllowUserToDeleteRows = false;
        dgvDocuments.AllowUserToOrderColumns = true;
        dgvDocuments.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        dgvDocuments.Location = new Point(18, 282);
        dgvDocuments.ReadOnly = true;
        dgvDocuments.Size = new Size(1500, 640);
        frmRegister.ConfigureDocumentGrid(dgvDocuments);

        Controls.Add(table);
        Controls.Add(btnApply);
        Controls.Add(btnClear);
        Controls.Add(btnPreview);
        Controls.Add(btnClose);
        Controls.Add(chkShowArchived);
        Controls.Add(lblStatus);
        Controls.Add(dgvDocuments);
        HelpButtonHelper.AddHelpButton(this);
    }

    private static Button CreateButton(string text, int x, int y, int width)
    {
        return new Button
        {
            Text = text,
            Location = new Point(x, y),
            Size = new Size(width, 34)
        };
    }

    private void CriteriaTextBox_KeyDown(object? sender, KeyEventArgs e)
    {
        if (e.KeyCode != Keys.Enter)
            return;

        // Suppressing the key press keeps Enter from being passed on to the control once it has
        // been used to apply the criteria.
        e.SuppressKeyPress = true;
        ApplyCriteria();
    }

    private async Task LoadDocumentsAsync()
    {
        var requestNumber = ++loadRequestNumber;
        chkShowArchived.Enabled = false;
        UseWaitCursor = true;
        lblStatus.Text = chkShowArchived.Checked
            ? "Loading active and archived documents..."
            : "Loading active documents...";
        // Yielding lets the status text and wait cursor paint before the query starts.
        await Task.Yield();

        try
        {
            // The flag is read on the UI thread before the work moves to a pool thread, where the
            // control must not be touched.
            var includeArchived = chkShowArchived.Checked;
            var documents = await Task.Run(delegate
            {
                // The search text is empty, so the only filter passed to the query is the archived
                // flag.
                return repository.SearchDocuments(string.Empty, includeArchived);
            });
            // A result is dropped if a newer load has started or the form has been closed in the
            // meantime.
            if (requestNumber != loadRequestNumber || IsDisposed)
                return;

            allDocuments = documents;
            // Combo choices are refilled from the fresh rows before filtering, so the lists match
            // the data just loaded.
            DocumentCriteriaControlHelper.PopulateComboChoices(criteriaBoxes.Values, criteriaBoxes, allDocuments);
            ApplyCriteria();
        }
        catch (Exception ex)
        {
            // After a failure both tables are reset to empty, so later filtering and printing work
            // on no rows instead of old data.
            allDocuments = new DataTable();
            filteredDocuments = new DataTable();
            dgvDocuments.DataSource = null;
            lblStatus.Text = "Could not load documents.";
            MessageBox.Show(
                this,
                "Could not load documents. " + ex.Message,
                "Print Document List",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }
        finally
        {
            // Only the newest request turns the toggle and cursor back on, so an older load that
            // finishes late cannot re-enable them while a newer one is still running.
            if (requestNumber == loadRequestNumber && !IsDisposed)
            {
                chkShowArchived.Enabled = true;
                UseWaitCursor = false;
            }
        }
    }

    private void UpdateShowArchivedAppearance()
    {
        chkShowArchived.Text = chkShowArchived.Checked ? "Archived: Shown" : "Archived: Hidden";
        chkShowArchived.BackColor = chkShowArchived.Checked ? Color.LightGreen : SystemColors.Control;
        chkShowArchived.Font = new Font(
            chkShowArchived.Font,
            chkShowArchived.Checked ? FontStyle.Bold : FontStyle.Regular);
    }

    private void ApplyCriteria()
    {
        // Re-filter the already-loaded documents instead of re-querying SQL for each keystroke.
        filteredDocuments = allDocuments.Clone();

        foreach (DataRow row in allDocuments.Rows)
        {
            if (MatchesCriteria(row))
                filteredDocuments.ImportRow(row);
        }

        dgvDocuments.DataSource = filteredDocuments;
        frmRegister.ApplyDocumentGridColumnWidths(dgvDocuments);
        lblStatus.Text = filteredDocuments.Rows.Count + " document(s) selected for printing.";
    }

    private bool MatchesCriteria(DataRow row)
    {
        // Most criteria behave like "contains" filters. Date columns require an exact date
        // match because filtering 2026 by "contains 26" would otherwise be misleading.
        foreach (var column in Columns)
        {
            if (!criteriaBoxes.TryGetValue(column.Name, out var box))
                continue;

            var criterion = DocumentCriteriaControlHelper.GetCriteriaText(box);
            if (string.IsNullOrWhiteSpace(criterion))
                continue;

            // Rows are matched against the same text the helper produces for display, so Archived
            // is compared as Yes/No and a criterion of "yes" matches archived rows.
            var value = GetDisplayValue(row, column.Name);
            // A date column uses exact-day matching only when the criterion parses as a date;
            // other text falls through to the contains test. The row value is read back the same
            // way, from its invariant text; one that does not parse as a date never matches.
            if (IsDateColumn(column.Name) && TryParseDate(criterion, out var date))
            {
                if (!TryParseDate(value, out var rowDate) ||
                    rowDate.Date != date.Date)
                {
                    return false;
                }
                continue;
            }

            // This is a case-insensitive substring test, so "sm" matches "Smith". RetentionUntil
            // does not end in "Date", so it is also matched this way.
            if (!value.Contains(criterion, StringComparison.OrdinalIgnoreCase))
                return false;
        }

        return true;
    }

    private void ClearCriteria()
    {
        foreach (var box in criteriaBoxes.Values)
            DocumentCriteriaControlHelper.ClearCriteria(box);

        ApplyCriteria();
    }

    private void BtnPrintPreview_Click(object? sender, EventArgs e)
    {
        // Filtering again first makes the preview reflect what is in the controls now, even if the
        // user never pressed Apply.
        ApplyCriteria();

        if (filteredDocuments.Rows.Count == 0)
        {
            MessageBox.Show(
                this,
                "No documents match the selected criteria.",
                "Print Document List",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
            return;
        }

        DocumentListPrinter.ShowPreview(this, filteredDocuments, GetCriteriaSummary());
    }

    private Dictionary<string, string> GetCriteriaSummary()
    {
        var summary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var column in Columns)
        {
            // Entries are keyed by header. "Archived" is the header of IsArchived, so a typed
            // "Yes" becomes "Yes (including archived records)" below.
            if (criteriaBoxes.TryGetValue(column.Name, out var box) &&
                !string.IsNullOrWhiteSpace(DocumentCriteriaControlHelper.GetCriteriaText(box)))
            {
                summary[column.Header] = DocumentCriteriaControlHelper.GetCriteriaText(box);
            }
        }

        if (chkShowArchived.Checked)
        {
            summary["Archived"] = summary.TryGetValue("Archived", out var archiveCriteria)
                ? archiveCriteria + " (including archived records)"
                : "Including archived records";
        }

        return summary;
    }

    /// <summary>
    /// Gives callers the same static array, exposed as a read-only list.
    /// </summary>
    internal static IReadOnlyList<DocumentListColumn> GetPrintableColumns() => Columns;

    /// <summary>
    /// A missing column or a DBNull value gives an empty string, so any non-empty criterion on it
    /// fails. Dates use invariant formats, so 5 March 2024 becomes "03/05/2024", or "2024-03-05"
    /// for DateSequence.
    /// </summary>
    internal static string GetDisplayValue(DataRow row, string columnName)
    {
        if (!row.Table.Columns.Contains(columnName) || row[columnName] == DBNull.Value)
            return string.Empty;

        var value = row[columnName];
        if (string.Equals(columnName, "Notes", StringComparison.OrdinalIgnoreCase))
            return frmRegister.ToPlainNotes(Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty);

        if (value is DateTime date)
        {
            var format = string.Equals(columnName, "DateSequence", StringComparison.OrdinalIgnoreCase)
                ? "yyyy-MM-dd"
                : "MM/dd/yyyy";
            return date.ToString(format, CultureInfo.InvariantCulture);
        }

        if (value is bool flag)
            return flag ? "Yes" : "No";

        return Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty;
    }

    private static bool IsDateColumn(string columnName)
    {
        // Matches DocumentDate, RecordedDate, ActionRequiredDate, ArchivedDate and DateSequence.
        return columnName.EndsWith("Date", StringComparison.OrdinalIgnoreCase) ||
               string.Equals(columnName, "DateSequence", StringComparison.OrdinalIgnoreCase);
    }

    internal static bool TryParseDate(string value, out DateTime date)
    {
        // The fixed invariant formats are tried first and the current culture is the fallback, so
        // "2024-03-05" and "3/5/2024" both parse whatever the machine's locale.
        return DateTime.TryParseExact(
                   value,
                   ["MM/dd/yyyy", "M/d/yyyy", "yyyy-MM-dd"],
                   CultureInfo.InvariantCulture,
                   DateTimeStyles.None,
                   out date) ||
               DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out date);
    }
}

/// <summary>
/// A positional record, so two columns with the same Name and Header compare as equal.
/// </summary>
public sealed record DocumentListColumn(string Name, string Header);
