using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using PositioningStandIn;
using Xunit;
using 隧道施工人员安全管理系统_WEB_.PointingDevice;

namespace Web.Tests
{
    /// <summary>
    /// Positioning and step devices: the reload actions connect the device's client to a stand-in
    /// (127.0.15.x), and the console's notices reach a UWB device through its frames.
    /// </summary>
    [Collection("Web")]
    public class PositioningDeviceTests
    {
        private readonly WebFixture web;

        public PositioningDeviceTests(WebFixture web)
        {
            this.web = web;
        }

        private static PositioningDevice StandIn(string ip)
        {
            var device = new PositioningDevice(IPAddress.Parse(ip), 0) { Log = s => { } };
            device.Start();
            return device;
        }

        /// <summary>Adds a device to registry at the stand-in's address; returns its id.</summary>
        private int Add(string registry, PositioningDevice device, string version)
        {
            // A random name lets the Query result be matched to this Add, since Add's reply is not
            // used for the new id.
            string name = "P" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var data = new { Name = name, Ip = device.Address, Port = device.Port, Version = version };
            Assert.Equal(0, (int)web.Post($"apis/{registry}/Add", new { RequestId = 1, Data = data }).Body["Code"]);
            // Query lists every device in the registry; this one is picked out by its unique name
            // to get its Id.
            return (int)((JArray)web.Post($"apis/{registry}/Query").Body["Data"]).First(d => (string)d["Name"] == name)["Id"];
        }

        /// <summary>
        /// Returns only the reply Code: 0 on success, 1 for an unknown id.
        /// </summary>
        private int Reload(string registry, int id) => (int)web.Post($"apis/{registry}/Reload", new { RequestId = 2, Id = id }).Body["Code"];

        private static bool Within(Func<bool> condition)
        {
            // Polls up to 30 times at 100 ms, about 3 s. The condition is then evaluated once
            // more, so the return value reflects a final check.
            for (int i = 0; i < 30 && !condition(); i++) Thread.Sleep(100);
            return condition();
        }

        [Fact]
        public void ReloadConnectsTheDeviceAsItsRecordSays()
        {
            PositioningDevice uwb = StandIn("127.0.15.11"), nrf = StandIn("127.0.15.12"), step = StandIn("127.0.15.13");
            int uwbId = Add("PointingDeviceManagement", uwb, "UWB"), nrfId = Add("PointingDeviceManagement", nrf, "NRF24"), stepId = Add("StepDeviceManagement", step, "v1");
            try
            {
                Assert.Equal(0, Reload("PointingDeviceManagement", uwbId));
                Assert.Equal(0, Reload("PointingDeviceManagement", nrfId));
                Assert.Equal(0, Reload("StepDeviceManagement", stepId));
                Assert.True(Within(() => uwb.Connections == 1 && nrf.Connections == 1 && step.Connections == 1));
                Assert.Contains(PointingDeviceInit.LC_UWB_LIST, u => u.Id == uwbId);
                Assert.Contains(PointingDeviceInit.LC_NRF24_LIST, n => n.Id == nrfId);

                // a second reload closes the client and connects anew
                Assert.Equal(0, Reload("PointingDeviceManagement", uwbId));
                Assert.True(Within(() => uwb.Connections == 2));
                // Single shows that the reload replaced the UWB list entry instead of adding a
                // second one.
                Assert.Single(PointingDeviceInit.LC_UWB_LIST, u => u.Id == uwbId);

                // Id -1 is never assigned, so Reload answers 1.
                Assert.Equal(1, Reload("StepDeviceManagement", -1));
            }
            finally
            {
                web.Post("apis/PointingDeviceManagement/Delete", new { RequestId = 3, Id = uwbId });
                web.Post("apis/PointingDeviceManagement/Delete", new { RequestId = 3, Id = nrfId });
                web.Post("apis/StepDeviceManagement/Delete", new { RequestId = 3, Id = stepId });
                PointingDeviceInit.Close();
                uwb.Stop(); nrf.Stop(); step.Stop();
            }
        }

        [Fact]
        public void DevicesDownAtReloadAreConnectedOnceTheyComeUp()
        {
            PositioningDevice step = Down("127.0.15.15"), uwb = Down("127.0.15.16");
            int stepId = Add("StepDeviceManagement", step, "v1"), uwbId = Add("PointingDeviceManagement", uwb, "UWB");
            try
            {
                Assert.Equal(0, Reload("StepDeviceManagement", stepId));
                Assert.Equal(0, Reload("PointingDeviceManagement", uwbId));
                step.Start();
                uwb.Start();
                // the step device's heartbeat checks every second, the UWB device's every ten
                for (int i = 0; i < 130 && !(step.Connections == 1 && uwb.Connections == 1); i++) Thread.Sleep(100);
                // 130 polls of 100 ms give about 13 s, enough for the UWB device's ten-second
                // check. The tuple makes a failure show both counts.
                Assert.Equal((1, 1), (step.Connections, uwb.Connections));
            }
            finally
            {
                web.Post("apis/StepDeviceManagement/Delete", new { RequestId = 3, Id = stepId });
                web.Post("apis/PointingDeviceManagement/Delete", new { RequestId = 3, Id = uwbId });
                PointingDeviceInit.Close();
                step.Stop(); uwb.Stop();
            }
        }

        /// <summary>A stand-in at a free port of ip, not yet listening.</summary>
        private static PositioningDevice Down(string ip)
        {
            // Binding to port 0 and stopping at once yields a port number with no listener on it,
            // so the device stays unreachable until Start.
            var probe = new TcpListener(IPAddress.Parse(ip), 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return new PositioningDevice(IPAddress.Parse(ip), port) { Log = s => { } };
        }

        [Fact]
        public void NoticeReachesTheDeviceAndGetOnNoticeReportsIt()
        {
            PositioningDevice uwb = StandIn("127.0.15.14");
            int id = Add("PointingDeviceManagement", uwb, "UWB");
            try
            {
                Assert.Equal(0, Reload("PointingDeviceManagement", id));
                Assert.Equal(0, (int)web.Post("apis/ConsoleManagement/SetNotice", new { RequestId = 4, SelectDevice = new[] { id, 999999 }, SelectType = 2, SelectMode = 1, SelectTime = 60 }).Body["Code"]);
                Assert.True(Within(() => uwb.NoticeOn));
                Assert.Equal(2, uwb.NoticeType);
                Assert.Equal(1, uwb.NoticeMode);
                // the device's answer reaches the client a moment after the stand-in takes the notice
                JToken onNotice = null;
                // The assignment inside the lambda keeps the last reply, so the lists checked
                // after polling come from the same reply that ended the wait.
                Assert.True(Within(() => (onNotice = web.Post("apis/ConsoleManagement/GetOnNotice", new { RequestId = 5 }).Body["Data"])["SuccessDeviceList"].Any()));
                Assert.Equal(new[] { id }, onNotice["SuccessDeviceList"].ToObject<int[]>());
                Assert.Equal(new[] { 999999 }, onNotice["ErrorDeviceList"].ToObject<int[]>());

                Assert.Equal(0, (int)web.Post("apis/ConsoleManagement/ClearNotice", new { RequestId = 6, IdList = new[] { id, 999999 } }).Body["Code"]);
                Assert.True(Within(() => !uwb.NoticeOn));
            }
            finally
            {
                web.Post("apis/PointingDeviceManagement/Delete", new { RequestId = 7, Id = id });
                PointingDeviceInit.Close();
                uwb.Stop();
            }
        }
    }
}
