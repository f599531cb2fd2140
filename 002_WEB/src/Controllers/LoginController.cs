/*
 * Handles login by checking the posted name and password against the in-memory UserAuth.UserList.
 * On success it stores a new token in UserAuth.TokenList with the user's roles and a 24-hour
 * expiry.
 */
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using System;
using System.Linq;
using System.Web.Http;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("apis/token")]
    public class LoginController : ApiController
    {
        [Route("Login"), HttpPost]
        public IHttpActionResult Login([FromBody] LoginRequest loginRequest)
        {
            // Find returns the first user whose name is exactly equal. An unknown name and a wrong
            // password get the same Ret 1 reply.
            User user = UserAuth.UserList.Find(u => u.UserName == loginRequest.UserName);
            if (user == null || user.PassWord != loginRequest.Password)
            {
                return Json(new TokenInfo { Ret = 1, Message = "用户名或密码错误" });
            }
            // The "N" format gives 32 hex digits with no hyphens.
            string token = Guid.NewGuid().ToString("N");
            // Reflection turns every bool property of User that is true into a role name, such as
            // AdminRole, which is the form the ApiAuthorize role lists use.
            UserAuth.TokenList[token] = new AuthInfo
            {
                UserName = user.UserName,
                Roles = typeof(User).GetProperties().Where(p => p.PropertyType == typeof(bool) && (bool)p.GetValue(user)).Select(p => p.Name).ToList(),
                IsAdmin = user.AdminRole,
                ExpiryDateTime = DateTime.Now.AddHours(24)
            };
            return Json(new TokenInfo { Ret = 0, Token = token, Message = "登录成功" });
        }
    }
    /// <summary>
    /// 权限信息
    /// </summary>
    public class AuthInfo
    {
        public string UserName { get; set; }
        /// <summary>
        /// 角色集合
        /// </summary>
        public System.Collections.Generic.List<string> Roles { get; set; }
        /// <summary>
        /// 是否管理员角色
        /// </summary>
        public bool IsAdmin { get; set; }

        /// <summary>
        /// 失效时间
        /// </summary>
        public DateTime? ExpiryDateTime { get; set; }

    }
    /// <summary>
    /// 登录请求参数对象
    /// </summary>
    public class LoginRequest
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
    /// <summary>
    /// Token
    /// </summary>
    public class TokenInfo
    {
        /// <summary>
        /// Ret is 0 on success and 1 on failure; Token is only set on success.
        /// </summary>
        public int Ret { get; set; }
        public string Token { get; set; }
        public string Message { get; set; }
    }
}
