using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;

namespace 隧道施工人员安全管理系统_WEB_.AuthAttributes
{
    public static class UserAuth
    {
        public static List<User> UserList = new List<User>();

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
        public static bool GetUserList(out string ErrMessage)
        {
            ErrMessage = string.Empty;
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
        protected override bool IsAuthorized(HttpActionContext actionContext)
        {
            return true;
        }
        public string[] roles { get { return _roles; } set { _roles = value; } }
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
