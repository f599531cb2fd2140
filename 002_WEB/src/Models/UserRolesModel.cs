using System.Collections.Generic;
using log4net;
using Dapper;
using System.Net.Sockets;
using static System.Net.Mime.MediaTypeNames;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Holds the user operations. Removal is keyed by user name, while add and change take a whole
    /// User object.
    /// </summary>
    public class UserRolesModel
    {
        /// <summary>
        /// 添加一个用户
        /// </summary>
        /// <param name="User">用户对象</param>
        /// <param name="ErrMessage">操作结果信息</param>
        /// <returns>返回操作结果</returns>
        public bool UserRolesAdd(User User, out string ErrMessage)
        {
            return true;
        }

        /// <summary>
        /// 查询全部用户信息
        /// </summary>
        /// <param name="UserList">用户对象</param>
        /// <param name="ErrMessage">操作结果信息</param>
        /// <returns>返回操作结果</returns>
        public bool UserRolesQuery(out List<User> UserList, out string ErrMessage)
        {
            return true;
        }

        /// <summary>
        /// 删除一个用户
        /// </summary>
        /// <param name="UserName">用户对象</param>
        /// <param name="ErrMessage">操作结果信息</param>
        /// <returns>返回操作结果</returns>
        public bool UserRolesRemove(string UserName, out string ErrMessage)
        {
            return true;
        }

        /// <summary>
        /// 修改一个用户
        /// </summary>
        /// <param name="User">用户对象</param>
        /// <param name="ErrMessage">操作结果信息</param>
        /// <returns>返回操作结果</returns>
        public bool UserRolesChange(User User, out string ErrMessage)
        {
            return true;
        }
    }
}
