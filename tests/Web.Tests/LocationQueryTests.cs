using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace Web.Tests
{
    /// <summary>
    /// LocationQuery: a distance in an area to map coordinates, through the subdomain's place on
    /// the map and the spline query table that the map configuration names.
    /// </summary>
    [Collection("Web")]
    public class LocationQueryTests
    {
        private readonly WebFixture web;

        public LocationQueryTests(WebFixture web)
        {
            this.web = web;
        }

        private JObject Post(string route, object body = null) => web.Post("apis/MapAreaManagement/" + route, body).Body;

        [Fact]
        public void DistancesGiveMapPointsAndSplineOffsetsFromEveryBlockOfTheTable()
        {
            string run = Guid.NewGuid().ToString("N").Substring(0, 6);
            string area = "样条洞" + run;
            // three blocks of two lines; line i holds the offset "i,2i"
            string table = Path.Combine(Path.GetTempPath(), $"spline-{run}.csv");
            File.WriteAllLines(table, Enumerable.Range(0, 6).Select(i => $"{i},{2 * i}"));
            try
            {
                Assert.Equal(0, (int)Post("Add", new { track = new[] { new { Area = area, Distance = new[] { 0f, 7500f } } }, QueryTable = table, SplineProportion = 2 })["Code"]);
                // mileage 2500-7500 drawn 1000 wide from (10, 20); the code adds 2500 to pick the subdomain
                Assert.Equal(0, (int)Post("AddSubdomain", new { RequestId = 1, Data = new { Name = "段" + run, SuperiorArea = area, Start = 2500f, End = 7500f, width = 1000f, mapPoint = new[] { new { X = 10f, Y = 20f } } } })["Code"]);

                // 1000.25 m into the subdomain is 300.05 on the map: 300 along, the hundredths 5 across
                Assert.True(LocationQuery.ConvertDistance(area, 3500.25f, out float x, out float y, out string subdomain));
                Assert.Equal("段" + run, subdomain);
                Assert.Equal((310f, 25f), (x, y));

                // an odd metre looks up line 3 + 2 of the table (the last block); the first call loads it
                LocationQuery.ConvertDistance(area, 3.5f, out float x0, out float y0, out _);
                LocationQuery.ConvertDistance(area, 3.5f, out float x1, out float y1, out _);
                Assert.Equal((5 * 60f, -10 * 60f), (x1 - x0, y1 - y0));
            }
            finally
            {
                JToken created = ((JArray)Post("QueryArea")["Data"]).FirstOrDefault(a => (string)a["Name"] == area);
                if (created != null) Post("RemoveArea", new { RequestId = 2, Id = (int)created["Id"] });
                File.Delete(table);
            }
        }
    }
}
