/*
 * Constant names for the roles, users and permits areas, shared as plain strings.
 */
namespace DALREREL.TORNEVEL.Admin
{
    /// <summary>
    /// 权限名称
    /// </summary>
    public class AdminNames
    {
        public const string Roles = "Roles";
        public const string Users = "Users";
        public const string Permits = "Permits";
    }
}
