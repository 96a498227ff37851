using System.Data;

namespace TalneFen;

/// <summary>
/// The Collections and Media Types tabs of Master Data: a list with code, name, flags and notes, and New, Save and
/// Deactivate. Read-only when the user may not edit master data.
/// </summary>
internal sealed class ClassificationMasterDataEditor : UserControl
{
    private readonly ClassificationEditorKind kind;
    private readonly bool canEdit;
    private readonly ClassificationRepository repository = new();
    private readonly DataGridView dgvItems = new();
    private readonly TextBox txtCode = new();
    private readonly TextBox txtName = new();
    private readonly CheckBox chkElectronic = new();
    private readonly CheckBox chkActive = new();
    private readonly TextBox txtNotes = new();
    private readonly Label lblStatus = new();
    /// <summary>The id (collections) or code (media types) of the loaded row; null for a new one.</summary>
    private object? selectedKey;

    public ClassificationMasterDataEditor(ClassificationEditorKind kind, bool canEdit)
    {
        this.kind = kind;
        this.canEdit = canEdit;
        Name = kind == ClassificationEditorKind.Collections ? "collectionsEditor" : "mediaTypesEditor";
        Dock = DockStyle.Fill;
        BackColor = SystemColors.InactiveCaption;

        dgvItems.Name = "dgvItems";
        dgvItems.Location = new Point(12, 12);
        dgvItems.Size = new Size(620, 420);
        dgvItems.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom;
        dgvItems.ReadOnly = true;
        dgvItems.AllowUserToAddRows = false;
        dgvItems.AllowUserToDeleteRows = false;
        dgvItems.MultiSelect = false;
        dgvItems.RowHeadersVisible = false;
        dgvItems.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        dgvItems.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        dgvItems.CellClick += (_, e) =>
        {
            if (e.RowIndex >= 0) LoadSelected();
        };
        Controls.Add(dgvItems);

        int y = 16;
        AddField("Code", txtCode, ref y);
        AddField("Name", txtName, ref y);
        chkElectronic.Text = "Electronic";
        chkElectronic.Name = "chkElectronic";
        chkElectronic.Location = new Point(760, y);
        chkElectronic.Visible = kind == ClassificationEditorKind.MediaTypes;
        Controls.Add(chkElectronic);
        chkActive.Text = "Active";
        chkActive.Name = "chkActive";
        chkActive.Location = new Point(880, y);
        Controls.Add(chkActive);
        y += 36;
        AddField("Notes", txtNotes, ref y);
        txtNotes.Multiline = true;
        txtNotes.Height = 80;
        y += 56;

        int x = 660;
        foreach (var (text, action) in new (string, Action)[] { ("New", ClearFields), ("Save", SaveItem), ("Deactivate", DeactivateItem) })
        {
            var button = new Button { Text = text, Name = "btn" + text, Location = new Point(x, y), Size = new Size(100, 32), BackColor = Color.Lavender, Enabled = canEdit };
            button.Click += (_, _) => action();
            Controls.Add(button);
            x += 110;
        }

        lblStatus.Location = new Point(660, y + 44);
        lblStatus.Size = new Size(400, 40);
        Controls.Add(lblStatus);
        foreach (Control control in new Control[] { txtCode, txtName, chkElectronic, chkActive, txtNotes })
        {
            control.Enabled = canEdit;
        }
    }

    private void AddField(string caption, TextBox box, ref int y)
    {
        Controls.Add(new Label { Text = caption, Location = new Point(660, y + 3), AutoSize = true });
        box.Name = "txt" + caption;
        box.Location = new Point(760, y);
        box.Size = new Size(300, 27);
        Controls.Add(box);
        y += 36;
    }

    public void LoadData()
    {
        dgvItems.DataSource = kind == ClassificationEditorKind.Collections
            ? repository.GetCollections(activeOnly: false)
            : repository.GetMediaTypes(activeOnly: false);
        ClearFields();
    }

    private void ClearFields()
    {
        selectedKey = null;
        txtCode.Text = txtName.Text = txtNotes.Text = string.Empty;
        chkElectronic.Checked = false;
        chkActive.Checked = true;
        txtCode.ReadOnly = false;
    }

    private void LoadSelected()
    {
        if (dgvItems.CurrentRow?.DataBoundItem is not DataRowView row) return;
        bool collections = kind == ClassificationEditorKind.Collections;
        selectedKey = collections ? row["CollectionID"] : row["MediaTypeCode"];
        txtCode.Text = Convert.ToString(row[collections ? "CollectionCode" : "MediaTypeCode"]);
        txtName.Text = Convert.ToString(row[collections ? "CollectionName" : "MediaTypeName"]);
        chkElectronic.Checked = !collections && row["IsElectronic"] is true;
        chkActive.Checked = row["IsActive"] is true;
        txtNotes.Text = Convert.ToString(row["Notes"]);
        // A media type is keyed by its code, so an existing code is not renamed here.
        txtCode.ReadOnly = !collections;
    }

    private void SaveItem()
    {
        if (string.IsNullOrWhiteSpace(txtCode.Text) || string.IsNullOrWhiteSpace(txtName.Text))
        {
            lblStatus.ForeColor = Color.DarkRed;
            lblStatus.Text = "Enter a code and a name.";
            return;
        }

        try
        {
            if (kind == ClassificationEditorKind.Collections)
                repository.SaveCollection(selectedKey as int?, txtCode.Text, txtName.Text, chkActive.Checked, txtNotes.Text);
            else
                repository.SaveMediaType(txtCode.Text, txtName.Text, chkElectronic.Checked, chkActive.Checked, txtNotes.Text);
            LoadData();
            lblStatus.ForeColor = Color.DarkGreen;
            lblStatus.Text = "Saved.";
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, "Could not save. " + ex.Message, "Master Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private void DeactivateItem()
    {
        if (selectedKey is null)
        {
            lblStatus.ForeColor = Color.DarkRed;
            lblStatus.Text = "Select a row to deactivate.";
            return;
        }

        try
        {
            if (kind == ClassificationEditorKind.Collections)
                repository.SetCollectionActive((int)selectedKey, false);
            else
                repository.SetMediaTypeActive((string)selectedKey, false);
            LoadData();
            lblStatus.ForeColor = Color.DarkGreen;
            lblStatus.Text = "Deactivated.";
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, "Could not deactivate. " + ex.Message, "Master Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
