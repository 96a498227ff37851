/*
 * Drives the startup path through the real forms: product registration, first-user setup, login
 * with a wrong, recovery or temporary password, the main menu's role checks, customization, About
 * and Help. Tests that reach the main menu sign a user in through CurrentUserSession, either by
 * logging in or by calling SignIn directly. Each such test signs out and disposes any open menus
 * in finally, so the session and Application.OpenForms start empty for the next test. Dialogs
 * raised on the way are answered through FormDriver.Answering, mostly with Cancel.
 */
namespace TalneFen.Tests;

[Collection("Database")]
public class StartupTests
{
    private static void CloseAll(Func<Form, bool> which)
    {
        // The open forms are copied with ToList first, because disposing a form removes it from
        // Application.OpenForms while it is being enumerated.
        foreach (var form in Application.OpenForms.Cast<Form>().Where(which).ToList()) form.Dispose();
    }

    [Fact]
    public void Registration_refuses_an_empty_owner_and_a_wrong_key_and_stores_nothing()
    {
        using var form = new frmIDScreen();
        form.Show();
        // The terms box is ticked so that Register goes on to check the owner and the key.
        form.Controls.Find("chkAcceptTerms", true).OfType<CheckBox>().Single().Checked = true;
        form.Controls.Find("txt" + CustomerSettingsRepository.RegisteredOwner, true)[0].Text = string.Empty;
        form.Controls.Find("txt" + CustomerSettingsRepository.ProductSerialNumber, true)[0].Text = "FUL-000-00042-20261201";
        form.Controls.Find("txt" + CustomerSettingsRepository.ProductUnlockKey, true)[0].Text = "0000-0000-0000-0000-0000";
        var register = form.Controls.Find("btnRegister", true).OfType<Button>().Single();

        var empty = FormDriver.Answering(register.PerformClick);
        form.Controls.Find("txt" + CustomerSettingsRepository.RegisteredOwner, true)[0].Text = "Refused Owner";
        // With the owner filled in, the same key now fails the match against owner and serial
        // instead.
        var wrong = FormDriver.Answering(register.PerformClick);

        Assert.Equal(["Enter the registered owner exactly as it appears on your license."], empty);
        Assert.Equal(["The unlock key does not match this registered owner and serial number."], wrong);
        // Neither refused attempt may have stored the owner or marked the product as registered.
        Assert.False(new CustomerSettingsRepository().GetSettings().TryGetValue(CustomerSettingsRepository.RegisteredOwner, out var owner) && owner == "Refused Owner");
        Assert.False(CustomerSettingsRepository.IsProductRegistered());
    }

    [Fact]
    public void First_user_setup_creates_the_administrator_and_opens_the_menu()
    {
        using var setup = new frmUserSetup();
        setup.Show();
        setup.Controls.Find("txtUserName", true)[0].Text = "setup.admin";
        setup.Controls.Find("txtPassword", true)[0].Text = "Setup1234";
        setup.Controls.Find("txtConfirmPassword", true)[0].Text = "Setup1234";
        try
        {
            FormDriver.Answering(() =>
            {
                setup.Controls.Find("btnCreateUser", true).OfType<Button>().Single().PerformClick();
                // Creating the user opens the main menu without waiting; pumping until it is
                // listed lets that finish, and dialogs shown on the way are cancelled.
                FormDriver.PumpUntil(() => Application.OpenForms.OfType<frmMainMenu>().Any());
            }, DialogResult.Cancel, dialog => dialog.DialogResult = DialogResult.Cancel);

            Assert.Single(Application.OpenForms.OfType<frmMainMenu>());
            Assert.True(CurrentUserSession.CanManageUsers);
            Assert.Equal("setup.admin", CurrentUserSession.CurrentUser!.UserName);
        }
        finally
        {
            CloseAll(form => form is frmMainMenu);
            CurrentUserSession.SignOut();
        }
    }

    [Fact]
    public void Login_refuses_a_wrong_password_and_makes_a_flagged_user_change_it()
    {
        // The user is a viewer whose account is flagged to change its password at the next login.
        new UserRepository().SaveUser(null, "temp.user", "Temp User", "Temp12345", true, [UserRepository.RoleViewer], mustChangePassword: true);
        using var login = new frmLogin();
        login.Show();
        login.Controls.Find("txtUserName", true)[0].Text = "temp.user";
        var password = login.Controls.Find("txtPassword", true)[0];
        var button = login.Controls.Find("btnLogin", true).OfType<Button>().Single();
        try
        {
            password.Text = "Wrong12345";
            button.PerformClick();
            // After the wrong password, no menu opened.
            Assert.Empty(Application.OpenForms.OfType<frmMainMenu>());

            // The recovery password is read from the settings, so it can be changed there.
            new CustomerSettingsRepository().SaveSettings(new() { ["RecoveryPassword"] = "Rotated789" });
            login.Controls.Find("txtUserName", true)[0].Text = "recoveryadmin";
            // With the recovery user name, a password other than the one stored in the settings
            // does not count as a recovery login.
            password.Text = "<RECOVERY_PASSWORD>";
            Assert.False((bool)FormDriver.Call(login, "IsTemporaryRecoveryLogin")!);
            password.Text = "Rotated789";
            // FormDriver.Call returns object, so the private method's bool result is unboxed here.
            Assert.True((bool)FormDriver.Call(login, "IsTemporaryRecoveryLogin")!);
            login.Controls.Find("txtUserName", true)[0].Text = "temp.user";

            password.Text = "Temp12345";
            var messages = FormDriver.Answering(() =>
            {
                button.PerformClick();
                FormDriver.PumpUntil(() => Application.OpenForms.OfType<frmMainMenu>().Any());
            }, respond: dialog =>
            {
                // Only the change-password dialog is filled in; every other dialog, such as the
                // notice about the temporary password, is cancelled.
                if (dialog is not frmChangePassword change)
                {
                    dialog.DialogResult = DialogResult.Cancel;
                    return;
                }

                change.Controls.Find("txtPassword", true)[0].Text = "Chosen12345";
                change.Controls.Find("txtConfirmPassword", true)[0].Text = "Chosen12345";
                FormDriver.Call(change, "SavePassword");
            });

            Assert.Contains("You are using a temporary password. Please choose your own password now.", messages);
            Assert.Single(Application.OpenForms.OfType<frmMainMenu>());
            // Logging in with the chosen password now has the must-change flag cleared.
            Assert.False(new UserRepository().ValidateLogin("temp.user", "Chosen12345")!.MustChangePassword);
        }
        finally
        {
            CloseAll(form => form is frmMainMenu);
            CurrentUserSession.SignOut();
            // Resets the recovery password setting so that later tests do not accept the rotated
            // one.
            new CustomerSettingsRepository().SaveSettings(new() { ["RecoveryPassword"] = string.Empty });
        }
    }

    [Theory]
    [InlineData(UserRepository.RoleAdministrator, true, true, true)]
    [InlineData(UserRepository.RoleRecordsClerk, true, false, false)]
    [InlineData(UserRepository.RoleViewer, false, false, true)]
    public void The_menu_enables_each_button_for_the_roles_that_may_use_it(string role, bool enterDocuments, bool manageUsers, bool masterData)
    {
        // Signs in directly with only the role under test, so the menu's buttons reflect that role
        // alone.
        CurrentUserSession.SignIn(new UserAccount { UserID = 99, UserName = role, IsActive = true, Roles = [role] });
        try
        {
            using var menu = new frmMainMenu();
            FormDriver.Answering(() =>
            {
                menu.Show();
                FormDriver.PumpUntil(() => menu.Visible);
            }, respond: dialog => dialog.DialogResult = DialogResult.Cancel);

            Assert.Equal(enterDocuments, FormDriver.Field<Button>(menu, "btnLogNewDoc").Enabled);
            // The users button is checked for being shown, not for being enabled, so the menu
            // hides it from other roles.
            Assert.Equal(manageUsers, FormDriver.Field<Button>(menu, "btnUsers").Visible);
            Assert.Equal(masterData, FormDriver.Field<Button>(menu, "btnMasterData").Enabled);
        }
        finally
        {
            CurrentUserSession.SignOut();
        }
    }

    [Fact]
    public void Customization_is_saved_and_the_menu_shows_it()
    {
        string logo = ReadDocumentTests.TempFile(".png");
        File.WriteAllBytes(logo, ReadDocumentTests.PrintedTextPng("LOGO"));
        using (var form = new frmCustomization())
        {
            form.Show();
            form.Controls.Find("txtCompanyName", true)[0].Text = "Harbor Records Office";
            form.Controls.Find("txtCompanyLogo", true)[0].Text = logo;
            form.Controls.Find("pnlPrimaryColor", true)[0].BackColor = Color.DarkGreen;
            FormDriver.Answering(() => FormDriver.Call(form, "SaveSettings"));
        }

        var settings = new CustomerSettingsRepository().GetSettings();
        Assert.Equal(ColorTranslator.ToHtml(Color.DarkGreen), settings[CustomerSettingsRepository.PrimaryColor]);
        // The logo is stored under a different path from the file that was picked, and that copy
        // exists, so saving copies the picture.
        Assert.NotEqual(logo, settings[CustomerSettingsRepository.LogoPath]);
        Assert.True(File.Exists(settings[CustomerSettingsRepository.LogoPath]));

        CurrentUserSession.SignIn(new UserAccount { UserID = 98, UserName = "admin", IsActive = true, Roles = [UserRepository.RoleAdministrator] });
        try
        {
            using var menu = new frmMainMenu();
            FormDriver.Answering(() => { menu.Show(); FormDriver.PumpUntil(() => menu.Visible); }, respond: dialog => dialog.DialogResult = DialogResult.Cancel);
            // The company name saved above appears on the menu once it is shown.
            Assert.Equal("Harbor Records Office", FormDriver.Field<Label>(menu, "lblNameIstitution").Text);
        }
        finally
        {
            CurrentUserSession.SignOut();
        }
    }

    [Fact]
    public void About_opens_from_the_menu_and_its_Close_button_closes_it()
    {
        CurrentUserSession.SignIn(new UserAccount { UserID = 97, UserName = "viewer", IsActive = true, Roles = [UserRepository.RoleViewer] });
        try
        {
            using var menu = new frmMainMenu();
            FormDriver.Answering(() => { menu.Show(); FormDriver.PumpUntil(() => menu.Visible); }, respond: dialog => dialog.DialogResult = DialogResult.Cancel);
            menu.Controls.Find("btnAbout", true).OfType<Button>().Single().PerformClick();
            // About opens from the menu, and its Close button is pressed; the test then pumps
            // messages until the form is gone.
            Application.OpenForms.OfType<frmAbout>().Single().Controls.Find("btnClose", true).OfType<Button>().Single().PerformClick();
            FormDriver.PumpUntil(() => !Application.OpenForms.OfType<frmAbout>().Any());

            Assert.Empty(Application.OpenForms.OfType<frmAbout>());
        }
        finally
        {
            CurrentUserSession.SignOut();
        }
    }

    [Fact]
    public void Help_opens_the_manual_at_the_screens_topic()
    {
        using var help = new frmHelp("Users, Passwords, and Roles");
        help.Show();
        var manual = FormDriver.Field<RichTextBox>(help, "rtbManual");

        Assert.Contains("Startup / ID Screen", manual.Text);
        // The manual opens with the cursor on the first occurrence of the topic text;
        // SelectionStart > 0 below shows the topic was found and is not the start of the text.
        Assert.Equal(manual.Text.IndexOf("Users, Passwords, and Roles", StringComparison.Ordinal), manual.SelectionStart);
        Assert.True(manual.SelectionStart > 0);
    }
}
