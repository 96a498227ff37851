using System.Data;

namespace TalneFen;

/// <summary>
/// The criteria boxes of the document selector and the document list: editable combo boxes offering the
/// column's distinct values, raising the given handler whenever their text changes.
/// </summary>
internal static class DocumentCriteriaControlHelper
{
    public static Control CreateCriteriaControl(DocumentListColumn column, EventHandler criteriaChanged)
    {
        var box = new ComboBox
        {
            Name = "cmbCriteria" + column.Name,
            Tag = column.Name,
            Dock = DockStyle.Fill,
            Margin = new Padding(4),
            DropDownStyle = ComboBoxStyle.DropDown,
            AutoCompleteMode = AutoCompleteMode.SuggestAppend,
            AutoCompleteSource = AutoCompleteSource.ListItems
        };
        box.TextChanged += criteriaChanged;
        return box;
    }

    /// <summary>
    /// Fills each combo with the sorted, distinct, non-blank display values of its column, keeping the typed text.
    /// </summary>
    public static void PopulateComboChoices(IEnumerable<Control> controls, IReadOnlyDictionary<string, Control> controlsByColumn, DataTable documents)
    {
        foreach (var control in controls.OfType<ComboBox>())
        {
            string? columnName = controlsByColumn.FirstOrDefault(pair => ReferenceEquals(pair.Value, control)).Key;
            if (columnName is null)
            {
                continue;
            }

            var choices = documents.Rows.Cast<DataRow>()
                .Select(row => frmDocumentListCriteria.GetDisplayValue(row, columnName))
                .Where(value => !string.IsNullOrWhiteSpace(value))
                .Distinct(StringComparer.CurrentCultureIgnoreCase)
                .OrderBy(value => value, StringComparer.CurrentCultureIgnoreCase)
                .Cast<object>()
                .ToArray();
            string text = control.Text;
            control.BeginUpdate();
            control.Items.Clear();
            control.Items.AddRange(choices);
            control.EndUpdate();
            control.Text = text;
        }
    }

    public static string GetCriteriaText(Control control)
    {
        return control.Text.Trim();
    }

    public static void ClearCriteria(Control control)
    {
        if (control is ComboBox comboBox)
        {
            comboBox.SelectedIndex = -1;
        }

        control.Text = string.Empty;
    }
}
