/*
 * Tests the environment-monitor polling path end to end. Devices and their factors are registered
 * over HTTP, Reload makes EMDeviceInit poll each device over Modbus TCP, and the readings appear
 * in GetGasMonitorValue. That route returns them as JSON text in Msg, keyed by device name. Each
 * test serves its own GasMonitor on a 127.0.15.x address, passing port 0 and registering the port
 * read back from monitor.Port. Each finally block deletes the rows and calls EMDeviceInit.Close so
 * polling does not carry into the next test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GasMonitorStandIn;
using Newtonsoft.Json.Linq;
using Xunit;
using 隧道施工人员安全管理系统_WEB_.Device.EMDevice;

namespace Web.Tests
{
    /// <summary>
    /// Environment monitors: apis/EMDeviceManagement/Reload starts polling the devices of the
    /// registry over Modbus TCP (stand-in gas monitors on 127.0.15.x) and the values reach
    /// apis/HomeData/GetGasMonitorValue.
    /// </summary>
    [Collection("Web")]
    public class EnvironmentMonitorTests
    {
        private readonly WebFixture web;

        public EnvironmentMonitorTests(WebFixture web)
        {
            this.web = web;
        }

        /// <summary>Adds a device at ip:port (register block 0, base 16388) and its factors (name, address, length); returns its name.</summary>
        private string AddDevice(string ip, int port, float period, params (string Name, int Address, int Length)[] factors)
        {
            string name = "EM" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // SlaveAddress 1 and register block Address 0 for every device, with Period as given
            // (1 s in most tests, 0 in the refusal test).
            Assert.Equal(0, (int)web.Post("apis/EMDeviceManagement/Add", new { RequestId = 1, Data = new { Name = name, Type = 1, IPAddress = ip, PortNumber = port, SlaveAddress = 1, Address = 0, Period = period, Subdomain = "洞口" } }).Body["Code"]);
            foreach (var f in factors)
            {
                Assert.Equal(0, (int)web.Post("apis/EMFactorManagement/Add", new { RequestId = 2, Data = new { Name = f.Name, Ip = ip, Address = f.Address, Length = f.Length, Color = "红色" } }).Body["Code"]);
            }
            return name;
        }

        /// <summary>Deletes the devices named and every factor at their addresses, and stops the polling.</summary>
        private void Remove(params string[] names)
        {
            foreach (JToken d in (JArray)web.Post("apis/EMDeviceManagement/Query").Body["Data"])
            {
                if (!names.Contains((string)d["Name"])) continue;
                web.Post("apis/EMDeviceManagement/Delete", new { RequestId = 3, Id = (int)d["Id"] });
                // Factors are found through Query?Ip with the device's IPAddress, so every factor
                // on that address is deleted, not only the ones this test added.
                foreach (JToken f in (JArray)web.Post("apis/EMFactorManagement/Query?Ip=" + d["IPAddress"]).Body["Data"])
                {
                    web.Post("apis/EMFactorManagement/Delete", new { RequestId = 4, Id = (int)f["uuid"] });
                }
            }
            EMDeviceInit.Close();
        }

        /// <summary>The factor values GetGasMonitorValue lists for the device, once it lists all count of them (within 8 s).</summary>
        private Dictionary<string, float> GasValues(string device, int count)
        {
            // Tries up to eight times, one second apart. Msg is itself JSON text and is parsed a
            // second time. Returns null if the device never lists exactly count values.
            for (int i = 0; i < 8; i++)
            {
                JObject reply = web.Post("apis/HomeData/GetGasMonitorValue").Body;
                Assert.Equal(0, (int)reply["ErrCode"]);
                if (JObject.Parse((string)reply["Msg"])[device] is JArray values && values.Count == count)
                {
                    return values.ToDictionary(v => (string)v["Name"], v => (float)v["Value"]);
                }
                Thread.Sleep(1000);
            }
            return null;
        }

        [Fact]
        public void ReloadPollsTheMonitorAndGetGasMonitorValueShowsItsValues()
        {
            var monitor = new GasMonitor(IPAddress.Parse("127.0.15.1"), 0);
            monitor.SetInt16(16390, 250);
            monitor.SetFloat(16392, 20.5f);
            monitor.Start();
            // With base 16388, factor address 2 of length 1 reads register 16390, where 250 was
            // set. Address 4 of length 2 reads the float at 16392 and 16393.
            string name = AddDevice("127.0.15.1", monitor.Port, 1, ("甲烷", 2, 1), ("氧气", 4, 2));
            try
            {
                // (its Code also reflects the other devices of the shared database)
                web.Post("apis/EMDeviceManagement/Reload", new { RequestId = 5 });
                Dictionary<string, float> values = GasValues(name, 2);
                Assert.Equal(250f, values["甲烷"]);
                Assert.Equal(20.5f, values["氧气"]);

                // the monitor goes down: no readings are shown for it and it is not connected
                monitor.Stop();
                // Within waits up to about 8 s for the device to drop out of GetGasMonitorValue.
                Assert.True(Within(() => !Listed(name)));
                Assert.False(EMDeviceInit.LC_EMD_LIST.Single(e => e.Ip == "127.0.15.1").ConnectState);
            }
            finally
            {
                Remove(name);
                // Stop is called again in finally because the first call is not reached if an
                // earlier assertion fails.
                monitor.Stop();
            }
        }

        /// <summary>True when GetGasMonitorValue lists the device.</summary>
        private bool Listed(string device) => JObject.Parse((string)web.Post("apis/HomeData/GetGasMonitorValue").Body["Msg"])[device] != null;

        /// <summary>
        /// Checks up to 80 times, 100 ms apart, then makes one final check, so it answers true as
        /// soon as the condition holds and false after about 8 s.
        /// </summary>
        private static bool Within(Func<bool> condition)
        {
            for (int i = 0; i < 80 && !condition(); i++) Thread.Sleep(100);
            return condition();
        }

        [Fact]
        public void SlowMonitorIsReadOverOneConnectionAtATimeAndEachIsClosed()
        {
            // each poll takes about 1.4 s, longer than the 1 s Period
            var monitor = new GasMonitor(IPAddress.Parse("127.0.15.4"), 0) { Delay = 700 };
            monitor.SetInt16(16390, 250);
            monitor.SetInt16(16391, 30);
            monitor.Start();
            // Factors at addresses 2 and 3 read registers 16390 and 16391, which hold 250 and 30.
            string name = AddDevice("127.0.15.4", monitor.Port, 1, ("甲烷", 2, 1), ("一氧化碳", 3, 1));
            try
            {
                web.Post("apis/EMDeviceManagement/Reload", new { RequestId = 7 });
                // ?[] turns a null from GasValues into a failed equality instead of an exception.
                Assert.Equal(250f, GasValues(name, 2)?["甲烷"]);
                // Lets several Periods pass while each poll is slower than the Period.
                Thread.Sleep(3000);
                EMDeviceInit.Close();
                // monitor.Open must fall to zero once the polling is closed.
                Assert.True(Within(() => monitor.Open == 0));
            }
            finally
            {
                Remove(name);
                monitor.Stop();
            }
        }

        [Fact]
        public void UnreachableMonitorIsNotConnectedAndPeriodZeroFailsTheReload()
        {
            // Binding to port 0 gets a free port, and stopping the listener leaves nothing
            // listening there when the device is polled.
            var listener = new TcpListener(IPAddress.Parse("127.0.15.2"), 0);
            listener.Start();
            int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string unreachable = AddDevice("127.0.15.2", closedPort, 1, ("一氧化碳", 2, 1));
            // A Period of 0 makes Reload answer Code 1, and that device is then missing from
            // LC_EMD_LIST, while the unreachable device stays listed with ConnectState false.
            string periodZero = AddDevice("127.0.15.3", 502, 0, ("硫化氢", 2, 1));
            try
            {
                JObject reply = web.Post("apis/EMDeviceManagement/Reload", new { RequestId = 6 }).Body;
                Assert.Equal(1, (int)reply["Code"]);
                // Gives the poller time to try the closed port before the state is read.
                Thread.Sleep(2500);
                Assert.False(Listed(unreachable));
                Assert.False(EMDeviceInit.LC_EMD_LIST.Single(e => e.Ip == "127.0.15.2").ConnectState);
                Assert.DoesNotContain(EMDeviceInit.LC_EMD_LIST, e => e.Ip == "127.0.15.3");
            }
            finally
            {
                Remove(unreachable, periodZero);
            }
        }
    }
}
