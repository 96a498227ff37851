/*
 * Carries a user's identity, active and password-change flags, and role names, all set only at
 * initialization.
 */
namespace TalneFen;

internal sealed class UserAccount
{
    public int UserID { get; init; }
    public string UserName { get; init; } = string.Empty;
    public string DisplayName { get; init; } = string.Empty;
    public bool IsActive { get; init; }
    public bool MustChangePassword { get; init; }
    public List<string> Roles { get; init; } = new();
}
