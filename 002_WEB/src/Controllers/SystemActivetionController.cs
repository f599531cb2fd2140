/*
 * Exposes two POST endpoints under apis/SystemActivetion. One returns the string from
 * MachineCode.GetMachineCodeString as Data; the other passes a machine code and a cdk from the
 * query string to SystemActivetion.CDKActivetion and reports its result. Neither action carries an
 * ApiAuthorize attribute.
 */
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("apis/SystemActivetion")]
    public class SystemActivetionController : ApiController
    {
        /// <summary>
        /// 获取机器码
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("GetMachineCode")]
        public IHttpActionResult GetMachineCode()
        {
            return Json(new ResponsesData { Code = 0, Message = "", Data = MachineCode.GetMachineCodeString() });
        }

        /// <summary>
        /// 系统激活
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("Activetion")]
        public IHttpActionResult Activetion()
        {
            var query = Request.GetQueryNameValuePairs();
            // A missing machine_code or cdk becomes the empty string, so CDKActivetion never
            // receives null. Its ErrMessage goes back as Message.
            string machine_code = query.FirstOrDefault(q => q.Key == "machine_code").Value ?? "";
            string cdk = query.FirstOrDefault(q => q.Key == "cdk").Value ?? "";
            bool ok = SystemActivetion.CDKActivetion(machine_code, cdk, out string ErrMessage);
            return Json(new ResponsesData { Code = ok ? 0 : 1, Message = ErrMessage });
        }
    }
}
