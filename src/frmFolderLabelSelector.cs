/*
 * Shows folder records from the master data repository in a checkbox grid, narrowed by an
 * active-only flag and a free-text search, and turns the ticked rows into folder labels. Preview
 * and Print both follow the same path. They commit pending grid edits and show a print options
 * dialog seeded from the sheet, font and size controls. They copy the dialog's choices back and
 * save layout and font settings through CustomerSettingsRepository. Then they build one
 * FolderLabelData per ticked row and pass the list to FolderLabelPrinter. The layout from the
 * dialog is held in a field between the dialog step and the save step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Data.SqlClient;
using PDFtoImage;
using SkiaSharp;
using UglyToad.PdfPig;
using UglyToad.PdfPig.DocumentLayoutAnalysis;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace TalneFen;

public sealed class frmFolderLabelSelector : Form
{
    private readonly MasterDataRepository masterDataRepository = new();
    private readonly TextBox txtSearch = new();
    private readonly Button btnSearch = new();
    private readonly Button btnSelectAll = new();
    private readonly Button btnClear = new();
    private readonly Button btnPreview = new();
    private readonly Button btnPrintSelected = new();
    private readonly Button btnClose = new();
    private readonly CheckBox chkActiveOnly = new();
    private readonly ComboBox cmbLabelSheet = new();
    private readonly ComboBox cmbLabelFont = new();
    private readonly NumericUpDown nudTopFontSize = new();
    private readonly NumericUpDown nudBottomFontSize = new();
    private readonly DataGridView dgvFolders = new();
    /// <summary>
    /// Null until the print options dialog is accepted; SaveSelectedLabelSheet copies it instead of
    /// using the built-in sheet table, and nothing here sets it back to null.
    /// </summary>
    private Dictionary<string, string>? pendingLabelLayoutSettings;

    public frmFolderLabelSelector()
    {
        // InitializeSelector must run first because LoadFolders reads txtSearch and chkActiveOnly
        // and binds to the columns set up there.
        InitializeSelector();
        LoadFolders();
    }

    private void InitializeSelector()
    {
        Text = "Select Folder Labels";
        StartPosition = FormStartPosition.CenterParent;
        WindowState = FormWindowState.Maximized;

        Label label = new()
        {
            AutoSize = true,
            Location = new Point(18, 22),
            Text = "Search"
        };

        txtSearch.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        txtSearch.Location = new Point(78, 18);
        txtSearch.Width = 192;
        // A height of 0 leaves height unlimited, while the width cap stops the right anchor from
        // stretching the box past 192 pixels.
        txtSearch.MaximumSize = new Size(192, 0);
        txtSearch.KeyDown += TxtSearch_KeyDown;

        btnSearch.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        btnSearch.Location = new Point(612, 17);
        btnSearch.Size = new Size(100, 32);
        btnSearch.Text = "Search";
        // Each search reloads every folder from the repository and filters again, rather than
        // filtering the rows already shown.
        btnSearch.Click += (_, _) => LoadFolders();

        chkActiveOnly.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        chkActiveOnly.AutoSize = true;
        // Checked is set before CheckedChanged is subscribed, so this does not trigger an extra
        // load during construction.
        chkActiveOnly.Checked = true;
        chkActiveOnly.Location = new Point(728, 22);
        chkActiveOnly.Text = "Active only";
        chkActiveOnly.CheckedChanged += (_, _) => LoadFolders();

        btnSelectAll.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        btnSelectAll.Location = new Point(835, 17);
        btnSelectAll.Size = new Size(105, 32);
        btnSelectAll.Text = "Select All";
        btnSelectAll.Click += (_, _) => SetAllSelections(true);

        btnClear.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        btnClear.Location = new Point(946, 17);
        btnClear.Size = new Size(90, 32);
        btnClear.Text = "Clear";
        btnClear.Click += (_, _) => SetAllSelections(false);

        dgvFolders.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        dgvFolders.Location = new Point(18, 105);
        dgvFolders.Size = new Size(1018, 515);
        dgvFolders.AllowUserToAddRows = false;
        dgvFolders.AllowUserToDeleteRows = false;
        // With auto-generation off, only the columns built in InitializeFolderGridColumns appear,
        // bound to the table by DataPropertyName.
        dgvFolders.AutoGenerateColumns = false;
        dgvFolders.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        dgvFolders.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        dgvFolders.MultiSelect = true;
        dgvFolders.RowHeadersVisible = false;
        InitializeFolderGridColumns();

        Label labelSheetLabel = new()
        {
            AutoSize = true,
            Anchor = AnchorStyles.Top | AnchorStyles.Left,
            Location = new Point(18, 67),
            Text = "Avery form"
        };

        cmbLabelSheet.Anchor = AnchorStyles.Top | AnchorStyles.Left;
        cmbLabelSheet.DropDownStyle = ComboBoxStyle.DropDownList;
        cmbLabelSheet.Location = new Point(96, 63);
        cmbLabelSheet.Size = new Size(175, 28);
        cmbLabelSheet.Items.AddRange(["Avery 8160", "Avery 5160", "Avery 5161", "Avery 5162", "Avery 5163", "Custom"]);
        // If the saved name is not one of the items, nothing gets selected and the check below
        // falls back to the first sheet.
        cmbLabelSheet.SelectedItem = CustomerSettingsRepository.GetSettingValue("LabelSheet", "Avery 8160");
        if (cmbLabelSheet.SelectedIndex < 0)
        {
            cmbLabelSheet.SelectedIndex = 0;
        }

        Label fontLabel = new()
        {
            AutoSize = true,
            Anchor = AnchorStyles.Top | AnchorStyles.Left,
            Location = new Point(285, 67),
            Text = "Font"
        };

        cmbLabelFont.Anchor = AnchorStyles.Top | AnchorStyles.Left;
        cmbLabelFont.DropDownStyle = ComboBoxStyle.DropDownList;
        cmbLabelFont.Location = new Point(325, 63);
        cmbLabelFont.Size = new Size(200, 28);
        LoadFontChoices();

        Label topSizeLabel = new()
        {
            AutoSize = true,
            Anchor = AnchorStyles.Top | AnchorStyles.Left,
            Location = new Point(540, 67),
            Text = "Top size"
        };

        // The saved size must lie in the 4 to 36 range set in ConfigureFontSize, because
        // NumericUpDown rejects a Value outside Minimum and Maximum.
        ConfigureFontSize(nudTopFontSize, 600, 63, GetDecimalSetting("LabelTopFontSize", 25.5m));

        Label bottomSizeLabel = new()
        {
            AutoSize = true,
            Anchor = AnchorStyles.Top | AnchorStyles.Left,
            Location = new Point(680, 67),
            Text = "Bottom size"
        };

        ConfigureFontSize(nudBottomFontSize, 755, 63, GetDecimalSetting("LabelBottomFontSize", 17.0m));

        btnPreview.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        btnPreview.Location = new Point(700, 60);
        btnPreview.Size = new Size(95, 38);
        btnPreview.Text = "Preview";
        btnPreview.Click += BtnPreview_Click;

        btnPrintSelected.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        btnPrintSelected.Location = new Point(805, 60);
        btnPrintSelected.Size = new Size(120, 38);
        btnPrintSelected.Text = "Print Selected";
        btnPrintSelected.Click += BtnPrintSelected_Click;

        btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        btnClose.Location = new Point(930, 60);
        btnClose.Size = new Size(106, 38);
        btnClose.Text = "Close";
        btnClose.Click += (_, _) => Close();

        ClientSize = new Size(1054, 690);
        Controls.Add(label);
        Controls.Add(txtSearch);
        Controls.Add(btnSearch);
        Controls.Add(chkActiveOnly);
        Controls.Add(btnSelectAll);
        Controls.Add(btnClear);
        Controls.Add(dgvFolders);
        Controls.Add(labelSheetLabel);
        Controls.Add(cmbLabelSheet);
        Controls.Add(fontLabel);
        Controls.Add(cmbLabelFont);
        Controls.Add(topSizeLabel);
        Controls.Add(nudTopFontSize);
        Controls.Add(bottomSizeLabel);
        Controls.Add(nudBottomFontSize);
        Controls.Add(btnPreview);
        Controls.Add(btnPrintSelected);
        Controls.Add(btnClose);
        HelpButtonHelper.AddHelpButton(this);
    }

    private void LoadFontChoices()
    {
        string savedFont = CustomerSettingsRepository.GetSettingValue("LabelPrintFont", "OCR A Extended");
        List<string> fontNames = FontFamily.Families
            .Select(fontFamily => fontFamily.Name)
            .OrderBy(name => name)
            .ToList();

        // A saved font that is not installed is still offered at the top of the list, so the saved
        // choice stays selectable.
        if (!fontNames.Contains(savedFont, StringComparer.OrdinalIgnoreCase))
        {
            fontNames.Insert(0, savedFont);
        }

        cmbLabelFont.Items.AddRange(fontNames.Cast<object>().ToArray());
        // The match is taken from the list itself, so a saved "ocr a extended" selects the
        // installed "OCR A Extended" entry with its own casing.
        cmbLabelFont.SelectedItem = fontNames.FirstOrDefault(name => name.Equals(savedFont, StringComparison.OrdinalIgnoreCase));
        if (cmbLabelFont.SelectedIndex < 0 && cmbLabelFont.Items.Count > 0)
        {
            cmbLabelFont.SelectedIndex = 0;
        }
    }

    private static decimal GetDecimalSetting(string key, decimal defaultValue)
    {
        // The default goes through the same current-culture ToString and TryParse round trip; an
        // unparsable stored value such as "abc" yields the default, e.g. 25.5.
        return decimal.TryParse(CustomerSettingsRepository.GetSettingValue(key, defaultValue.ToString()), out decimal value)
            ? value
            : defaultValue;
    }

    private static void ConfigureFontSize(NumericUpDown number, int x, int y, decimal defaultValue)
    {
        number.Anchor = AnchorStyles.Top | AnchorStyles.Left;
        number.Location = new Point(x, y);
        number.Size = new Size(60, 28);
        number.DecimalPlaces = 1;
        number.Minimum = 4m;
        number.Maximum = 36m;
        number.Increment = 0.5m;
        number.Value = defaultValue;
    }

    private void TxtSearch_KeyDown(object? sender, KeyEventArgs e)
    {
        if (e.KeyCode != Keys.Enter)
        {
            return;
        }

        // Stops the Enter key press from reaching the text box once it has been used to start a
        // search.
        e.SuppressKeyPress = true;
        LoadFolders();
    }

    private void LoadFolders()
    {
        // After trimming, a blank search matches every row in MatchesSearch.
        string search = txtSearch.Text.Trim();
        DataTable labels = CreateLabelTable();
        DataTable folders;

        try
        {
            folders = masterDataRepository.GetFolders();
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                this,
                "Could not load folders.\n\n" + ex.Message,
                "Folder Labels",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
            // Binding the empty table keeps the grid's columns but clears rows from any earlier
            // load.
            dgvFolders.DataSource = labels;
            return;
        }

        foreach (DataRow folder in folders.Rows)
        {
            // A missing or null IsActive column counts as active, so such folders survive the
            // active-only filter.
            bool isActive = GetBool(folder, "IsActive", true);
            if (chkActiveOnly.Checked && !isActive)
            {
                continue;
            }

            // Convert.ToString turns DBNull into an empty string, so null database values become
            // blank text.
            string category = Convert.ToString(folder["CategoryCode"]) ?? string.Empty;
            string folderNumber = Convert.ToString(folder["FolderNumber"]) ?? string.Empty;
            string folderName = Convert.ToString(folder["FolderName"]) ?? string.Empty;
            // For example, category "A" and folder number "12" give file number "A-12".
            string fileNumber = category + "-" + folderNumber;
            // Lets the search match on status text; because "Inactive" contains "active",
            // searching "active" matches both active and inactive rows.
            string activeText = isActive ? "Yes Active" : "No Inactive";

            if (!MatchesSearch(search, category, folderNumber, fileNumber, folderName, activeText))
            {
                continue;
            }

            // Values follow the column order of CreateLabelTable; Print starts false, so every
            // reload clears earlier ticks.
            labels.Rows.Add(false, category, folderNumber, fileNumber, folderName, isActive);
        }

        dgvFolders.DataSource = labels;
    }

    /// <summary>
    /// These column names must match the grid's DataPropertyName and cell names, which
    /// GetSelectedLabels and SetAllSelections look up.
    /// </summary>
    private static DataTable CreateLabelTable()
    {
        return new DataTable
        {
            Columns =
            {
                { "Print", typeof(bool) },
                { "CategoryCode", typeof(string) },
                { "FolderNumber", typeof(string) },
                { "FileNumber", typeof(string) },
                { "FolderName", typeof(string) },
                { "IsActive", typeof(bool) }
            }
        };
    }

    private static bool MatchesSearch(string search, params string[] values)
    {
        if (string.IsNullOrWhiteSpace(search))
        {
            return true;
        }

        foreach (string value in values)
        {
            // A case-insensitive substring test, so "bud" matches a folder named "Budget 2".
            if (value.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }
        }

        return false;
    }

    private void InitializeFolderGridColumns()
    {
        // Clearing first means the grid never holds duplicate columns when this builds them.
        dgvFolders.Columns.Clear();
        dgvFolders.Columns.Add(new DataGridViewCheckBoxColumn
        {
            Name = "Print",
            DataPropertyName = "Print",
            HeaderText = "Print",
            Width = 65,
            ReadOnly = false
        });
        dgvFolders.Columns.Add(CreateTextColumn("CategoryCode", "Category", 95));
        dgvFolders.Columns.Add(CreateTextColumn("FolderNumber", "Folder Nr", 95));
        dgvFolders.Columns.Add(CreateTextColumn("FileNumber", "File Nr", 110));
        dgvFolders.Columns.Add(new DataGridViewTextBoxColumn
        {
            Name = "FolderName",
            DataPropertyName = "FolderName",
            HeaderText = "File Name",
            Width = 192,
            ReadOnly = true,
            AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
        });
        // The boolean IsActive value is shown through a text column, so it displays as text, not a
        // checkbox.
        dgvFolders.Columns.Add(CreateTextColumn("IsActive", "Active", 70));
    }

    private static DataGridViewTextBoxColumn CreateTextColumn(string name, string header, int width)
    {
        return new DataGridViewTextBoxColumn
        {
            Name = name,
            DataPropertyName = name,
            HeaderText = header,
            Width = width,
            ReadOnly = true
        };
    }

    private void SetAllSelections(bool selected)
    {
        // Ends any open cell edit first so an in-progress checkbox value cannot override the
        // values written below, which flow through to the bound rows.
        dgvFolders.EndEdit();
        foreach (DataGridViewRow row in dgvFolders.Rows)
        {
            if (row.Cells["Print"] is DataGridViewCell printCell)
            {
                printCell.Value = selected;
            }
        }
    }

    private void BtnPreview_Click(object? sender, EventArgs e)
    {
        // A checkbox just clicked is not committed until the edit ends, so without this
        // GetSelectedLabels could miss the latest tick.
        dgvFolders.EndEdit();
        // Cancelling the dialog saves nothing and shows no preview.
        if (!ShowPrintOptionsDialog())
        {
            return;
        }

        // Settings are saved even when no row is ticked, and an empty label list is still passed
        // on.
        SaveSelectedLabelSheet();
        List<FolderLabelData> labels = GetSelectedLabels();
        FolderLabelPrinter.ShowPreview(this, labels);
    }

    private void BtnPrintSelected_Click(object? sender, EventArgs e)
    {
        dgvFolders.EndEdit();
        if (!ShowPrintOptionsDialog())
        {
            return;
        }

        SaveSelectedLabelSheet();
        List<FolderLabelData> labels = GetSelectedLabels();
        FolderLabelPrinter.PrintSelected(this, labels);
    }

    private bool ShowPrintOptionsDialog()
    {
        using FolderLabelPrintOptionsDialog dialog = new(
            Convert.ToString(cmbLabelSheet.SelectedItem) ?? "Avery 8160",
            Convert.ToString(cmbLabelFont.SelectedItem) ?? "OCR A Extended",
            nudTopFontSize.Value,
            nudBottomFontSize.Value);

        if (dialog.ShowDialog(this) != DialogResult.OK)
        {
            return false;
        }

        // The dialog's choices are written back so the controls, the saved settings and the label
        // data all use the same values.
        cmbLabelSheet.SelectedItem = dialog.LabelSheet;
        cmbLabelFont.SelectedItem = dialog.LabelFont;
        nudTopFontSize.Value = dialog.TopFontSize;
        nudBottomFontSize.Value = dialog.BottomFontSize;
        // This layout replaces the built-in per-sheet measurements in SaveSelectedLabelSheet.
        pendingLabelLayoutSettings = dialog.GetLayoutSettings();
        return true;
    }

    private void SaveSelectedLabelSheet()
    {
        string labelSheet = Convert.ToString(cmbLabelSheet.SelectedItem) ?? "Avery 8160";
        // The built-in table is used only when no dialog layout is held. For "Avery 5161" it gives
        // 10 rows and 2 columns of labels 4.00 by 1.00. "Custom" writes only the sheet name. An
        // unknown name falls back to the Avery 8160 values. The dialog's dictionary is copied so
        // adding the font keys below does not change it.
        Dictionary<string, string> settings = pendingLabelLayoutSettings is null
            ? labelSheet switch
        {
            "Avery 8160" => CreateLabelSettings(labelSheet, 10, 3, 0.44m, 0.10m, 2.625m, 1.00m, 0.15m, 0.00m),
            "Avery 5160" => CreateLabelSettings(labelSheet, 10, 3, 0.50m, 0.19m, 2.625m, 1.00m, 0.125m, 0.00m),
            "Avery 5161" => CreateLabelSettings(labelSheet, 10, 2, 0.50m, 0.16m, 4.00m, 1.00m, 0.19m, 0.00m),
            "Avery 5162" => CreateLabelSettings(labelSheet, 7, 2, 0.83m, 0.16m, 4.00m, 1.33m, 0.19m, 0.00m),
            "Avery 5163" => CreateLabelSettings(labelSheet, 5, 2, 0.50m, 0.16m, 4.00m, 2.00m, 0.19m, 0.00m),
            "Custom" => new Dictionary<string, string>
            {
                ["LabelSheet"] = labelSheet
            },
            _ => CreateLabelSettings("Avery 8160", 10, 3, 0.44m, 0.10m, 2.625m, 1.00m, 0.15m, 0.00m)
        }
            : new Dictionary<string, string>(pendingLabelLayoutSettings);

        try
        {
            // Font keys are set after the layout is chosen, so they overwrite any same keys that
            // came from the dialog.
            settings["LabelPrintFont"] = Convert.ToString(cmbLabelFont.SelectedItem) ?? "OCR A Extended";
            // Font sizes use current-culture formatting, which matches how GetDecimalSetting
            // parses them back; the layout numbers use invariant culture.
            settings["LabelTopFontSize"] = nudTopFontSize.Value.ToString();
            settings["LabelBottomFontSize"] = nudBottomFontSize.Value.ToString();

            CustomerSettingsRepository repository = new();
            repository.SaveSettings(settings);
        }
        catch (Exception ex)
        {
            // A save failure is only reported; the caller still goes on to preview or print.
            MessageBox.Show(
                this,
                "Could not save the selected Avery form.\n\n" + ex.Message,
                "Folder Labels",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Numbers are written with invariant culture, so 0.44 is stored as "0.44" even where the
    /// current culture writes "0,44".
    /// </summary>
    private static Dictionary<string, string> CreateLabelSettings(
        string labelSheet,
        int rows,
        int columns,
        decimal topMargin,
        decimal leftMargin,
        decimal labelWidth,
        decimal labelHeight,
        decimal horizontalGap,
        decimal verticalGap)
    {
        return new Dictionary<string, string>
        {
            ["LabelSheet"] = labelSheet,
            ["LabelRows"] = rows.ToString(System.Globalization.CultureInfo.InvariantCulture),
            ["LabelColumns"] = columns.ToString(System.Globalization.CultureInfo.InvariantCulture),
            ["LabelTopMargin"] = topMargin.ToString(System.Globalization.CultureInfo.InvariantCulture),
            ["LabelLeftMargin"] = leftMargin.ToString(System.Globalization.CultureInfo.InvariantCulture),
            ["LabelWidth"] = labelWidth.ToString(System.Globalization.CultureInfo.InvariantCulture),
            ["LabelHeight"] = labelHeight.ToString(System.Globalization.CultureInfo.InvariantCulture),
            ["LabelHorizontalGap"] = horizontalGap.ToString(System.Globalization.CultureInfo.InvariantCulture),
            ["LabelVerticalGap"] = verticalGap.ToString(System.Globalization.CultureInfo.InvariantCulture)
        };
    }

    private List<FolderLabelData> GetSelectedLabels()
    {
        List<FolderLabelData> labels = [];
        // The logo is loaded once and the same image is attached to every label; it may be null.
        Image? picture = CustomerSettingsRepository.LoadConfiguredLogoOrDefault();

        foreach (DataGridViewRow row in dgvFolders.Rows)
        {
            // Skips the grid's blank entry row should one be present.
            if (row.IsNewRow)
            {
                continue;
            }

            object? printValue = row.Cells["Print"].Value;
            // Only a true bool counts as ticked; null or DBNull leaves the row out.
            bool selected = printValue is bool isSelected && isSelected;
            if (!selected)
            {
                continue;
            }

            // Font and sizes are read from the controls now, so all labels in one run share them;
            // FileName comes from the FolderName column.
            labels.Add(new FolderLabelData
            {
                Category = GetCellText(row, "CategoryCode"),
                FileNumber = GetCellText(row, "FileNumber"),
                FileName = GetCellText(row, "FolderName"),
                Picture = picture,
                LabelFontFamily = Convert.ToString(cmbLabelFont.SelectedItem) ?? "OCR A Extended",
                TopFontSizePoints = (float)nudTopFontSize.Value,
                BottomFontSizePoints = (float)nudBottomFontSize.Value
            });
        }

        return labels;
    }

    private static bool GetBool(DataRow row, string columnName, bool defaultValue)
    {
        // A missing column or a DBNull value returns the caller's default instead of failing.
        if (!row.Table.Columns.Contains(columnName) || row[columnName] == DBNull.Value)
        {
            return defaultValue;
        }

        object value = row[columnName];
        // Examples: 1 gives true, "0" gives false, "True" gives true, while "yes" or a long or
        // byte value gives the default.
        return value switch
        {
            bool boolValue => boolValue,
            int intValue => intValue != 0,
            string text when bool.TryParse(text, out bool parsedBool) => parsedBool,
            string text when int.TryParse(text, out int parsedInt) => parsedInt != 0,
            _ => defaultValue
        };
    }

    private static string GetCellText(DataGridViewRow row, string columnName)
    {
        // Null cells become empty strings, so label fields are never null.
        return row.Cells[columnName].Value is null
            ? string.Empty
            : Convert.ToString(row.Cells[columnName].Value) ?? string.Empty;
    }
}
