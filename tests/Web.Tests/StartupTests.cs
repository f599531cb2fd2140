using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using 隧道施工人员安全管理系统_WEB_;
using 隧道施工人员安全管理系统_WEB_.Config;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;
using 隧道施工人员安全管理系统_WEB_.Statistics;

namespace Web.Tests
{
    /// <summary>
    /// Start-up work: the history-save timer's handler, the running-instance check, service mode.
    /// </summary>
    [Collection("Web")]
    public class StartupTests
    {
        /// <summary>
        /// The fixture is taken only so the "Web" collection sets up the server and database first.
        /// </summary>
        public StartupTests(WebFixture web)
        {
        }

        /// <summary>
        /// Rows are counted per gate, and each test uses a fresh gate name, so records left by
        /// other tests never change the count.
        /// </summary>
        private static long Records(string gate) =>
            (long)SQLHelper.ExecuteScalar(SystemConfig.Instance().DBCon, "SELECT COUNT(*) FROM `personsaccessrecords` WHERE `GateNo` = @GateNo;", new MySqlParameter("@GateNo", gate));

        private static void SaveDay(int days)
        {
            Assert.True(new ConfigSettingModel().GetConfigSetting(out WebConfig config, out _));
            config.DataSave.SaveDay = days;
            Assert.True(new ConfigSettingModel().ConfigSettingUpdata(JsonConvert.SerializeObject(config), "admin", out _));
        }

        /// <summary>
        /// The private timer handler is invoked by reflection with a null sender and null
        /// arguments, so it must not read either.
        /// </summary>
        private static void HistoryTick() =>
            typeof(SysInit).GetMethod("HistoryDataSaveCall", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new SysInit(), new object[] { null, null });

        [Fact]
        public void HistorySaveTickDeletesAccessRecordsOlderThanSaveDay()
        {
            string gate = "门" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // One record is far older than 30 days and one is two days old: SaveDay 30 should take
            // the count from 2 to 1.
            foreach (string time in new[] { "2000-01-01 08:00:00", DateTime.Now.AddDays(-2).ToString("yyyy-MM-dd HH:mm:ss") })
            {
                SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, "INSERT INTO `personsaccessrecords`(`WorkerALLInfo`, `SnapTime`, `GateNo`, `Direction`) VALUES ('{}', @SnapTime, @GateNo, 'IN');",
                    new MySqlParameter("@SnapTime", time), new MySqlParameter("@GateNo", gate));
            }
            try
            {
                // SaveDay 0 keeps every record
                SaveDay(0);
                HistoryTick();
                Assert.Equal(2, Records(gate));

                SaveDay(30);
                HistoryTick();
                Assert.Equal(1, Records(gate));
            }
            finally
            {
                // SaveDay goes back to 0 so later tests in the collection keep their records.
                SaveDay(0);
            }
        }

        private static void AutoExit(bool on)
        {
            Assert.True(new ConfigSettingModel().GetConfigSetting(out WebConfig config, out _));
            config.PersonsTimeOut.AutoExit = on;
            Assert.True(new ConfigSettingModel().ConfigSettingUpdata(JsonConvert.SerializeObject(config), "admin", out _));
        }

        [Fact]
        public void TimeOutTickExitsPersonsPastTheirClassTimeWhenAutoExitIsOn()
        {
            // in since two hours, class over an hour ago, the card at rest at its drift distance:
            // the stay-time warning exit writes nothing for an unmoved card
            const int card = 917001;
            // The card goes into PersonsList as well as OnlinePeople; both are shared static
            // dictionaries and are cleared in the finally block.
            PersonsStatistics.PersonsList[card] = new PersonsInfo { Id = card, Name = "超时甲", CardId = card };
            var op = new OnlinePeopleInfo { CardId = card, Name = "超时甲", Area = "超时区" + Guid.NewGuid().ToString("N").Substring(0, 6), DeviceName = "基站", Entrance = true, PositionEntrance = true,
                Position = 50, DriftDistance = 50, OnlineCycle = 5, ConnectTime = DateTime.Now.AddHours(-2), StaffClassType = 1, LastClassTime = DateTime.Now.AddHours(-1) };
            PersonsStatistics.OnlinePeople[card] = op;
            MethodInfo tick = typeof(SysInit).GetMethod("PersonsTimeOutCall", BindingFlags.NonPublic | BindingFlags.Instance);
            try
            {
                // With AutoExit off the tick only flags the timeout and leaves Entrance set; with
                // it on, the same tick clears Entrance.
                AutoExit(false);
                tick.Invoke(new SysInit(), new object[] { null, null });
                Assert.True(op.IsTimeOut);
                Assert.True(op.Entrance);

                AutoExit(true);
                tick.Invoke(new SysInit(), new object[] { null, null });
                Assert.False(op.Entrance);
            }
            finally
            {
                // The test ends with AutoExit on and the card removed from both dictionaries so
                // that other tests do not see it.
                AutoExit(true);
                PersonsStatistics.OnlinePeople.TryRemove(card, out _);
                PersonsStatistics.PersonsList.TryRemove(card, out _);
            }
        }

        private static void DbSyncer(bool on, string ip)
        {
            Assert.True(new ConfigSettingModel().GetConfigSetting(out WebConfig config, out _));
            config.DbSyncer = new DbSyncer { Switch = on, Ip = ip };
            Assert.True(new ConfigSettingModel().ConfigSettingUpdata(JsonConvert.SerializeObject(config), "admin", out _));
        }

        [Fact]
        public void LedTickCopiesOnlinePersonsCarsAndFactorValuesToTheSyncDatabase()
        {
            PersonsStatistics.OnlinePeople[931001] = new OnlinePeopleInfo { CardId = 931001, Name = "LED-A" };
            CarStatistics.OnlineCar["LED-1"] = new OnlineCarInfo { PlateNumber = "LED-1" };
            EMStatistics.EMFactorDataValues["LED-EM"] = new List<EMFactorDataValue> { new EMFactorDataValue { Name = "CO", Value = 3 } };
            try
            {
                // With the switch off, the sync refuses before any connection and returns exactly
                // this error text.
                DbSyncer(false, "127.0.0.2");
                Assert.False(new DataSynchronism().OnlinePersonsSync(out string err));
                Assert.Equal("数据库同步未启用", err);

                // The second database is started before the switch is turned on, so the tick has a
                // target to write to.
                using (var second = new PersonsTests.SecondMariaDb("127.0.0.2"))
                {
                    DbSyncer(true, "127.0.0.2");
                    typeof(SysInit).GetMethod("LedDataSaveCall", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new SysInit(), new object[] { null, null });
                    Assert.Contains("LED-A", second.Scalar("SELECT Info FROM onlinepersons WHERE CardId = 931001"));
                    Assert.Contains("LED-1", second.Scalar("SELECT Info FROM onlinecars"));
                    Assert.Contains("\"CO\"", second.Scalar("SELECT Info FROM emfactorrealtimevalue WHERE DeviceName = 'LED-EM'"));
                }
            }
            finally
            {
                // Syncing is switched off again with no address, and the seeded entries are
                // removed from the shared statistics.
                DbSyncer(false, null);
                PersonsStatistics.OnlinePeople.TryRemove(931001, out _);
                CarStatistics.OnlineCar.TryRemove("LED-1", out _);
                EMStatistics.EMFactorDataValues.TryRemove("LED-EM", out _);
            }
        }

        [Fact]
        public void SecondStartOfTheProgramEndsWhileTheFirstRuns()
        {
            // the program started twice as a user starts it (mono, under the tests' xvfb display)
            var start = new ProcessStartInfo("mono", "\"" + System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TunnelSafetyWeb.exe") + "\"") { UseShellExecute = false };
            using (Process first = Process.Start(start))
            {
                try
                {
                    // the first serves the API on the settings' HttpPort: the administrator logs in
                    string token = null;
                    using (var client = new HttpClient())
                    {
                        // Up to 60 tries, 500 ms apart after refused connections (about 30 s),
                        // give the first instance time to start listening.
                        for (int i = 0; i < 60 && token == null; i++)
                        {
                            var login = new StringContent("{\"UserName\":\"admin\",\"Password\":\"admin123\"}", Encoding.UTF8, "application/json");
                            try { token = (string)JObject.Parse(client.PostAsync($"http://127.0.0.1:{ConfigurationManager.AppSettings["HttpPort"]}/apis/token/Login", login).Result.Content.ReadAsStringAsync().Result)["Token"]; }
                            catch (AggregateException) { Thread.Sleep(500); }
                        }
                    }
                    // The second start happens only after the first answers logins, so the
                    // running-instance check has something to find.
                    Assert.False(string.IsNullOrEmpty(token));
                    using (Process second = Process.Start(start))
                    {
                        // The second instance must end by itself within 20 s with exit code 0,
                        // while the first keeps running.
                        Assert.True(second.WaitForExit(20000));
                        Assert.Equal(0, second.ExitCode);
                    }
                    Assert.False(first.HasExited);
                }
                finally
                {
                    // The first instance is killed in finally so that it never outlives the test,
                    // even when an assertion fails.
                    first.Kill();
                }
            }
        }

        [Fact]
        public void ServiceInstallAnswersFalseWithoutAServiceManager()
        {
            // Mono has no service control manager: the lookup throws and the install reports failure
            Assert.False(new DaemonService().InstallService());
            // Init reports failure for the same reason.
            Assert.False(new DaemonService().Init());
        }
    }
}
