/*
 * Runs one add, query, change and delete cycle against six registry routes, each answering Code 0
 * on success, then checks what each registry kept of the changed item. Each cycle prefixes its
 * names with eight random hex characters, so Query results are filtered down to this cycle's rows
 * whatever other runs left behind. The white list test also reads CarStatistics.LPRWhiteList in
 * process, which has to follow the registry's changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using 隧道施工人员安全管理系统_WEB_.Statistics;

namespace Web.Tests
{
    /// <summary>
    /// Registries of environment monitors, factors, face devices, plate cameras, the plate white
    /// list and video devices: each job adds two items, queries, changes one and deletes one.
    /// </summary>
    [Collection("Web")]
    public class DeviceRegistryTests
    {
        private readonly WebFixture web;

        public DeviceRegistryTests(WebFixture web)
        {
            this.web = web;
        }

        /// <summary>
        /// Posts the body and fails the test unless Code is 0, using the route and the whole reply
        /// as the failure message. It returns the reply for further reads.
        /// </summary>
        private JObject Ok(string route, object body = null)
        {
            JObject reply = web.Post(route, body).Body;
            Assert.True((int)reply["Code"] == 0, route + ": " + reply);
            return reply;
        }

        /// <summary>Items of route's Query whose Name starts with tag.</summary>
        private List<JToken> Listed(string route, string tag)
        {
            // Query is posted with no body, and the route may carry a query string such as ?Ip=.
            return ((JArray)Ok(route)["Data"]).Where(e => ((string)e["Name"]).StartsWith(tag)).ToList();
        }

        /// <summary>
        /// Adds items named tag+"a" and tag+"b", changes a into tag+"c" (unless change is false),
        /// deletes b, and returns what Query lists under the tag afterwards.
        /// </summary>
        private List<JToken> AddQueryChangeDelete(string prefix, Func<string, JObject> item, string idKey = "Id", bool change = true)
        {
            // A Guid in "N" format is 32 hex digits, and the first eight form the tag.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            Ok(prefix + "/Add", new { RequestId = 1, Data = item(tag + "a") });
            Ok(prefix + "/Add", new { RequestId = 2, Data = item(tag + "b") });
            List<JToken> listed = Listed(prefix + "/Query", tag);
            // Names are sorted before the comparison, so the order Query lists them in does not
            // matter.
            Assert.Equal(new[] { tag + "a", tag + "b" }, listed.Select(e => (string)e["Name"]).OrderBy(e => e));
            if (change)
            {
                JObject changed = item(tag + "c");
                // The change body is a fresh item, with the id key (Id or uuid) copied from item
                // a, so Change targets that row.
                changed[idKey] = listed.First(e => (string)e["Name"] == tag + "a")[idKey];
                Ok(prefix + "/Change", new { RequestId = 3, Data = changed });
            }
            // Delete always receives the key as an int in Id, even where the registry's key is
            // uuid.
            Ok(prefix + "/Delete", new { RequestId = 4, Id = (int)listed.First(e => (string)e["Name"] == tag + "b")[idKey] });
            listed = Listed(prefix + "/Query", tag);
            // Exactly one tagged item must remain: c after a change, or a when Change is skipped.
            Assert.Equal(change ? tag + "c" : tag + "a", (string)Assert.Single(listed)["Name"]);
            return listed;
        }

        [Fact]
        public void EnvironmentMonitors()
        {
            var left = AddQueryChangeDelete("apis/EMDeviceManagement", n => JObject.FromObject(new { Name = n, Type = 1, IPAddress = "127.0.0.1", PortNumber = 5020, SlaveAddress = 3, Address = n.EndsWith("c") ? 1 : 0, Period = 5, Subdomain = "洞口" }));
            // Only the c item is built with Address 1, so reading 1 shows that Change stored the
            // new value.
            Assert.Equal(1, (int)left[0]["Address"]);
            Assert.Equal(3, (int)left[0]["SlaveAddress"]);
        }

        [Fact]
        public void EnvironmentFactorsAreQueriedByDeviceIp()
        {
            // a, b and c sit on devices 127.0.0.1, .2 and .3; a is changed into c.
            var left = AddQueryChangeDelete("apis/EMFactorManagement", n => JObject.FromObject(new { Name = n, Ip = "127.0.0." + (n.Last() - 'a' + 1), Address = 2, Length = n.EndsWith("c") ? (int?)null : 2, Color = "红色" }), idKey: "uuid");
            // The Ip ends in the letter's place after a: for c, 'c' - 'a' + 1 = 3 gives 127.0.0.3.
            // The c item was sent with a null Length, which reads back null rather than the
            // earlier 2.
            Assert.Null((int?)left[0]["Length"]);
            string tag = ((string)left[0]["Name"]).Substring(0, 8);
            Assert.Single(Listed("apis/EMFactorManagement/Query?Ip=127.0.0.3", tag));
            Assert.Empty(Listed("apis/EMFactorManagement/Query?Ip=127.0.0.1", tag));
        }

        [Fact]
        public void FaceDevicesRefuseADuplicateSerialNumber()
        {
            var left = AddQueryChangeDelete("apis/FaceManagement", n => JObject.FromObject(new { Name = n, SerialNo = "SN" + n, Ip = "127.0.0.1", Port = 8080, Type = "华安", RepeatEntrance = true }));
            Assert.Equal("SN" + left[0]["Name"], (string)left[0]["SerialNo"]);
            Assert.True((bool)left[0]["RepeatEntrance"]);
            // A second Add that reuses the remaining serial number is refused with Code 1 and the
            // message asserted.
            JObject again = web.Post("apis/FaceManagement/Add", new { RequestId = 5, Data = new { Name = "again", SerialNo = (string)left[0]["SerialNo"] } }).Body;
            Assert.Equal(1, (int)again["Code"]);
            Assert.Equal("设备序列号已存在!", (string)again["Message"]);
        }

        [Fact]
        public void PlateCamerasAndReload()
        {
            var left = AddQueryChangeDelete("apis/LPRDeviceManagement", n => JObject.FromObject(new { Name = n, Ip = "127.0.0.1", Port = 80, Area = "洞口", Location = 12.5, Direction = n.EndsWith("c") ? "出" : "入" }));
            Assert.Equal("出", (string)left[0]["Direction"]);
            // Reload answers Code 0 with the success message asserted.
            Assert.Equal("重载成功", (string)Ok("apis/LPRDeviceManagement/Reload", new { RequestId = 6 })["Message"]);
        }

        [Fact]
        public void PlateWhiteListKeepsCarStatisticsCurrentAndRefusesADuplicatePlate()
        {
            var left = AddQueryChangeDelete("apis/LPRWhiteManagement", n => JObject.FromObject(new { Name = n, PlateNumber = "渝" + n }));
            string tag = ((string)left[0]["Name"]).Substring(0, 8);
            // The in-memory white list is keyed by plate number. Of this tag it holds only the c
            // plate, since a's plate was changed away and b was deleted.
            Assert.Equal(new[] { "渝" + tag + "c" }, CarStatistics.LPRWhiteList.Keys.Where(e => e.Contains(tag)));
            JObject again = web.Post("apis/LPRWhiteManagement/Add", new { RequestId = 5, Data = new { Name = "again", PlateNumber = "渝" + tag + "c" } }).Body;
            Assert.Equal(1, (int)again["Code"]);
            Assert.Equal("车牌已存在!", (string)again["Message"]);
        }

        [Fact]
        public void VideoDevices()
        {
            // Change is skipped for video devices, as it is in the missing-id test below.
            var left = AddQueryChangeDelete("apis/VideoDeviceManagement", n => JObject.FromObject(new { Name = n, Ip = "127.0.0.1", Port = 554, RtspUrl = "rtsp://127.0.0.1:554/" + n }), change: false);
            Assert.Equal("rtsp://127.0.0.1:554/" + left[0]["Name"], (string)left[0]["RtspUrl"]);
        }

        [Fact]
        public void ChangeOrDeleteOfAMissingIdFails()
        {
            // Id -1 matches no row, so Delete must answer Code 1 on all six registries.
            foreach (string prefix in new[] { "apis/EMDeviceManagement", "apis/EMFactorManagement", "apis/FaceManagement", "apis/LPRDeviceManagement", "apis/LPRWhiteManagement", "apis/VideoDeviceManagement" })
            {
                Assert.Equal(1, (int)web.Post(prefix + "/Delete", new { RequestId = 7, Id = -1 }).Body["Code"]);
                if (prefix != "apis/VideoDeviceManagement")
                {
                    // Both Id and uuid are set to -1 so that either key names a missing row. Video
                    // devices are left out.
                    Assert.Equal(1, (int)web.Post(prefix + "/Change", new { RequestId = 8, Data = new { Id = -1, uuid = -1 } }).Body["Code"]);
                }
            }
        }
    }
}
