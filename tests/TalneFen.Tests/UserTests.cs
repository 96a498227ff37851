/*
 * These tests exercise user storage, login checks, the user management form, the signed-in session
 * and one-time session tokens against a shared database. Several tests change static session state
 * through CurrentUserSession, so each signs out in a finally block before later tests run.
 */
namespace TalneFen.Tests;

/// <summary>
/// xUnit runs tests in the same named collection one at a time, which keeps these database-writing
/// tests from overlapping with others in that collection.
/// </summary>
[Collection("Database")]
public class UserTests
{
    [Fact]
    public void First_user_logs_in_only_with_the_right_password_and_can_change_it()
    {
        var users = new UserRepository();
        int id = users.SaveUser(null, "first.admin", "First Admin", "Secret123", true, [UserRepository.RoleAdministrator]);

        Assert.True(users.HasUsers());
        Assert.Null(users.ValidateLogin("first.admin", "Wrong123"));
        // The upper-case name still logs in, so the test expects name matching to ignore case.
        var user = users.ValidateLogin("FIRST.ADMIN", "Secret123");
        Assert.Equal(id, user!.UserID);
        Assert.Equal([UserRepository.RoleAdministrator], user.Roles);

        users.ChangePassword(id, "Changed456");
        Assert.Null(users.ValidateLogin("first.admin", "Secret123"));
        Assert.NotNull(users.ValidateLogin("first.admin", "Changed456"));

        // The old company login setting does not stand in for a stored password.
        var settings = new CustomerSettingsRepository();
        // Legacy credentials are written so the next assertions can show that they are not
        // accepted as a login.
        settings.SaveSettings(new() { ["LoginUserName"] = "first.admin", ["LoginPassword"] = "Legacy123" });
        try
        {
            Assert.Null(users.ValidateLogin("first.admin", "Legacy123"));
            Assert.NotNull(users.ValidateLogin("first.admin", "Changed456"));
        }
        finally
        {
            // The settings are reset even when an assertion fails, so later tests do not see the
            // legacy values.
            settings.SaveSettings(new() { ["LoginUserName"] = string.Empty, ["LoginPassword"] = string.Empty });
        }
    }

    [Fact]
    public void User_added_in_user_management_logs_in_with_the_role_permissions()
    {
        // Save is clicked before the form is disposed, and the check below uses a fresh
        // repository, so it reads what was actually stored.
        using (var form = new frmUserManagement())
        {
            form.Show();
            form.Controls.Find("txtUserName", true).OfType<TextBox>().Single().Text = "clerk.one";
            form.Controls.Find("txtPassword", true).OfType<TextBox>().Single().Text = "Clerk1234";
            form.Controls.Find("chkMustChangePassword", true).OfType<CheckBox>().Single().Checked = true;
            var roles = form.Controls.Find("clbRoles", true).OfType<CheckedListBox>().Single();
            // Only the records clerk role is ticked, so the permission checks below describe
            // exactly what that role grants.
            roles.SetItemChecked(roles.Items.IndexOf(UserRepository.RoleRecordsClerk), true);
            form.Controls.OfType<Button>().Single(button => button.Text == "Save").PerformClick();
        }

        var user = new UserRepository().ValidateLogin("clerk.one", "Clerk1234");
        Assert.True(user!.MustChangePassword);
        try
        {
            CurrentUserSession.SignIn(user);
            Assert.True(CurrentUserSession.CanEnterDocuments);
            Assert.True(CurrentUserSession.CanCirculateFiles);
            Assert.False(CurrentUserSession.CanEditMasterData);
            Assert.False(CurrentUserSession.CanManageUsers);
            Assert.Equal("clerk.one", CurrentUserSession.DisplayName);
        }
        finally
        {
            CurrentUserSession.SignOut();
        }
    }

    [Fact]
    public void Duplicate_names_are_refused_and_deactivated_users_cannot_log_in()
    {
        var users = new UserRepository();
        int id = users.SaveUser(null, "viewer.one", "Viewer", "Viewer123", true, [UserRepository.RoleViewer]);

        // A name that differs only in case counts as a duplicate and throws.
        Assert.Throws<InvalidOperationException>(() => users.SaveUser(null, "Viewer.One", "Copy", "Viewer123", true, [UserRepository.RoleViewer]));
        users.SetUserActive(id, false);
        Assert.Null(users.ValidateLogin("viewer.one", "Viewer123"));
        // A deactivated user is still listed, with IsActive set to false.
        Assert.Contains(users.GetUsers().Rows.Cast<System.Data.DataRow>(), row => (int)row["UserID"] == id && !(bool)row["IsActive"]);
    }

    [Fact]
    public void A_session_token_hands_the_signed_in_user_over_once()
    {
        var users = new UserRepository();
        int id = users.SaveUser(null, "token.user", "Token User", "Token1234", true, [UserRepository.RoleManager]);
        CurrentUserSession.SignIn(users.GetUser(id)!);
        string token;
        try
        {
            // The token is created while the user is signed in, then the session is cleared, so
            // consuming it later must resolve the user from the token alone.
            token = ApplicationSessionService.CreateOneTimeToken();
        }
        finally
        {
            CurrentUserSession.SignOut();
        }

        // The value is read from the argument after "--session-token", and the unrelated database
        // argument is ignored.
        Assert.Equal(token, ApplicationSessionService.GetTokenFromArguments(["--database=X", "--session-token", token]));
        Assert.Equal(id, ApplicationSessionService.ConsumeOneTimeToken(token)!.UserID);
        // A second use returns null, so each token works only once.
        Assert.Null(ApplicationSessionService.ConsumeOneTimeToken(token));
    }
}
