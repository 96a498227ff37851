/*
 * Collects the label sheet layout and the text settings for printing folder labels, in a
 * fixed-size modal form. The constructor builds the controls, fills the layout boxes from stored
 * settings, selects the requested sheet, and only then wires the change handlers, finishing with
 * ApplySelectedSheet. Choosing a named sheet overwrites the eight layout boxes with that sheet's
 * built-in measurements and locks them. Only "Custom" keeps the stored or edited values and lets
 * them be changed. Every layout change recomputes the used page area for the status line, and OK
 * closes the form only when that area fits an 8.5 by 11 inch page.
 */
using System.Globalization;
using System.Windows.Forms;

namespace TalneFen
{
    internal sealed class FolderLabelPrintOptionsDialog : Form
    {
        /// <summary>
        /// Holds the sheet names; "Custom" is the only entry that unlocks the layout boxes.
        /// </summary>
        private readonly ComboBox cmbLabelSheet = new();
        private readonly ComboBox cmbLabelFont = new();
        private readonly NumericUpDown nudTopFontSize = new();
        private readonly NumericUpDown nudBottomFontSize = new();
        private readonly NumericUpDown nudRows = new();
        private readonly NumericUpDown nudColumns = new();
        private readonly NumericUpDown nudLabelWidth = new();
        private readonly NumericUpDown nudLabelHeight = new();
        private readonly NumericUpDown nudTopMargin = new();
        private readonly NumericUpDown nudLeftMargin = new();
        private readonly NumericUpDown nudHorizontalGap = new();
        private readonly NumericUpDown nudVerticalGap = new();
        /// <summary>
        /// Shows the used page area, green when it fits and red when it does not; it is rewritten
        /// on every layout change.
        /// </summary>
        private readonly Label lblLayoutStatus = new();
        /// <summary>
        /// Page bounds in inches that both the status line and the OK check compare against.
        /// </summary>
        private const decimal PageWidthInches = 8.5m;
        private const decimal PageHeightInches = 11m;

        public string LabelSheet => Convert.ToString(cmbLabelSheet.SelectedItem) ?? "Avery 8160";

        public string LabelFont => Convert.ToString(cmbLabelFont.SelectedItem) ?? "OCR A Extended";

        public decimal TopFontSize => nudTopFontSize.Value;

        public decimal BottomFontSize => nudBottomFontSize.Value;

        public FolderLabelPrintOptionsDialog(
            string labelSheet,
            string labelFont,
            decimal topFontSize,
            decimal bottomFontSize)
        {
            Text = "Folder Label Print Options";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(650, 510);

            GroupBox layoutGroup = new()
            {
                Location = new Point(20, 18),
                Size = new Size(610, 310),
                Text = "Label sheet layout (inches)",
            };
            Controls.Add(layoutGroup);

            AddLabel(layoutGroup, "Label sheet", 22, 37);
            // DropDownList blocks typed text, so a sheet can only be picked from the listed names.
            cmbLabelSheet.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbLabelSheet.Location = new Point(145, 33);
            cmbLabelSheet.Size = new Size(215, 28);
            // Avery 8160 has no case of its own in ApplySelectedSheet; it takes the default branch
            // there.
            cmbLabelSheet.Items.AddRange(
            [
                "Avery 8160",
                "Avery 5160",
                "Avery 5161",
                "Avery 5162",
                "Avery 5163",
                "Custom"
            ]);
            layoutGroup.Controls.Add(cmbLabelSheet);

            AddLabel(layoutGroup, "Rows", 22, 84);
            // Bounds must be set before SetLayoutValues runs, because it clamps each value to the
            // box's Minimum and Maximum.
            ConfigureWholeNumber(nudRows, 145, 80, 1, 30);
            layoutGroup.Controls.Add(nudRows);

            AddLabel(layoutGroup, "Columns", 325, 84);
            ConfigureWholeNumber(nudColumns, 445, 80, 1, 10);
            layoutGroup.Controls.Add(nudColumns);

            AddLabel(layoutGroup, "Label width", 22, 127);
            // Widths and heights step by 0.025 inch with three decimals; each maximum matches the
            // page side it runs along.
            ConfigureInches(nudLabelWidth, 145, 123, 0.25m, 8.50m);
            layoutGroup.Controls.Add(nudLabelWidth);

            AddLabel(layoutGroup, "Label height", 325, 127);
            ConfigureInches(nudLabelHeight, 445, 123, 0.25m, 11m);
            layoutGroup.Controls.Add(nudLabelHeight);

            AddLabel(layoutGroup, "Top margin", 22, 170);
            ConfigureInches(nudTopMargin, 145, 166, 0m, 10m);
            layoutGroup.Controls.Add(nudTopMargin);

            AddLabel(layoutGroup, "Left margin", 325, 170);
            ConfigureInches(nudLeftMargin, 445, 166, 0m, 8m);
            layoutGroup.Controls.Add(nudLeftMargin);

            AddLabel(layoutGroup, "Horizontal gap", 22, 213);
            ConfigureInches(nudHorizontalGap, 145, 209, 0m, 4m);
            layoutGroup.Controls.Add(nudHorizontalGap);

            AddLabel(layoutGroup, "Vertical gap", 325, 213);
            ConfigureInches(nudVerticalGap, 445, 209, 0m, 4m);
            layoutGroup.Controls.Add(nudVerticalGap);

            lblLayoutStatus.Location = new Point(22, 255);
            lblLayoutStatus.Size = new Size(560, 38);
            lblLayoutStatus.ForeColor = Color.DimGray;
            layoutGroup.Controls.Add(lblLayoutStatus);

            GroupBox textGroup = new()
            {
                Location = new Point(20, 340),
                Size = new Size(610, 105),
                Text = "Text",
            };
            Controls.Add(textGroup);

            AddLabel(textGroup, "Font", 22, 34);
            cmbLabelFont.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbLabelFont.Location = new Point(78, 30);
            cmbLabelFont.Size = new Size(245, 28);
            LoadFontChoices(labelFont);
            textGroup.Controls.Add(cmbLabelFont);

            AddLabel(textGroup, "Top size", 340, 34);
            ConfigureFontSize(nudTopFontSize, 405, 30, topFontSize);
            textGroup.Controls.Add(nudTopFontSize);

            AddLabel(textGroup, "Bottom size", 340, 72);
            ConfigureFontSize(nudBottomFontSize, 435, 68, bottomFontSize);
            textGroup.Controls.Add(nudBottomFontSize);

            // OK sets no DialogResult of its own, so pressing it closes the form only after
            // BtnOk_Click has checked the layout; Cancel closes directly.
            Button btnOk = new()
            {
                Location = new Point(438, 461),
                Size = new Size(90, 34),
                Text = "OK",
            };
            btnOk.Click += BtnOk_Click;
            Controls.Add(btnOk);

            Button btnCancel = new()
            {
                DialogResult = DialogResult.Cancel,
                Location = new Point(540, 461),
                Size = new Size(90, 34),
                Text = "Cancel",
            };
            Controls.Add(btnCancel);

            // Stored values are loaded before the sheet is selected and before any handler is
            // attached, so these assignments fire no status updates. A preset sheet chosen below
            // then overwrites them, which leaves stored values in effect only for Custom.
            LoadSavedLayout();
            cmbLabelSheet.SelectedItem = labelSheet;
            // When the requested name is not in the list, no entry is selected here, so the first
            // entry, Avery 8160, is used.
            if (cmbLabelSheet.SelectedIndex < 0)
            {
                cmbLabelSheet.SelectedIndex = 0;
            }

            cmbLabelSheet.SelectedIndexChanged += (_, _) => ApplySelectedSheet();
            foreach (NumericUpDown number in GetLayoutControls())
            {
                number.ValueChanged += (_, _) => UpdateLayoutStatus();
            }
            // Called directly because the selection above was made before the handler existed;
            // this applies the preset or unlocks Custom, and draws the first status line.
            ApplySelectedSheet();

            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        /// <summary>
        /// Keys match those LoadSavedLayout reads, and invariant formatting lets GetIntSetting and
        /// GetDecimalSetting read the values back with their invariant parse.
        /// </summary>
        public Dictionary<string, string> GetLayoutSettings()
        {
            return new Dictionary<string, string>
            {
                ["LabelSheet"] = LabelSheet,
                ["LabelRows"] = nudRows.Value.ToString(CultureInfo.InvariantCulture),
                ["LabelColumns"] = nudColumns.Value.ToString(CultureInfo.InvariantCulture),
                ["LabelTopMargin"] = nudTopMargin.Value.ToString(CultureInfo.InvariantCulture),
                ["LabelLeftMargin"] = nudLeftMargin.Value.ToString(CultureInfo.InvariantCulture),
                ["LabelWidth"] = nudLabelWidth.Value.ToString(CultureInfo.InvariantCulture),
                ["LabelHeight"] = nudLabelHeight.Value.ToString(CultureInfo.InvariantCulture),
                ["LabelHorizontalGap"] = nudHorizontalGap.Value.ToString(CultureInfo.InvariantCulture),
                ["LabelVerticalGap"] = nudVerticalGap.Value.ToString(CultureInfo.InvariantCulture),
            };
        }

        /// <summary>
        /// Named sheets load their preset measurements and disable the eight layout boxes. Custom
        /// enables them and keeps whatever values they hold, so switching from a preset to Custom
        /// starts from that preset's numbers.
        /// </summary>
        private void ApplySelectedSheet()
        {
            bool isCustom = LabelSheet == "Custom";
            if (!isCustom)
            {
                // Avery 8160 and any unmatched name take the default branch. Each tuple lists
                // columns before rows, while SetLayoutValues takes rows first, so the call below
                // picks them out by element name.
                var defaults = LabelSheet switch
                {
                    "Avery 5160" => (Columns: 3, Rows: 10, Top: .50m, Left: .19m, Width: 2.625m, Height: 1.00m, Horizontal: .125m, Vertical: 0.00m),
                    "Avery 5161" => (Columns: 2, Rows: 10, Top: .50m, Left: .16m, Width: 4.00m, Height: 1.00m, Horizontal: .19m, Vertical: 0.00m),
                    "Avery 5162" => (Columns: 2, Rows: 7, Top: .83m, Left: .16m, Width: 4.00m, Height: 1.33m, Horizontal: .19m, Vertical: 0.00m),
                    "Avery 5163" => (Columns: 2, Rows: 5, Top: .50m, Left: .16m, Width: 4.00m, Height: 2.00m, Horizontal: .19m, Vertical: 0.00m),
                    _ => (Columns: 3, Rows: 10, Top: .44m, Left: .10m, Width: 2.625m, Height: 1.00m, Horizontal: .15m, Vertical: 0.00m),
                };

                SetLayoutValues(
                    defaults.Rows,
                    defaults.Columns,
                    defaults.Top,
                    defaults.Left,
                    defaults.Width,
                    defaults.Height,
                    defaults.Horizontal,
                    defaults.Vertical);
            }

            foreach (NumericUpDown number in GetLayoutControls())
            {
                number.Enabled = isCustom;
            }

            // Needed for Custom, where no value changes and so no ValueChanged event fires to
            // refresh the status.
            UpdateLayoutStatus();
        }

        /// <summary>
        /// Fallbacks match the Avery 8160 preset. Values pass through Clamp, so a stored rows count
        /// of 40, for example, shows as 30.
        /// </summary>
        private void LoadSavedLayout()
        {
            SetLayoutValues(
                GetIntSetting("LabelRows", 10),
                GetIntSetting("LabelColumns", 3),
                GetDecimalSetting("LabelTopMargin", .44m),
                GetDecimalSetting("LabelLeftMargin", .10m),
                GetDecimalSetting("LabelWidth", 2.625m),
                GetDecimalSetting("LabelHeight", 1.00m),
                GetDecimalSetting("LabelHorizontalGap", .15m),
                GetDecimalSetting("LabelVerticalGap", 0.00m));
        }

        private void SetLayoutValues(
            int rows,
            int columns,
            decimal top,
            decimal left,
            decimal width,
            decimal height,
            decimal horizontal,
            decimal vertical)
        {
            // Clamp keeps each value within the box's range, since setting NumericUpDown.Value
            // outside Minimum and Maximum throws. Each assignment that changes a value raises
            // ValueChanged, which refreshes the status line once the handlers are attached.
            nudRows.Value = Clamp(nudRows, rows);
            nudColumns.Value = Clamp(nudColumns, columns);
            nudTopMargin.Value = Clamp(nudTopMargin, top);
            nudLeftMargin.Value = Clamp(nudLeftMargin, left);
            nudLabelWidth.Value = Clamp(nudLabelWidth, width);
            nudLabelHeight.Value = Clamp(nudLabelHeight, height);
            nudHorizontalGap.Value = Clamp(nudHorizontalGap, horizontal);
            nudVerticalGap.Value = Clamp(nudVerticalGap, vertical);
        }

        private void BtnOk_Click(object? sender, EventArgs e)
        {
            // Rejects an oversized layout with a warning and leaves the form open so the values
            // can be adjusted.
            if (!LayoutFitsPage(out string message))
            {
                MessageBox.Show(
                    this,
                    message,
                    "Custom Label Layout",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void UpdateLayoutStatus()
        {
            (decimal width, decimal height) = GetUsedPageSize();
            // Same bounds test as LayoutFitsPage, so a green status means OK will accept the
            // layout.
            bool fits = width <= PageWidthInches && height <= PageHeightInches;
            lblLayoutStatus.ForeColor = fits ? Color.DarkGreen : Color.Firebrick;
            // The 0.### format drops trailing zeros: 10.440 shows as 10.44.
            lblLayoutStatus.Text =
                $"Uses {width:0.###}\" × {height:0.###}\" of an 8.5\" × 11\" page" +
                (fits ? "." : ". The layout is too large.");
        }

        private bool LayoutFitsPage(out string message)
        {
            (decimal width, decimal height) = GetUsedPageSize();
            if (width <= PageWidthInches && height <= PageHeightInches)
            {
                message = string.Empty;
                return true;
            }

            message =
                $"This layout needs {width:0.###} inches of page width " +
                $"and {height:0.###} inches of page height. Reduce the label size, margins, " +
                "gaps, rows, or columns so it fits on an 8.5 × 11 inch sheet.";
            return false;
        }

        /// <summary>
        /// Width is the left margin plus every label plus the gaps between them, with no right
        /// margin; height follows the same rule with the top margin. For Avery 5160: .19 + 3 ×
        /// 2.625 + 2 × .125 = 8.315 inches wide and .50 + 10 × 1.00 + 9 × 0 = 10.5 inches high,
        /// which fits. Rows and columns are at least 1, so the gap count is never negative.
        /// </summary>
        private (decimal Width, decimal Height) GetUsedPageSize()
        {
            decimal width = nudLeftMargin.Value
                + nudColumns.Value * nudLabelWidth.Value
                + (nudColumns.Value - 1) * nudHorizontalGap.Value;
            decimal height = nudTopMargin.Value
                + nudRows.Value * nudLabelHeight.Value
                + (nudRows.Value - 1) * nudVerticalGap.Value;
            return (width, height);
        }

        /// <summary>
        /// The eight layout boxes, used to attach the status handler and to enable or disable them
        /// together.
        /// </summary>
        private IEnumerable<NumericUpDown> GetLayoutControls()
        {
            yield return nudRows;
            yield return nudColumns;
            yield return nudLabelWidth;
            yield return nudLabelHeight;
            yield return nudTopMargin;
            yield return nudLeftMargin;
            yield return nudHorizontalGap;
            yield return nudVerticalGap;
        }

        /// <summary>
        /// A saved font that is not installed is put first in the list so it stays selectable.
        /// Matching ignores case, and the selected item takes the list's own spelling: a saved "ocr
        /// a extended" selects an installed "OCR A Extended".
        /// </summary>
        private void LoadFontChoices(string savedFont)
        {
            List<string> fontNames = System.Drawing.FontFamily.Families
                .Select(fontFamily => fontFamily.Name)
                .OrderBy(name => name)
                .ToList();
            if (!fontNames.Contains(savedFont, StringComparer.OrdinalIgnoreCase))
            {
                fontNames.Insert(0, savedFont);
            }

            cmbLabelFont.Items.AddRange(fontNames.Cast<object>().ToArray());
            cmbLabelFont.SelectedItem =
                fontNames.FirstOrDefault(name => name.Equals(savedFont, StringComparison.OrdinalIgnoreCase));
            if (cmbLabelFont.SelectedIndex < 0 && cmbLabelFont.Items.Count > 0)
            {
                cmbLabelFont.SelectedIndex = 0;
            }
        }

        private static void AddLabel(Control parent, string text, int x, int y)
        {
            parent.Controls.Add(new Label
            {
                AutoSize = true,
                Location = new Point(x, y),
                Text = text,
            });
        }

        private static void ConfigureWholeNumber(
            NumericUpDown number,
            int x,
            int y,
            decimal minimum,
            decimal maximum)
        {
            number.Location = new Point(x, y);
            number.Size = new Size(90, 28);
            number.Minimum = minimum;
            number.Maximum = maximum;
        }

        private static void ConfigureInches(
            NumericUpDown number,
            int x,
            int y,
            decimal minimum,
            decimal maximum)
        {
            number.Location = new Point(x, y);
            number.Size = new Size(105, 28);
            number.DecimalPlaces = 3;
            number.Minimum = minimum;
            number.Maximum = maximum;
            number.Increment = .025m;
        }

        private static void ConfigureFontSize(
            NumericUpDown number,
            int x,
            int y,
            decimal value)
        {
            number.Location = new Point(x, y);
            number.Size = new Size(75, 28);
            number.DecimalPlaces = 1;
            // Sizes run from 4 to 36 in steps of 0.5; the bounds are set before the incoming value
            // is clamped to them.
            number.Minimum = 4m;
            number.Maximum = 36m;
            number.Increment = .5m;
            number.Value = Clamp(number, value);
        }

        /// <summary>
        /// Returns value limited to the box's range; with Minimum 1 and Maximum 30, 0 becomes 1 and
        /// 45 becomes 30.
        /// </summary>
        private static decimal Clamp(NumericUpDown number, decimal value)
        {
            return Math.Min(number.Maximum, Math.Max(number.Minimum, value));
        }

        /// <summary>
        /// Passes the default's invariant text to the repository; a value that does not parse as an
        /// invariant integer yields defaultValue. Range limits are applied later by Clamp.
        /// </summary>
        internal static int GetIntSetting(string key, int defaultValue)
        {
            string value = CustomerSettingsRepository.GetSettingValue(
                key,
                defaultValue.ToString(CultureInfo.InvariantCulture));
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsed)
                ? parsed
                : defaultValue;
        }

        internal static decimal GetDecimalSetting(string key, decimal defaultValue)
        {
            string value = CustomerSettingsRepository.GetSettingValue(
                key,
                defaultValue.ToString(CultureInfo.InvariantCulture));
            // Falls back to the current culture so a value written with a local decimal separator
            // still parses; the invariant parse takes no thousands separator, so it leaves such a
            // value to the fallback. Integers get no such fallback.
            return decimal.TryParse(value, NumberStyles.Number & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out decimal parsed)
                || decimal.TryParse(value, out parsed)
                    ? parsed
                    : defaultValue;
        }
    }
}
