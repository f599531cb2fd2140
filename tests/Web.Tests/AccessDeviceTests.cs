using System;
using System.Linq;
using System.Net;
using System.Threading;
using AccessControllerStandIn;
using MySql.Data.MySqlClient;
using Xunit;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Device.AccessDevice;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;
using 隧道施工人员安全管理系统_WEB_.Statistics;

namespace Web.Tests
{
    /// <summary>
    /// Access controllers: reload connects the card controllers of table accessdevice, card issue puts
    /// the persons' cards into each, removal empties them (stand-in on 127.0.14.x).
    /// </summary>
    [Collection("Web")]
    public class AccessDeviceTests
    {
        private readonly WebFixture web;

        public AccessDeviceTests(WebFixture web)
        {
            this.web = web;
        }

        private static bool Within(Func<bool> condition)
        {
            // Polls up to 30 times, 100 ms apart, so about 3 s, then checks once more and returns
            // that result.
            for (int i = 0; i < 30 && !condition(); i++) Thread.Sleep(100);
            return condition();
        }

        private static void AddDevice(int id, string serialNo, string consoleIp, int consolePort)
        {
            SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, "INSERT INTO `accessdevice` (`Id`, `SerialNo`, `ConsoleIp`, `ConsolePort`) VALUES (@Id, @SerialNo, @ConsoleIp, @ConsolePort);",
                new MySqlParameter("@Id", id), new MySqlParameter("@SerialNo", serialNo), new MySqlParameter("@ConsoleIp", consoleIp), new MySqlParameter("@ConsolePort", consolePort));
        }

        [Fact]
        public void ReloadConnectsTheInfraredDoor()
        {
            var door = new IrDoor(IPAddress.Parse("127.0.14.21"), 0) { Log = s => { } };
            door.Start();
            SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, "INSERT INTO `accessdevice` (`Id`, `Ip`, `Port`) VALUES (914003, @Ip, @Port);", new MySqlParameter("@Ip", door.Address), new MySqlParameter("@Port", door.Port));
            try
            {
                Assert.Equal(0, (int)web.Post("apis/AccessDeviceManagement/Reload", new { RequestId = 1, Id = 914003 }).Body["Code"]);
                // One connection to the door, one entry in IrAccessList and none in AoPoSdkList
                // show that a row with only Ip and Port loads as an infrared door.
                Assert.True(Within(() => door.Connections == 1 && AccessDeviceInit.IrAccessList.Count == 1));
                Assert.Empty(AccessDeviceInit.AoPoSdkList);

                // closed, the door is not connected again
                AccessDeviceInit.Close();
                // After Close, 1.5 s passes with the count still at 1, so no reconnect reached the
                // door.
                Thread.Sleep(1500);
                Assert.Equal(1, door.Connections);
            }
            finally
            {
                SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, "DELETE FROM `accessdevice` WHERE `Id` = 914003;");
                AccessDeviceInit.Close();
                door.Stop();
            }
        }

        [Fact]
        public void ReloadCardIssueAndRemovalReachTheControllers()
        {
            var controller = new AccessController(IPAddress.Parse("127.0.14.11"), 0) { Log = s => { } };
            controller.Start();
            AddDevice(914001, "AP-1", controller.Address, controller.Port);
            // AP-2 points at port 9, where nothing listens, so any call for it fails.
            AddDevice(914002, "AP-2", "127.0.14.12", 9);  // nothing listens there
            PersonsStatistics.PersonsList[914101] = new PersonsInfo { Id = 914101, Name = "门禁甲", CardId = 7001 };
            try
            {
                Assert.Equal(0, (int)web.Post("apis/AccessDeviceManagement/Reload", new { RequestId = 1, Id = 914001 }).Body["Code"]);
                Assert.True(Within(() => controller.Connections == 1));

                var issue = web.Post("apis/AccessDeviceManagement/CardIssue").Body;
                // CardIssue reports Code 1 with a message naming AP-2, yet AP-1 received a card
                // for every person in PersonsList, including 7001.
                Assert.Equal(1, (int)issue["Code"]);
                Assert.Contains("AP-2", (string)issue["Message"]);
                Assert.Equal(PersonsStatistics.PersonsList.Count, controller.Cards.Count);
                Assert.Contains(7001, controller.Cards.Values);

                // A serial number with no loaded controller fails at once, and err names it.
                Assert.False(AccessDeviceInit.AddCard("AP-9", 1, "x", 1, out string err));
                Assert.Contains("AP-9", err);

                var removal = web.Post("apis/AccessDeviceManagement/RemoveAllCard").Body;
                // RemoveAllCard also answers Code 1, and the reachable controller ends with no
                // cards.
                Assert.Equal(1, (int)removal["Code"]);
                Assert.Empty(controller.Cards);
            }
            finally
            {
                // Takes the person this test added back out of the shared PersonsList.
                PersonsStatistics.PersonsList.TryRemove(914101, out _);
                SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, "DELETE FROM `accessdevice` WHERE `Id` IN (914001, 914002);");
                AccessDeviceInit.Close();
                controller.Stop();
            }
        }
    }
}
