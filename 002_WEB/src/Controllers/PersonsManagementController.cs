/*
 * Serves person management. Records are written and read through PersonsModel. The shared
 * PersonsStatistics.PersonsList, keyed by CardId, is updated after each successful write. Add,
 * Change and Enable refresh it with UpdatePersonsList, while Delete and Disable take entries out
 * by CardId. Other actions report unusual persons and per-person car counts, sync two databases,
 * read an ID card from a local reader, and build a blank Excel workbook whose header row lists
 * person fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Device.IdReader;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.Statistics;

namespace 隧道施工人员安全管理系统_WEB_.Controllers
{
    [RoutePrefix("apis/PersonsManagement")]
    public class PersonsManagementController : ApiController
    {
        [Route("Add")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult Add([FromBody] PersonsData RequestObj)
        {
            // PersonsList is refreshed only after the row is stored; the discard drops
            // UpdatePersonsList's own message, so a failed refresh does not alter the reply.
            bool Result = new PersonsModel().PersonsAdd(RequestObj, out string ErrMessage);
            if (Result)
            {
                PersonsStatistics.UpdatePersonsList(out _);
            }
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }

        [Route("Delete")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult Delete([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // PersonsRemove hands back the removed persons; their CardIds are dropped from
            // PersonsList, and the same list is returned in Data.
            bool Result = new PersonsModel().PersonsRemove(RequestObj, out List<PersonsInfo> PersonsInfo, out string ErrMessage);
            if (Result)
            {
                foreach (PersonsInfo item in PersonsInfo)
                {
                    // TryRemove returns false for a card that is not in the map, so an uncached or
                    // repeated entry passes without error.
                    PersonsStatistics.PersonsList.TryRemove(item.CardId, out _);
                }
            }
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage, Data = PersonsInfo });
        }

        [Route("Query")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole", "ReadRole" })]
        [HttpPost]
        public IHttpActionResult Query()
        {
            // Filters come from the query string: CardId, Name or Branch, Position, and Exists
            // (true when absent, so a bare query lists the enabled persons).
            var Query = Request.GetQueryNameValuePairs().ToLookup(e => e.Key, e => e.Value);
            // A missing or non-numeric CardId parses to 0; what 0 matches is decided in
            // PersonsQuery.
            int.TryParse(Query["CardId"].FirstOrDefault(), out int CardId);
            // Worked cases: Exists=false parses to Value false, so !true || false gives false;
            // Exists=abc fails to parse, so the result is true.
            bool Exists = !bool.TryParse(Query["Exists"].FirstOrDefault(), out bool Value) || Value;
            string Branch = Query["Branch"].FirstOrDefault();
            string Position = Query["Position"].FirstOrDefault();
            List<PersonsInfo> PersonsInfo;
            string ErrMessage;
            // A non-empty Branch or Position selects the branch/position overload, and CardId and
            // Name are then ignored; with both empty, the CardId/Name overload is used.
            bool Result = string.IsNullOrEmpty(Branch) && string.IsNullOrEmpty(Position)
                ? new PersonsModel().PersonsQuery(CardId, Query["Name"].FirstOrDefault(), Exists, out PersonsInfo, out ErrMessage)
                : new PersonsModel().PersonsQuery(Branch, Position, Exists, out PersonsInfo, out ErrMessage);
            // RequestId is not set because Query reads no body.
            return Json(new ResponsesData { Code = Result ? 0 : 1, Message = ErrMessage, Data = PersonsInfo });
        }

        [Route("Change")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult Change([FromBody] PersonsData RequestObj)
        {
            // PersonsChange must succeed before the cache is touched, so a failed change leaves
            // PersonsList unchanged.
            bool Result = new PersonsModel().PersonsChange(RequestObj, out string ErrMessage);
            if (Result)
            {
                // UpdatePersonsList only merges: the entry of a changed card goes first.
                foreach (PersonsInfo item in PersonsStatistics.PersonsList.Values.Where(e => e.Id == RequestObj.Data.Id && e.CardId != RequestObj.Data.CardId))
                {
                    // Example: person Id 7 moves from card 100 to card 200; the entry keyed 100
                    // has Id 7 and a CardId other than 200, so it is removed here.
                    PersonsStatistics.PersonsList.TryRemove(item.CardId, out _);
                }
                // Merging after the removals then adds the entry under the new CardId, 200 in the
                // example above.
                PersonsStatistics.UpdatePersonsList(out _);
            }
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }

        [Route("Disable")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult Disable([FromBody] GeneralIdDeleteClass RequestObj)
        {
            bool Result = new PersonsModel().PersonsDisable(RequestObj, out string ErrMessage);
            if (Result)
            {
                // Disable matches on person Id, because the request carries only the Id; every
                // cached entry with that Id is taken out.
                foreach (PersonsInfo item in PersonsStatistics.PersonsList.Values.Where(e => e.Id == RequestObj.Id))
                {
                    PersonsStatistics.PersonsList.TryRemove(item.CardId, out _);
                }
            }
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }

        [Route("Enable")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult Enable([FromBody] GeneralIdDeleteClass RequestObj)
        {
            bool Result = new PersonsModel().PersonsEnable(RequestObj, out string ErrMessage);
            if (Result)
            {
                // Disable took the person's entries out of PersonsList, and Enable relies on this
                // merge to put them back.
                PersonsStatistics.UpdatePersonsList(out _);
            }
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }

        [Route("CheckPersons")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult CheckPersons([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // The check takes no input; the body only supplies RequestId, and the unusual persons
            // found are returned in Data.
            bool Result = new PersonsModel().PersonsUnusualCheck(out List<PersonsInfo> UnusualPersons, out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage, Data = UnusualPersons });
        }

        [Route("GetPersonsCarCount")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult GetPersonsCarCount([FromBody] GeneralParameterlessRequest RequestObj)
        {
            // Code is 0 with an empty message; the counts come straight from PersonsStatistics
            // rather than from a model.
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = 0, Message = "", Data = Statistics.PersonsStatistics.GetPersonCarCount() });
        }

        [Route("PersonsSyncDb")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult PersonsSyncDb([FromBody] GeneralParameterlessRequest RequestObj)
        {
            // The sync runs within the request, and its bool and message are reported like the
            // model calls.
            bool Result = new DataSynchronism().SyncDoubleDb(out string ErrMessage);
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage });
        }

        [Route("IdCardReaderGet")]
        [ApiAuthorize(roles = new[] { "AdminRole", "PersonsRole" })]
        [HttpPost]
        public IHttpActionResult IdCardReaderGet([FromBody] GeneralParameterlessRequest RequestObj)
        {
            // Set to null so Data can still be sent when ReadIdCard throws before assigning it.
            IdCardReaderData IdCardReaderData = null;
            string ErrMessage;
            bool Result;
            try
            {
                Result = new HuaXuReader().ReadIdCard(out IdCardReaderData, out ErrMessage);
            }
            catch (Exception ex)
            {
                // Without the reader's DLLs (any system but Windows) the first call throws.
                Result = false;
                // The exception text goes back as Message, so a failed read becomes a Code 1 reply
                // instead of an error response.
                ErrMessage = ex.Message;
            }
            return Json(new ResponsesData { RequestId = RequestObj.RequestId, Code = Result ? 0 : 1, Message = ErrMessage, Data = IdCardReaderData });
        }

        /// <summary>
        /// Returns a raw HttpResponseMessage rather than Json so the file bytes and headers can be
        /// set directly.
        /// </summary>
        [Route("DownloadPersonTemplateFile")]
        [HttpGet]
        public System.Net.Http.HttpResponseMessage DownloadPersonTemplateFile()
        {
            try
            {
                // One sheet whose first row names the columns of a person record.
                IWorkbook workbook = new XSSFWorkbook();
                // The sheet gets a single row at index 0, which holds the column titles.
                IRow row = workbook.CreateSheet("人员").CreateRow(0);
                string[] Titles = { "姓名", "性别", "年龄", "卡号", "工号", "部门", "职务", "身份证号", "联系方式", "备注" };
                // Column i gets Titles[i], so the ten titles fill columns 0 to 9 of the first row.
                for (int i = 0; i < Titles.Length; i++)
                {
                    row.CreateCell(i).SetCellValue(Titles[i]);
                }
                // The workbook is written into memory, and ToArray copies out all of its bytes
                // regardless of the stream's position.
                MemoryStream stream = new MemoryStream();
                workbook.Write(stream);
                var response = new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(stream.ToArray()) };
                // The spreadsheet MIME type and the attachment disposition make clients save the
                // bytes as PersonTemplate.xlsx.
                response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
                response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = "PersonTemplate.xlsx" };
                return response;
            }
            catch (Exception ex)
            {
                // Any failure while building the workbook becomes a 500 response with the
                // exception message as plain text.
                return new HttpResponseMessage(HttpStatusCode.InternalServerError) { Content = new StringContent(ex.Message) };
            }
        }
    }
}
