using System;
using System.Linq;
using System.Net;
using System.Threading;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;
using 隧道施工人员安全管理系统_WEB_.Device.VideoMonitorDevice;
using 隧道施工人员安全管理系统_WEB_.Device.VideoMonitorDevice.SIPSorcery;
using 隧道施工人员安全管理系统_WEB_.DevicesStatus.FreeSWITCH;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;

namespace Web.Tests
{
    /// <summary>
    /// The media server stand-in on the settings' address and port, and the program's GB28181 SIP
    /// server (as Form1 starts it), once for the video tests; both stay up until the test process
    /// ends, since the channels pulled keep polling the media server.
    /// </summary>
    public class VideoServers
    {
        public readonly ZLMediaKitStandIn.MediaServer Media;

        public VideoServers()
        {
            Media = new ZLMediaKitStandIn.MediaServer(VideoDeviceInit.PublicParameters.Port, VideoDeviceInit.PublicParameters.secret);
            Media.Start();
            ZlmediaKitGb28181.StartSipServer();
        }

    }

    [Collection("Web")]
    public class VideoTests : IClassFixture<VideoServers>
    {
        private readonly WebFixture web;
        private readonly VideoServers servers;

        public VideoTests(WebFixture web, VideoServers servers)
        {
            this.web = web;
            this.servers = servers;
        }

        private static bool Eventually(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++) Thread.Sleep(100);
            return condition();
        }

        /// <summary>Adds a video device through the registry and returns its Id.</summary>
        private int AddVideoDevice(int cameraPort)
        {
            string name = Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.Equal(0, (int)web.Post("apis/VideoDeviceManagement/Add", new { RequestId = 1, Data = new { Name = name, Ip = "127.0.0.1", Port = cameraPort } }).Body["Code"]);
            return (int)((JArray)web.Post("apis/VideoDeviceManagement/Query").Body["Data"]).First(e => (string)e["Name"] == name)["Id"];
        }

        [Fact]
        public void RtspCameraPlayAddressPullsItsStream()
        {
            int id = AddVideoDevice(8554);
            JObject reply = web.Post($"apis/VideoDeviceManagement/GetVideoUrl?Id={id}").Body;
            Assert.Equal(0, (int)reply["Code"]);
            Assert.Equal($"127.0.0.1:{VideoDeviceInit.PublicParameters.Port}/live/{id}.live.flv", (string)reply["Data"]);
            // the media server was asked to pull the camera's RTSP stream under live/<Id>
            Assert.True(Eventually(() => servers.Media.Streams.ContainsKey($"live/{id}")));
            Assert.StartsWith("rtsp://admin:admin12345@127.0.0.1:8554", servers.Media.Streams[$"live/{id}"].originUrl);

            // a channel already pulled answers the same address without a second proxy
            int proxies = servers.Media.Calls.Count(c => c.Contains("addStreamProxy") && c.Contains($"stream={id}&"));
            Assert.Equal(reply["Data"], web.Post($"apis/VideoDeviceManagement/GetVideoUrl?Id={id}").Body["Data"]);
            Assert.Equal(proxies, servers.Media.Calls.Count(c => c.Contains("addStreamProxy") && c.Contains($"stream={id}&")));
        }

        [Fact]
        public void RtspCameraCloseDeletesItsStreamProxy()
        {
            int id = AddVideoDevice(8556);
            Assert.Equal(0, (int)web.Post($"apis/VideoDeviceManagement/GetVideoUrl?Id={id}").Body["Code"]);
            Assert.True(Eventually(() => servers.Media.Streams.ContainsKey($"live/{id}")));
            new RtspVideo(VideoDeviceInit.VideoDeviceDataInfo.First(e => e.Id == id)).Close();
            Assert.True(Eventually(() => !servers.Media.Streams.ContainsKey($"live/{id}")));
        }

        [Fact]
        public void RtspPlayAddressIsRefusedForAnUnknownIdOrAnUnreachableMediaServer()
        {
            JObject reply = web.Post("apis/VideoDeviceManagement/GetVideoUrl?Id=-5").Body;
            Assert.Equal(1, (int)reply["Code"]);
            Assert.Equal("设备不存在!", (string)reply["Message"]);

            int id = AddVideoDevice(8555);
            int port = VideoDeviceInit.PublicParameters.Port;
            VideoDeviceInit.PublicParameters.Port = 1;   // nothing listens there
            try
            {
                reply = web.Post($"apis/VideoDeviceManagement/GetVideoUrl?Id={id}").Body;
            }
            finally
            {
                VideoDeviceInit.PublicParameters.Port = port;
            }
            Assert.Equal(1, (int)reply["Code"]);
            Assert.Equal("流媒体服务器连接失败!", (string)reply["Message"]);
            Assert.Null((string)reply["Data"]);
        }

        /// <summary>Adds a SIP account (t_db_security) with this password and returns its user name.</summary>
        private static string AddSipAccount(string password)
        {
            string user = "340200000013" + new Random().Next(10000000, 99999999);
            using (var con = new MySqlConnection(SystemConfig.Instance().DBCon))
            {
                con.Open();
                new MySqlCommand($"INSERT INTO t_db_security (sipUserName, sipPassword) VALUES ('{user}', '{password}')", con).ExecuteNonQuery();
            }
            return user;
        }

        [Fact]
        public void Gb28181CameraPlayAddressAndTheStreamHookInvitesIt()
        {
            string user = AddSipAccount("12345678");
            // not registered yet: no address, and the hook has nobody to invite
            JObject reply = web.Post($"apis/GB28181VideoDeviceManagement/GetVideoUrl?SipUserName={user}").Body;
            Assert.Equal(1, (int)reply["Code"]);
            Assert.Equal("设备未注册!", (string)reply["Message"]);
            JObject hook = web.Post("Zlmediakit/hook/on_stream_not_found", new { mediaServerId = "m", app = "rtp", stream = user, schema = "rtmp", vhost = "__defaultVhost__" }, "").Body;
            Assert.Equal(-1, (int)hook["code"]);

            var sip = new 隧道施工人员安全管理系统_WEB_.Device.VideoMonitorDevice.GB28181.ConfigItems();
            using (var camera = new Gb28181CameraStandIn.Camera(new IPEndPoint(IPAddress.Parse(sip.SIPServerIP), sip.SipAgentPort), user, "12345678"))
            {
                // the REGISTER without credentials is challenged; the digest of the account's password registers
                camera.Register();
                Assert.True(camera.Registered.Wait(5000));
                Assert.Contains(camera.Received, l => l.StartsWith("SIP/2.0 401"));

                // a keepalive MESSAGE is answered once
                camera.Keepalive();
                Assert.True(Eventually(() => camera.MessageAnswers > 0));
                Thread.Sleep(300);
                Assert.Equal(1, camera.MessageAnswers);

                reply = web.Post($"apis/GB28181VideoDeviceManagement/GetVideoUrl?SipUserName={user}").Body;
                Assert.Equal(0, (int)reply["Code"]);
                Assert.Equal($"127.0.0.1:{VideoDeviceInit.PublicParameters.Port}/rtp/{user}.live.flv", (string)reply["Data"]);

                // the media server finds no stream rtp/<user> and calls the hook: the camera is invited
                // to push to the port the media server opened, and the stream appears there
                hook = web.Post("Zlmediakit/hook/on_stream_not_found", new { mediaServerId = "m", app = "rtp", stream = user, schema = "rtmp", vhost = "__defaultVhost__" }, "").Body;
                Assert.Equal(0, (int)hook["code"]);
                Assert.Equal("success", (string)hook["msg"]);
                Assert.True(camera.Streamed.Wait(5000));
                Assert.Contains("a=rtpmap:96 PS/90000", camera.InviteBody);
                Assert.True(Eventually(() => servers.Media.Streams.ContainsKey("rtp/" + user)));
                // the ACK to the camera's 200 is in the INVITE's dialog
                Assert.True(camera.Acknowledged.Wait(5000));

                // leaving (Expires 0, challenged like registering) ends the stream with a BYE in that
                // dialog and unbinds the camera
                camera.Register(0);
                Assert.True(camera.HungUp.Wait(5000));
                Assert.Equal("设备未注册!", (string)web.Post($"apis/GB28181VideoDeviceManagement/GetVideoUrl?SipUserName={user}").Body["Message"]);
            }
        }

        [Fact]
        public void Gb28181CameraWithAWrongPasswordIsRefused()
        {
            string user = AddSipAccount("12345678");
            var sip = new 隧道施工人员安全管理系统_WEB_.Device.VideoMonitorDevice.GB28181.ConfigItems();
            using (var camera = new Gb28181CameraStandIn.Camera(new IPEndPoint(IPAddress.Parse(sip.SIPServerIP), sip.SipAgentPort), user, "87654321"))
            {
                // challenged, then refused: the digest of another password binds nothing
                camera.Register();
                Assert.True(Eventually(() => camera.Received.Count(l => l.StartsWith("SIP/2.0 401")) == 2));
                Assert.False(camera.Registered.IsSet);
                Assert.Equal("设备未注册!", (string)web.Post($"apis/GB28181VideoDeviceManagement/GetVideoUrl?SipUserName={user}").Body["Message"]);
            }
        }

        [Fact]
        public void Gb28181DeviceChangeKeepsTheStoredDomainAddressAndFlagInMemory()
        {
            const string p = "apis/GB28181VideoDeviceManagement";
            string name = "cam" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.Equal(0, (int)web.Post(p + "/Add", new { RequestId = 1, Data = new { DevUsername = name, LocalDomainID = "3402000000", ForeignDomainID = "3402000001", ForeignIP = "127.0.0.1", Port = 5060 } }).Body["Code"]);
            int id = (int)((JArray)web.Post(p + "/Query").Body["Data"]).First(e => (string)e["DevUsername"] == name)["Id"];

            Assert.Equal(0, (int)web.Post(p + "/Change", new { RequestId = 2, Data = new { Id = id, DevUsername = name, LocalDomainID = "4400000000", ForeignDomainID = "4400000001", ForeignIP = "127.0.0.2", Port = 5070, Flag = "0" } }).Body["Code"]);
            JToken stored = ((JArray)web.Post(p + "/Query").Body["Data"]).First(e => (int)e["Id"] == id);
            var held = SDSGB28181VideosState.Devices[id];
            Assert.Equal(5070, held.Port);
            Assert.Equal((string)stored["LocalDomainID"], held.LocalDomainID);
            Assert.Equal((string)stored["ForeignDomainID"], held.ForeignDomainID);
            Assert.Equal((string)stored["ForeignIP"], held.ForeignIP);
            Assert.Equal((string)stored["Flag"], held.Flag);
        }
    }
}
