using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Config;
using 隧道施工人员安全管理系统_WEB_.Data;
using log4net;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Web;
using System.Web.Http;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
  /// <summary>
  /// System config
  /// </summary>
  [RoutePrefix("apis/ConfigSetting")]
  public class ConfigSettingController : ApiController
  {
    /// <summary>
    /// Writing settings needs AdminRole, while GetConfigData also admits ReadRole.
    /// </summary>
    [HttpPost]
    [Route("ConfigData")]
    [ApiAuthorize(roles = new string[] { "AdminRole" })]
    public IHttpActionResult ConfigData([FromBody] ConfigData RequestObj)
    {
      return null;

    }

    [ApiAuthorize(roles = new string[] { "AdminRole" ,"ReadRole"})]
    [HttpPost]
    [Route("GetConfigData")]
    public IHttpActionResult GetConfigData()
    {
      return null;
    }
  }
}
