using System;
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    /// <summary>
    /// Writes to person records need PersonsRole, not DeviceRole. AdminRole is listed on every
    /// action.
    /// </summary>
    [RoutePrefix("apis/PersonsManagement")]
    public class PersonsManagementController : ApiController
    {
        [Route("Add")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult Add([FromBody] PersonsData RequestObj)
        {
            return null;
        }

        [Route("Delete")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            return null;
        }

        [Route("Query")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult Query()
        {
            return null;
        }

        [Route("Change")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult Change([FromBody] PersonsData RequestObj)
        {
            return null;
        }

        /// <summary>
        /// Disable and Enable bind the id-only delete payload rather than PersonsData.
        /// </summary>
        [Route("Disable")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult Disable([FromBody] GeneralIdDeleteClass RequestObj)
        {
            return null;
        }

        [Route("Enable")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult Enable([FromBody] GeneralIdDeleteClass RequestObj)
        {
            return null;
        }

        /// <summary>
        /// CheckPersons also binds only an id.
        /// </summary>
        [Route("CheckPersons")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult CheckPersons([FromBody] GeneralIdDeleteClass RequestObj)
        {
            return null;
        }

        /// <summary>
        /// Unlike Query, these parameterless calls still bind a GeneralParameterlessRequest body,
        /// and they exclude ReadRole.
        /// </summary>
        [Route("GetPersonsCarCount")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult GetPersonsCarCount([FromBody] GeneralParameterlessRequest RequestObj)
        {
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = 0, Message = "", Data = Statistics.PersonsStatistics.GetPersonCarCount() });
        }

        [Route("PersonsSyncDb")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult PersonsSyncDb([FromBody] GeneralParameterlessRequest RequestObj)
        {
            return null;
        }

        [Route("IdCardReaderGet")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult IdCardReaderGet([FromBody] GeneralParameterlessRequest RequestObj)
        {
            return null;
        }

        /// <summary>
        /// This action is reached by GET, not POST. It returns HttpResponseMessage directly so the
        /// response can carry file content and headers.
        /// </summary>
        [Route("DownloadPersonTemplateFile")]
        [HttpGet]
        public System.Net.Http.HttpResponseMessage DownloadPersonTemplateFile()
        {
            try
            {
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
