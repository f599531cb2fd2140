/*
 * Serves personnel location (point) records under apis/HomeData: a record query, a track query,
 * deleting one record by Id, and exporting one record as a SQL dump. Queries go through a fresh
 * PersonsPointRecordModel and are wrapped by HomeDataExtralClass.QueryReply. Deletion runs SQL
 * through the Mysql wrapper and logs the operation's outcome. Export dumps the single row with
 * mysqldump into the configured temp directory, returns the file as an attachment and then deletes
 * it in the background.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web;
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController;
using 隧道施工人员安全管理系统_WEB_.UserApplication;
using Logger = 隧道施工人员安全管理系统_WEB_.UserApplication.LogHelper;

namespace 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController
{
    [RoutePrefix("apis/HomeData")]
    public class PersonsPointRecordController : ApiController
    {
        [ApiAuthorize(roles: new string[] { "AdminRole","ReadRole","HistoryRole" })]
        [Route("QueryPersonsPointRecord")]
        [HttpPost]
        public IHttpActionResult QueryPersonsPointRecord()
        {
            // The query string supplies count, CardId, StartTime and EndTime. Unlike the
            // access-record query, there is no Name filter.
            bool ok = new PersonsPointRecordModel().QueryPersonsPointRecord(out var PersonsPonitRecordData, out string ErrMessage, Request.QueryInt("count"),
                Request.QueryInt("CardId"), Request.QueryValue("StartTime"), Request.QueryValue("EndTime"));
            return Json(HomeDataExtralClass.QueryReply(ok, PersonsPonitRecordData, ErrMessage));
        }
        [ApiAuthorize(roles: new string[] { "AdminRole", "HistoryRole" })]
        [Route("RemovePersonsPointRecord")]
        [HttpPost]
        public IHttpActionResult RemovePersonsPointRecord([FromBody] GeneralIdDeleteClass RequestObj)
        {
            // The requested Id is logged before the database is touched.
            Logger.Info($"RemovePersonsPointRecord --> Id：{RequestObj.Id}");
            using (var mysql = new Mysql())
            {
                try
                {
                        
                        // The Id is passed as the @Id parameter, so only the row with that Id
                        // matches.
                        mysql.CreateCommandWhitSqlstring("delete from personspointrecords where Id = @Id");
                        mysql.AddParameterWithValue("@Id", RequestObj.Id);
                        mysql.ExecuteNonQueryAsync();
                        // The success entry is recorded right after the delete call and before the
                        // follow-up select.
                        OperationLog.Add("删除人员定位记录", "apis/HomeData/RemovePersonsPointRecord", "RemovePersonsPointRecord", true);

                        // Reuses the same wrapper for a second command. Its rows, read from
                        // mysql.Data, become the JSON string sent in Msg.
                        mysql.CreateCommandWhitSqlstring("select LAST_INSERT_ID() as Id");
                        mysql.ExecuteNonQueryAsync();

                        return Json(new ApiErrorClass
                        {
                            ErrCode = ParameterErrEnum.ERRNONE,
                            Msg = HomeDataExtralClass.SqldataToJsonString(mysql.Data)
                        });

                }
                catch (Exception ex)
                {
                    // On any exception the code, message and stack are logged, and the failure is
                    // recorded in the operation log. The exception message is returned with
                    // CATCHEXEPT.
                    Logger.Error($"code -> {ex.HResult}, msg -> {ex.Message + " | " + ex.StackTrace}");
                    OperationLog.Add("删除人员定位记录", "apis/HomeData/RemovePersonsPointRecord", "RemovePersonsPointRecord", false);
                    return Json(new ApiErrorClass
                    {
                        ErrCode = ParameterErrEnum.CATCHEXEPT,
                        Msg = ex.Message
                    });
                }
            }
        }

        [ApiAuthorize(roles: new string[] { "AdminRole", "ReadRole", "HistoryRole" })]
        [Route("QueryPersonsPointTrackRecord")]
        [HttpPost]
        public IHttpActionResult QueryPersonsPointTrackRecord()
        {
            // Takes the same parameters as QueryPersonsPointRecord but calls the model's track
            // query instead.
            bool ok = new PersonsPointRecordModel().QueryPersonsPointTrackRecord(out var PersonsPonitRecordData, out string ErrMessage, Request.QueryInt("count"),
                Request.QueryInt("CardId"), Request.QueryValue("StartTime"), Request.QueryValue("EndTime"));
            return Json(HomeDataExtralClass.QueryReply(ok, PersonsPonitRecordData, ErrMessage));
        }
        [ApiAuthorize(roles: new string[] { "AdminRole", "ReadRole", "HistoryRole" })]
        [Route("ExportPersonsPointRecord")]
        [HttpPost]
        public HttpResponseMessage ExportPersonsPointRecord()
        {
            // Parsed before the try block. A missing or non-numeric Id throws from int.Parse
            // instead of producing the JSON error reply.
            var QueryId = int.Parse(Request.GetQueryNameValuePairs().FirstOrDefault(q => q.Key == "Id").Value);
            Logger.Info($"ExportPersonsPointRecord -->");

            // ExportTempPath is created when missing and resolved to an absolute path. It is
            // joined to the file name by concatenation, so it needs a trailing separator.
            string path = ConfigurationManager.AppSettings.Get("ExportTempPath");
            if(!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            path = Path.GetFullPath(path);

            HttpResponseMessage result;
            try
            {

                string connectstr = HomeDataExtralClass.Mysqlconnectionstr;
                MySqlConnection msql;
                msql = new MySqlConnection(connectstr);
                msql.Open();

                // The dump file is named after the current UTC time in Unix milliseconds.
                var fname = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();

                // mysqldump.exe is taken from the MariaDBbin setting. Only the personspointrecords
                // table is dumped, and the -w condition narrows it to the integer QueryId.
                MySqlBackup mb = new MySqlBackup($@"{ConfigurationManager.AppSettings.Get("MariaDBbin")}\mysqldump.exe", connectstr)
                {
                    BasePath = path,
                    FileName = $"{fname}.sql",
                    Option = $"-w \"Id = {QueryId}\"",
                    Table = "personspointrecords"
                };
                mb.Backup();
                msql.Close();

                string tarfilename = "人员报点记录数据.sql";
                // '+' left by UrlEncode for spaces is rewritten to %20 so the header filename is
                // percent-encoded.
                tarfilename = WebUtility.UrlEncode(tarfilename).Replace("+", "%20");
                // The file is read fully into a byte array and the stream is disposed before
                // deletion is scheduled, so the file is no longer held open.
                var stream = new FileStream(path + $"{fname}.sql", FileMode.Open);

                result = new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new ByteArrayContent(stream.ConvertToBytes())
                };
                stream.Dispose();
                result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                {
                    FileName = tarfilename
                };
                result.Content.Headers.ContentDisposition.FileNameStar = tarfilename;
                result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                // The discard starts deletion without awaiting it, so the response returns without
                // waiting for the delete to finish.
                _ = HomeDataExtralClass.DeleteFileAsync(path + $"{fname}.sql");
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error($"code -> {ex.HResult}, msg -> {ex.Message + " | " + ex.StackTrace}");
                // The default status of 200 is kept. The failure is reported only through ErrCode
                // ERROTHER and Msg in a text/plain JSON body.
                return new HttpResponseMessage
                {
                    Content = new StringContent(JObject.FromObject(new ApiErrorClass
                    {
                        ErrCode = ParameterErrEnum.ERROTHER,
                        Msg = ex.Message
                    }).ToString(), Encoding.UTF8, "text/plain")
                };

            }
        }
    }
}
