/*
 * Sets up a WinForms DateTimePicker to show MM/dd/yyyy and, when blanks are allowed, uses its
 * checkbox as the flag for whether a date is set. Handlers added in Configure untick it on Delete
 * or Backspace and tick it again when the user types a digit or separator, opens the calendar or
 * picks a new date; ApplyBlankFormat then shows a single space instead of the date while the box
 * is unticked in blank mode. Calling Configure twice on one picker adds a second set of handlers.
 */
namespace TalneFen;

internal static class DatePickerTypingHelper
{
    /// <summary>
    /// When allowBlank is false the picker gets only the fixed format, with no checkbox and no
    /// handlers.
    /// </summary>
    public static void Configure(DateTimePicker picker, bool allowBlank, bool blankWhenUnchecked = false)
    {
        picker.Format = DateTimePickerFormat.Custom;
        picker.CustomFormat = "MM/dd/yyyy";
        picker.ShowCheckBox = allowBlank;

        if (!allowBlank)
        {
            return;
        }

        picker.KeyDown += (_, e) =>
        {
            if (e.KeyCode is Keys.Delete or Keys.Back)
            {
                picker.Checked = false;
                ApplyBlankFormat(picker, blankWhenUnchecked);
                // In blank mode the key is swallowed, so it does not also edit the date part that
                // is now hidden.
                e.SuppressKeyPress = blankWhenUnchecked;
                return;
            }

            if (!picker.Checked && IsDateTypingKey(e.KeyCode))
            {
                picker.Checked = true;
                picker.CustomFormat = "MM/dd/yyyy";
            }
        };
        // Captured per picker so the ValueChanged handler can tell a real date change from events
        // that leave the value the same.
        var lastValue = picker.Value;
        picker.ValueChanged += (_, _) =>
        {
            // A new date while focused comes from the user and marks the date as set; unticking
            // the checkbox keeps the date and stays unticked, and changes made from code leave the
            // checked state alone.
            if (picker.Focused && picker.Value != lastValue)
            {
                picker.Checked = true;
            }

            lastValue = picker.Value;

            ApplyBlankFormat(picker, blankWhenUnchecked);
        };
        picker.DropDown += (_, _) =>
        {
            picker.Checked = true;
            picker.CustomFormat = "MM/dd/yyyy";
        };
        picker.MouseDown += (_, _) =>
        {
            // Only in blank mode does a click tick the box and show the date again; otherwise
            // clicking leaves the checked state as it is.
            if (!blankWhenUnchecked)
            {
                return;
            }

            picker.Checked = true;
            picker.CustomFormat = "MM/dd/yyyy";
        };
        picker.Leave += (_, _) =>
        {
            ApplyBlankFormat(picker, blankWhenUnchecked);
        };

        ApplyBlankFormat(picker, blankWhenUnchecked);
    }

    /// <summary>
    /// Shows a single space, so the field looks empty, only when blank mode is on, the checkbox is
    /// shown and it is unticked; every other case restores MM/dd/yyyy.
    /// </summary>
    public static void ApplyBlankFormat(DateTimePicker picker, bool blankWhenUnchecked)
    {
        picker.CustomFormat = blankWhenUnchecked && picker.ShowCheckBox && !picker.Checked
            ? " "
            : "MM/dd/yyyy";
    }

    /// <summary>
    /// Top-row and numpad digits plus the slash, divide and minus keys count as typing a date.
    /// </summary>
    private static bool IsDateTypingKey(Keys key)
    {
        return key is >= Keys.D0 and <= Keys.D9
            or >= Keys.NumPad0 and <= Keys.NumPad9
            or Keys.OemQuestion
            or Keys.Divide
            or Keys.Subtract
            or Keys.OemMinus;
    }
}
