using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;
using 隧道施工人员安全管理系统_WEB_;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;
using 隧道施工人员安全管理系统_WEB_.Statistics;

namespace Web.Tests
{
    /// <summary>
    /// Records, warnings, exports and the operation log under apis/HomeData (reply ApiErrorClass
    /// {ErrCode 0 = success, Msg: the rows as JSON text or the error}).
    /// </summary>
    [Collection("Web")]
    public class RecordsTests
    {
        private readonly WebFixture web;
        /// <summary>
        /// run tags this test's names and contents. card is from 100000 to 999998, since Next
        /// excludes its upper bound.
        /// </summary>
        private readonly string run = Guid.NewGuid().ToString("N").Substring(0, 6);
        private readonly int card = new Random().Next(100000, 999999);
        /// <summary>
        /// Start lies before every inserted record time.
        /// </summary>
        private const string Start = "2020-01-01 00:00:00";

        public RecordsTests(WebFixture web)
        {
            this.web = web;
        }

        private static long Insert(string sql, params object[] values)
        {
            using (var connection = new MySqlConnection(SystemConfig.Instance().DBCon))
            using (var command = new MySqlCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
                connection.Open();
                command.ExecuteNonQuery();
                return command.LastInsertedId;
            }
        }

        private static string Query(params (string Key, object Value)[] args)
        {
            // Values are escaped, so (("count",10),("Name","a b")) gives "?count=10&Name=a%20b".
            return "?" + string.Join("&", args.Select(a => a.Key + "=" + Uri.EscapeDataString(a.Value.ToString())));
        }

        /// <summary>The reply's ErrCode and its Msg (parsed when it is JSON).</summary>
        private (int ErrCode, JToken Msg) Call(string route, object body = null)
        {
            JObject reply = web.Post("apis/HomeData/" + route, body).Body;
            string msg = (string)reply["Msg"];
            JToken parsed = msg;
            // Only Msg starting with [ or { is parsed. An error text stays a string.
            if (msg != null && (msg.StartsWith("[") || msg.StartsWith("{"))) parsed = JToken.Parse(msg);
            return ((int)reply["ErrCode"], parsed);
        }

        private byte[] Download(string route)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, "apis/HomeData/" + route);
            request.Headers.TryAddWithoutValidation("Authorization", web.AdminToken);
            // Sends the admin token and an empty JSON body by hand, because the reply is raw
            // bytes, not JSON.
            request.Content = new StringContent("", Encoding.UTF8, "application/json");
            HttpResponseMessage response = web.Client.SendAsync(request).Result;
            Assert.Equal("application/octet-stream", response.Content.Headers.ContentType.MediaType);
            return response.Content.ReadAsByteArrayAsync().Result;
        }

        /// <summary>True while this process holds a mysqldump export file of ExportTempPath open.</summary>
        private static bool ExportFileOpen()
        {
            // Lists the open file descriptors under /proc, which needs Linux. An export must have
            // closed its temporary .sql file once it has answered.
            var ls = Process.Start(new ProcessStartInfo("ls", "-l /proc/" + Process.GetCurrentProcess().Id + "/fd") { RedirectStandardOutput = true, UseShellExecute = false });
            string open = ls.StandardOutput.ReadToEnd();
            ls.WaitForExit();
            string folder = Path.GetFullPath(ConfigurationManager.AppSettings["ExportTempPath"]);
            return open.Split('\n').Any(file => file.Contains(folder) && file.Contains(".sql"));
        }

        private static ISheet Sheet(byte[] xlsx)
        {
            return new XSSFWorkbook(new MemoryStream(xlsx)).GetSheetAt(0);
        }

        [Fact]
        public void PersonsAccessRecordsQueryRemoveAndExport()
        {
            string name = "张三" + run;
            long first = Insert("INSERT INTO personsaccessrecords(WorkerALLInfo, GateNo, Direction, SnapTime) VALUES (@p0, '1号门', '进', '2026-01-01 08:00:00')",
                $"{{\"Name\":\"{name}\",\"CardId\":{card}}}");
            long second = Insert("INSERT INTO personsaccessrecords(WorkerALLInfo, GateNo, Direction, SnapTime) VALUES (@p0, '1号门', '出', '2026-01-01 18:00:00')",
                $"{{\"Name\":\"{name}\",\"CardId\":{card}}}");

            var found = Call("QueryPersonsAccessRecord" + Query(("count", 10), ("Name", name), ("StartTime", Start)));
            Assert.Equal(0, found.ErrCode);
            // Newest first: 出 at 18:00 comes before 进 at 08:00.
            Assert.Equal(new[] { "出", "进" }, found.Msg.Select(r => (string)r["Direction"]));
            Assert.All(found.Msg, r => Assert.Equal(card, (int)r["CardId"]));

            // the removed record is gone, the other one exported as the rows of a mysqldump
            Assert.Equal(0, Call("RemovePersonsAccessRecord", new { Id = first }).ErrCode);
            var left = Call("QueryPersonsAccessRecord" + Query(("count", 10), ("CardId", card), ("StartTime", Start)));
            Assert.Equal(new[] { "出" }, left.Msg.Select(r => (string)r["Direction"]));
            string dump = Encoding.UTF8.GetString(Download("ExportPersonsAccessRecord?Id=" + second));
            // mysqldump writes the row as an INSERT that starts with its id.
            Assert.Contains($"INSERT INTO `personsaccessrecords` VALUES\n({second},", dump);
            Assert.Contains(name, dump);
            Assert.False(ExportFileOpen());

            // a start after the end is refused
            var refused = Call("QueryPersonsAccessRecord" + Query(("count", 10), ("StartTime", "2026-02-01"), ("EndTime", "2026-01-01")));
            // ErrCode 2 marks a refused query.
            Assert.Equal(2, refused.ErrCode);
            Assert.Equal("开始时间不能大于截止时间", (string)refused.Msg);
        }

        [Fact]
        public void PersonsPointRecordsQueryTrackRemoveAndExport()
        {
            long[] ids = new[] { "08:00", "09:00", "10:00" }.Select((t, i) =>
                Insert("INSERT INTO personspointrecords(CardId, Name, Area, Distance, Time) VALUES (@p0, @p1, '隧道', @p2, @p3)",
                    card, "李四" + run, 10f * (i + 1), "2026-01-01 " + t)).ToArray();

            var newest = Call("QueryPersonsPointRecord" + Query(("count", 2), ("CardId", card)));
            // count 2 gives the two newest records, newest first.
            Assert.Equal(new[] { 30f, 20f }, newest.Msg.Select(r => (float)r["Distance"]));
            var track = Call("QueryPersonsPointTrackRecord" + Query(("count", 10), ("CardId", card), ("StartTime", "2026-01-01 08:30:00"), ("EndTime", "2026-01-01 12:00:00")));
            // The track runs oldest first. The 08:30 start leaves out the 08:00 record.
            Assert.Equal(new[] { 20f, 30f }, track.Msg.Select(r => (float)r["Distance"]));

            Assert.Equal(0, Call("RemovePersonsPointRecord", new { Id = ids[0] }).ErrCode);
            string dump = Encoding.UTF8.GetString(Download("ExportPersonsPointRecord?Id=" + ids[1]));
            Assert.Contains($"INSERT INTO `personspointrecords` VALUES\n({ids[1]},{card},", dump);
            Assert.False(ExportFileOpen());
            // Export removes nothing, so two of the three records remain after the one removal.
            Assert.Equal(2L, SQLHelper.ExecuteScalar(SystemConfig.Instance().DBCon, "SELECT COUNT(*) FROM personspointrecords WHERE CardId = @c", new MySqlParameter("@c", card)));
        }

        [Fact]
        public void CarsAccessRecordsQueryExportAndRemove()
        {
            string plate = "川A" + run;
            long id = Insert("INSERT INTO CarsAccessRecord(CarAccessRecordBasic, CameraID, GateNo, CarOutput) VALUES (@p0, 'LPR-1', '2号门', '出')",
                $"{{\"PlateNumber\":\"{plate}\"}}");
            string args = Query(("count", 5), ("PlateNumber", plate), ("StartTime", Start));

            var found = Call("QueryCarsAccessRecord" + args);
            Assert.Equal(0, found.ErrCode);
            Assert.Equal(plate, (string)found.Msg.Single()["PlateNumber"]);
            // The CarOutput column comes back as Output.
            Assert.Equal("出", (string)found.Msg.Single()["Output"]);

            ISheet sheet = Sheet(Download("ExportCarsAccessRecord" + args));
            Assert.Equal("车牌号", sheet.GetRow(0).GetCell(0).StringCellValue);
            // Columns 0, 2, 4 and 5 hold plate, camera, gate and direction. Row 2 being empty
            // means there is exactly one data row.
            Assert.Equal(new[] { plate, "LPR-1", "2号门", "出" }, new[] { 0, 2, 4, 5 }.Select(c => sheet.GetRow(1).GetCell(c).StringCellValue));
            Assert.Null(sheet.GetRow(2));

            // an unknown id is refused; the record removed is hidden from the query
            Assert.Equal(2, Call("RemoveCarAccessRecord", new { Id = -1 }).ErrCode);
            Assert.Equal(0, Call("RemoveCarAccessRecord", new { Id = id }).ErrCode);
            Assert.Empty(Call("QueryCarsAccessRecord" + args).Msg);

            // without a start time, count rows after the first count: count 1 of three gives the middle one
            foreach (string t in new[] { "08:00", "09:00", "10:00" })
                Insert("INSERT INTO CarsAccessRecord(CarAccessRecordBasic, SnapTime) VALUES (@p0, @p1)", $"{{\"PlateNumber\":\"{plate}\"}}", "2026-01-01 " + t);
            var page = Call("QueryCarsAccessRecord" + Query(("count", 1), ("PlateNumber", plate)));
            Assert.Equal(9, DateTime.Parse((string)page.Msg.Single()["SnapTime"]).Hour);
        }

        [Fact]
        public void WarningNoticesAndGasWarningsAreListedAndDisposed()
        {
            Assert.True(new WarningNoticeModel().AddWarningNotice(new[] { "A", "B" }.Select(x => new WarningNoticeData { Type = "SOS", Content = x + run }).ToList(), out _));
            // Only this run's two notices are kept.
            var open = Call("GetUndisposedWarningNotice100").Msg.Where(n => ((string)n["Content"]).EndsWith(run)).ToList();
            Assert.Equal(2, open.Count);
            int id = (int)open.First(n => (string)n["Content"] == "A" + run)["Id"];

            Assert.Equal(0, Call("DisposeWarningNotice?id=" + id).ErrCode);
            Assert.Equal(2, Call("DisposeWarningNotice?id=-1").ErrCode);
            var disposed = Call("GetWarningNotice" + Query(("Count", 100), ("Dispose", 1), ("StartTime", Start), ("EndTime", "2099-01-01 00:00:00")));
            // A disposed notice carries a non-empty DisposeTime.
            Assert.Contains(disposed.Msg, n => (int)n["Id"] == id && (string)n["DisposeTime"] != "");
            Assert.Equal(0, Call("DisposeAllWarningNotice").ErrCode);
            // DisposeAllWarningNotice also disposed B, so B moves to the disposed list.
            Assert.Contains(Call("GetDisposedWarningNotice100").Msg, n => (string)n["Content"] == "B" + run);

            Assert.True(new EMDWarningNoticeModel().AddAbnormalEMDWarningNotice(new EMDWarningNoticeData { DeviceName = "气体" + run, Factor = "CH4", Value = 1.5f }, out _));
            Assert.Contains(Call("GetEMDUndisposedWarningNotice100").Msg, n => (string)n["DeviceName"] == "气体" + run && (int)n["Abnormal"] == 1);
            Assert.Equal(0, Call("EMDDisposeAllWarningNotice").ErrCode);
            Assert.Contains(Call("GetEMDWarningNotice" + Query(("Count", 100), ("Dispose", 1))).Msg, n => (string)n["DeviceName"] == "气体" + run);
        }

        [Fact]
        public void EMFactorValueRecordsQueryExportAndRemove()
        {
            string device = "气体" + run;
            // card is reused as the random DevId.
            long id = Insert("INSERT INTO emfactorvaluerecord(DevId, DeviceName, FacId, Factor, Value, Time) VALUES (@p0, @p1, 2, 'CO', 3.5, '2026-01-01 08:00:00')", card, device);
            Insert("INSERT INTO emfactorvaluerecord(DevId, DeviceName, FacId, Factor, Value, Time) VALUES (@p0, @p1, 2, 'CO', 4.5, '2026-01-01 09:00:00')", card, device);

            var newest = Call("QueryEMFactorDataValueRecord" + Query(("DeviceName", device), ("Factor", "CO"), ("count", 1)));
            // count 1 gives only the newest value. The array below runs oldest first.
            Assert.Equal(4.5f, (float)newest.Msg.Single()["Value"]);
            var curve = Call("QueryEMFactorDataValueRecordArray" + Query(("DevId", card), ("FacId", 2), ("StartTime", Start), ("EndTime", "2026-01-02 00:00:00")));
            Assert.Equal(new[] { 3.5f, 4.5f }, curve.Msg.Select(r => (float)r["Value"]));

            ISheet sheet = Sheet(Download("ExportEMFactorValueRecord" + Query(("DeviceName", device), ("count", 10))));
            // The sheet's data rows come newest first. Column 2 holds the value as a double.
            Assert.Equal(new[] { 4.5, 3.5 }, new[] { 1, 2 }.Select(r => sheet.GetRow(r).GetCell(2).NumericCellValue));

            Assert.Equal(0, Call("RemoveEMFactorValueRecord", new { Id = id }).ErrCode);
            // A removed record cannot be removed again.
            Assert.Equal(2, Call("RemoveEMFactorValueRecord", new { Id = id }).ErrCode);

            // the current values, as the device readers keep them
            EMStatistics.EMFactorDataValues[device] = new System.Collections.Generic.List<EMFactorDataValue> { new EMFactorDataValue { Name = "CO", Value = 5.5f } };
            Assert.Equal(5.5f, (float)Call("GetGasMonitorValue").Msg[device][0]["Value"]);
        }

        [Fact]
        public void AttendanceRecordsJoinPersonnelAndDepartment()
        {
            // The Personnel, branch and attendance rows are linked only by the card and the branch
            // name.
            Insert("INSERT INTO Personnel(Name, Position, CardId, PositionCategory, Branch) VALUES (@p0, '电工', @p1, 1, @p2)", "王五" + run, card, "一队" + run);
            Insert("INSERT INTO branch(Id, Name) VALUES (@p0, @p1)", card, "一队" + run);
            Insert("INSERT INTO accessmonstatistics(CardId, GateNo, Direction) VALUES (@p0, '1号门', '进')", card);

            // Arguments are count, branch, position, start and an empty end time.
            Assert.True(new AccessRecordModel().QueryAttendancePersonsAccessRecord(out var records, out _, 100, "一队" + run, "电工", Start, ""));
            PersonsRecordData record = records.Single();
            Assert.Equal(("王五" + run, card, "一队" + run, "进"), (record.Name, record.CardId, record.Branch, record.Direction));
        }

        [Fact]
        public void WriteActionsAreLoggedAndTheLogIsRead()
        {
            // One second back, cut to whole seconds, so this test's log entry falls at or after
            // it.
            string since = DateTime.Now.AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss");
            new SysInit().ConfigInit();
            // Id -2 does not exist, so the call fails and its log entry has Success false.
            Call("RemoveCarAccessRecord", new { Id = -2 });
            // the log timer writes the queued entry to the table
            for (int i = 0; i < 40 && 0 == Convert.ToInt64(SQLHelper.ExecuteScalar(SystemConfig.Instance().DBCon,
                "SELECT COUNT(*) FROM operationlog WHERE ApiName = 'RemoveCarAccessRecord' AND Time >= @t", new MySqlParameter("@t", since))); i++)
            {
                Thread.Sleep(250);
            }
            var log = Call("GetOperationLog" + Query(("start_time", since)));
            Assert.Contains(log.Msg, e => (string)e["ApiName"] == "RemoveCarAccessRecord" && (string)e["Api"] == "apis/HomeData/RemoveCarAccessRecord" && !(bool)e["Success"]);
        }
    }
}
