/*
 * Checks the key-alarm screen path. A KeyAlarmDevice listens on a loopback address with a free
 * port and collects each datagram it receives in Frames. An LC_KeyAlarm pointed at it sends the
 * frames that console routes or SendParse produce. The first test goes through the keyalarmdevice
 * table and LC_KeyAlarm.Init, as program start does; the second builds an LC_KeyAlarm directly in
 * Start. Both close the alarm and stop the screen in finally, and the first also deletes its table
 * row, so later tests do not inherit sockets or rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using KeyAlarmStandIn;
using MySql.Data.MySqlClient;
using Xunit;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Device.KeyAlarm;
using 隧道施工人员安全管理系统_WEB_.FixedAddress;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;

namespace Web.Tests
{
    /// <summary>
    /// Key alarms: the frames the console builds reach the key-alarm screens of the group through
    /// LC_KeyAlarm (UDP), and the screen frames of the pending alarms are sent (stand-in on 127.0.14.x).
    /// </summary>
    [Collection("Web")]
    public class KeyAlarmDeviceTests
    {
        private readonly WebFixture web;

        public KeyAlarmDeviceTests(WebFixture web)
        {
            this.web = web;
        }

        /// <summary>
        /// Polls up to 30 times at 100 ms intervals and returns the condition's final value.
        /// </summary>
        private static bool Within(Func<bool> condition)
        {
            for (int i = 0; i < 30 && !condition(); i++) Thread.Sleep(100);
            return condition();
        }

        /// <summary>
        /// Port 0 lets the screen choose a free port; its Address and Port form the "address:port"
        /// Ip the alarm sends to. GroupNumber decides which alarms the screen gets; Id 1 and
        /// SequenceId 9 reappear in the frame header checked below.
        /// </summary>
        private static (KeyAlarmDevice Screen, LC_KeyAlarm Alarm) Start(string ip, byte group)
        {
            var screen = new KeyAlarmDevice(IPAddress.Parse(ip), 0) { Log = s => { } };
            screen.Start();
            var alarm = new LC_KeyAlarm(new List<KeyAlarmDeviceDataInfo> { new KeyAlarmDeviceDataInfo { Id = 1, Ip = screen.Address + ":" + screen.Port, GroupNumber = group, SequenceId = 9 } });
            alarm.StartClientConnect();
            return (screen, alarm);
        }

        [Fact]
        public void SetAndStopAlarmFramesReachTheScreensOfTheGroup()
        {
            // the screens of table keyalarmdevice, started as at program start
            var screen = new KeyAlarmDevice(IPAddress.Parse("127.0.14.1"), 0) { Log = s => { } };
            screen.Start();
            // The row must exist before Init, which reads this table; Id 914201 is deleted again
            // in finally.
            SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, "INSERT INTO `keyalarmdevice` (`Id`, `Ip`, `GroupNumber`) VALUES (914201, @Ip, 5);", new MySqlParameter("@Ip", screen.Address + ":" + screen.Port));
            Assert.True(LC_KeyAlarm.Init());
            var alarm = LC_KeyAlarm.Instance;
            try
            {
                // Group 5 matches the row's GroupNumber, so the screen should get exactly one
                // frame.
                Assert.Equal(0, (int)web.Post("apis/ConsoleManagement/SetKeyAlarm", new { RequestId = 1, SelectGroup = new[] { 5 }, AlarmCount = 2, AlarmText = "EXIT" }).Body["Code"]);
                Assert.True(Within(() => screen.Frames.Count == 1));
                byte[] set = screen.Frames[0];
                // The set frame is 21 bytes long. Bytes 8 to 10 are 0x30, the group 5 and the
                // AlarmCount 2, and the text starts at byte 12 as ASCII.
                Assert.Equal(21, set.Length);
                Assert.Equal(new byte[] { 0x30, 5, 2 }, set.Skip(8).Take(3));
                Assert.Equal("EXIT", Encoding.ASCII.GetString(set, 12, 4));

                Assert.Equal(0, (int)web.Post("apis/ConsoleManagement/StopKeyAlarm", new { RequestId = 2, SelectGroup = new[] { 5 } }).Body["Code"]);
                Assert.True(Within(() => screen.Frames.Count == 2));
                // The stop frame carries 0 at byte 10, where the set frame carried the alarm
                // count.
                Assert.Equal(0, screen.Frames[1][10]);

                // another group's alarm does not reach this screen
                web.Post("apis/ConsoleManagement/SetKeyAlarm", new { RequestId = 3, SelectGroup = new[] { 6 }, AlarmCount = 1, AlarmText = "X" });
                // Nothing is expected to arrive, so a fixed wait is used instead of polling.
                Thread.Sleep(500);
                Assert.Equal(2, screen.Frames.Count);
            }
            finally
            {
                SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, "DELETE FROM `keyalarmdevice` WHERE `Id` = 914201;");
                alarm.Close();
                screen.Stop();
            }
        }

        [Fact]
        public void PendingAlarmsAreSentAsScreenFramesAndNoneAsStopFrame()
        {
            var (screen, alarm) = Start("127.0.14.2", 0x10);
            try
            {
                // One pending alarm for address "3", put on the static list that SendParse reads.
                FixedAddressController.WaittingAlarm.Add(new FixedAddressAlarm { Addr = "3", Alarm = true });
                LC_KeyAlarm.SendParse();
                Assert.True(Within(() => screen.Frames.Count == 1));
                byte[] frame = screen.Frames[0];
                Assert.Equal(270, frame.Length);
                // Bytes 2 to 4 equal the SequenceId 9, GroupNumber 0x10 and Id 1 given in Start.
                Assert.Equal("4C-45-09-10-01", BitConverter.ToString(frame, 0, 5));
                // From byte 11 the frame holds the UTF-8 alarm text for address 3, with leading
                // zeros and a trailing space; byte 256 is 0x03 in this frame and in the empty one.
                Assert.Equal("00013号报警 ", Encoding.UTF8.GetString(frame, 11, Encoding.UTF8.GetByteCount("00013号报警 ")));
                Assert.Equal(0x03, frame[256]);

                // With no pending alarms, SendParse still sends a frame, whose text position at
                // byte 11 starts with 0.
                FixedAddressController.WaittingAlarm.Clear();
                LC_KeyAlarm.SendParse();
                Assert.True(Within(() => screen.Frames.Count == 2));
                Assert.Equal(0, screen.Frames[1][11]);
                Assert.Equal(0x03, screen.Frames[1][256]);
            }
            finally
            {
                // The list is static, so it is emptied even when an assertion fails, to keep it
                // from leaking into other tests.
                FixedAddressController.WaittingAlarm.Clear();
                alarm.Close();
                screen.Stop();
            }
        }
    }
}
