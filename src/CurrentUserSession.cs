namespace TalneFen;

/// <summary>
/// The user signed in to this process and what that user's roles allow.
/// </summary>
internal static class CurrentUserSession
{
    public static UserAccount? CurrentUser { get; private set; }

    public static bool IsLoggedIn => CurrentUser is not null;

    public static string DisplayName => string.IsNullOrWhiteSpace(CurrentUser?.DisplayName)
        ? CurrentUser?.UserName ?? string.Empty
        : CurrentUser!.DisplayName;

    public static bool CanEnterDocuments =>
        HasRole(UserRepository.RoleAdministrator) || HasRole(UserRepository.RoleManager) || HasRole(UserRepository.RoleRecordsClerk);

    public static bool CanCirculateFiles => CanEnterDocuments;

    public static bool CanEditMasterData =>
        HasRole(UserRepository.RoleAdministrator) || HasRole(UserRepository.RoleManager);

    public static bool CanManageUsers => HasRole(UserRepository.RoleAdministrator);

    public static void SignIn(UserAccount user)
    {
        ArgumentNullException.ThrowIfNull(user);
        CurrentUser = user;
    }

    public static void SignOut()
    {
        CurrentUser = null;
    }

    public static bool HasRole(string roleName)
    {
        return CurrentUser?.Roles.Any(role => string.Equals(role, roleName, StringComparison.OrdinalIgnoreCase)) == true;
    }
}
