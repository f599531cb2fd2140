/*
 * Declares the login request, token reply and authorization info types, and the POST endpoint
 * apis/token/Login.
 */
using log4net;
using Quartz.Impl;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.MyJson;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Cors;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// Carries a user's name, roles, admin flag and an optional expiry; a null ExpiryDateTime is
    /// allowed by its type.
    /// </summary>
    public class AuthInfo
    {
        public string UserName { get; set; }
        public List<String> Roles { get; set; }
        public bool IsAdmin { get; set; }
        public DateTime? ExpiryDateTime { get; set; }
    }
    public class LoginRequest
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// Reply shape for login, with a numeric result, the token and a message.
    /// </summary>
    public class TokenInfo
    {
        public int Ret { get; set; }
        public string Token { get; set; }
        public string Message { get; set; }
    }

    [RoutePrefix("apis/token"),]
    public class LoginController : ApiController
    {
        /// <summary>
        /// Carries no ApiAuthorize attribute, unlike the controllers that list roles.
        /// </summary>
        [Route("Login"), HttpPost]
        public IHttpActionResult Login([FromBody] LoginRequest loginRequest)
        {
            return null;
        }
    }
}
