using System.Data;

namespace TalneFen;

/// <summary>
/// Puts archived documents into a new archive container, or picks an existing container, and prints the
/// container's label.
/// </summary>
internal sealed class frmArchiveLabelSelector : Form
{
    private readonly DocumentLogRepository repository = new();
    private readonly TextBox txtSearch = new();
    private readonly CheckBox chkIncludeActive = new();
    private readonly DataGridView dgvCandidates = new();
    private readonly DateTimePicker dtpArchiveDate = new();
    private readonly TextBox txtArchiveReason = new();
    private readonly NumericUpDown nudContainerID = new();
    private readonly Label lblStatus = new();

    public frmArchiveLabelSelector()
    {
        Name = nameof(frmArchiveLabelSelector);
        Text = "Archive Container Labels";
        StartPosition = FormStartPosition.CenterParent;
        ClientSize = new Size(1180, 720);
        BackColor = SystemColors.InactiveCaption;

        var header = new Panel { Dock = DockStyle.Top, Height = 76, BackColor = Color.Navy };
        header.Controls.Add(new Label { Text = "Archive Container Labels", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, ForeColor = Color.Lavender, Font = new Font("Times New Roman", 24f, FontStyle.Bold) });
        Controls.Add(header);

        Controls.Add(new Label { Text = "Search", Location = new Point(20, 99), AutoSize = true });
        txtSearch.Name = "txtSearch";
        txtSearch.Location = new Point(90, 96);
        txtSearch.Size = new Size(320, 27);
        txtSearch.KeyDown += (_, e) =>
        {
            if (e.KeyCode == Keys.Enter) LoadCandidates();
        };
        Controls.Add(txtSearch);
        chkIncludeActive.Name = "chkIncludeActive";
        chkIncludeActive.Text = "Include active documents";
        chkIncludeActive.Location = new Point(430, 97);
        chkIncludeActive.Size = new Size(220, 24);
        chkIncludeActive.CheckedChanged += (_, _) => LoadCandidates();
        Controls.Add(chkIncludeActive);
        AddButton("Search", 660, 92, LoadCandidates);

        dgvCandidates.Name = "dgvCandidates";
        dgvCandidates.Location = new Point(20, 136);
        dgvCandidates.Size = new Size(1140, 430);
        dgvCandidates.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
        dgvCandidates.AllowUserToAddRows = false;
        dgvCandidates.AllowUserToDeleteRows = false;
        dgvCandidates.RowHeadersVisible = false;
        dgvCandidates.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        dgvCandidates.DataBindingComplete += (_, _) =>
        {
            foreach (DataGridViewColumn column in dgvCandidates.Columns) column.ReadOnly = column.Name != "Select";
        };
        Controls.Add(dgvCandidates);

        int y = 584;
        Controls.Add(new Label { Text = "Archive date", Location = new Point(20, y + 3), AutoSize = true, Anchor = AnchorStyles.Bottom | AnchorStyles.Left });
        dtpArchiveDate.Name = "dtpArchiveDate";
        dtpArchiveDate.Location = new Point(130, y);
        dtpArchiveDate.Format = DateTimePickerFormat.Short;
        dtpArchiveDate.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        Controls.Add(dtpArchiveDate);
        Controls.Add(new Label { Text = "Reason", Location = new Point(350, y + 3), AutoSize = true, Anchor = AnchorStyles.Bottom | AnchorStyles.Left });
        txtArchiveReason.Name = "txtArchiveReason";
        txtArchiveReason.Location = new Point(420, y);
        txtArchiveReason.Size = new Size(420, 27);
        txtArchiveReason.MaxLength = 250;
        txtArchiveReason.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        Controls.Add(txtArchiveReason);
        AddButton("New Container", 860, y - 4, AssignNewContainer, 170);

        y += 44;
        Controls.Add(new Label { Text = "Existing container", Location = new Point(20, y + 3), AutoSize = true, Anchor = AnchorStyles.Bottom | AnchorStyles.Left });
        nudContainerID.Name = "nudContainerID";
        nudContainerID.Location = new Point(170, y);
        nudContainerID.Maximum = 999999999;
        nudContainerID.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        Controls.Add(nudContainerID);
        AddButton("Print Existing", 300, y - 4, PrintExistingContainer, 150);
        AddButton("Close", 1060, y - 4, Close);

        lblStatus.Location = new Point(470, y + 3);
        lblStatus.Size = new Size(560, 24);
        lblStatus.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        Controls.Add(lblStatus);

        HelpButtonHelper.AddHelpButton(this);
        Shown += (_, _) => LoadCandidates();
    }

    private void AddButton(string text, int x, int y, Action action, int width = 100)
    {
        var button = new Button { Text = text, Name = "btn" + text.Replace(" ", string.Empty), Location = new Point(x, y), Size = new Size(width, 34), BackColor = Color.Lavender };
        button.Anchor = y > 500 ? AnchorStyles.Bottom | AnchorStyles.Left : AnchorStyles.Top | AnchorStyles.Left;
        button.Click += (_, _) => action();
        Controls.Add(button);
    }

    private void LoadCandidates()
    {
        try
        {
            var candidates = repository.GetArchiveLabelCandidates(txtSearch.Text, chkIncludeActive.Checked);
            candidates.Columns.Add("Select", typeof(bool)).SetOrdinal(0);
            foreach (DataRow row in candidates.Rows) row["Select"] = false;
            dgvCandidates.DataSource = candidates;
            lblStatus.Text = $"{candidates.Rows.Count} document(s) listed.";
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, "Could not load the documents. " + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private void AssignNewContainer()
    {
        dgvCandidates.EndEdit();
        var selected = (dgvCandidates.DataSource as DataTable)?.Rows.Cast<DataRow>().Where(row => row["Select"] is true).ToList() ?? [];
        if (selected.Count == 0)
        {
            MessageBox.Show(this, "Tick at least one document for the new container.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        try
        {
            long containerID = repository.AssignArchiveGroup(
                selected.Select(row => new DocumentLogRecord
                {
                    RecordID = (long)row["RecordID"],
                    CategoryCode = (string)row["CategoryCode"],
                    FolderNumber = (string)row["FolderNumber"],
                    DocumentDate = (DateTime)row["DocumentDate"],
                    RecordedDate = (DateTime)row["RecordedDate"],
                    DateSequence = (DateTime)row["DateSequence"]
                }).ToList(),
                dtpArchiveDate.Value.Date,
                txtArchiveReason.Text.Trim());
            nudContainerID.Value = containerID;
            LoadCandidates();
            PrintContainer(containerID);
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, "Could not create the archive container. " + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private void PrintExistingContainer() => PrintContainer((long)nudContainerID.Value);

    private void PrintContainer(long containerID)
    {
        var documents = repository.GetArchiveGroupDocuments(containerID).Rows.Cast<DataRow>().ToList();
        if (documents.Count == 0)
        {
            MessageBox.Show(this, $"Archive container {ArchiveLabelPrinter.FormatArchiveID(containerID)} holds no documents.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        var first = documents[0];
        ArchiveLabelPrinter.ShowPreview(this, new ArchiveContainerLabelData
        {
            ArchiveRecordID = containerID,
            ArchivedDate = first["ArchivedDate"] is DateTime archived ? archived : DateTime.Today,
            ArchiveReason = Convert.ToString(first["ArchiveReason"]) ?? string.Empty,
            Logo = CustomerSettingsRepository.LoadConfiguredLogoOrDefault(),
            Documents = documents.Select(row => new ArchiveLabelData
            {
                CategoryCode = (string)row["CategoryCode"],
                FolderNumber = (string)row["FolderNumber"],
                FileNumber = row["CategoryCode"] + "-" + row["FolderNumber"],
                RecordID = Convert.ToString(row["RecordID"]) ?? string.Empty,
                DocumentDate = (DateTime)row["DocumentDate"],
                FileName = (string)row["FolderName"],
                Subject = (string)row["Subject"],
                ArchiveReason = Convert.ToString(row["ArchiveReason"]) ?? string.Empty,
                ArchivedDate = row["ArchivedDate"] as DateTime?
            }).ToList()
        });
    }
}
