/*
 * Drives the face-terminal API end to end. Each test registers devices and persons through the web
 * fixture and opens a FaceTerminal of one of two kinds under a device serial number. It then calls
 * the issue, remove, recognition and query routes, and checks both the HTTP reply and what the
 * terminal received. The constructor starts the face servers and Dispose closes them, so every
 * test runs against servers started as the program starts them. Devices and persons added through
 * the API stay in the shared "Web" collection, so each test uses its own serial numbers and card
 * ids. Deliveries that arrive later are awaited with Within.
 */
using System;
using System.Linq;
using System.Threading;
using FaceTerminalStandIn;
using Newtonsoft.Json.Linq;
using Xunit;
using 隧道施工人员安全管理系统_WEB_.DataProcessing;
using 隧道施工人员安全管理系统_WEB_.Device.FaceDevice;
using 隧道施工人员安全管理系统_WEB_.FaceDevice;
using 隧道施工人员安全管理系统_WEB_.Statistics;

namespace Web.Tests
{
    /// <summary>
    /// Face terminals: the face servers started as the program starts them, a terminal stand-in of
    /// each kind connected to them, persons issued and removed through the API.
    /// </summary>
    [Collection("Web")]
    public class FaceTerminalTests : IDisposable
    {
        /// <summary>
        /// Shared fixture of the "Web" collection; it supplies Post, Client, Port and AdminToken to
        /// every test class here.
        /// </summary>
        private readonly WebFixture web;

        /// <summary>
        /// xUnit builds a new instance for each test, so both face servers are started here per
        /// test and closed again in Dispose.
        /// </summary>
        public FaceTerminalTests(WebFixture web)
        {
            this.web = web;
            FaceDeviceInit.Init();
            RuiYingGeneralFace.StartClientConnect();
        }

        public void Dispose()
        {
            FaceDeviceInit.Close();
            RuiYingGeneralFace.Close();
        }

        /// <summary>
        /// Registers a device with a loopback Ip, Port 0 and a Name of "F" + serialNo, which is why
        /// later checks expect names such as FQL-934 and FRY-932. It then asserts that Reload
        /// answers Code 0, so the servers know the device before a terminal connects. The reply of
        /// Add itself is not checked.
        /// </summary>
        private void AddDevice(string serialNo, string type)
        {
            var data = new { Name = "F" + serialNo, SerialNo = serialNo, Ip = "127.0.0.1", Port = 0, Type = type, Direction = "入口" };
            web.Post("apis/FaceManagement/Add", new { RequestId = 1, Data = data });
            Assert.Equal(0, (int)web.Post("apis/FaceManagement/Reload", new { RequestId = 2, Id = 0 }).Body["Code"]);
        }

        /// <summary>
        /// The worker number is "W" + cardId (930001 gives W930001); the issue routes and the
        /// terminal's Persons dictionary are keyed by it. UpdatePersonsList then reloads the
        /// in-memory persons list, so recognitions and issues find the new person at once.
        /// </summary>
        private void AddPerson(int cardId, string name, string sex = "男", string position = "", string idCard = "")
        {
            var person = new { Id = 0, Name = name, Sex = sex, Age = 30, CardId = cardId, Wno = "W" + cardId, Branch = "隧道一队", Position = position, IdCard = idCard, ContactWay = "", Picture = "", Message = "" };
            web.Post("apis/PersonsManagement/Add", new { RequestId = 1, Data = person });
            PersonsStatistics.UpdatePersonsList(out _);
        }

        /// <summary>
        /// Polls up to 30 times at 100 ms intervals, about three seconds, and returns the
        /// condition's final value, so a late delivery fails the assertion instead of hanging.
        /// </summary>
        private static bool Within(Func<bool> condition)
        {
            for (int i = 0; i < 30 && !condition(); i++) Thread.Sleep(100);
            return condition();
        }

        /// <summary>
        /// Posts to the FaceManagement action named by action, with the device serial and worker
        /// number; PersonsAllRemove is called with an empty wno.
        /// </summary>
        private JObject Issue(string action, string serialNo, string wno) =>
            web.Post("apis/FaceManagement/" + action, new { RequestId = 3, SerialNo = serialNo, PersonWno = wno }).Body;

        [Fact]
        public void PersonsIssuedToAQuareLioTerminalReachItAndAreRemoved()
        {
            AddDevice("QL-930", "华安");
            AddPerson(930001, "周一");
            AddPerson(930002, "吴二");
            // The checks after this block need the terminal disposed, which is why they sit
            // outside the using.
            using (var terminal = new FaceTerminal("quarelio", "QL-930"))
            {
                // Connect must succeed first: issuing to a device that is not connected is
                // answered with Code 1, as the end of this test shows.
                Assert.True(terminal.Connect());
                Assert.Equal(0, (int)Issue("PersonsIssue", "QL-930", "W930001")["Code"]);
                Assert.Equal(0, (int)Issue("PersonsIssue", "QL-930", "W930002")["Code"]);
                // For this kind, the issue reply comes back before the terminal holds the person,
                // so the count is polled.
                Assert.True(Within(() => terminal.Persons.Count == 2));
                Assert.Equal("周一", terminal.Persons["W930001"]);
                var persons = web.Post("apis/FaceManagement/GetPersons?SerialNo=QL-930").Body;
                // The order of the GetPersons reply is not relied on; it is sorted before
                // comparing.
                Assert.Equal(new[] { "W930001", "W930002" }, persons["Data"].ToObject<string[]>().OrderBy(w => w));

                Assert.Equal(0, (int)Issue("PersonsRemove", "QL-930", "W930001")["Code"]);
                Assert.True(Within(() => !terminal.Persons.ContainsKey("W930001")));
                Assert.Equal(0, (int)Issue("PersonsAllRemove", "QL-930", "")["Code"]);
                // PersonsAllRemove clears every person the terminal holds, not only the ones
                // issued in this test.
                Assert.True(Within(() => terminal.Persons.IsEmpty));

                // An unknown worker number is answered with a message naming the missing person
                // rather than checked by Code.
                var unknownPerson = Issue("PersonsIssue", "QL-930", "W-none");
                Assert.Equal("未找到人员信息", (string)unknownPerson["Message"]);

                // the terminal gets the person's own data, and nothing the record does not hold
                AddPerson(930005, "郑五", "女", "钢筋工", "110101199001011234");
                Assert.Equal(0, (int)Issue("PersonsIssue", "QL-930", "W930005")["Code"]);
                Assert.True(Within(() => terminal.Persons.ContainsKey("W930005")));
                // Takes the one received message carrying wnum W930005 and parses it as JSON;
                // Single also fails if the person was sent twice.
                JObject sent = JObject.Parse(terminal.Received.Single(m => m.Contains("\"wnum\":\"W930005\"")));
                // Sex "女" from AddPerson is sent as gender "Female"; IdCard becomes infonum, Wno
                // jobnum and Position worktype.
                Assert.Equal(("郑五", "W930005", "110101199001011234", "钢筋工", "Female"), ((string)sent["name"], (string)sent["jobnum"], (string)sent["infonum"], (string)sent["worktype"], (string)sent["gender"]));
                Assert.All(new[] { "height", "weight", "checkperiod", "checkresult", "entrytime" }, f => Assert.Equal("", (string)sent[f]));
            }
            // the terminal gone, the device is offline
            Thread.Sleep(300);
            var offline = Issue("PersonsIssue", "QL-930", "W930002");
            Assert.Equal(1, (int)offline["Code"]);
            Assert.Equal("设备不在线", (string)offline["Message"]);
            // A serial with no device record gets the device-not-found message, whatever the
            // connection state.
            var unknown = Issue("PersonsIssue", "QL-none", "W930002");
            Assert.Equal("未找到设备信息", (string)unknown["Message"]);
        }

        /// <summary>
        /// For this kind the terminal holds the person as soon as the issue call returns, so
        /// nothing is polled.
        /// </summary>
        [Fact]
        public void PersonIssuedToARuiYingTerminalIsReadBack()
        {
            AddDevice("RY-933", "瑞英");
            AddPerson(930031, "卫六");
            using (var terminal = new FaceTerminal("ruiying", "RY-933"))
            {
                Assert.True(terminal.Connect());
                Assert.Equal(0, (int)Issue("PersonsIssue", "RY-933", "W930031")["Code"]);
                Assert.Equal("卫六", terminal.Persons["W930031"]);
                var persons = web.Post("apis/FaceManagement/GetPersons?SerialNo=RY-933").Body;
                Assert.Equal(new[] { "W930031" }, persons["Data"].ToObject<string[]>());
            }
        }

        /// <summary>
        /// Neither terminal calls Connect. Recognitions are posted over HTTP to web.Port, and the
        /// open-door decision comes back in the reply.
        /// </summary>
        [Fact]
        public void RecognitionOfAKnownPersonOpensTheDoorAndEntersThePerson()
        {
            AddDevice("QL-931", "华安");
            AddDevice("RY-931", "瑞英");
            AddPerson(930011, "冯三");
            AddPerson(930012, "陈四");
            using (var quareLio = new FaceTerminal("quarelio", "QL-931"))
            using (var ruiYing = new FaceTerminal("ruiying", "RY-931"))
            {
                var open = JObject.Parse(quareLio.PostRecognition(web.Port, 930011));
                // ctrl_mode "1" in gateway_ctrl is the door-open answer; the recognition also puts
                // the card online and adds an IN record whose Picture is a 32-character value.
                Assert.Equal("1", (string)open["gateway_ctrl"]["ctrl_mode"]);
                Assert.True(PersonsStatistics.OnlinePeople.ContainsKey(930011));
                Assert.Contains(PersonsStatistics.PersonsRecordData, r => r.CardId == 930011 && r.Direction == "IN" && r.Picture.Length == 32);

                // The other kind answers with a DoorOpenAndShowTips object instead of
                // gateway_ctrl.
                var ruiYingOpen = JObject.Parse(ruiYing.PostRecognition(web.Port, 930012));
                Assert.Equal(JTokenType.Object, ruiYingOpen["DoorOpenAndShowTips"].Type);
                Assert.True(PersonsStatistics.OnlinePeople.ContainsKey(930012));

                // a stranger is not let in
                var stranger = JObject.Parse(quareLio.PostRecognition(web.Port, 0));
                Assert.Equal(JTokenType.Null, stranger["gateway_ctrl"].Type);
                var ruiYingStranger = JObject.Parse(ruiYing.PostRecognition(web.Port, 0));
                Assert.Equal(JTokenType.Null, ruiYingStranger["DoorOpenAndShowTips"].Type);
            }
            // a terminal not in the registry does not open the door for a known person
            using (var unknown = new FaceTerminal("quarelio", "QL-none"))
                Assert.Equal(JTokenType.Null, JObject.Parse(unknown.PostRecognition(web.Port, 930011))["gateway_ctrl"].Type);
        }

        [Fact]
        public void RecognitionsFillTheFaceRecords()
        {
            AddDevice("QL-934", "华安");
            AddPerson(930041, "蒋七");
            using (var terminal = new FaceTerminal("quarelio", "QL-934"))
            {
                // One known recognition and one stranger recognition, so both parts of
                // GetFaceRecord get filled.
                terminal.PostRecognition(web.Port, 930041);
                terminal.PostRecognition(web.Port, 0);
            }
            // Msg holds a JSON string, so it is parsed a second time; FaceRecord is the last known
            // face and StrangerFaceRecord the last stranger.
            JObject faces = JObject.Parse((string)web.Post("apis/HomeData/GetFaceRecord").Body["Msg"]);
            JToken face = faces["FaceRecord"];
            Assert.Equal(("蒋七", "隧道一队", "FQL-934"), ((string)face["Name"], (string)face["Branch"], (string)face["DeviceName"]));
            // The record's Uuid is the key of the saved photo in PhotoContainer.Photos.
            Assert.True(PhotoContainer.Photos.ContainsKey((string)face["Uuid"]));
            Assert.Equal(("陌生人", 32), ((string)faces["StrangerFaceRecord"]["Name"], ((string)faces["StrangerFaceRecord"]["Uuid"]).Length));
            // GetFaceRecord5 keeps at most five entries, oldest first, so this test's known face
            // is the last one.
            var last5 = JArray.Parse((string)web.Post("apis/HomeData/GetFaceRecord5").Body["Msg"]);
            Assert.Equal((string)face["Uuid"], (string)last5.Last["Uuid"]);
            Assert.True(last5.Count <= 5);
        }

        [Fact]
        public void RuiYingTerminalIsOnlineAndGetsItsSettingsAndCards()
        {
            AddDevice("RY-932", "瑞英");
            AddPerson(930021, "褚五");
            using (var terminal = new FaceTerminal("ruiying", "RY-932"))
            {
                Assert.True(terminal.Connect());
                // The last message the terminal received after connecting carries the DeviceInfo
                // operator.
                Assert.Contains("\"operator\":\"DeviceInfo\"", terminal.Received.Last());
                // This route is a GET under api/RuiYing, not apis/, and is read through the raw
                // client; the test reads the first online entry only.
                var online = (JArray)JObject.Parse(web.Client.GetStringAsync("api/RuiYing/Online").Result)["Data"];
                Assert.NotEmpty(online);
                Assert.Equal("127.0.0.1", (string)online[0]["Ip"]);

                // These routes are posted with "" as the third argument of Post; the device
                // settings carry the Name given by AddDevice.
                var settings = web.Post("api/RuiYing/GetDeviceDefaultData", new { RequestId = 5, SerialNo = "RY-932" }, "").Body;
                Assert.Equal("FRY-932", (string)settings["Data"]["Name"]);
                Assert.Equal("未找到设备信息", (string)web.Post("api/RuiYing/GetDeviceDefaultData", new { RequestId = 5, SerialNo = "RY-none" }, "").Body["Message"]);

                // 939999 has no person record, so only the card of the person added here comes
                // back.
                var cards = (JArray)web.Post("api/RuiYing/CardSendData", new { RequestId = 6, SerialNo = "RY-932", Cards = new[] { 930021, 939999 } }, "").Body["Data"];
                Assert.Equal("褚五", (string)((JObject)cards.Single())["Name"]);
            }
        }
    }
}
