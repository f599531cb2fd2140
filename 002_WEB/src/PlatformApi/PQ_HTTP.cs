/*
 * Forwards events from EventDispatcher to an HTTP platform through z1_HttpClient. Person positions
 * and environment readings are buffered in two locked lists. Every 10 seconds the timer snapshots
 * and clears each non-empty list and posts it as one batch on a background task. Enter/leave
 * access records and step traces are not buffered; each one is posted on its own task as soon as
 * its event fires. Every post goes to "/api/middle/{type}/saveByPlatform". A failed post is logged
 * and the data is dropped, with no retry.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;
using 隧道施工人员安全管理系统_WEB_.PlatformApi.Client;
using 隧道施工人员安全管理系统_WEB_.PlatformApi.HttpModel;
using 隧道施工人员安全管理系统_WEB_.Services;
using 隧道施工人员安全管理系统_WEB_.Statistics;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.PlatformApi
{
    public class PQ_HTTP
    {
        // 以下为接受自动化APIs的参数
        private string AppKey;
        /// <summary>
        /// Passed with AppKey into the z1_HttpClient constructor in Init, so both must hold their
        /// values before Init runs.
        /// </summary>
        private string secretKey;

        private int Ver = 2; // 对接接口版本2为最新版本。

        private string ApiUrl = "https://platform.example/accept"; // 对接接口地址

        public string Uuid = "";
        public string PlatformName = null;


        /// <summary>
        /// Created in Init; SendDataAsync dereferences it, so events handled before Init would fail
        /// inside that method's catch.
        /// </summary>
        private z1_HttpClient z1_HttpClient = null;
        private System.Timers.Timer SendTimer = null;


        /// <summary>
        /// Filled by event handlers on other threads and drained by the timer, so every access goes
        /// through lock on the list itself.
        /// </summary>
        private List<z1_personnel_location> z1_personnel_location_list = new List<z1_personnel_location>();
        private List<z1_environment_monitor> z1_environment_monitor_list = new List<z1_environment_monitor>();


        public void Init()
        {
            // The null check makes a second Init call a no-op, so the handlers are not subscribed
            // twice and no second timer starts.
            if (SendTimer == null)
            {
                z1_HttpClient = new z1_HttpClient(AppKey, secretKey);
                EventDispatcher.PersonsPoint += PersonsPointCall;  // 实时上传监听事件
                EventDispatcher.PersonsAccess += PersonsAccessCall;  // 实时上传监听事件
                EventDispatcher.EMSData += EMSDataCall;  // 实时上传监听事件
                EventDispatcher.StepDistanceData += StepDistanceCall;  // 实时上传监听事件
                
                SendTimer = new System.Timers.Timer();
                SendTimer.Elapsed += new ElapsedEventHandler(SendDataCall); //到达时间的时候执行事件；
                SendTimer.Interval = 10000;//设置计时器的事件间隔（1000 = 1秒）
                SendTimer.AutoReset = true;//设置是执行一次（false）还是一直执行(true)；
                SendTimer.Enabled = true;//是否执行System.Timers.Timer.Elapsed事件；
            }

        }

        /// <summary>
        /// Runs on a thread-pool thread each time the timer elapses. The only I/O it starts is
        /// handed to unawaited tasks, so the tick itself returns quickly.
        /// </summary>
        private void SendDataCall(object sender, ElapsedEventArgs e)
        {
            // Stopping the timer prevents a new tick from overlapping this one. Re-enabling it at
            // the end restarts the 10 s interval, so ticks are spaced 10 s after each tick
            // finishes.
            SendTimer.Enabled = false;

            // The braceless lock covers the whole if block: count, copy and clear happen together,
            // so no item added by an event is lost between the copy and the clear.
            lock (z1_personnel_location_list)
            if (z1_personnel_location_list.Count != 0)
            {
                var data = new z1_personnel_location[z1_personnel_location_list.Count];
                z1_personnel_location_list.CopyTo(data);
                z1_personnel_location_list.Clear();

                // The task captures the copied array, not the list, so new events can refill the
                // list while this batch is posted. The task is not awaited; errors surface only in
                // SendDataAsync's log.
                Task.Run(async () =>
                {
                    await SendDataAsync(data, "personnel_location");
                });
            }


            lock (z1_environment_monitor_list)
            if (z1_environment_monitor_list.Count != 0)
            {
                var data = new z1_environment_monitor[z1_environment_monitor_list.Count];
                z1_environment_monitor_list.CopyTo(data);
                z1_environment_monitor_list.Clear();

                Task.Run(async () =>
                {
                    await SendDataAsync(data, "environment_monitor");
                });
            }

            SendTimer.Enabled = true;
        }

        /// <summary>
        /// Runs on the thread that raises EventDispatcher.PersonsPoint; it only converts and
        /// appends, and the next timer tick sends the batch.
        /// </summary>
        private void PersonsPointCall(隧道施工人员安全管理系统_WEB_.Data.OnlinePeopleInfo data)
        {
            z1_personnel_location data1 = new z1_personnel_location();
            data1.id = data.PersonnelId.ToString();
            data1.deviceId = "";
            data1.personName = data.PeopleName;
            data1.positionX = (decimal)data.X;
            data1.postionY = (decimal)data.Y;
            data1.positionZ = (decimal)data.Z;
            // SOS state becomes 1 when activated and 0 otherwise. upTime is the local time this
            // event is received, not the time of the reading.
            data1.sosFlag = data.IfSOSActivation ? 1 : 0;
            data1.upTime = DateTime.Now;

            lock (z1_personnel_location_list) z1_personnel_location_list.Add(data1);
        }

        /// <summary>
        /// The event thread is not blocked: each record is converted and posted on its own task,
        /// without buffering.
        /// </summary>
        private void PersonsAccessCall(隧道施工人员安全管理系统_WEB_.Data.PersonsRecordData data)
        {
            Task.Run(async () =>
            {
                // Only enter and leave flags are sent; a record with any other flag is discarded.
                if (data.PersonnelInOutFlag == Data.EnumModel.AccessFlagType.进入 || data.PersonnelInOutFlag == Data.EnumModel.AccessFlagType.离开)
                {
                    z1_personnel_inout data1 = new z1_personnel_inout();
                    // The id is the record's CreateTime formatted with the current culture, so two
                    // records created at the same second get the same id.
                    data1.id = data.CreateTime.ToString();
                    data1.deviceId = "";
                    data1.personName = "";
                    data1.personId = "";
                    data1.enterDate = data.CreateTime;
                    // Enter maps to 1 and leave maps to 0.
                    data1.type = data.PersonnelInOutFlag == Data.EnumModel.AccessFlagType.进入 ? 1 : 0;

                    await SendDataAsync(data1, "personnel_inout");  // 人员出入门禁
                }
            });
        }
        private void EMSDataCall(隧道施工人员安全管理系统_WEB_.Data.EMFactorDataValue data)
        {
            z1_environment_monitor data1 = new z1_environment_monitor();
            // The Factor enum is sent as its underlying integer value, so renumbering the enum
            // changes what the platform receives.
            data1.environmentType = (int)data.Factor;
            data1.monitorValue = data.Value;
            data1.positionX = (decimal)data.Position.X;
            data1.positionY = (decimal)data.Position.Y;
            data1.positionZ = (decimal)data.Position.Z;
            lock (z1_environment_monitor_list) z1_environment_monitor_list.Add(data1);
        }

        /// <summary>
        /// Each step record is posted immediately on its own task, one HTTP request per event.
        /// </summary>
        private void StepDistanceCall(隧道施工人员安全管理系统_WEB_.Statistics.StepDistanceData data)
        {
            Task.Run(async () =>
           {
               z1_personnel_trace data1 = new z1_personnel_trace();
               data1.id = data.PersonnelUUID;
               data1.deviceId = "";
               data1.personName = data.PersonnelName;
               // Longitude goes into gpsPositionX and latitude into gpsPositionY.
               data1.gpsPositionX = (decimal)data.LLA.Lon;
               data1.gpsPositionY = (decimal)data.LLA.Lat;
               data1.positionX = (decimal)data.X;
               data1.positionY = (decimal)data.Y;
               data1.positionZ = (decimal)data.Z;

               // The (int) casts drop any fractional part; for example, a distance of 2.7 is sent
               // as 2.
               data1.movingDistance = (int)data.MoveDistance;
               data1.movingSpeed = (int)data.MoveSpeed;
               data1.upTime = DateTime.Now;

               await SendDataAsync(data1, "personnel_trace"); // 人员轨迹
           });

        }

        /// <summary>
        /// Every post is awaited inside the try, so an HTTP or client exception is logged with the
        /// type name and never reaches the timer or the event thread.
        /// </summary>
        private async Task SendDataAsync(object data, string type)
        {
            try
            {
                // Http-PQ规范接口
                await z1_HttpClient.httpPost("/api/middle/" + type + "/saveByPlatform", data);
            }
            catch (Exception ex)
            {
                LogHelper.Error("PQ_HTTP.SendDataAsync " + type, ex);
            }
        }
    }
}
