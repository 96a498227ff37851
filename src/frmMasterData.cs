/*
 * Shows record categories and record folders in two grid tabs, and lets an authorized user create,
 * edit, deactivate and delete them; two further tabs host classification editors for collections
 * and media types. The constructor builds the designer controls, adds runtime controls, wires
 * events, applies the permission flag and then loads data. Selecting a grid row copies its values
 * into the entry panel and stores its ID in currentCategoryID or currentFolderID, which save,
 * deactivate and delete then act on. Every editing button goes through RunAuthorizedAction, and
 * each successful change reloads everything through LoadMasterData before its status message is
 * set.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace TalneFen;

/// <summary>Manages Record Categories and Record Folders.</summary>
public class frmMasterData : Form
{
    /// <summary>
    /// Single repository instance shared by every category and folder read and write on this form.
    /// </summary>
    private readonly MasterDataRepository repository = new();
    /// <summary>
    /// These five controls are created here, not in InitializeComponent;
    /// AddClassificationMasterData and AddRuntimeDeleteButtons give them a parent and a position.
    /// </summary>
    private readonly Button btnDeleteCategory = new Button();
    private readonly Button btnDeleteFolder = new Button();
    private readonly Button btnEditCategory = new Button();
    private readonly Button btnEditFolder = new Button();
    private readonly ComboBox cmbCategoryCollection = new ComboBox();
    /// <summary>
    /// Fixed at construction. It decides which buttons are enabled, whether entry fields can be
    /// typed in, and whether RunAuthorizedAction runs its action at all.
    /// </summary>
    private readonly bool canEditMasterData;
    /// <summary>
    /// Null until AddClassificationMasterData creates it, which is why LoadMasterData calls the
    /// editors with ?. .
    /// </summary>
    private ClassificationMasterDataEditor? collectionsEditor;
    private ClassificationMasterDataEditor? mediaTypesEditor;
    /// <summary>
    /// Null after New or before any row is loaded; otherwise the ID of the row last copied into the
    /// entry panel. It is passed as-is to repository.SaveCategory.
    /// </summary>
    private int? currentCategoryID;
    private int? currentFolderID;

    private System.ComponentModel.IContainer? components = null;
    private Panel pnlTitle;
    private Label lblTitle;
    private Panel pnlToolbar;
    private Button btnExit;
    private Button btnRefresh;
    private TabControl tabMasterData;
    private TabPage tabCategories;
    private SplitContainer splitCategories;
    private Label lblCategoryNotes;
    private TextBox txtCategoryNotes;
    private CheckBox chkCategoryActive;
    private Button btnDeactivateCategory;
    private Button btnSaveCategory;
    private Button btnNewCategory;
    private TextBox txtCategoryName;
    private Label lblCategoryName;
    private TextBox nudCategoryCode;
    private Label lblCategoryCode;
    private DataGridView dgvCategories;
    private TabPage tabFolders;
    private SplitContainer splitFolders;
    private Label lblFolderNotes;
    private TextBox txtFolderNotes;
    private CheckBox chkFolderActive;
    private DateTimePicker dtpDateCreated;
    private Label lblDateCreated;
    private TextBox txtFolderName;
    private Label lblFolderName;
    private TextBox nudFolderNumber;
    private Label lblFolderNumber;
    private TextBox txtFolderCategoryName;
    private ComboBox cmbFolderCategory;
    private Label lblFolderCategory;
    private Button btnDeactivateFolder;
    private Button btnSaveFolder;
    private Button btnNewFolder;
    private DataGridView dgvFolders;
    private Panel pnlStatus;
    private Label lblStatus;

    /// <summary>
    /// The parameterless form opens in view-only mode.
    /// </summary>
    public frmMasterData() : this(false)
    {
    }

    /// <summary>
    /// The order matters. AddClassificationMasterData shifts the category controls down before
    /// AddRuntimeDeleteButtons positions the Edit and Delete buttons under the shifted New and
    /// Deactivate buttons. Events are wired before the first load, so that load already raises the
    /// selection and binding handlers. LoadMasterData comes last, so its status text replaces the
    /// one set by ApplyAuthorization.
    /// </summary>
    public frmMasterData(bool canEditMasterData)
    {
        this.canEditMasterData = canEditMasterData;
        InitializeComponent();
        HelpButtonHelper.AddHelpButton(this);
        AddClassificationMasterData();
        DatePickerTypingHelper.Configure(dtpDateCreated, false, false);
        OptimizeLayout();
        AddRuntimeDeleteButtons();
        WireEvents();
        ApplyAuthorization();
        LoadMasterData();
    }

    private void WireEvents()
    {
        btnRefresh.Click += (_, _) => LoadMasterData();
        btnExit.Click += (_, _) => Close();
        // Each editing action goes through RunAuthorizedAction. The permission is therefore
        // checked again at click time, on top of the enabled state of the button.
        btnNewCategory.Click += (_, _) => RunAuthorizedAction(ClearCategoryEntry);
        btnEditCategory.Click += (_, _) => RunAuthorizedAction(BeginCategoryEdit);
        btnSaveCategory.Click += (_, _) => RunAuthorizedAction(SaveCategory);
        btnDeactivateCategory.Click += (_, _) => RunAuthorizedAction(() => SetSelectedCategoryActive(false));
        btnDeleteCategory.Click += (_, _) => RunAuthorizedAction(DeleteSelectedCategory);

        btnNewFolder.Click += (_, _) => RunAuthorizedAction(ClearFolderEntry);
        btnEditFolder.Click += (_, _) => RunAuthorizedAction(BeginFolderEdit);
        btnSaveFolder.Click += (_, _) => RunAuthorizedAction(SaveFolder);
        btnDeactivateFolder.Click += (_, _) => RunAuthorizedAction(() => SetSelectedFolderActive(false));
        btnDeleteFolder.Click += (_, _) => RunAuthorizedAction(DeleteSelectedFolder);

        // Moving the grid selection overwrites the entry fields and leaves edit mode, so anything
        // typed but not saved is replaced.
        dgvCategories.SelectionChanged += (_, _) => LoadSelectedCategory();
        dgvFolders.SelectionChanged += (_, _) => LoadSelectedFolder();
        // Mono generates the columns again when the form is first shown, so the formatting
        // follows every binding.
        dgvCategories.DataBindingComplete += (_, _) => ConfigureGrids();
        dgvFolders.DataBindingComplete += (_, _) => ConfigureGrids();
        // Keeps the read-only category name box beside the combo in step with the category code
        // chosen in it.
        cmbFolderCategory.SelectedIndexChanged += (_, _) => UpdateFolderCategoryName();
        // Splitter distances are recomputed on every resize, because the best distance depends on
        // the current width.
        Resize += (_, _) => OptimizeSplitters();
    }

    /// <summary>
    /// Master Data is an administrative screen, so it opens maximized to the
    /// available desktop instead of leaving large areas of empty unused space.
    /// Each split pane keeps its own vertical scrollbar when the content is
    /// taller than the visible form, which prevents the buttons and save
    /// controls from being clipped at lower Windows display scaling.
    /// </summary>
    private void OptimizeLayout()
    {
        StartPosition = FormStartPosition.CenterScreen;
        WindowState = FormWindowState.Maximized;
        MinimumSize = new Size(1200, 780);
        // With the form maximized, this size only applies when the window is restored.
        ClientSize = new Size(1560, 930);
        AutoScroll = false;

        tabMasterData.Dock = DockStyle.Fill;
        dgvCategories.Dock = DockStyle.Fill;
        dgvFolders.Dock = DockStyle.Fill;

        OptimizeSplitters();
    }

    private void OptimizeSplitters()
    {
        ConfigureMasterDataSplit(splitCategories);
        ConfigureMasterDataSplit(splitFolders);
    }

    /// <summary>
    /// The minimums are first relaxed to 25, so the new SplitterDistance is not held back by the
    /// larger minimums an earlier wide layout set. Wide case, width 1266: maxLeftWidth = 1266 − 420
    /// − 8 = 838, so the distance is min(440, 838) = 440. At width 850 it is 422, which leaves
    /// exactly 420 for the grid.
    /// </summary>
    private static void ConfigureMasterDataSplit(SplitContainer split)
    {
        split.SplitterWidth = 8;
        split.Panel1.AutoScroll = true;
        split.Panel2.Padding = new Padding(8);

        split.Panel1MinSize = 25;
        split.Panel2MinSize = 25;

        if (split.ClientSize.Width >= 850)
        {
            const int preferredFormWidth = 420;
            var maxLeftWidth = split.ClientSize.Width - preferredFormWidth - split.SplitterWidth;
            split.SplitterDistance = Math.Min(440, maxLeftWidth);
            split.Panel1MinSize = 410;
            split.Panel2MinSize = 420;
            return;
        }

        // 58 is the smallest width where both panels can keep 25 pixels plus the 8-pixel splitter.
        // Width 600 gives Clamp(300, 25, 567) = 300. At 58 or less the distance is left unchanged.
        if (split.ClientSize.Width > 58)
        {
            split.SplitterDistance = Math.Clamp(
                split.ClientSize.Width / 2,
                25,
                split.ClientSize.Width - 25 - split.SplitterWidth);
        }
    }

    /// <summary>
    /// Places the Edit buttons below the New buttons and the Delete buttons
    /// below the Deactivate buttons. They are created at runtime rather than
    /// in the designer layout.
    /// </summary>
    private void AddRuntimeDeleteButtons()
    {
        // Placed 12 pixels below the New buttons. The category New button sits at 398 after the
        // 55-pixel shift, so its bottom is 438 and Edit goes to 450. The folder panel is not
        // shifted, so folder Edit goes to 483. The Edit buttons get their parent in
        // AddClassificationMasterData.
        ConfigureRuntimeButton(btnEditCategory, "btnEditCategory", "Edit", btnNewCategory.Left, btnNewCategory.Bottom + 12);
        ConfigureRuntimeButton(btnEditFolder, "btnEditFolder", "Edit", btnNewFolder.Left, btnNewFolder.Bottom + 12);
        ConfigureRuntimeDeleteButton(btnDeleteCategory, "btnDeleteCategory", btnDeactivateCategory);
        ConfigureRuntimeDeleteButton(btnDeleteFolder, "btnDeleteFolder", btnDeactivateFolder);
    }

    private static void ConfigureRuntimeButton(Button button, string name, string text, int left, int top)
    {
        button.Name = name;
        button.Text = text;
        button.Size = new Size(94, 40);
        button.Location = new Point(left, top);
        button.UseVisualStyleBackColor = true;
        button.TabStop = true;
    }

    private static void ConfigureRuntimeDeleteButton(Button button, string name, Button afterButton)
    {
        ConfigureRuntimeButton(button, name, "Delete", afterButton.Left, afterButton.Bottom + 12);
        // The Delete button joins whatever container holds its Deactivate button. If that button
        // has no parent, the Delete button is never shown.
        afterButton.Parent?.Controls.Add(button);
        // Moves the new button to the top of the z-order, so designer controls in the same panel
        // cannot cover it.
        button.BringToFront();
    }

    /// <summary>
    /// Both entry panels start out of edit mode, so the Save buttons stay disabled. The Edit
    /// buttons only become enabled once a row is loaded.
    /// </summary>
    private void ApplyAuthorization()
    {
        Text = canEditMasterData ? "Master Data - Authorized Edit" : "Master Data - View Only";
        lblTitle.Text = canEditMasterData ? "Master Data - Authorized Edit" : "Master Data - View Only";
        SetCategoryEditState(false, false);
        SetFolderEditState(false, false);
        btnNewCategory.Enabled = canEditMasterData;
        btnDeactivateCategory.Enabled = canEditMasterData;
        btnDeleteCategory.Enabled = canEditMasterData;
        btnNewFolder.Enabled = canEditMasterData;
        btnDeactivateFolder.Enabled = canEditMasterData;
        btnDeleteFolder.Enabled = canEditMasterData;
        SetStatus(canEditMasterData
            ? "Authorized: master data can be edited."
            : "View only: master data editing requires authorization.");
    }

    /// <summary>
    /// Three states. Not editing makes everything read-only. Editing an existing row unlocks every
    /// field except the code. Creating unlocks the code as well. Callers must set currentCategoryID
    /// before calling, because the Edit button depends on it.
    /// </summary>
    private void SetCategoryEditState(bool editing, bool creating)
    {
        var enabled = canEditMasterData && editing;
        nudCategoryCode.ReadOnly = !enabled || !creating;
        txtCategoryName.ReadOnly = !enabled;
        chkCategoryActive.Enabled = enabled;
        txtCategoryNotes.ReadOnly = !enabled;
        cmbCategoryCollection.Enabled = enabled;
        btnSaveCategory.Enabled = enabled;
        btnEditCategory.Enabled = canEditMasterData && currentCategoryID.HasValue && !editing;
    }

    private void SetFolderEditState(bool editing, bool creating)
    {
        var enabled = canEditMasterData && editing;
        cmbFolderCategory.Enabled = enabled;
        nudFolderNumber.ReadOnly = !enabled || !creating;
        txtFolderName.ReadOnly = !enabled;
        dtpDateCreated.Enabled = enabled;
        chkFolderActive.Enabled = enabled;
        txtFolderNotes.ReadOnly = !enabled;
        btnSaveFolder.Enabled = enabled;
        btnEditFolder.Enabled = canEditMasterData && currentFolderID.HasValue && !editing;
    }

    /// <summary>
    /// On refusal, only the message is shown and the action is never invoked.
    /// </summary>
    private void RunAuthorizedAction(Action action)
    {
        if (!canEditMasterData)
        {
            MessageBox.Show(
                "You are not authorized to edit master data.",
                "Master Data",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
            return;
        }

        action();
    }

    /// <summary>
    /// The collection combo is bound before the category grid because binding the grid can raise
    /// SelectionChanged. LoadSelectedCategory then sets the combo's SelectedValue, which needs the
    /// items to be present. The folder category combo is bound before the folder grid for the same
    /// reason. On any exception, whatever was bound before the failure stays in place.
    /// </summary>
    private void LoadMasterData()
    {
        try
        {
            var categoryTable = repository.GetCategories();
            var collectionTable = new ClassificationRepository().GetCollections(false);
            cmbCategoryCollection.DataSource = collectionTable;
            cmbCategoryCollection.DisplayMember = "CollectionName";
            cmbCategoryCollection.ValueMember = "CollectionID";

            dgvCategories.DataSource = categoryTable;
            // A copy is bound so the combo and the grid do not share one position in the form's
            // binding context. With the same table, picking a category in the folder combo would
            // move the category grid's current row.
            cmbFolderCategory.DataSource = categoryTable.Copy();
            cmbFolderCategory.DisplayMember = "CategoryCode";
            cmbFolderCategory.ValueMember = "CategoryID";
            dgvFolders.DataSource = repository.GetFolders();
            collectionsEditor?.LoadData();
            mediaTypesEditor?.LoadData();
            // Also called here, alongside the DataBindingComplete handlers, so the ID columns are
            // hidden even when that event has already fired or does not fire.
            ConfigureGrids();
            SetStatus(canEditMasterData
                ? "Master data loaded. Editing is authorized."
                : "Master data loaded. View only.");
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                "Could not load master data. " + ex.Message,
                "Master Data",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
            SetStatus("Load failed.");
        }
    }

    /// <summary>
    /// Each Contains check tolerates a bind whose table lacks the column or whose columns are not
    /// generated yet. The ID columns stay bound, because the row loaders read them, but are hidden
    /// from view.
    /// </summary>
    private void ConfigureGrids()
    {
        dgvCategories.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        dgvFolders.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        if (dgvCategories.Columns.Contains("CategoryID"))
        {
            dgvCategories.Columns["CategoryID"]!.Visible = false;
        }

        if (dgvCategories.Columns.Contains("CollectionID"))
        {
            dgvCategories.Columns["CollectionID"]!.Visible = false;
        }

        if (dgvFolders.Columns.Contains("FolderID"))
        {
            dgvFolders.Columns["FolderID"]!.Visible = false;
        }

        if (dgvFolders.Columns.Contains("CategoryID"))
        {
            dgvFolders.Columns["CategoryID"]!.Visible = false;
        }
    }

    /// <summary>
    /// Returns without change when there is no current row, so the fields and currentCategoryID
    /// keep their last values. CategoryID, CollectionID and IsActive must hold convertible values.
    /// Name and Notes go through ToString, so a DBNull cell shows as empty text.
    /// </summary>
    private void LoadSelectedCategory()
    {
        if (dgvCategories.CurrentRow?.DataBoundItem is not DataRowView row)
        {
            return;
        }

        currentCategoryID = Convert.ToInt32(row["CategoryID"]);
        cmbCategoryCollection.SelectedValue = Convert.ToInt32(row["CollectionID"]);
        nudCategoryCode.Text = Convert.ToString(row["CategoryCode"]) ?? string.Empty;
        txtCategoryName.Text = row["CategoryName"].ToString();
        chkCategoryActive.Checked = Convert.ToBoolean(row["IsActive"]);
        txtCategoryNotes.Text = row["Notes"].ToString();
        SetCategoryEditState(false, false);
    }

    /// <summary>
    /// Setting SelectedValue only raises SelectedIndexChanged when the value actually changes. The
    /// explicit UpdateFolderCategoryName call covers rows in the same category as the previous one.
    /// </summary>
    private void LoadSelectedFolder()
    {
        if (dgvFolders.CurrentRow?.DataBoundItem is not DataRowView row)
        {
            return;
        }

        currentFolderID = Convert.ToInt32(row["FolderID"]);
        cmbFolderCategory.SelectedValue = Convert.ToInt32(row["CategoryID"]);
        nudFolderNumber.Text = Convert.ToString(row["FolderNumber"]) ?? string.Empty;
        txtFolderName.Text = row["FolderName"].ToString();
        dtpDateCreated.Value = Convert.ToDateTime(row["DateCreated"]);
        chkFolderActive.Checked = Convert.ToBoolean(row["IsActive"]);
        txtFolderNotes.Text = row["Notes"].ToString();
        UpdateFolderCategoryName();
        SetFolderEditState(false, false);
    }

    /// <summary>
    /// Passing creating = false keeps the code box read-only, so only the name, active flag, notes
    /// and collection can change.
    /// </summary>
    private void BeginCategoryEdit()
    {
        if (!currentCategoryID.HasValue)
        {
            MessageBox.Show("Select a category first.", "Edit Category", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        SetCategoryEditState(true, false);
        txtCategoryName.Focus();
        SetStatus("Editing category. Its code and internal ID will remain unchanged.");
    }

    private void BeginFolderEdit()
    {
        if (!currentFolderID.HasValue)
        {
            MessageBox.Show("Select a folder first.", "Edit Folder", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        SetFolderEditState(true, false);
        txtFolderName.Focus();
        SetStatus("Editing folder. Its number and internal ID will remain unchanged.");
    }

    /// <summary>
    /// Whitespace-only text counts as missing. The collection check sits inside the try because
    /// SelectedValue comes from the bound table.
    /// </summary>
    private void SaveCategory()
    {
        if (string.IsNullOrWhiteSpace(nudCategoryCode.Text))
        {
            MessageBox.Show("Category code is required.", "Category", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        if (string.IsNullOrWhiteSpace(txtCategoryName.Text))
        {
            MessageBox.Show("Category name is required.", "Category", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        try
        {
            if (cmbCategoryCollection.SelectedValue is null)
            {
                MessageBox.Show("Collection is required.", "Category", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            repository.SaveCategory(
                currentCategoryID,
                Convert.ToInt32(cmbCategoryCollection.SelectedValue),
                nudCategoryCode.Text.Trim(),
                txtCategoryName.Text.Trim(),
                chkCategoryActive.Checked,
                txtCategoryNotes.Text.Trim());
            // Runs after the save, with the same trimmed code, and returns a count. For example, 3
            // gives "3 folder(s) re-linked to this category."
            var relinkedFolders = repository.RelinkFoldersForCategoryCode(nudCategoryCode.Text.Trim());
            // Reloads before setting status, because LoadMasterData writes its own status message,
            // which would otherwise replace this one.
            LoadMasterData();
            SetStatus(relinkedFolders > 0
                ? $"Category saved. {relinkedFolders} folder(s) re-linked to this category."
                : "Category saved.");
        }
        catch (Exception ex)
        {
            MessageBox.Show("Could not save category. " + ex.Message, "Category", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Checks the category, number and name in that order, and stops at the first one missing.
    /// Trimmed text and the picker's value go to the repository along with currentFolderID.
    /// </summary>
    private void SaveFolder()
    {
        if (cmbFolderCategory.SelectedValue is null)
        {
            MessageBox.Show("Folder category is required.", "Folder", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        if (string.IsNullOrWhiteSpace(nudFolderNumber.Text))
        {
            MessageBox.Show("Folder number is required.", "Folder", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        if (string.IsNullOrWhiteSpace(txtFolderName.Text))
        {
            MessageBox.Show("Folder name is required.", "Folder", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        try
        {
            repository.SaveFolder(
                currentFolderID,
                Convert.ToInt32(cmbFolderCategory.SelectedValue),
                nudFolderNumber.Text.Trim(),
                txtFolderName.Text.Trim(),
                dtpDateCreated.Value,
                chkFolderActive.Checked,
                txtFolderNotes.Text.Trim());
            LoadMasterData();
            SetStatus("Folder saved.");
        }
        catch (Exception ex)
        {
            MessageBox.Show("Could not save folder. " + ex.Message, "Folder", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Silently does nothing when no row is loaded, unlike Delete, which tells the user. The
    /// buttons only ever pass false.
    /// </summary>
    private void SetSelectedCategoryActive(bool isActive)
    {
        if (!currentCategoryID.HasValue)
        {
            return;
        }

        try
        {
            repository.SetCategoryActive(currentCategoryID.Value, isActive);
            LoadMasterData();
            SetStatus("Category updated.");
        }
        catch (Exception ex)
        {
            MessageBox.Show("Could not update category. " + ex.Message, "Category", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private void SetSelectedFolderActive(bool isActive)
    {
        if (!currentFolderID.HasValue)
        {
            return;
        }

        try
        {
            repository.SetFolderActive(currentFolderID.Value, isActive);
            LoadMasterData();
            SetStatus("Folder updated.");
        }
        catch (Exception ex)
        {
            MessageBox.Show("Could not update folder. " + ex.Message, "Folder", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private void DeleteSelectedCategory()
    {
        if (!currentCategoryID.HasValue)
        {
            MessageBox.Show("Select a category first.", "Delete Category", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        // Refusal of a category that is in use comes back as an exception from the repository and
        // is shown in the catch below.
        var answer = MessageBox.Show(
            "Delete the selected category? If it is already used, the program will refuse the delete.",
            "Delete Category",
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Warning);
        if (answer != DialogResult.Yes)
        {
            return;
        }

        try
        {
            repository.DeleteCategory(currentCategoryID.Value);
            // Clears the entry panel and ID before reloading, so the deleted row's ID is not kept.
            // The rebinding that follows can still load a row through SelectionChanged.
            ClearCategoryEntry();
            LoadMasterData();
            SetStatus("Category deleted.");
        }
        catch (Exception ex)
        {
            MessageBox.Show("Could not delete category. " + ex.Message, "Delete Category", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private void DeleteSelectedFolder()
    {
        if (!currentFolderID.HasValue)
        {
            MessageBox.Show("Select a folder first.", "Delete Folder", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        var answer = MessageBox.Show(
            "Delete the selected folder? If it is already used, the program will refuse the delete.",
            "Delete Folder",
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Warning);
        if (answer != DialogResult.Yes)
        {
            return;
        }

        try
        {
            repository.DeleteFolder(currentFolderID.Value);
            ClearFolderEntry();
            LoadMasterData();
            SetStatus("Folder deleted.");
        }
        catch (Exception ex)
        {
            MessageBox.Show("Could not delete folder. " + ex.Message, "Delete Folder", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Prepares a new entry: the first collection if there is one, Active checked, then creating
    /// mode so the code can be typed, with focus on the code box.
    /// </summary>
    private void ClearCategoryEntry()
    {
        currentCategoryID = null;
        if (cmbCategoryCollection.Items.Count > 0)
        {
            cmbCategoryCollection.SelectedIndex = 0;
        }

        nudCategoryCode.Text = string.Empty;
        txtCategoryName.Clear();
        chkCategoryActive.Checked = true;
        txtCategoryNotes.Clear();
        SetCategoryEditState(true, true);
        nudCategoryCode.Focus();
    }

    private void ClearFolderEntry()
    {
        currentFolderID = null;
        if (cmbFolderCategory.Items.Count > 0)
        {
            // Changing the index raises SelectedIndexChanged, which refreshes the category name
            // shown beside the combo.
            cmbFolderCategory.SelectedIndex = 0;
        }

        nudFolderNumber.Text = string.Empty;
        txtFolderName.Clear();
        dtpDateCreated.Value = DateTime.Today;
        chkFolderActive.Checked = true;
        txtFolderNotes.Clear();
        SetFolderEditState(true, true);
        nudFolderNumber.Focus();
    }

    /// <summary>
    /// The combo displays the category code. The name comes from the same bound row. When nothing
    /// is selected, the previous name is left in place.
    /// </summary>
    private void UpdateFolderCategoryName()
    {
        if (cmbFolderCategory.SelectedItem is DataRowView row)
        {
            txtFolderCategoryName.Text = row["CategoryName"].ToString();
        }
    }

    private void SetStatus(string message)
    {
        lblStatus.Text = message;
    }

    /// <summary>
    /// Adds the collection selector to the category entry panel and the
    /// authorized editors for collections and media types as extra tabs.
    /// </summary>
    private void AddClassificationMasterData()
    {
        // Every designer control in the category panel starts at Top 8 or lower down, so all of
        // them move down 55 pixels. The Code label goes from 8 to 63 and its box from 31 to 86.
        // This frees the exact slots at 8 and 31 for the Collection label and combo.
        foreach (Control control in splitCategories.Panel1.Controls)
        {
            if (control.Top >= 8)
            {
                control.Top += 55;
            }
        }

        var collectionLabel = new Label { AutoSize = true, Location = new Point(24, 8), Text = "Collection" };
        cmbCategoryCollection.DropDownStyle = ComboBoxStyle.DropDownList;
        cmbCategoryCollection.Location = new Point(24, 31);
        cmbCategoryCollection.Size = new Size(330, 28);
        splitCategories.Panel1.Controls.Add(collectionLabel);
        splitCategories.Panel1.Controls.Add(cmbCategoryCollection);
        // The Edit buttons are parented here. Their position is set later by
        // AddRuntimeDeleteButtons.
        splitCategories.Panel1.Controls.Add(btnEditCategory);
        splitFolders.Panel1.Controls.Add(btnEditFolder);
        btnEditCategory.BringToFront();
        btnEditFolder.BringToFront();

        // Both editors get the same permission flag as the form and are filled by LoadMasterData
        // on each reload.
        collectionsEditor = new ClassificationMasterDataEditor(ClassificationEditorKind.Collections, canEditMasterData);
        mediaTypesEditor = new ClassificationMasterDataEditor(ClassificationEditorKind.MediaTypes, canEditMasterData);
        var collectionsTab = new TabPage("Collections");
        var mediaTypesTab = new TabPage("Media Types");
        collectionsTab.Controls.Add(collectionsEditor);
        mediaTypesTab.Controls.Add(mediaTypesEditor);
        tabMasterData.TabPages.Add(collectionsTab);
        tabMasterData.TabPages.Add(mediaTypesTab);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the base layout. OptimizeLayout later replaces the 1280×840 client size, and
    /// ConfigureMasterDataSplit replaces the splitter distance of 382. MaxLength 10 limits what can
    /// be typed for the category code and the folder number.
    /// </summary>
    private void InitializeComponent()
    {
        pnlTitle = new Panel();
        lblTitle = new Label();
        pnlToolbar = new Panel();
        btnExit = new Button();
        btnRefresh = new Button();
        tabMasterData = new TabControl();
        tabCategories = new TabPage();
        splitCategories = new SplitContainer();
        lblCategoryNotes = new Label();
        txtCategoryNotes = new TextBox();
        chkCategoryActive = new CheckBox();
        btnDeactivateCategory = new Button();
        btnSaveCategory = new Button();
        btnNewCategory = new Button();
        txtCategoryName = new TextBox();
        lblCategoryName = new Label();
        nudCategoryCode = new TextBox();
        lblCategoryCode = new Label();
        dgvCategories = new DataGridView();
        tabFolders = new TabPage();
        splitFolders = new SplitContainer();
        lblFolderNotes = new Label();
        txtFolderNotes = new TextBox();
        chkFolderActive = new CheckBox();
        dtpDateCreated = new DateTimePicker();
        lblDateCreated = new Label();
        txtFolderName = new TextBox();
        lblFolderName = new Label();
        nudFolderNumber = new TextBox();
        lblFolderNumber = new Label();
        txtFolderCategoryName = new TextBox();
        cmbFolderCategory = new ComboBox();
        lblFolderCategory = new Label();
        btnDeactivateFolder = new Button();
        btnSaveFolder = new Button();
        btnNewFolder = new Button();
        dgvFolders = new DataGridView();
        pnlStatus = new Panel();
        lblStatus = new Label();
        pnlTitle.SuspendLayout();
        pnlToolbar.SuspendLayout();
        tabMasterData.SuspendLayout();
        tabCategories.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)splitCategories).BeginInit();
        splitCategories.Panel1.SuspendLayout();
        splitCategories.Panel2.SuspendLayout();
        splitCategories.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)dgvCategories).BeginInit();
        tabFolders.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)splitFolders).BeginInit();
        splitFolders.Panel1.SuspendLayout();
        splitFolders.Panel2.SuspendLayout();
        splitFolders.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)dgvFolders).BeginInit();
        pnlStatus.SuspendLayout();
        SuspendLayout();
        // 
        // pnlTitle
        // 
        pnlTitle.BackColor = Color.Navy;
        pnlTitle.Controls.Add(lblTitle);
        pnlTitle.Dock = DockStyle.Top;
        pnlTitle.Location = new Point(0, 0);
        pnlTitle.Name = "pnlTitle";
        pnlTitle.Size = new Size(1280, 86);
        pnlTitle.TabIndex = 0;
        // 
        // lblTitle
        // 
        lblTitle.Dock = DockStyle.Fill;
        lblTitle.Font = new Font("Times New Roman", 26F, FontStyle.Bold);
        lblTitle.ForeColor = Color.Lavender;
        lblTitle.Location = new Point(0, 0);
        lblTitle.Name = "lblTitle";
        lblTitle.Size = new Size(1280, 86);
        lblTitle.TabIndex = 0;
        lblTitle.Text = "Master Data";
        lblTitle.TextAlign = ContentAlignment.MiddleCenter;
        // 
        // pnlToolbar
        // 
        pnlToolbar.BackColor = Color.White;
        pnlToolbar.Controls.Add(btnExit);
        pnlToolbar.Controls.Add(btnRefresh);
        pnlToolbar.Dock = DockStyle.Top;
        pnlToolbar.Location = new Point(0, 86);
        pnlToolbar.Name = "pnlToolbar";
        pnlToolbar.Size = new Size(1280, 64);
        pnlToolbar.TabIndex = 1;
        // 
        // btnExit
        // 
        btnExit.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        btnExit.Location = new Point(1166, 12);
        btnExit.Name = "btnExit";
        btnExit.Size = new Size(94, 40);
        btnExit.TabIndex = 1;
        btnExit.Text = "Exit";
        btnExit.UseVisualStyleBackColor = true;
        // 
        // btnRefresh
        // 
        btnRefresh.Location = new Point(24, 12);
        btnRefresh.Name = "btnRefresh";
        btnRefresh.Size = new Size(106, 40);
        btnRefresh.TabIndex = 0;
        btnRefresh.Text = "Refresh";
        btnRefresh.UseVisualStyleBackColor = true;
        // 
        // tabMasterData
        // 
        tabMasterData.Controls.Add(tabCategories);
        tabMasterData.Controls.Add(tabFolders);
        tabMasterData.Dock = DockStyle.Fill;
        tabMasterData.Location = new Point(0, 150);
        tabMasterData.Name = "tabMasterData";
        tabMasterData.SelectedIndex = 0;
        tabMasterData.Size = new Size(1280, 649);
        tabMasterData.TabIndex = 2;
        // 
        // tabCategories
        // 
        tabCategories.Controls.Add(splitCategories);
        tabCategories.Location = new Point(4, 29);
        tabCategories.Name = "tabCategories";
        tabCategories.Padding = new Padding(3);
        tabCategories.Size = new Size(1272, 616);
        tabCategories.TabIndex = 0;
        tabCategories.Text = "Categories";
        tabCategories.UseVisualStyleBackColor = true;
        // 
        // splitCategories
        // 
        splitCategories.Dock = DockStyle.Fill;
        splitCategories.FixedPanel = FixedPanel.Panel1;
        splitCategories.Location = new Point(3, 3);
        splitCategories.Name = "splitCategories";
        splitCategories.Panel1.Controls.Add(lblCategoryNotes);
        splitCategories.Panel1.Controls.Add(txtCategoryNotes);
        splitCategories.Panel1.Controls.Add(chkCategoryActive);
        splitCategories.Panel1.Controls.Add(btnDeactivateCategory);
        splitCategories.Panel1.Controls.Add(btnSaveCategory);
        splitCategories.Panel1.Controls.Add(btnNewCategory);
        splitCategories.Panel1.Controls.Add(txtCategoryName);
        splitCategories.Panel1.Controls.Add(lblCategoryName);
        splitCategories.Panel1.Controls.Add(nudCategoryCode);
        splitCategories.Panel1.Controls.Add(lblCategoryCode);
        splitCategories.Panel2.Controls.Add(dgvCategories);
        splitCategories.Size = new Size(1266, 610);
        splitCategories.SplitterDistance = 382;
        splitCategories.TabIndex = 0;
        // 
        // lblCategoryNotes
        // 
        lblCategoryNotes.AutoSize = true;
        lblCategoryNotes.Location = new Point(24, 181);
        lblCategoryNotes.Name = "lblCategoryNotes";
        lblCategoryNotes.Size = new Size(48, 20);
        lblCategoryNotes.TabIndex = 9;
        lblCategoryNotes.Text = "Notes";
        // 
        // txtCategoryNotes
        // 
        txtCategoryNotes.Location = new Point(24, 204);
        txtCategoryNotes.Multiline = true;
        txtCategoryNotes.Name = "txtCategoryNotes";
        txtCategoryNotes.Size = new Size(330, 111);
        txtCategoryNotes.TabIndex = 8;
        // 
        // chkCategoryActive
        // 
        chkCategoryActive.AutoSize = true;
        chkCategoryActive.Checked = true;
        chkCategoryActive.CheckState = CheckState.Checked;
        chkCategoryActive.Location = new Point(24, 137);
        chkCategoryActive.Name = "chkCategoryActive";
        chkCategoryActive.Size = new Size(74, 24);
        chkCategoryActive.TabIndex = 7;
        chkCategoryActive.Text = "Active";
        chkCategoryActive.UseVisualStyleBackColor = true;
        // 
        // btnDeactivateCategory
        // 
        btnDeactivateCategory.Location = new Point(240, 343);
        btnDeactivateCategory.Name = "btnDeactivateCategory";
        btnDeactivateCategory.Size = new Size(114, 40);
        btnDeactivateCategory.TabIndex = 6;
        btnDeactivateCategory.Text = "Deactivate";
        btnDeactivateCategory.UseVisualStyleBackColor = true;
        // 
        // btnSaveCategory
        // 
        btnSaveCategory.Location = new Point(132, 343);
        btnSaveCategory.Name = "btnSaveCategory";
        btnSaveCategory.Size = new Size(94, 40);
        btnSaveCategory.TabIndex = 5;
        btnSaveCategory.Text = "Save";
        btnSaveCategory.UseVisualStyleBackColor = true;
        // 
        // btnNewCategory
        // 
        btnNewCategory.Location = new Point(24, 343);
        btnNewCategory.Name = "btnNewCategory";
        btnNewCategory.Size = new Size(94, 40);
        btnNewCategory.TabIndex = 4;
        btnNewCategory.Text = "New";
        btnNewCategory.UseVisualStyleBackColor = true;
        // 
        // txtCategoryName
        // 
        txtCategoryName.Location = new Point(24, 92);
        txtCategoryName.Name = "txtCategoryName";
        txtCategoryName.Size = new Size(330, 27);
        txtCategoryName.TabIndex = 3;
        // 
        // lblCategoryName
        // 
        lblCategoryName.AutoSize = true;
        lblCategoryName.Location = new Point(24, 69);
        lblCategoryName.Name = "lblCategoryName";
        lblCategoryName.Size = new Size(49, 20);
        lblCategoryName.TabIndex = 2;
        lblCategoryName.Text = "Name";
        // 
        // nudCategoryCode
        // 
        nudCategoryCode.Location = new Point(24, 31);
        nudCategoryCode.MaxLength = 10;
        nudCategoryCode.Name = "nudCategoryCode";
        nudCategoryCode.Size = new Size(120, 27);
        nudCategoryCode.TabIndex = 1;
        // 
        // lblCategoryCode
        // 
        lblCategoryCode.AutoSize = true;
        lblCategoryCode.Location = new Point(24, 8);
        lblCategoryCode.Name = "lblCategoryCode";
        lblCategoryCode.Size = new Size(44, 20);
        lblCategoryCode.TabIndex = 0;
        lblCategoryCode.Text = "Code";
        // 
        // dgvCategories
        // 
        dgvCategories.AllowUserToAddRows = false;
        dgvCategories.AllowUserToDeleteRows = false;
        dgvCategories.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        dgvCategories.Dock = DockStyle.Fill;
        dgvCategories.Location = new Point(0, 0);
        dgvCategories.MultiSelect = false;
        dgvCategories.Name = "dgvCategories";
        dgvCategories.ReadOnly = true;
        dgvCategories.RowHeadersWidth = 51;
        dgvCategories.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        dgvCategories.Size = new Size(880, 610);
        dgvCategories.TabIndex = 0;
        // 
        // tabFolders
        // 
        tabFolders.Controls.Add(splitFolders);
        tabFolders.Location = new Point(4, 29);
        tabFolders.Name = "tabFolders";
        tabFolders.Padding = new Padding(3);
        tabFolders.Size = new Size(1272, 616);
        tabFolders.TabIndex = 1;
        tabFolders.Text = "Folders";
        tabFolders.UseVisualStyleBackColor = true;
        // 
        // splitFolders
        // 
        splitFolders.Dock = DockStyle.Fill;
        splitFolders.FixedPanel = FixedPanel.Panel1;
        splitFolders.Location = new Point(3, 3);
        splitFolders.Name = "splitFolders";
        splitFolders.Panel1.Controls.Add(lblFolderNotes);
        splitFolders.Panel1.Controls.Add(txtFolderNotes);
        splitFolders.Panel1.Controls.Add(chkFolderActive);
        splitFolders.Panel1.Controls.Add(dtpDateCreated);
        splitFolders.Panel1.Controls.Add(lblDateCreated);
        splitFolders.Panel1.Controls.Add(txtFolderName);
        splitFolders.Panel1.Controls.Add(lblFolderName);
        splitFolders.Panel1.Controls.Add(nudFolderNumber);
        splitFolders.Panel1.Controls.Add(lblFolderNumber);
        splitFolders.Panel1.Controls.Add(txtFolderCategoryName);
        splitFolders.Panel1.Controls.Add(cmbFolderCategory);
        splitFolders.Panel1.Controls.Add(lblFolderCategory);
        splitFolders.Panel1.Controls.Add(btnDeactivateFolder);
        splitFolders.Panel1.Controls.Add(btnSaveFolder);
        splitFolders.Panel1.Controls.Add(btnNewFolder);
        splitFolders.Panel2.Controls.Add(dgvFolders);
        splitFolders.Size = new Size(1266, 610);
        splitFolders.SplitterDistance = 382;
        splitFolders.TabIndex = 0;
        // 
        // lblFolderNotes
        // 
        lblFolderNotes.AutoSize = true;
        lblFolderNotes.Location = new Point(24, 273);
        lblFolderNotes.Name = "lblFolderNotes";
        lblFolderNotes.Size = new Size(48, 20);
        lblFolderNotes.TabIndex = 24;
        lblFolderNotes.Text = "Notes";
        // 
        // txtFolderNotes
        // 
        txtFolderNotes.Location = new Point(24, 296);
        txtFolderNotes.Multiline = true;
        txtFolderNotes.Name = "txtFolderNotes";
        txtFolderNotes.Size = new Size(330, 111);
        txtFolderNotes.TabIndex = 23;
        // 
        // chkFolderActive
        // 
        chkFolderActive.AutoSize = true;
        chkFolderActive.Checked = true;
        chkFolderActive.CheckState = CheckState.Checked;
        chkFolderActive.Location = new Point(24, 232);
        chkFolderActive.Name = "chkFolderActive";
        chkFolderActive.Size = new Size(74, 24);
        chkFolderActive.TabIndex = 22;
        chkFolderActive.Text = "Active";
        chkFolderActive.UseVisualStyleBackColor = true;
        // 
        // dtpDateCreated
        // 
        dtpDateCreated.Format = DateTimePickerFormat.Short;
        dtpDateCreated.Location = new Point(24, 190);
        dtpDateCreated.Name = "dtpDateCreated";
        dtpDateCreated.Size = new Size(150, 27);
        dtpDateCreated.TabIndex = 21;
        // 
        // lblDateCreated
        // 
        lblDateCreated.AutoSize = true;
        lblDateCreated.Location = new Point(24, 167);
        lblDateCreated.Name = "lblDateCreated";
        lblDateCreated.Size = new Size(96, 20);
        lblDateCreated.TabIndex = 20;
        lblDateCreated.Text = "Date Created";
        // 
        // txtFolderName
        // 
        txtFolderName.Location = new Point(24, 137);
        txtFolderName.Name = "txtFolderName";
        txtFolderName.Size = new Size(330, 27);
        txtFolderName.TabIndex = 19;
        // 
        // lblFolderName
        // 
        lblFolderName.AutoSize = true;
        lblFolderName.Location = new Point(24, 114);
        lblFolderName.Name = "lblFolderName";
        lblFolderName.Size = new Size(49, 20);
        lblFolderName.TabIndex = 18;
        lblFolderName.Text = "Name";
        // 
        // nudFolderNumber
        // 
        nudFolderNumber.Location = new Point(24, 84);
        nudFolderNumber.MaxLength = 10;
        nudFolderNumber.Name = "nudFolderNumber";
        nudFolderNumber.Size = new Size(120, 27);
        nudFolderNumber.TabIndex = 17;
        // 
        // lblFolderNumber
        // 
        lblFolderNumber.AutoSize = true;
        lblFolderNumber.Location = new Point(24, 61);
        lblFolderNumber.Name = "lblFolderNumber";
        lblFolderNumber.Size = new Size(62, 20);
        lblFolderNumber.TabIndex = 16;
        lblFolderNumber.Text = "Number";
        // 
        // txtFolderCategoryName
        // 
        txtFolderCategoryName.Location = new Point(150, 31);
        txtFolderCategoryName.Name = "txtFolderCategoryName";
        txtFolderCategoryName.ReadOnly = true;
        txtFolderCategoryName.Size = new Size(204, 27);
        txtFolderCategoryName.TabIndex = 15;
        // 
        // cmbFolderCategory
        // 
        cmbFolderCategory.DropDownStyle = ComboBoxStyle.DropDownList;
        cmbFolderCategory.FormattingEnabled = true;
        cmbFolderCategory.Location = new Point(24, 30);
        cmbFolderCategory.Name = "cmbFolderCategory";
        cmbFolderCategory.Size = new Size(120, 28);
        cmbFolderCategory.TabIndex = 14;
        // 
        // lblFolderCategory
        // 
        lblFolderCategory.AutoSize = true;
        lblFolderCategory.Location = new Point(24, 7);
        lblFolderCategory.Name = "lblFolderCategory";
        lblFolderCategory.Size = new Size(69, 20);
        lblFolderCategory.TabIndex = 13;
        lblFolderCategory.Text = "Category";
        // 
        // btnDeactivateFolder
        // 
        btnDeactivateFolder.Location = new Point(240, 431);
        btnDeactivateFolder.Name = "btnDeactivateFolder";
        btnDeactivateFolder.Size = new Size(114, 40);
        btnDeactivateFolder.TabIndex = 12;
        btnDeactivateFolder.Text = "Deactivate";
        btnDeactivateFolder.UseVisualStyleBackColor = true;
        // 
        // btnSaveFolder
        // 
        btnSaveFolder.Location = new Point(132, 431);
        btnSaveFolder.Name = "btnSaveFolder";
        btnSaveFolder.Size = new Size(94, 40);
        btnSaveFolder.TabIndex = 11;
        btnSaveFolder.Text = "Save";
        btnSaveFolder.UseVisualStyleBackColor = true;
        // 
        // btnNewFolder
        // 
        btnNewFolder.Location = new Point(24, 431);
        btnNewFolder.Name = "btnNewFolder";
        btnNewFolder.Size = new Size(94, 40);
        btnNewFolder.TabIndex = 10;
        btnNewFolder.Text = "New";
        btnNewFolder.UseVisualStyleBackColor = true;
        // 
        // dgvFolders
        // 
        dgvFolders.AllowUserToAddRows = false;
        dgvFolders.AllowUserToDeleteRows = false;
        dgvFolders.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        dgvFolders.Dock = DockStyle.Fill;
        dgvFolders.Location = new Point(0, 0);
        dgvFolders.MultiSelect = false;
        dgvFolders.Name = "dgvFolders";
        dgvFolders.ReadOnly = true;
        dgvFolders.RowHeadersWidth = 51;
        dgvFolders.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        dgvFolders.Size = new Size(880, 610);
        dgvFolders.TabIndex = 0;
        // 
        // pnlStatus
        // 
        pnlStatus.Controls.Add(lblStatus);
        pnlStatus.Dock = DockStyle.Bottom;
        pnlStatus.Location = new Point(0, 799);
        pnlStatus.Name = "pnlStatus";
        pnlStatus.Size = new Size(1280, 41);
        pnlStatus.TabIndex = 3;
        // 
        // lblStatus
        // 
        lblStatus.Dock = DockStyle.Fill;
        lblStatus.Location = new Point(0, 0);
        lblStatus.Name = "lblStatus";
        lblStatus.Padding = new Padding(16, 0, 0, 0);
        lblStatus.Size = new Size(1280, 41);
        lblStatus.TabIndex = 0;
        lblStatus.Text = "Ready.";
        lblStatus.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // frmMasterData
        // 
        AutoScaleDimensions = new SizeF(8F, 20F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(1280, 840);
        Controls.Add(tabMasterData);
        Controls.Add(pnlStatus);
        Controls.Add(pnlToolbar);
        Controls.Add(pnlTitle);
        Name = "frmMasterData";
        Text = "Master Data";
        WindowState = FormWindowState.Maximized;
        pnlTitle.ResumeLayout(false);
        pnlToolbar.ResumeLayout(false);
        tabMasterData.ResumeLayout(false);
        tabCategories.ResumeLayout(false);
        splitCategories.Panel1.ResumeLayout(false);
        splitCategories.Panel1.PerformLayout();
        splitCategories.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)splitCategories).EndInit();
        splitCategories.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)dgvCategories).EndInit();
        tabFolders.ResumeLayout(false);
        splitFolders.Panel1.ResumeLayout(false);
        splitFolders.Panel1.PerformLayout();
        splitFolders.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)splitFolders).EndInit();
        splitFolders.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)dgvFolders).EndInit();
        pnlStatus.ResumeLayout(false);
        ResumeLayout(false);
    }
}
