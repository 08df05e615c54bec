using System.Linq;

namespace Forooshgah.Helper
{
    /// <summary>
    /// Permissions of the logged-in user's role. A permission is held when the role has a
    /// Permission of the same name (Permissions and ViewId share names, not numbers).
    /// </summary>
    static class PermissionHandler
    {
        public static bool HasPermission(Permissions permission)
        {
            var role = Extensions.GetRole(ForooshgahContext.LoggedInSandooghdar?.User ?? ForooshgahContext.User);
            var name = permission.ToString();
            return role != null && role.RolePermissions.Any(p => p.Name == name);
        }
    }
}
