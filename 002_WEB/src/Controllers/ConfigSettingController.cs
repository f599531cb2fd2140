/*
 * Lets administrators replace and read the system configuration through two POST endpoints.
 * ConfigData checks that a settings document arrived and works out which user sent it. It then
 * serializes the document back to JSON and hands that text, with the user name, to
 * ConfigSettingModel. GetConfigData returns the WebConfig object that the same model reads.
 */
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Config;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;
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
    [HttpPost]
    [Route("ConfigData")]
    [ApiAuthorize(roles = new string[] { "AdminRole" })]
    public IHttpActionResult ConfigData([FromBody] ConfigData RequestObj)
    {
      // A body that is not JSON, or holds no settings document, binds no Data.
      if (RequestObj?.Data == null)
      {
        return Json(new ResponsesData { RequestId = RequestObj?.RequestId ?? 0, Code = 1, Message = "配置数据格式错误" });
      }
      var authorization = Request.Headers.Authorization;
      // A header such as "Bearer abc" gives Parameter "abc". A header holding a single token has
      // no Parameter, so the token is taken from Scheme instead.
      string token = authorization?.Parameter ?? authorization?.Scheme;
      // A missing or unknown token does not fail the request; the update is then attributed to an
      // empty user name.
      string username = token != null && UserAuth.TokenList.TryGetValue(token, out AuthInfo info) ? info.UserName : "";
      bool ok = new ConfigSettingModel().ConfigSettingUpdata(JsonConvert.SerializeObject(RequestObj.Data), username, out string ErrMessage);
      return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = ok ? 0 : 1, Message = ErrMessage });

    }

    [ApiAuthorize(roles = new string[] { "AdminRole" ,"ReadRole"})]
    [HttpPost]
    [Route("GetConfigData")]
    public IHttpActionResult GetConfigData()
    {
      bool ok = new ConfigSettingModel().GetConfigSetting(out WebConfig WebConfig, out string ErrMessage);
      return Json(new ResponsesData { Code = ok ? 0 : 1, Message = ErrMessage, Data = WebConfig });
    }
  }
}
