/*
 * Adds a formatting toolbar above a RichTextBox and converts the box's content to and from stored
 * RTF strings. AddToolbar moves and shrinks the box to make room, then fills a panel with font and
 * size lists and a row of buttons. Each control applies its change to the current selection, using
 * the box's base font when the selection has no single font, and then returns focus to the box.
 * GetContent and SetContent form the pair that saves and reloads the content.
 */
using System.Windows.Forms;
using System.Drawing;

namespace TalneFen;

internal static class RichTextFormattingHelper
{
    /// <summary>
    /// Call this once per box, because each call inserts another panel and shifts the box down
    /// again.
    /// </summary>
    public static Panel AddToolbar(Form owner, RichTextBox box, string toolbarName)
    {
        box.AcceptsTab = true;
        box.WordWrap = true;
        box.ScrollBars = RichTextBoxScrollBars.Vertical;

        // The toolbar joins the box's own container so the two share coordinates; a box with no
        // parent yet falls back to the form.
        Control parent = box.Parent ?? owner;
        // The panel takes the box's old top-left corner and tab position, and it is at least 760
        // pixels wide, so the row of controls ending at x = 675 fits even above a narrow box.
        var toolbar = new Panel
        {
            BackColor = Color.Gainsboro,
            BorderStyle = BorderStyle.FixedSingle,
            Location = new Point(box.Left, box.Top),
            Name = toolbarName,
            Size = new Size(Math.Max(760, box.Width), 31),
            TabIndex = box.TabIndex
        };

        // The box moves down by the 31-pixel toolbar plus a 4-pixel gap and loses the same 35
        // pixels of height, but never goes below 90; for example, a box 200 high at top 50 becomes
        // 165 high at top 85.
        box.Top += toolbar.Height + 4;
        box.Height = Math.Max(90, box.Height - toolbar.Height - 4);

        int x = 3;
        var fontCombo = new ComboBox
        {
            DropDownStyle = ComboBoxStyle.DropDownList,
            Location = new Point(x, 3),
            Size = new Size(150, 28)
        };

        foreach (FontFamily family in FontFamily.Families)
        {
            fontCombo.Items.Add(family.Name);
        }

        // A family missing from the installed list leaves the combo with no selection.
        fontCombo.SelectedItem = box.Font.FontFamily.Name;
        // The handler is attached after the initial selection, so setting that selection does not
        // restyle any text.
        fontCombo.SelectedIndexChanged += (_, _) =>
        {
            if (fontCombo.SelectedItem is null)
            {
                return;
            }

            // SelectionFont is null when the selection spans several fonts, so the box's font
            // supplies the size and style, and the whole selection then takes one font.
            Font sourceFont = box.SelectionFont ?? box.Font;
            box.SelectionFont = new Font(fontCombo.SelectedItem.ToString() ?? sourceFont.Name, sourceFont.Size, sourceFont.Style);
            box.Focus();
        };
        toolbar.Controls.Add(fontCombo);
        x += fontCombo.Width + 4;

        var sizeCombo = new ComboBox
        {
            DropDownStyle = ComboBoxStyle.DropDownList,
            Location = new Point(x, 3),
            Size = new Size(58, 28)
        };

        sizeCombo.Items.AddRange(new object[] { "8", "9", "10", "11", "12", "14", "16", "18", "20", "22", "24", "28", "32", "36", "48" });
        // The box's size is rounded to match a list entry: 9.75 rounds to 10 and is selected,
        // while 13 matches nothing and leaves no selection.
        sizeCombo.SelectedItem = Math.Round(box.Font.Size).ToString();
        sizeCombo.SelectedIndexChanged += (_, _) =>
        {
            if (sizeCombo.SelectedItem is null || !float.TryParse(sizeCombo.SelectedItem.ToString(), out float size))
            {
                return;
            }

            Font sourceFont = box.SelectionFont ?? box.Font;
            box.SelectionFont = new Font(sourceFont.FontFamily, size, sourceFont.Style);
            box.Focus();
        };
        toolbar.Controls.Add(sizeCombo);
        x += sizeCombo.Width + 4;

        // After each button, x moves on by its width plus a gap: 28 + 4 for most, an extra 4
        // between groups, and the wider 34 and 54 for HL and Clear.
        AddButton(toolbar, box, "B", "Bold", x, () => ToggleFontStyle(box, FontStyle.Bold), FontStyle.Bold); x += 32;
        AddButton(toolbar, box, "I", "Italic", x, () => ToggleFontStyle(box, FontStyle.Italic), FontStyle.Italic); x += 32;
        AddButton(toolbar, box, "U", "Underline", x, () => ToggleFontStyle(box, FontStyle.Underline), FontStyle.Underline); x += 32;
        AddButton(toolbar, box, "S", "Strikeout", x, () => ToggleFontStyle(box, FontStyle.Strikeout), FontStyle.Strikeout); x += 36;
        AddButton(toolbar, box, "A", "Text color", x, () => SetTextColor(owner, box)); x += 32;
        AddButton(toolbar, box, "HL", "Highlight", x, () => SetHighlightColor(owner, box), null, 34); x += 38;
        // The bullet indent is set to 18 only when bullets are turned on.
        AddButton(toolbar, box, "*", "Bullets", x, () => { box.SelectionBullet = !box.SelectionBullet; if (box.SelectionBullet) box.BulletIndent = 18; }); x += 32;
        // Outdent steps back 20 pixels but stops at 0; indent has no upper limit.
        AddButton(toolbar, box, "<", "Outdent", x, () => box.SelectionIndent = Math.Max(0, box.SelectionIndent - 20)); x += 32;
        AddButton(toolbar, box, ">", "Indent", x, () => box.SelectionIndent += 20); x += 36;
        AddButton(toolbar, box, "L", "Align left", x, () => box.SelectionAlignment = HorizontalAlignment.Left); x += 32;
        AddButton(toolbar, box, "C", "Center", x, () => box.SelectionAlignment = HorizontalAlignment.Center); x += 32;
        AddButton(toolbar, box, "R", "Align right", x, () => box.SelectionAlignment = HorizontalAlignment.Right); x += 36;
        AddButton(toolbar, box, "Clear", "Clear formatting", x, () => ClearFormatting(box), null, 54);

        // The panel is added last and brought to the front so it stays above the shifted box.
        parent.Controls.Add(toolbar);
        toolbar.BringToFront();
        return toolbar;
    }

    public static string GetContent(RichTextBox box)
    {
        // Empty or whitespace text saves as an empty string rather than the RTF wrapper the box
        // still produces, so blank content stays blank.
        return string.IsNullOrWhiteSpace(box.Text) ? string.Empty : box.Rtf ?? string.Empty;
    }

    public static void SetContent(RichTextBox box, string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            box.Clear();
            return;
        }

        // The Rtf setter throws on text that is not valid RTF, so such values are shown as plain
        // text instead.
        try
        {
            box.Rtf = value;
        }
        catch
        {
            box.Text = value;
        }
    }

    /// <summary>
    /// Every button is 24 pixels high at a top of 3. Style buttons show their own style in 9-point
    /// type, and the others use bold 8-point. The name is the tooltip with its spaces removed, as
    /// in btnRichTextTextcolor.
    /// </summary>
    private static Button AddButton(Panel toolbar, RichTextBox box, string text, string toolTip, int x, Action clickAction, FontStyle? buttonStyle = null, int width = 28)
    {
        var button = new Button
        {
            FlatStyle = FlatStyle.Standard,
            Font = buttonStyle is null ? new Font("Segoe UI", 8F, FontStyle.Bold) : new Font("Segoe UI", 9F, buttonStyle.Value),
            Location = new Point(x, 3),
            Name = "btnRichText" + toolTip.Replace(" ", string.Empty),
            Size = new Size(width, 24),
            TabStop = false,
            Text = text,
            UseVisualStyleBackColor = true
        };

        var tips = new ToolTip();
        tips.SetToolTip(button, toolTip);
        button.Click += (_, _) =>
        {
            clickAction();
            box.Focus();
        };
        toolbar.Controls.Add(button);
        return button;
    }

    /// <summary>
    /// Removes the style if the source font has it and adds it otherwise, keeping the other styles;
    /// toggling Bold on Bold|Italic leaves Italic. With mixed fonts, the box font decides the
    /// direction for the whole selection.
    /// </summary>
    private static void ToggleFontStyle(RichTextBox box, FontStyle style)
    {
        Font sourceFont = box.SelectionFont ?? box.Font;
        FontStyle nextStyle = sourceFont.Style.HasFlag(style)
            ? sourceFont.Style & ~style
            : sourceFont.Style | style;

        box.SelectionFont = new Font(sourceFont, nextStyle);
    }

    private static void SetTextColor(Form owner, RichTextBox box)
    {
        // An empty selection color starts the dialog at the box's foreground color, and cancelling
        // leaves the color unchanged.
        using var dialog = new ColorDialog { Color = box.SelectionColor.IsEmpty ? box.ForeColor : box.SelectionColor };
        if (dialog.ShowDialog(owner) == DialogResult.OK)
        {
            box.SelectionColor = dialog.Color;
        }
    }

    private static void SetHighlightColor(Form owner, RichTextBox box)
    {
        // The dialog starts at yellow when the selection has no highlight.
        using var dialog = new ColorDialog { Color = box.SelectionBackColor.IsEmpty ? Color.Yellow : box.SelectionBackColor };
        if (dialog.ShowDialog(owner) == DialogResult.OK)
        {
            box.SelectionBackColor = dialog.Color;
        }
    }

    private static void ClearFormatting(RichTextBox box)
    {
        // Returns the selection to the box's own font and colors, removes bullets, sets every
        // indent to zero and aligns left.
        box.SelectionFont = box.Font;
        box.SelectionColor = box.ForeColor;
        box.SelectionBackColor = box.BackColor;
        box.SelectionBullet = false;
        box.SelectionIndent = 0;
        box.SelectionHangingIndent = 0;
        box.SelectionRightIndent = 0;
        box.SelectionAlignment = HorizontalAlignment.Left;
    }
}
