/*
 * Runs one add, query, change and delete cycle against five registries through HTTP. Cycle does
 * the shared steps, and each test supplies a payload builder and checks fields of the surviving
 * row. Names carry a random tag, so rows from other tests or runs are filtered out by suffix. The
 * payload builders vary a field by id, 0 on add and the real id on change, so the checks can tell
 * that the change was stored.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using 隧道施工人员安全管理系统_WEB_.Statistics;

namespace Web.Tests
{
    /// <summary>
    /// Positioning devices, step devices, virtual step devices, positions and safe-distance
    /// sections: add two, query, change one, delete the other, through HTTP.
    /// </summary>
    [Collection("Web")]
    public class PositioningRegistriesTests
    {
        private readonly WebFixture web;

        public PositioningRegistriesTests(WebFixture web)
        {
            this.web = web;
        }

        /// <summary>
        /// Runs the four writes and queries on one registry. data(name, id) gives the Data of a
        /// request; nameKey is the field that holds the name. Returns the rows of this run left
        /// after the change and the delete (the changed one).
        /// </summary>
        private JToken[] Cycle(string registry, Func<string, int, object> data, string nameKey = "Name", string query = "Query")
        {
            // Eight hex characters from a GUID. Rows are named "a"+tag and "b"+tag, and the change
            // renames the first to "c"+tag.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            foreach (string name in new[] { "a" + tag, "b" + tag })
            {
                var add = web.Post($"apis/{registry}/Add", new { RequestId = 7, Data = data(name, 0) });
                Assert.Equal(0, (int)add.Body["Code"]);
                // Each reply must echo the request's RequestId.
                Assert.Equal(7, (int)add.Body["RequestId"]);
            }
            JToken[] rows = Rows(registry, query, nameKey, tag);
            // Names are sorted so the order of the query's rows does not matter.
            Assert.Equal(new[] { "a" + tag, "b" + tag }, rows.Select(r => (string)r[nameKey]).OrderBy(n => n));
            int a = (int)rows.First(r => (string)r[nameKey] == "a" + tag)["Id"];
            int b = (int)rows.First(r => (string)r[nameKey] == "b" + tag)["Id"];

            // The change renames row a to c under the same id, and the delete removes b. Exactly
            // one row, c with a's id, must remain.
            Assert.Equal(0, (int)web.Post($"apis/{registry}/Change", new { RequestId = 7, Data = data("c" + tag, a) }).Body["Code"]);
            Assert.Equal(0, (int)web.Post($"apis/{registry}/Delete", new { RequestId = 7, Id = b }).Body["Code"]);
            rows = Rows(registry, query, nameKey, tag);
            Assert.Equal(new[] { "c" + tag }, rows.Select(r => (string)r[nameKey]));
            Assert.Equal(a, (int)rows[0]["Id"]);
            return rows;
        }

        private JToken[] Rows(string registry, string query, string nameKey, string tag)
        {
            var reply = web.Post($"apis/{registry}/{query}");
            Assert.Equal(0, (int)reply.Body["Code"]);
            // Keeps only the rows whose name field ends with this run's tag.
            return reply.Body["Data"].Where(r => ((string)r[nameKey]).EndsWith(tag)).ToArray();
        }

        [Fact]
        public void PointingDevicesAddQueryChangeDelete()
        {
            // Port and Entrance depend on id, so the surviving row must show the change values
            // 4002 and true, not the add values.
            JToken row = Cycle("PointingDeviceManagement", (name, id) => new
            {
                Id = id, Name = name, Ip = "127.0.0.1", Port = id == 0 ? 4001 : 4002, Area = "主洞", Location = 12.5f,
                Entrance = id != 0, RefAnchor = 3
            })[0];
            Assert.Equal(4002, (int)row["Port"]);
            Assert.Equal(12.5f, (float)row["Location"]);
            Assert.True((bool)row["Entrance"]);
            Assert.Equal("主洞", (string)row["Area"]);
        }

        [Fact]
        public void StepDevicesAddQueryChangeDelete()
        {
            // Location is 10 on add and 20 on change, which the check below tells apart.
            JToken row = Cycle("StepDeviceManagement", (name, id) => new
            {
                Id = id, Name = name, Ip = "127.0.0.1", Port = 5001, Location = id == 0 ? 10f : 20f, Version = "v1"
            })[0];
            Assert.Equal(20f, (float)row["Location"]);
            Assert.Equal("v1", (string)row["Version"]);
        }

        [Fact]
        public void VirtualStepDevicesAddQueryChangeDeleteRefreshTheStatistics()
        {
            // Area is built from the name, so after the change the listed device's Area must be
            // "区" followed by the changed name.
            JToken row = Cycle("VirtualStepDeviceManagement", (name, id) => new
            {
                Id = id, Name = name, Area = "区" + name, Location = 30f, State = "正常"
            })[0];
            Assert.Equal("正常", (string)row["State"]);
            // Each write reloads SafeDistanceStatistics: its list holds the changed device, not the deleted one.
            string tag = ((string)row["Name"]).Substring(1);
            var listed = SafeDistanceStatistics.VirtualStepDeviceDataInfoList.Where(d => d.Name.EndsWith(tag)).ToList();
            Assert.Single(listed);
            Assert.Equal("区" + row["Name"], listed[0].Area);
        }

        [Fact]
        public void PositionsAddQueryChangeDelete()
        {
            JToken row = Cycle("PositionManagement", (name, id) => new
            {
                Id = id, Name = name, SuperiorBranch = "工程部", TimeOut = id == 0 ? 8 : 10, Icon = "data:image/png;base64,AAAA"
            })[0];
            Assert.Equal(10, (int)row["TimeOut"]);
            Assert.Equal("工程部", (string)row["SuperiorBranch"]);
        }

        [Fact]
        public void SafeDistanceSectionsByBaseIdAndCurrentSafeDistance()
        {
            // A random BaseId keeps the BaseId-filtered query to this run's sections. The name
            // field is SectionName, and the query carries the BaseId parameter.
            int baseId = new Random().Next(100000, 900000);
            JToken row = Cycle("SafeDistanceSectionManagement", (name, id) => new
            {
                Id = id, BaseId = baseId, SectionName = name, SectionStartLocation = 0f, SectionEndLocation = 90f,
                SectionDistance = id == 0 ? 90f : 70f, SectionWarnDistance = 60f, SurroundingRock = "IV"
            }, "SectionName", "Query?BaseId=" + baseId)[0];
            Assert.Equal(70f, (float)row["SectionDistance"]);
            // A neighbouring BaseId with no sections must return an empty list.
            Assert.Empty(web.Post("apis/SafeDistanceSectionManagement/Query?BaseId=" + (baseId + 1)).Body["Data"]);

            var current = web.Post("apis/SafeDistanceSectionManagement/GetSafeDistance");
            Assert.Equal(0, (int)current.Body["Code"]);
            // GetSafeDistance reshapes the section. Area joins start and end as "0-90", Base comes
            // from SectionDistance (70 after the change), and Anchor1 from SectionWarnDistance
            // (60).
            JToken item = current.Body["Data"].Single(d => (int)d["Id"] == (int)row["Id"]);
            Assert.Equal((string)row["SectionName"], (string)item["Name"]);
            Assert.Equal("0-90", (string)item["Area"]);
            Assert.Equal(70f, (float)item["Base"]);
            Assert.Equal(60f, (float)item["Anchor1"]);
        }

        [Fact]
        public void ChangeOrDeleteOfUnknownIdFails()
        {
            // Id -5 is never assigned, so both Change and Delete fail with Code 1.
            Assert.Equal(1, (int)web.Post("apis/PositionManagement/Change", new { RequestId = 7, Data = new { Id = -5, Name = "x" } }).Body["Code"]);
            Assert.Equal(1, (int)web.Post("apis/StepDeviceManagement/Delete", new { RequestId = 7, Id = -5 }).Body["Code"]);
        }
    }
}
