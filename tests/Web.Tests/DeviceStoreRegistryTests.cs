/*
 * Exercises four device registries over HTTP, alongside the static in-memory stores keyed by row
 * id that must follow every Add, Change and Delete. Those stores are SDSBfts.AccessDevices,
 * SDSBfts.KeyAlarmDevices, BeaconAnchorStatistics.BeaconAnchorList and
 * SDSGB28181VideosState.Devices. Several numbers sent as JSON numbers come back as strings, both
 * from Query and in the stores, so the tests compare them as text. The access and key-alarm routes
 * take their fields at the top level of the body, while the beacon and GB28181 routes wrap them in
 * Data.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using 隧道施工人员安全管理系统_WEB_.DevicesStatus.Bft;
using 隧道施工人员安全管理系统_WEB_.DevicesStatus.FreeSWITCH;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;
using 隧道施工人员安全管理系统_WEB_.Statistics;

namespace Web.Tests
{
    /// <summary>
    /// Access devices, key-alarm devices, beacon anchors and GB28181 video devices: each registry
    /// through HTTP (add two, query, change one, delete one), the in-memory device store the model
    /// keeps in step, the start-up load of that store, and the refusal of an id that is not stored.
    /// </summary>
    [Collection("Web")]
    public class DeviceStoreRegistryTests
    {
        private readonly WebFixture web;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own tag and its own
        /// names.
        /// </summary>
        private readonly string tag = Guid.NewGuid().ToString("N").Substring(0, 8);

        public DeviceStoreRegistryTests(WebFixture web)
        {
            this.web = web;
        }

        /// <summary>
        /// Every reply must be HTTP 200, so a refusal shows only in Code.
        /// </summary>
        private int Code(string route, object body)
        {
            var (status, reply) = web.Post(route, body);
            Assert.Equal(System.Net.HttpStatusCode.OK, status);
            return (int)reply["Code"];
        }

        private JObject Find(string prefix, string key, string value)
        {
            // Answers null when nothing matches. More than one match throws, which is why names
            // carry the tag.
            return web.Post(prefix + "/Query").Body["Data"].Children<JObject>().SingleOrDefault(d => (string)d[key] == value);
        }

        /// <summary>Delete and Change of an id with no row answer a failure.</summary>
        private void MissingIdRefused(string prefix, int id, object change)
        {
            Assert.Equal(1, Code(prefix + "/Delete", new { RequestId = 9, Id = id }));
            Assert.Equal(1, Code(prefix + "/Change", change));
        }

        [Fact]
        public void AccessDevices()
        {
            const string p = "apis/AccessDeviceManagement";
            Assert.Equal(0, Code(p + "/Add", new { RequestId = 1, Name = "门禁A" + tag, Place = "洞口", DepartmentID = 3, DepartmentName = "一工区", LampAddress = 5, LampArea = 2, LowerLimit = 1, UpperLimit = 9 }));
            Assert.Equal(0, Code(p + "/Add", new { RequestId = 2, Name = "门禁B" + tag, DepartmentID = 4, DepartmentName = "二工区", LampAddress = 6, LampArea = 1 }));
            JObject a = Find(p, "Name", "门禁A" + tag), b = Find(p, "Name", "门禁B" + tag);
            Assert.Equal("洞口", (string)a["Place"]);
            // LampAddress was sent as the number 5 and reads back as the string "5".
            Assert.Equal("5", (string)a["LampAddress"]);
            int idA = (int)a["Id"], idB = (int)b["Id"];
            Assert.Equal("一工区", SDSBfts.AccessDevices[idA].DepartmentName);
            // A newly added device starts in the store with the Status text asserted.
            Assert.Equal("未激活", SDSBfts.AccessDevices[idA].Status);

            // The change reaches both the table and the store entry: LampAddress reads back as "7"
            // and the department name as the new one.
            Assert.Equal(0, Code(p + "/Change", new { RequestId = 3, Id = idA, Name = "门禁C" + tag, DepartmentID = 3, DepartmentName = "三工区", LampAddress = 7, LampArea = 2, Flag = "1" }));
            Assert.Equal("7", (string)Find(p, "Name", "门禁C" + tag)["LampAddress"]);
            Assert.Equal("三工区", SDSBfts.AccessDevices[idA].DepartmentName);
            Assert.Equal("7", SDSBfts.AccessDevices[idA].LampAddress);
            // a change without Flag leaves the device enabled, in the table as in memory
            Assert.Equal(0, Code(p + "/Change", new { RequestId = 3, Id = idA, Name = "门禁C" + tag, DepartmentID = 3, DepartmentName = "三工区", LampAddress = 7, LampArea = 2 }));
            Assert.Equal("1", (string)Find(p, "Name", "门禁C" + tag)["Flag"]);
            Assert.Equal("1", SDSBfts.AccessDevices[idA].Flag);

            // After Delete, neither the row nor the store entry remains, and the deleted id then
            // serves as the missing id.
            Assert.Equal(0, Code(p + "/Delete", new { RequestId = 4, Id = idB }));
            Assert.Null(Find(p, "Name", "门禁B" + tag));
            Assert.False(SDSBfts.AccessDevices.ContainsKey(idB));
            MissingIdRefused(p, idB, new { RequestId = 5, Id = idB, Name = "x" });

            // start-up load: the store is rebuilt from the table, with what only the table holds
            Assert.True(SDSBfts.Init());
            // Init rebuilds the entries from the table: the renamed device keeps its name and Flag
            // "1", and the deleted one does not come back.
            Assert.Equal("门禁C" + tag, SDSBfts.AccessDevices[idA].Name);
            Assert.Equal("1", SDSBfts.AccessDevices[idA].Flag);
            Assert.False(SDSBfts.AccessDevices.ContainsKey(idB));
        }

        [Fact]
        public void KeyAlarmDevices()
        {
            const string p = "apis/KeyAlarmDeviceManagement";
            Assert.Equal(0, Code(p + "/Add", new { RequestId = 1, Name = "报警A" + tag, Place = "二衬", DepartmentID = 1, DepartmentName = "一工区", LampAddress = 1, LampArea = 1, ResponseTime = 30, ClosureTime = 60, CloseWarning = "关闭", OpenWarning = "打开", Error = "故障" }));
            // Device B omits Place, the lamp fields and the warning texts. Its Error reads back as
            // an empty string, not null.
            Assert.Equal(0, Code(p + "/Add", new { RequestId = 2, Name = "报警B" + tag, DepartmentID = 2, ResponseTime = 10, ClosureTime = 20 }));
            JObject a = Find(p, "Name", "报警A" + tag), b = Find(p, "Name", "报警B" + tag);
            // ResponseTime 30 reads back as the string "30", and the store holds ClosureTime as
            // "60" too.
            Assert.Equal("30", (string)a["ResponseTime"]);
            Assert.Equal("打开", (string)a["OpenWarning"]);
            Assert.Equal("", (string)b["Error"]);
            int idA = (int)a["Id"], idB = (int)b["Id"];
            Assert.Equal("60", SDSBfts.KeyAlarmDevices[idA].ClosureTime);

            // The change omits Flag, CloseWarning and Error, yet Flag still reads "1" in both the
            // table and the store.
            Assert.Equal(0, Code(p + "/Change", new { RequestId = 3, Id = idA, Name = "报警A" + tag, DepartmentID = 1, DepartmentName = "一工区", ResponseTime = 45, ClosureTime = 60, OpenWarning = "已打开" }));
            Assert.Equal("已打开", (string)Find(p, "Name", "报警A" + tag)["OpenWarning"]);
            Assert.Equal("45", SDSBfts.KeyAlarmDevices[idA].ResponseTime);
            Assert.Equal("1", (string)Find(p, "Name", "报警A" + tag)["Flag"]);
            Assert.Equal("1", SDSBfts.KeyAlarmDevices[idA].Flag);

            Assert.Equal(0, Code(p + "/Delete", new { RequestId = 4, Id = idB }));
            Assert.Null(Find(p, "Name", "报警B" + tag));
            Assert.False(SDSBfts.KeyAlarmDevices.ContainsKey(idB));
            // The Change body here carries only an id, with no other fields.
            MissingIdRefused(p, idB, new { RequestId = 5, Id = idB });
        }

        [Fact]
        public void BeaconAnchors()
        {
            const string p = "apis/BeaconAnchorDeviceManagement";
            // Beacon Interval keeps its number type on Query, unlike the string fields of the two
            // registries above.
            Assert.Equal(0, Code(p + "/Add", new { RequestId = 1, Data = new { Name = "信标A" + tag, Address = "A1", Server = "127.0.0.1", Interval = 500, Port = 6000, Place = "K1+200", DepartmentID = 1, DepartmentName = "一工区" } }));
            Assert.Equal(0, Code(p + "/Add", new { RequestId = 2, Data = new { Name = "信标B" + tag, Address = "B1", Server = "127.0.0.1", Interval = 800, Port = 6001 } }));
            JObject a = Find(p, "Name", "信标A" + tag), b = Find(p, "Name", "信标B" + tag);
            Assert.Equal(500, (int)a["Interval"]);
            Assert.Equal("K1+200", (string)a["Place"]);
            int idA = (int)a["Id"], idB = (int)b["Id"];
            Assert.Equal("A1", BeaconAnchorStatistics.BeaconAnchorList[idA].Address);

            // Change takes PointingDeviceData
            Assert.Equal(0, Code(p + "/Change", new { RequestId = 3, Data = new { Id = idA, Name = "信标A" + tag, Address = "A2", Server = "127.0.0.1", Interval = 1000, Port = 6000, Description = "换位", DepartmentName = "一工区" } }));
            JObject changed = Find(p, "Name", "信标A" + tag);
            Assert.Equal("A2", (string)changed["Address"]);
            Assert.Equal("换位", (string)changed["Description"]);
            // Both the Address and the Interval change reach the table and BeaconAnchorList.
            Assert.Equal(1000, BeaconAnchorStatistics.BeaconAnchorList[idA].Interval);

            Assert.Equal(0, Code(p + "/Delete", new { RequestId = 4, Id = idB }));
            Assert.Null(Find(p, "Name", "信标B" + tag));
            Assert.False(BeaconAnchorStatistics.BeaconAnchorList.ContainsKey(idB));
            // The change for the missing id is wrapped in Data, as this registry's Change expects.
            MissingIdRefused(p, idB, new { RequestId = 5, Data = new { Id = idB, Address = "x" } });

            // After the reload from the table, the anchor has Flag "1", which no request sent, and
            // the department name from the change.
            Assert.True(SDBeaconAnchorDevice.Init());
            Assert.Equal("1", BeaconAnchorStatistics.BeaconAnchorList[idA].Flag);
            Assert.Equal("一工区", BeaconAnchorStatistics.BeaconAnchorList[idA].DepartmentName);
        }

        [Fact]
        public void GB28181VideoDevices()
        {
            const string p = "apis/GB28181VideoDeviceManagement";
            Assert.Equal(0, Code(p + "/Add", new { RequestId = 1, Data = new { DevUsername = "camA" + tag, DevPassword = "pw", LocalDomainID = "3402000000", ForeignDomainID = "3402000001", ForeignIP = "127.0.0.1", Port = 5060, OutputURI = "rtsp://127.0.0.1/a", DepartmentID = 1, DepartmentName = "一工区" } }));
            Assert.Equal(0, Code(p + "/Add", new { RequestId = 2, Data = new { DevUsername = "camB" + tag, ForeignIP = "127.0.0.1", Port = 5061 } }));
            JObject a = Find(p, "DevUsername", "camA" + tag), b = Find(p, "DevUsername", "camB" + tag);
            Assert.Equal(5060, (int)a["Port"]);
            // Flag was never sent, yet it reads "1".
            Assert.Equal("1", (string)a["Flag"]);
            int idA = (int)a["Id"], idB = (int)b["Id"];
            Assert.Equal("未激活", SDSGB28181VideosState.Devices[idA].Status);

            // The change omits LocalDomainID, ForeignDomainID and ForeignIP, and LocalDomainID
            // still reads the value from Add, so fields left out of Change stay as they were.
            Assert.Equal(0, Code(p + "/Change", new { RequestId = 3, Data = new { Id = idA, DevUsername = "camA" + tag, DevPassword = "pw2", Port = 5070, OutputURI = "rtsp://127.0.0.1/a2", DepartmentID = 2, DepartmentName = "二工区" } }));
            JObject changed = Find(p, "DevUsername", "camA" + tag);
            Assert.Equal(5070, (int)changed["Port"]);
            Assert.Equal("3402000000", (string)changed["LocalDomainID"]);
            // The new password reaches the store, while Status keeps the value it had at Add.
            Assert.Equal("pw2", SDSGB28181VideosState.Devices[idA].DevPassword);
            Assert.Equal("未激活", SDSGB28181VideosState.Devices[idA].Status);

            Assert.Equal(0, Code(p + "/Delete", new { RequestId = 4, Id = idB }));
            Assert.Null(Find(p, "DevUsername", "camB" + tag));
            Assert.False(SDSGB28181VideosState.Devices.ContainsKey(idB));
            MissingIdRefused(p, idB, new { RequestId = 5, Data = new { Id = idB } });

            // The reload takes the department from the table, giving the name set by Change.
            Assert.True(SDSGB28181VideosState.Init());
            Assert.Equal("二工区", SDSGB28181VideosState.Devices[idA].DepartmentName);
        }
    }
}
