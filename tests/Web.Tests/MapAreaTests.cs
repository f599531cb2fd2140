/*
 * Exercises the MapAreaManagement routes and the in-memory state they update. Storing a map
 * configuration creates or updates an area for each track and sets the map picture. Area and
 * subdomain writes refresh AreaSubdomainStatistics and LocationQuery. Unknown ids or names are
 * answered with Code 1. Post, Area and Subdomains wrap the routes and pick results by name,
 * because ids are assigned by the database. Two tests store the same area name, so storing again
 * must update the area rather than add a second one.
 */
using System;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Xunit;
using 隧道施工人员安全管理系统_WEB_.Statistics;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace Web.Tests
{
    /// <summary>
    /// Map configuration, areas and subdomains, map picture, 3D map configuration, LocationQuery.
    /// </summary>
    [Collection("Web")]
    public class MapAreaTests
    {
        private readonly WebFixture web;
        // a 1x1 PNG
        private const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==";

        public MapAreaTests(WebFixture web)
        {
            this.web = web;
        }

        /// <summary>
        /// With no body, the route alone, including any query string, is posted.
        /// </summary>
        private JObject Post(string route, object body = null) => web.Post("apis/MapAreaManagement/" + route, body).Body;

        /// <summary>
        /// Returns null when no area has the name, which the removal check relies on.
        /// </summary>
        private JObject Area(string name) =>
            (JObject)((JArray)Post("QueryArea")["Data"]).FirstOrDefault(a => (string)a["Name"] == name);

        /// <summary>
        /// Area names are not ASCII, so they are escaped into the query string.
        /// </summary>
        private JArray Subdomains(string area) => (JArray)Post("QuerySubdomain?SuperiorArea=" + Uri.EscapeDataString(area))["Data"];

        /// <summary>
        /// The track distances are 0, half the length and the length, so 1300 gives [0, 650, 1300];
        /// the picture is sent as a PNG data URL.
        /// </summary>
        private void StoreMap(string area, float length)
        {
            var config = new { track = new[] { new { Area = area, Distance = new[] { 0, length / 2, length } } },
                               map_img = new[] { new { base64_str = "data:image/png;base64," + Png } } };
            Assert.Equal(0, (int)Post("Add", config)["Code"]);
        }

        [Fact]
        public void MapConfigurationMakesAreasOfItsTracks()
        {
            StoreMap("主洞", 1200.5f);
            // The area's Length is the last track distance, here 1200.5.
            Assert.Equal(1200.5f, (float)Area("主洞")["Length"]);
            StoreMap("主洞", 1300);
            // Storing under the same name again leaves one area named "主洞", with its Length
            // updated to 1300.
            Assert.Single((JArray)Post("QueryArea")["Data"], a => (string)a["Name"] == "主洞");
            Assert.Equal(1300f, (float)Area("主洞")["Length"]);
            Assert.Equal(new[] { 0f, 650f, 1300f }, LocationQuery.QueryAreaDistance("主洞"));

            // A body that is not JSON is sent with the admin token added by hand; the route
            // answers Code 1 instead of failing the request.
            var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, "apis/MapAreaManagement/Add")
            { Content = new System.Net.Http.StringContent("{not json") };
            request.Headers.TryAddWithoutValidation("Authorization", web.AdminToken);
            Assert.Contains("\"Code\":1", web.Client.SendAsync(request).Result.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void MapPictureIsServedWithoutLogin()
        {
            StoreMap("主洞", 1300);
            // No Authorization header is sent. The stored data URL is served back as image/png
            // bytes equal to the decoded Png.
            var response = web.Client.GetAsync("apis/HomeData/GetMapBase64").Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("image/png", response.Content.Headers.ContentType.MediaType);
            Assert.Equal(Convert.FromBase64String(Png), response.Content.ReadAsByteArrayAsync().Result);
        }

        [Fact]
        public void AreasAndSubdomainsAreKeptAndFollowRenames()
        {
            Assert.Equal(0, (int)Post("AddArea", new { RequestId = 1, Data = new { Name = "A洞", Length = 800f, Location = 2 } })["Code"]);
            // A second AddArea with an existing name is refused with Code 1.
            Assert.Equal(1, (int)Post("AddArea", new { RequestId = 1, Data = new { Name = "A洞" } })["Code"]);
            int areaId = (int)Area("A洞")["Id"];

            var point = new { X = 10f, Y = 20f, z_index = 1 };
            Assert.Equal(0, (int)Post("AddSubdomain", new { RequestId = 2, Data = new { Name = "A1", SuperiorArea = "A洞", Start = 0f, End = 5000f, MaxPersons = 30, width = 1000f, mapPoint = new[] { point } } })["Code"]);
            JObject sub = (JObject)Subdomains("A洞").Single();
            Assert.Equal(30, (int)sub["MaxPersons"]);
            Assert.Equal(20f, (float)sub["mapPoint"][0]["Y"]);
            int subId = (int)sub["Id"];
            // AddSubdomain also fills AreaSubdomainStatistics.SubdomainDataInfo, keyed by the
            // subdomain's id.
            Assert.Equal("A1", AreaSubdomainStatistics.SubdomainDataInfo[subId].subdomain);

            Assert.Equal(0, (int)Post("ChangeSubdomain", new { RequestId = 3, Data = new { Id = subId, Name = "A1'", SuperiorArea = "A洞", Start = 0f, End = 5000f, width = 1000f, mapPoint = new[] { point } } })["Code"]);
            // Renaming the area moves its subdomains with it, so they are then listed under "B洞".
            Assert.Equal(0, (int)Post("ChangeArea", new { RequestId = 4, Data = new { Id = areaId, Name = "B洞", Length = 900f } })["Code"]);
            Assert.Equal("A1'", (string)Subdomains("B洞").Single()["Name"]);

            // LocationQuery was refreshed by the writes: mileage 1000 lies in A1' (the code adds 2500 to pick it).
            Assert.True(LocationQuery.ConvertDistance("B洞", 1000, out float x, out float y, out string subdomain));
            Assert.Equal("A1'", subdomain);
            Assert.Equal((310f, 20f), (x, y)); // point X + 1000/5000 of the 1000 wide subdomain + 100

            // Removing the area also drops its subdomains from the statistics.
            Assert.Equal(0, (int)Post("RemoveArea", new { RequestId = 5, Id = areaId })["Code"]);
            Assert.Null(Area("B洞"));
            Assert.False(AreaSubdomainStatistics.SubdomainDataInfo.ContainsKey(subId));
        }

        [Fact]
        public void UnknownAreasAndSubdomainsAreRefused()
        {
            // Id -1 matches no record, and "无此区域" names no area; each is refused with Code 1.
            Assert.Equal(1, (int)Post("ChangeArea", new { RequestId = 1, Data = new { Id = -1, Name = "X" } })["Code"]);
            Assert.Equal(1, (int)Post("RemoveArea", new { RequestId = 1, Id = -1 })["Code"]);
            Assert.Equal(1, (int)Post("AddSubdomain", new { RequestId = 1, Data = new { Name = "S", SuperiorArea = "无此区域" } })["Code"]);
            Assert.Equal(1, (int)Post("RemoveSubdomain", new { RequestId = 1, Id = -1 })["Code"]);

            // An area with no subdomains; QuerySubdomain answers it with Code 1 and an empty Data
            // array, and the area is removed again without checking the reply.
            Assert.Equal(0, (int)Post("AddArea", new { RequestId = 1, Data = new { Name = "空洞" } })["Code"]);
            Assert.Equal(1, (int)Post("ChangeSubdomain", new { RequestId = 1, Data = new { Id = -1, Name = "S", SuperiorArea = "空洞" } })["Code"]);
            JObject reply = Post("QuerySubdomain?SuperiorArea=" + Uri.EscapeDataString("空洞"));
            Assert.Equal(1, (int)reply["Code"]);
            Assert.Empty((JArray)reply["Data"]);
            Post("RemoveArea", new { RequestId = 1, Id = (int)Area("空洞")["Id"] });
        }

        [Theory]
        [InlineData("PointingDeviceManagement", "QueryPointBase")]
        [InlineData("VirtualStepDeviceManagement", "QueryVirtualStepDevice")]
        [InlineData("EMDeviceManagement", "QueryGasBase")]
        [InlineData("FaceManagement", "QueryFaceBase")]
        [InlineData("StepDeviceManagement", "QueryStepBase")]
        public void HomeMapLayersListTheirRegistries(string registry, string layer)
        {
            // A random name keeps repeated runs and the five cases from matching each other's
            // records.
            string name = "map" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.Equal(0, (int)web.Post($"apis/{registry}/Add", new { RequestId = 1, Data = new { Name = name, SerialNo = name } }).Body["Code"]);
            // The HomeData layers answer with ErrCode and a JSON string in Msg instead of Code and
            // Data.
            JObject reply = web.Post("apis/HomeData/" + layer).Body;
            Assert.Equal(0, (int)reply["ErrCode"]);
            Assert.Contains(JArray.Parse((string)reply["Msg"]), d => (string)d["Name"] == name);
        }

        [Fact]
        public void Map3DConfigurationsAreAddedQueriedAndDeleted()
        {
            Assert.Equal(0, (int)web.Post("apis/Map3DConfiganagement/Add", new { RequestId = 1, Data = new { Config = "{\"camera\":[1,2,3]}" } }).Body["Code"]);
            var item = ((JArray)web.Post("apis/Map3DConfiganagement/Query").Body["Data"]).Single(c => (string)c["Config"] == "{\"camera\":[1,2,3]}");
            Assert.Equal(0, (int)web.Post("apis/Map3DConfiganagement/Delete", new { RequestId = 2, Id = (int)item["Id"] }).Body["Code"]);
            // Deleting the same id a second time finds nothing and gets Code 1.
            Assert.Equal(1, (int)web.Post("apis/Map3DConfiganagement/Delete", new { RequestId = 3, Id = (int)item["Id"] }).Body["Code"]);
        }
    }
}
