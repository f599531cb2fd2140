/*
 * Drives the console, settings, licence, face picture, file list and watchdog routes over HTTP
 * through the shared WebFixture, and asserts on the Code, Message and Data fields of each JSON
 * reply. Most calls go through web.Post. Send builds the request by hand with the admin token, so
 * a test can send a body that is not JSON or a GET with a query string. The settings test also
 * reads the configsetting table over MySQL with the connection string SystemConfig gives. The
 * licence test calls SystemActivetion in process, so both rely on the same database and working
 * directory as the server.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace Web.Tests
{
    /// <summary>
    /// Console notices, key alarms, settings document, licence refusals, face picture, file list
    /// and watchdog, through HTTP.
    /// </summary>
    [Collection("Web")]
    public class ConsoleSettingsLicenceTests
    {
        /// <summary>
        /// Injected by xUnit for the "Web" collection. Classes in one collection do not run in
        /// parallel, so state such as the single configsetting row or the current notice is not
        /// changed by another class of the collection mid-test.
        /// </summary>
        private readonly WebFixture web;

        public ConsoleSettingsLicenceTests(WebFixture web)
        {
            this.web = web;
        }

        /// <summary>
        /// Sends rawBody unparsed as application/json with web.AdminToken and blocks on .Result. It
        /// parses whatever body comes back as a JSON object, whatever the HTTP status.
        /// </summary>
        private JObject Send(HttpMethod method, string route, string rawBody = null)
        {
            var request = new HttpRequestMessage(method, route);
            request.Headers.TryAddWithoutValidation("Authorization", web.AdminToken);
            if (rawBody != null) request.Content = new StringContent(rawBody, Encoding.UTF8, "application/json");
            return JObject.Parse(web.Client.SendAsync(request).Result.Content.ReadAsStringAsync().Result);
        }

        // The targets of the notice; with no positioning device connected they are all in ErrorDeviceList.
        private static int[] Devices(JObject reply) => reply["Data"]["SuccessDeviceList"].Concat(reply["Data"]["ErrorDeviceList"]).Select(d => (int)d).ToArray();

        [Fact]
        public void NoticeKeepsTargetsUntilClearedOrItsTimeIsUp()
        {
            // A SetNotice that selects no device is refused with Code 1.
            Assert.Equal(1, (int)web.Post("apis/ConsoleManagement/SetNotice", new { RequestId = 1, SelectDevice = new int[0], SelectType = 1, SelectMode = 1, SelectTime = 60 }).Body["Code"]);

            // Mode 2, devices 3 and 5, 60 s. GetOnNotice then lists exactly 3 and 5, and clearing
            // 3 leaves only 5.
            Assert.Equal(0, (int)web.Post("apis/ConsoleManagement/SetNotice", new { RequestId = 2, SelectDevice = new[] { 3, 5 }, SelectType = 1, SelectMode = 2, SelectTime = 60 }).Body["Code"]);
            Assert.Equal(new[] { 3, 5 }, Devices(web.Post("apis/ConsoleManagement/GetOnNotice", new { RequestId = 3 }).Body));
            Assert.Equal(0, (int)web.Post("apis/ConsoleManagement/ClearNotice", new { RequestId = 4, IdList = new[] { 3 } }).Body["Code"]);
            Assert.Equal(new[] { 5 }, Devices(web.Post("apis/ConsoleManagement/GetOnNotice", new { RequestId = 5 }).Body));

            // A 10 s notice ends at the second tick of the 5 s timer.
            web.Post("apis/ConsoleManagement/SetNotice", new { RequestId = 6, SelectDevice = new[] { 7 }, SelectType = 1, SelectMode = 1, SelectTime = 10 });
            // Only 7 is listed, so the new SetNotice replaced the remaining target 5 instead of
            // adding to it.
            Assert.Equal(new[] { 7 }, Devices(web.Post("apis/ConsoleManagement/GetOnNotice", new { RequestId = 7 }).Body));
            // left starts null and null?.Length != 0 is true, so the loop always polls at least
            // once. It then polls every 500 ms for at most 60 rounds, about 30 s, and stops as
            // soon as the list comes back empty.
            int[] left = null;
            for (int i = 0; i < 60 && left?.Length != 0; i++)
            {
                Thread.Sleep(500);
                left = Devices(web.Post("apis/ConsoleManagement/GetOnNotice", new { RequestId = 8 }).Body);
            }
            // Fails if device 7 is still listed after the polling window, that is, if the 10 s
            // notice never expired.
            Assert.Empty(left);
        }

        [Fact]
        public void KeyAlarmBuildsSetAndStopFrames()
        {
            var set = web.Post("apis/ConsoleManagement/SetKeyAlarm", new { RequestId = 1, SelectGroup = new[] { 2 }, AlarmCount = 3, AlarmText = "FIRE EXIT AHEAD" }).Body;
            byte[] frame = Convert.FromBase64String((string)set["Data"]["CreateSendData"]);
            // The frame is 21 bytes, and bytes 12 to 20 hold the text, so the 15-character
            // AlarmText is cut to its first 9 characters.
            Assert.Equal(21, frame.Length);
            // Byte 7 echoes the SequenceId that the reply also returns in Data. Byte 9 is the
            // selected group 2 and byte 10 the AlarmCount 3.
            Assert.Equal(new byte[] { (byte)set["Data"]["SequenceId"], 0x30, 2, 3, 13 }, frame.Skip(7).Take(5).ToArray());
            Assert.Equal("FIRE EXIT", Encoding.ASCII.GetString(frame, 12, 9));

            var stop = web.Post("apis/ConsoleManagement/StopKeyAlarm", new { RequestId = 2, SelectGroup = new[] { 2 } }).Body;
            frame = Convert.FromBase64String((string)stop["Data"]["CreateSendData"]);
            // The stop frame keeps 0x30 and the group at bytes 8 and 9 with two zero bytes after
            // them, and every byte from 12 on is zero, so no text is carried.
            Assert.Equal(new byte[] { 0x30, 2, 0, 0 }, frame.Skip(8).Take(4).ToArray());
            Assert.All(frame.Skip(12), b => Assert.Equal(0, b));

            // An empty SelectGroup is refused with Code 1.
            Assert.Equal(1, (int)web.Post("apis/ConsoleManagement/SetKeyAlarm", new { RequestId = 3, SelectGroup = new int[0], AlarmCount = 1, AlarmText = "X" }).Body["Code"]);
        }

        [Fact]
        public void SettingsDocumentIsStoredAsJsonWithItsUserAndReadBack()
        {
            // PersonsPointRecord is not part of this document, yet it reads back true, so
            // GetConfigData answers with a value for fields the stored document lacks.
            var doc = new { DataSave = new { SaveDay = 30 }, ProjectOverView = new { ProjectTitle = "隧道一号", OverallLength = 1200.5 } };
            Assert.Equal(0, (int)web.Post("apis/ConfigSetting/ConfigData", new { RequestId = 1, Data = doc }).Body["Code"]);

            var read = web.Post("apis/ConfigSetting/GetConfigData").Body;
            Assert.Equal(0, (int)read["Code"]);
            Assert.Equal(30, (int)read["Data"]["DataSave"]["SaveDay"]);
            Assert.True((bool)read["Data"]["DataSave"]["PersonsPointRecord"]);
            Assert.Equal("隧道一号", (string)read["Data"]["ProjectOverView"]["ProjectTitle"]);

            // Reads the table directly: exactly one row, with UserName admin, holding the document
            // as JSON text that still carries OverallLength 1200.5.
            using (var connection = new MySqlConnection(SystemConfig.Instance().DBCon))
            {
                connection.Open();
                var reader = new MySqlCommand("SELECT `UserName`, `ConfigText` FROM `configsetting`;", connection).ExecuteReader();
                Assert.True(reader.Read());
                Assert.Equal("admin", reader.GetString(0));
                Assert.Equal(1200.5, (double)JObject.Parse(reader.GetString(1))["ProjectOverView"]["OverallLength"]);
                Assert.False(reader.Read());
            }

            // A body that is not JSON is refused with Code 1, and the stored SaveDay of 30 stays
            // as it was.
            var refused = Send(HttpMethod.Post, "apis/ConfigSetting/ConfigData", "DataSave = 30");
            Assert.Equal(1, (int)refused["Code"]);
            Assert.Equal(30, (int)web.Post("apis/ConfigSetting/GetConfigData").Body["Data"]["DataSave"]["SaveDay"]);
        }

        [Fact]
        public void LicenceRefusesMalformedCodeOtherMachineAndMissingFile()
        {
            // An empty token is passed, so GetMachineCode answers without the admin token, and the
            // code it returns is reused below.
            string machine = (string)web.Post("apis/SystemActivetion/GetMachineCode", token: "").Body["Data"];
            Assert.False(string.IsNullOrEmpty(machine));

            // Even with this machine's own code, a cdk of only two groups is refused with the
            // message asserted below.
            var malformed = web.Post($"apis/SystemActivetion/Activetion?machine_code={machine}&cdk=ABCD-1234", token: "").Body;
            Assert.Equal(1, (int)malformed["Code"]);
            Assert.Equal("授权码非法", (string)malformed["Message"]);

            // A five-group cdk paired with a machine code that is not this one is refused with a
            // different message.
            var other = web.Post("apis/SystemActivetion/Activetion?machine_code=OTHER-MACHINE&cdk=AAAA-BBBB-CCCC-DDDD-EEEE", token: "").Body;
            Assert.Equal(1, (int)other["Code"]);
            Assert.Equal("该设备不在授权范围内", (string)other["Message"]);

            // Neither refusal wrote the licence file under the working directory, so
            // GetActivetionState returns false with the missing-file message.
            Assert.False(File.Exists(@"SystemActivetionFile\data.txt"));
            Assert.False(SystemActivetion.GetActivetionState(out string message));
            Assert.Equal("无授权文件", message);
        }

        [Fact]
        public void FacePictureUploadSavesUnderUuidAndDownloadAnswersIt()
        {
            // A few bytes framed by the JPEG start marker FF D8 and end marker FF D9.
            string picture = Convert.ToBase64String(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 });
            var up = web.Post("apis/FacePicture/Upload", new { RequestId = 1, Picture = picture }, token: "").Body;
            Assert.Equal(0, (int)up["Code"]);
            string uuid = (string)up["Data"];
            // The uuid in Data is 32 characters long and names the file
            // FacePictureCapture/{uuid}.jpg, which holds exactly the uploaded bytes.
            Assert.Equal(32, uuid.Length);
            Assert.Equal(picture, Convert.ToBase64String(File.ReadAllBytes($"FacePictureCapture/{uuid}.jpg")));

            // Download with no uuid in the body answers the same Base64 text that was just
            // uploaded.
            Assert.Equal(picture, (string)web.Post("apis/FacePicture/Download", new { RequestId = 2 }, token: "").Body["Data"]);

            // An empty Picture is refused with the message asserted, and text that is not Base64
            // is refused with Code 1.
            Assert.Equal("图片为空", (string)web.Post("apis/FacePicture/Upload", new { RequestId = 3, Picture = "" }, token: "").Body["Message"]);
            Assert.Equal(1, (int)web.Post("apis/FacePicture/Upload", new { RequestId = 4, Picture = "not base64!" }, token: "").Body["Code"]);
        }

        [Fact]
        public void FileListAnswersTheFilesOfOneGroupFolder()
        {
            // The files are written under the working directory, in the folder the route lists for
            // group g1.
            Directory.CreateDirectory("FileService/g1");
            File.WriteAllText("FileService/g1/b.mp4", "video");
            File.WriteAllText("FileService/g1/a.wav", "au");

            var list = Send(HttpMethod.Get, "FileService/GetFileList?Group=g1");
            Assert.Equal(0, (int)list["Code"]);
            // The names come back as a.wav then b.mp4, though they were written in the opposite
            // order. Size is the byte length, 2 for "au".
            Assert.Equal(new[] { "a.wav", "b.mp4" }, list["Data"].Select(f => (string)f["Name"]).ToArray());
            Assert.Equal(2, (long)list["Data"][0]["Size"]);

            // A group with no folder and the group name .. are both answered with Code 1.
            Assert.Equal(1, (int)Send(HttpMethod.Get, "FileService/GetFileList?Group=nogroup")["Code"]);
            Assert.Equal(1, (int)Send(HttpMethod.Get, "FileService/GetFileList?Group=..")["Code"]);
        }

        [Fact]
        public void WatchDogAnswersDefaultAddressAndReachability()
        {
            Assert.Equal("127.0.0.1", (string)web.Post("api/watchDog/GetWatchDogDefaultIp", token: "").Body["Data"]);
            var status = web.Post("api/watchDog/NbWatchDogIpStatus", token: "").Body["Data"];
            Assert.Equal("127.0.0.1", (string)status[0]["Ip"]);
            Assert.True((bool)status[0]["Online"]);
        }
    }
}
