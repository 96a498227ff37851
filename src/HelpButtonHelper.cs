/*
 * Adds a header Help button to a form and, on most forms, a New Session button, and sets standard
 * window placement. AddHelpButton first sets position and maximize behavior, then picks a top
 * panel at least 50 pixels high to hold the buttons. If no panel qualifies it uses the form itself
 * and pushes the other controls down to make room. Existing buttons are found by name or caption
 * and reused. String tags on the buttons and the form record work already done, so click handlers
 * and the extra space are added only once. Help opens a topic chosen from the form key and the
 * focused control; New Session starts another copy of the executable.
 */
using System.Diagnostics;

namespace TalneFen;

internal static class HelpButtonHelper
{
    /// <summary>
    /// The buttons are given these names so that later calls can find them again with
    /// Controls.Find.
    /// </summary>
    private const string ButtonName = "btnHelp";
    private const string NewSessionButtonName = "btnNewSession";

    /// <summary>
    /// Can be called more than once on the same form: buttons left by an earlier call are moved
    /// into place and restyled, and they keep the click handler they already have.
    /// </summary>
    public static void AddHelpButton(Form form)
    {
        ApplyStandardWindowBehavior(form);
        AppBrandingHelper.ApplyIcon(form);
        // The cast to Control lets ?? choose between a header panel and the form itself.
        var container = FindHeaderContainer(form) ?? (Control)form;
        var helpButton = FindExistingHelpButton(form) ?? new Button();
        // A reused button, such as a designer button1 whose caption contains Help, is moved into
        // the chosen container only if it sits somewhere else.
        if (!ReferenceEquals(helpButton.Parent, container))
        {
            helpButton.Parent?.Controls.Remove(helpButton);
            container.Controls.Add(helpButton);
        }
        // Space is reserved only when the button sits directly on the form, because a header panel
        // already provides the top strip.
        if (ReferenceEquals(container, form))
        {
            ReserveTopSpaceForHelp(form, helpButton);
        }
        helpButton.Name = ButtonName;
        helpButton.Text = "? Help";
        helpButton.Size = new Size(92, 34);
        helpButton.Location = new Point(12, 10);
        helpButton.Anchor = AnchorStyles.Top | AnchorStyles.Left;
        helpButton.TabStop = false;
        helpButton.Visible = true;
        helpButton.Enabled = true;
        helpButton.BackColor = Color.Gold;
        helpButton.ForeColor = Color.Black;
        helpButton.FlatStyle = FlatStyle.Flat;
        helpButton.Font = new Font("Segoe UI", 10F, FontStyle.Bold);

        // The tag marks a button whose Click is already wired, so a repeat call does not attach a
        // second handler that would open two help windows per click.
        if (helpButton.Tag as string != "MeridianHelpWired")
        {
            helpButton.Click += (_, _) => OpenUserManual(form);
            helpButton.Tag = "MeridianHelpWired";
        }

        helpButton.BringToFront();
        // The login, first-user setup and ID screens get no New Session button; an existing one on
        // those screens is hidden, not removed.
        var showNewSession = ShouldShowNewSessionButton(form);
        var newSessionButton = FindExistingNewSessionButton(form);
        if (!showNewSession)
        {
            if (newSessionButton != null) newSessionButton.Visible = false;
            return;
        }

        newSessionButton ??= new Button();
        if (!ReferenceEquals(newSessionButton.Parent, container))
        {
            newSessionButton.Parent?.Controls.Remove(newSessionButton);
            container.Controls.Add(newSessionButton);
        }
        newSessionButton.Name = NewSessionButtonName;
        newSessionButton.Text = "New Session";
        newSessionButton.Size = new Size(120, 34);
        // Placed 10 pixels right of Help: Help sits at x 12 with width 92, so its Right is 104 and
        // this button starts at x 114.
        newSessionButton.Location = new Point(helpButton.Right + 10, 10);
        newSessionButton.Anchor = AnchorStyles.Top | AnchorStyles.Left;
        newSessionButton.TabStop = false;
        newSessionButton.Visible = true;
        newSessionButton.Enabled = true;
        newSessionButton.BackColor = Color.LightSteelBlue;
        newSessionButton.ForeColor = Color.Black;
        newSessionButton.FlatStyle = FlatStyle.Flat;
        newSessionButton.Font = new Font("Segoe UI", 9.5F, FontStyle.Bold);

        if (newSessionButton.Tag as string != "MeridianNewSessionWired")
        {
            newSessionButton.Click += (_, _) => OpenNewSession(form);
            newSessionButton.Tag = "MeridianNewSessionWired";
        }

        newSessionButton.BringToFront();
    }

    private static bool ShouldShowNewSessionButton(Form form)
    {
        var key = GetFormKey(form);
        return key != "frmLogin" && key != "frmUserSetup" && key != "frmIDScreen";
    }

    /// <summary>
    /// Moves every form-level control down 48 pixels, except the help button and top-docked
    /// controls, then grows the client area by the same amount. The form tag makes this a one-time
    /// step, and it replaces whatever Tag the form had before.
    /// </summary>
    private static void ReserveTopSpaceForHelp(Form form, Button helpButton)
    {
        if (form.Tag as string == "MeridianHelpSpaceReserved") return;
        const int extraHeight = 48;
        foreach (Control control in form.Controls)
        {
            if (ReferenceEquals(control, helpButton) || control.Dock == DockStyle.Top) continue;
            control.Top += extraHeight;
        }
        form.ClientSize = new Size(form.ClientSize.Width, form.ClientSize.Height + extraHeight);
        // A scroll minimum is enlarged only when its height is already set; a zero height means no
        // minimum is in use.
        if (form.AutoScrollMinSize.Height > 0) form.AutoScrollMinSize = new Size(form.AutoScrollMinSize.Width, form.AutoScrollMinSize.Height + extraHeight);
        form.Tag = "MeridianHelpSpaceReserved";
    }

    /// <summary>
    /// The main menu is maximized with scrolling off and its scroll minimum cleared. Small dialogs
    /// keep their own placement. Every other form is centered, maximized and scrollable.
    /// </summary>
    private static void ApplyStandardWindowBehavior(Form form)
    {
        if (GetFormKey(form) == "frmMainMenu")
        {
            form.StartPosition = FormStartPosition.CenterScreen;
            form.WindowState = FormWindowState.Maximized;
            form.AutoScroll = false;
            form.AutoScrollMinSize = Size.Empty;
            return;
        }
        if (IsSmallDialog(form)) return;
        form.StartPosition = FormStartPosition.CenterScreen;
        form.WindowState = FormWindowState.Maximized;
        form.AutoScroll = true;
    }

    /// <summary>
    /// A form counts as small if it has a fixed-dialog border or one of three known form keys.
    /// </summary>
    private static bool IsSmallDialog(Form form)
    {
        var key = GetFormKey(form);
        return form.FormBorderStyle == FormBorderStyle.FixedDialog ||
            key == "frmLogin" ||
            key == "frmUserSetup" ||
            key == "frmArchiveDocumentDialog";
    }

    /// <summary>
    /// Uses the button named btnHelp if there is one; otherwise reuses a control named button1
    /// whose caption contains Help, ignoring case.
    /// </summary>
    private static Button? FindExistingHelpButton(Form form)
    {
        var named = form.Controls.Find(ButtonName, searchAllChildren: true).FirstOrDefault() as Button;
        return named ?? form.Controls.Find("button1", searchAllChildren: true)
            .FirstOrDefault(control => control is Button button && button.Text.Contains("Help", StringComparison.OrdinalIgnoreCase)) as Button;
    }

    /// <summary>
    /// If no button has the expected name, walks the whole control tree depth-first for a button
    /// captioned New Session, ignoring case.
    /// </summary>
    private static Button? FindExistingNewSessionButton(Form form)
    {
        return form.Controls.Find(NewSessionButtonName, searchAllChildren: true).FirstOrDefault() as Button
            ?? form.Controls.OfType<Control>()
                .SelectMany(GetControlAndChildren)
                .OfType<Button>()
                .FirstOrDefault(button => button.Text.Equals("New Session", StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Yields the control first, then each child's subtree in turn, giving a depth-first pre-order
    /// walk.
    /// </summary>
    private static IEnumerable<Control> GetControlAndChildren(Control control)
    {
        yield return control;
        foreach (Control child in control.Controls)
        {
            foreach (var nested in GetControlAndChildren(child))
            {
                yield return nested;
            }
        }
    }

    /// <summary>
    /// The key used in every lookup is the form's Name, or its type name when Name is blank.
    /// </summary>
    private static string GetFormKey(Form form)
    {
        return string.IsNullOrWhiteSpace(form.Name) ? form.GetType().Name : form.Name;
    }

    /// <summary>
    /// Looks only at Panel controls placed directly on the form. Among those docked to the top or
    /// starting within 5 pixels of the top edge, the tallest is returned if it is at least 50 high.
    /// A docked 82-high header qualifies; a lone 40-high strip gives null.
    /// </summary>
    private static Control? FindHeaderContainer(Form form)
    {
        return form.Controls.OfType<Panel>()
            .Where(panel => panel.Dock == DockStyle.Top || panel.Top <= 5)
            .OrderByDescending(panel => panel.Height)
            .FirstOrDefault(panel => panel.Height >= 50);
    }

    /// <summary>
    /// The help window is shown modeless and owned by the form, so it does not block the form.
    /// </summary>
    private static void OpenUserManual(Form owner)
    {
        var topic = GetHelpTopic(owner);
        var help = new frmHelp(topic);
        help.Show(owner);
    }

    /// <summary>
    /// Starts the same executable with the current database argument, an admin flag where it
    /// applies and, for a signed-in user, a one-time token after its argument name. Any failure is
    /// shown in a message box instead of being thrown.
    /// </summary>
    private static void OpenNewSession(Form owner)
    {
        try
        {
            var startInfo = new ProcessStartInfo(Application.ExecutablePath)
            {
                UseShellExecute = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            };
            AppDatabaseConfig.AddCurrentDatabaseArgument(startInfo);
            if (LicenseService.IsLicensingAdministratorCopy()) startInfo.ArgumentList.Add("--licensing-admin");
            if (CurrentUserSession.IsLoggedIn)
            {
                var token = ApplicationSessionService.CreateOneTimeToken();
                startInfo.ArgumentList.Add(ApplicationSessionService.SessionTokenArgumentName);
                startInfo.ArgumentList.Add(token);
            }
            Process.Start(startInfo);
        }
        catch (Exception ex)
        {
            MessageBox.Show(owner, "Could not open another session. " + ex.Message, "New Session", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private static string GetHelpTopic(Form owner)
    {
        // With no focused control the name is empty, so none of the circulation checks below
        // match.
        var activeName = owner.ActiveControl?.Name ?? string.Empty;
        var formKey = GetFormKey(owner);

        // Cases are tried in order, so a focused name such as txtReturnedDate on the circulation
        // form gives the check-in topic, while btnSearch gives the finding topic. Unknown keys
        // fall back to the general manual.
        var specificTopic = formKey switch
        {
            "frmFileCirculation" when activeName.Contains("CheckIn", StringComparison.OrdinalIgnoreCase) ||
                activeName.Contains("Returned", StringComparison.OrdinalIgnoreCase) ||
                activeName.Contains("Return", StringComparison.OrdinalIgnoreCase) => "Checking a File Back In",
            "frmFileCirculation" when activeName.Contains("Search", StringComparison.OrdinalIgnoreCase) ||
                activeName == "textBox1" ||
                activeName == "dataGridView1" => "Finding the File to Circulate",
            "frmFileCirculation" => "File Check Out / Check In",
            "frmMainMenu" => "Main Menu",
            "frmRegister" => "Entering a New Document",
            "frmDocumentLogSelector" => "Searching",
            "frmDocumentListCriteria" => "Printing a Document List",
            "frmImportUtility" => "Import Utility",
            "frmMasterData" => "Master Data",
            "frmEmployees" => "Employees / Borrowers",
            "frmUserManagement" => "Users, Passwords, and Roles",
            "frmLicenseGenerator" => "License Generator",
            "frmCustomization" => "Customization",
            "frmNotaryStamp" => "Notary and Stamp Printing",
            "frmFolderLabelSelector" => "Printing Folder Labels",
            "frmArchiveLabelSelector" => "Archiving Documents",
            "frmIDScreen" => "Startup / ID Screen",
            "frmLogin" => "Daily Login",
            "frmUserSetup" => "Creating the First User",
            _ => "TalneFen User Manual"
        };
        return specificTopic;
    }

}
