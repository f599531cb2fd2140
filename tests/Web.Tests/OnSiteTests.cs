/*
 * Covers persons and cars on site: entering and exiting through the HomeData manual routes or
 * PersonsStatistics directly, the online lists and counts that follow, and the access records that
 * SysInit.HistorySync writes to MySQL. Persons are inserted straight into the Personnel table with
 * a random card and loaded with UpdatePersonsList. Names and branches carry a per-test run suffix
 * so that rows from earlier runs in the same database do not match. The static state in
 * PersonsStatistics, CarStatistics and AccessStatistics is shared by every test of the "Web"
 * collection.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;
using 隧道施工人员安全管理系统_WEB_;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;
using 隧道施工人员安全管理系统_WEB_.Statistics;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace Web.Tests
{
    /// <summary>
    /// Persons and cars on site: manual entrance and exit, online lists, counts, the
    /// access records that SysInit.HistorySync writes, and the start-up load.
    /// </summary>
    [Collection("Web")]
    public class OnSiteTests
    {
        private readonly WebFixture web;
        private static readonly Random random = new Random();

        public OnSiteTests(WebFixture web)
        {
            this.web = web;
        }

        /// <summary>A person of the Personnel table, loaded into the persons list as at start-up.</summary>
        private static int AddPerson(string name, string branch)
        {
            // Next excludes its upper bound, so cards range from 100000 to 999998.
            int card = random.Next(100000, 999999);
            SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, "INSERT INTO `Personnel`(`Name`, `CardId`, `Branch`, `Position`) VALUES (@Name, @CardId, @Branch, '工人');",
                new MySqlParameter("@Name", name), new MySqlParameter("@CardId", card), new MySqlParameter("@Branch", branch));
            PersonsStatistics.UpdatePersonsList(out _);
            return card;
        }

        /// <summary>HomeData action with query-string arguments; returns the ApiErrorClass reply.</summary>
        private JObject Home(string action)
        {
            return web.Post("apis/HomeData/" + action).Body;
        }

        private static string[] Directions(int card)
        {
            // Access records store the card inside the WorkerALLInfo JSON, so they are matched
            // with JSON_EXTRACT. They are ordered by SnapTime and then Id, so passes with the same
            // time keep their insertion order.
            DataTableOf("SELECT `Direction` FROM `PersonsAccessRecord` WHERE JSON_EXTRACT(`WorkerALLInfo`, '$.CardId') = @CardId ORDER BY `SnapTime`, `Id`;", card, out var rows);
            return rows;
        }

        /// <summary>
        /// Returns the first column of each row as a string, in query order.
        /// </summary>
        private static void DataTableOf(string sql, int card, out string[] rows)
        {
            SQLHelper.ExecuteDataTable(SystemConfig.Instance().DBCon, sql, out var table, new MySqlParameter("@CardId", card));
            rows = table.Rows.Cast<System.Data.DataRow>().Select(r => r[0].ToString()).ToArray();
        }

        [Fact]
        public void PersonsEnterAndExitChangeOnlineListCountsAndRecords()
        {
            string run = Guid.NewGuid().ToString("N").Substring(0, 6);
            int a = AddPerson("甲" + run, "班" + run);
            int b = AddPerson("乙" + run, "班" + run);

            // Both persons enter area A1 and are accepted with ErrCode 0.
            Assert.Equal(0, (int)Home($"ManualEntrancePerson?CardId={a}&Area=A1&DeviceName=门1&Distance=10")["ErrCode"]);
            Assert.Equal(0, (int)Home($"ManualEntrancePerson?CardId={b}&Area=A1&DeviceName=门1&Distance=12")["ErrCode"]);
            // unknown card, and a re-entry inside PersonsEnterIntervalTime (60 s), are refused
            Assert.Equal("人员不存在", (string)Home("ManualEntrancePerson?CardId=1&Area=A1&DeviceName=门1&Distance=10")["Msg"]);
            Assert.Equal("未到最短再入时间", (string)Home($"ManualEntrancePerson?CardId={a}&Area=A1&DeviceName=门1&Distance=30")["Msg"]);
            // b leaves through another door, so b's records should read IN then OUT.
            Assert.Equal(0, (int)Home($"ManualExport?CardId={b}&Area=A1&DeviceName=门2&Distance=20")["ErrCode"]);

            // The exited person stays in the online list with Entrance false.
            var online = JArray.Parse((string)Home("QueryOnlinePersons")["Msg"]);
            Assert.True((bool)online.Single(p => (int)p["CardId"] == a)["Entrance"]);
            Assert.False((bool)online.Single(p => (int)p["CardId"] == b)["Entrance"]);
            Assert.Equal("甲" + run, (string)online.Single(p => (int)p["CardId"] == a)["Name"]);

            var counts = web.Post("apis/HomeData/QueryOnlinePersonsCarCount").Body;
            // OnlinePersonsCount counts only entries with Entrance true, while AllPersonsCount is
            // the size of the whole persons list.
            Assert.Equal(online.Count(p => (bool)p["Entrance"]), (int)counts["OnlinePersonsCount"]);
            Assert.Equal(PersonsStatistics.PersonsList.Count, (int)counts["AllPersonsCount"]);
            var states = web.Post("apis/PersonsManagement/GetPersonsCarCount", new { RequestId = 2 }).Body;
            // AllCount counts every online entry, exited ones included.
            Assert.Equal(online.Count, (int)states["Data"]["AllCount"]);

            // the history save writes one access record per accepted pass
            new SysInit().HistorySync();
            // a has a single IN record, since the second entry was refused.
            Assert.Equal(new[] { "IN" }, Directions(a));
            Assert.Equal(new[] { "IN", "OUT" }, Directions(b));

            // the last records, and attendance: an entrance paired with the exit after it
            var recent = JArray.Parse((string)Home("QueryPersonsThe15Record")["Msg"]);
            Assert.Equal(new[] { "IN", "OUT" }, recent.Where(r => (int)r["CardId"] == b).Select(r => (string)r["Direction"]));
            // Attendance pairs an entrance with the exit after it. b gets one pair; a has no exit
            // and gets none.
            var attendance = JArray.Parse((string)Home($"QueryPersonsAttendanceRecord?Branch={Uri.EscapeDataString("班" + run)}")["Msg"]);
            Assert.Single(attendance.Single(p => (string)p["Name"] == "乙" + run)["Data"]);
            Assert.Empty(attendance.Single(p => (string)p["Name"] == "甲" + run)["Data"]);
        }

        [Fact]
        public void OnlyWhiteListedCarsEnterAndManualExitTakesThemOff()
        {
            // A random plate, so that the whitelist Add does not meet a plate from an earlier run.
            string plate = "渝A" + random.Next(10000, 99999);
            Assert.Equal(0, (int)web.Post("apis/LPRWhiteManagement/Add", new { RequestId = 1, Data = new { PlateNumber = plate, Name = "运渣车" } }).Body["Code"]);

            Assert.Equal(0, (int)Home($"ManualEntrancCar?PlateNumber={Uri.EscapeDataString(plate)}&Area=A1&DeviceName=车道1&Distance=0")["ErrCode"]);
            // X0000 is not on the whitelist, so the entrance is refused with a message.
            Assert.Equal("车辆不在白名单", (string)Home("ManualEntrancCar?PlateNumber=X0000&Area=A1&DeviceName=车道1&Distance=0")["Msg"]);
            var cars = JArray.Parse((string)Home("QueryOnlineCars")["Msg"]);
            Assert.Equal("运渣车", (string)cars.Single(c => (string)c["PlateNumber"] == plate)["Name"]);

            // The car exit needs only the plate, and the car is then no longer online.
            Assert.Equal(0, (int)Home($"CarManualExport?PlateNumber={Uri.EscapeDataString(plate)}")["ErrCode"]);
            Assert.False(CarStatistics.CheckCarOnline(plate));
            var recent = JArray.Parse((string)Home("QueryCarsThe5Record")["Msg"]);
            // The recent car records give the direction in Output.
            Assert.Equal(new[] { "IN", "OUT" }, recent.Where(c => (string)c["PlateNumber"] == plate).Select(c => (string)c["Output"]));

            new SysInit().HistorySync();
            // The car records store the plate inside the CarAccessRecordBasic JSON, and the
            // direction is in CarOutput.
            SQLHelper.ExecuteDataTable(SystemConfig.Instance().DBCon, "SELECT `CarOutput` FROM `CarsAccessRecord` WHERE JSON_EXTRACT(`CarAccessRecordBasic`, '$.PlateNumber') = @Plate ORDER BY `SnapTime`, `Id`;",
                out var table, new MySqlParameter("@Plate", plate));
            Assert.Equal(new[] { "IN", "OUT" }, table.Rows.Cast<System.Data.DataRow>().Select(r => r[0].ToString()));
        }

        [Fact]
        public void AreaCountsGiveOnlinePersonsPerSubdomainOfTheArea()
        {
            string run = Guid.NewGuid().ToString("N").Substring(0, 6);
            // The subdomain spans 0 to 100 with MaxPersons 7, and 7 is read back per subdomain
            // below.
            Assert.Equal(0, (int)web.Post("apis/MapAreaManagement/AddArea", new { RequestId = 1, Data = new { Name = "洞" + run } }).Body["Code"]);
            Assert.Equal(0, (int)web.Post("apis/MapAreaManagement/AddSubdomain", new { RequestId = 2, Data = new { Name = "段" + run, SuperiorArea = "洞" + run, Start = 0f, End = 100f, MaxPersons = 7 } }).Body["Code"]);
            // the person's subdomain given through the registry
            int a = random.Next(100000, 999999);
            // The subdomain is set on the person record, and the entrance in the area is counted
            // under it.
            Assert.Equal(0, (int)web.Post("apis/PersonsManagement/Add", new { RequestId = 3, Data = new { Name = "丁" + run, CardId = a, Branch = "班" + run, Subdomain = "段" + run } }).Body["Code"]);
            Assert.Equal(0, (int)Home($"ManualEntrancePerson?CardId={a}&Area={Uri.EscapeDataString("洞" + run)}&DeviceName=门1&Distance=3")["ErrCode"]);

            var counts = web.Post("apis/HomeData/QueryAreaPersonsCarsCount").Body;
            // SubdomainList, PersonsCountList and MaxPersons are parallel arrays, so one index
            // from the names list reads the count and the limit.
            int i = counts["SubdomainList"].Select(e => (string)e).ToList().IndexOf("段" + run);
            Assert.Equal(1, (int)counts["PersonsCountList"][i]);
            Assert.Equal(7, (int)counts["MaxPersons"][i]);
            var subdomainCounts = web.Post("apis/HomeData/QuerySubdomainPersonsCarsCount").Body;
            Assert.Equal(1, (int)subdomainCounts["PersonsCountList"][subdomainCounts["SubdomainList"].Select(e => (string)e).ToList().IndexOf("段" + run)]);
        }

        [Fact]
        public void StartUpLoadsOnlinePersonsAndDayCountsSavedBefore()
        {
            string run = Guid.NewGuid().ToString("N").Substring(0, 6);
            int a = AddPerson("丙" + run, "班" + run);
            int b = AddPerson("己" + run, "班" + run);
            PersonsStatistics.PersonEntranceManual(a, "A2", "门3", 5);
            // Day entry count 3 is set by hand to check that it survives the save and reload.
            PersonsStatistics.PersonEnterCountData[a] = new 隧道施工人员安全管理系统_WEB_.Data.PersonEnterCountInfo { CardId = a, Count = 3, Time = DateTime.Now };
            // b online, but silent for more than three heartbeat cycles
            PersonsStatistics.PersonEntranceManual(b, "A2", "门3", 6);
            // With HeartbeatCycle 10 and ConnectTime one minute back, the card is past the
            // three-cycle limit named above when the state is saved.
            PersonsStatistics.OnlinePeople[b].OnlineState = 1;
            PersonsStatistics.OnlinePeople[b].HeartbeatCycle = 10;
            PersonsStatistics.OnlinePeople[b].ConnectTime = DateTime.Now.AddMinutes(-1);
            // Saves the online people and the day counts before memory is cleared.
            new SysInit().HistorySync();

            // Clearing both dictionaries means that everything Init finds was loaded from the
            // saved data.
            PersonsStatistics.OnlinePeople.Clear();
            PersonsStatistics.PersonEnterCountData.Clear();
            Assert.True(PersonsStatistics.Init(out _));
            Assert.True(PersonsStatistics.OnlinePeople[a].Entrance);
            Assert.Equal("A2", PersonsStatistics.OnlinePeople[a].Area);
            Assert.Equal(3, PersonsStatistics.PersonEnterCountData[a].Count);
            // the silent card comes back in low power, with a record of it
            Assert.Equal(3, PersonsStatistics.OnlinePeople[b].OnlineState);
            Assert.Contains(PersonsStatistics.PersonsRecordData, r => r.CardId == b);
        }

        [Fact]
        public void PersonReenteringAfterExitIsRecordedAgain()
        {
            string run = Guid.NewGuid().ToString("N").Substring(0, 6);
            int a = AddPerson("戊" + run, "班" + run);
            // Enter, exit and enter again; HistorySync then writes the three passes in that order.
            PersonsStatistics.PersonEntranceManual(a, "A1", "门1", 10);
            PersonsStatistics.PersonExport(a, 20, "A1", "门2", "", true, false);
            PersonsStatistics.PersonEntranceManual(a, "A1", "门1", 30);
            new SysInit().HistorySync();
            Assert.Equal(new[] { "IN", "OUT", "IN" }, Directions(a));
        }

        [Fact]
        public void AccessInterlockRefusesTheSameCardWithinItsTime()
        {
            int card = random.Next(100000, 999999);
            // The first check finds no interlock and returns false; a second check within 60
            // seconds returns true.
            Assert.False(AccessStatistics.CheckAccessInterlock(card, 60));
            Assert.True(AccessStatistics.CheckAccessInterlock(card, 60));
            // past the interlock time the card passes again
            AccessStatistics.AccessInterlockData[card].Time = DateTime.Now.AddSeconds(-61);
            Assert.False(AccessStatistics.CheckAccessInterlock(card, 60));
        }

        [Fact]
        public void PlateCaptureFailsWhenTheFrameCannotBeCopied()
        {
            // IntPtr.Zero gives no frame to copy, so Save returns false with the file-save error
            // message.
            Assert.False(PlateNumberCapture.Save(IntPtr.Zero, "渝A12345", out _, out string errMessage));
            Assert.StartsWith("保存文件出错", errMessage);
        }
    }
}
