/*
 * Keeps an in-memory user table and a concurrent token map, and uses them to authorize Web API
 * calls. Init fills the user table through GetUserList. TokenList maps each issued token to its
 * AuthInfo. On each request the attribute reads the token from the Authorization header, finds it
 * in TokenList and checks its expiry, then finds the user by name in UserList and checks the roles
 * listed on the endpoint against that user's bool role flags. Any rejection is answered by
 * HandleUnauthorizedRequest with a 401 and a fixed message.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using 隧道施工人员安全管理系统_WEB_.Controllers;
using 隧道施工人员安全管理系统_WEB_.Models;

namespace 隧道施工人员安全管理系统_WEB_.AuthAttributes
{
    public static class UserAuth
    {
        /// <summary>
        /// Replaced as a whole by GetUserList. The authorize check looks users up here by UserName,
        /// so a user missing from this list is refused even with a live token.
        /// </summary>
        public static List<User> UserList = new List<User>();

        /// <summary>
        /// 登录发出的 Token 及其权限信息
        /// </summary>
        public static ConcurrentDictionary<string, AuthInfo> TokenList = new ConcurrentDictionary<string, AuthInfo>();

        /// <summary>
        /// Returns false both when the query reports failure and when it throws; the error message
        /// is dropped in both cases.
        /// </summary>
        public static bool Init()
        {
            try
            {
                if (!GetUserList(out string Ermsg))
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }

        }
        /// <summary>
        /// On failure UserList keeps its previous contents, and ErrMessage carries the query's
        /// message.
        /// </summary>
        public static bool GetUserList(out string ErrMessage)
        {
            if (!new UserRolesModel().UserRolesQuery(out List<User> list, out ErrMessage))
            {
                return false;
            }
            UserList = list;
            return true;
        }
    }
    
    public class UserApi
    {
        public int RequestId { get; set; }
        public User Data { get; set; }
    }
    public class User
    {
        public string UserName { get; set; }
        public string PassWord { get; set; }

        /// <summary>
        /// Every role flag defaults to true, so a User built without setting them passes any role
        /// check.
        /// </summary>
        public bool AdminRole { get; set; } = true;
        public bool DeviceRole { get; set; } = true;

        public bool PersonsRole { get; set; } = true;
        public bool HistoryRole { get; set; } = true;
        public bool NoticeDisposeRole { get; set; } = true;
        public bool ReadRole { get; set; } = true;
    }

    public class ApiAuthorizeAttribute : AuthorizeAttribute
    {
        private string[] _roles;

        public ApiAuthorizeAttribute()
        {
        }

        public ApiAuthorizeAttribute(string[] roles)
        {
            _roles = roles;
        }

        /// <summary>
        /// Token 取自请求头 Authorization ("Bearer xxx" 或直接 "xxx")；
        /// 用户须仍在用户表中，且拥有本接口所列角色之一
        /// </summary>
        protected override bool IsAuthorized(HttpActionContext actionContext)
        {
            var authorization = actionContext.Request.Headers.Authorization;
            // "Bearer abc" parses to scheme "Bearer" and parameter "abc", so the parameter is
            // used. A bare "abc" has only a scheme, so the scheme becomes the token.
            string token = authorization?.Parameter ?? authorization?.Scheme;
            // Expiry is compared with local DateTime.Now. An expired entry is only refused here
            // and is not removed from TokenList.
            if (token == null || !UserAuth.TokenList.TryGetValue(token, out AuthInfo info) || info.ExpiryDateTime < DateTime.Now)
            {
                return false;
            }
            User user = UserAuth.UserList.Find(u => u.UserName == info.UserName);
            if (user == null)
            {
                return false;
            }
            // Each role string is a User property name, such as "DeviceRole". It grants access
            // only if that property exists, is a bool and is true, so an unknown or miscased name
            // never grants. With no roles listed, any user with a valid token passes.
            return _roles == null || _roles.Length == 0
                || Array.Exists(_roles, role => typeof(User).GetProperty(role)?.GetValue(user) is bool granted && granted);
        }
        /// <summary>
        /// Both properties read and write the same _roles array. Roles hides the base string
        /// property with a string array.
        /// </summary>
        public string[] roles { get { return _roles; } set { _roles = value; } }
        public new string[] Roles { get { return _roles; } set { _roles = value; } }
        /// <summary>
        /// Sets the response directly, so every rejection gets a 401 with a plain-text message and
        /// a custom reason phrase.
        /// </summary>
        protected override void HandleUnauthorizedRequest(HttpActionContext actionContext)
        {
            //如果未授权
            actionContext.Response = new System.Net.Http.HttpResponseMessage
            {
                 StatusCode = System.Net.HttpStatusCode.Unauthorized,
                Content = new System.Net.Http.StringContent("授权无效，或请求菜单无访问权限，请重新登录"),//授权无效
                ReasonPhrase = "Authorization Request Token",

            };
        }

        private int GetAuth(HttpActionContext actionContext)
        {
            return 0;
        }
    }
}
