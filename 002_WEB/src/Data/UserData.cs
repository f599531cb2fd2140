/*
 * Holds a user's name, password and roles, each kept as a single string.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class UserData
    {
        public string UserName { get; set; }
        public string PassWord { get; set; }
        public string UserRoles { get; set; }
    }
}
