/*
 * Runs a Fleck WebSocket server that face devices connect to, and sends them JSON commands. A
 * device becomes reachable only after its "reg_device" message stores the connection under its id
 * in dic_Sockets. Each command method (SavePersons, RemovePersons, RemoveAllPersons, GetPersons,
 * TimeSync) looks up that map before sending. HeartBeatTioeOut keeps the last registration or
 * keep-alive time per id, and a 15 s timer removes entries older than 45 s. GetPersons is the only
 * request that waits for an answer: the message handler buffers "get_user_list" replies in
 * ReceiveMessage, and GetPersons polls for them. QuareLioFaceDevice is a separate list of known
 * devices loaded from the database; StartClientConnect must run before any command can reach a
 * device.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Fleck;
using System.Timers;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using log4net;
using 隧道施工人员安全管理系统_WEB_.Data;
using System.Net.Sockets;
using 隧道施工人员安全管理系统_WEB_.MySqlManager;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.Device.FaceDevice
{
    /// <summary>
    /// 通用智能人脸识别设备
    /// </summary>
    public static class QuareLioGeneralFace
    {
        /// <summary>
        /// Created by StartClientConnect and disposed by Close.
        /// </summary>
        private static WebSocketServer server;

        /// <summary>
        /// 设备映射表
        /// </summary>
        public static Dictionary<string, FaceDeviceDataInfo> QuareLioFaceDevice = new Dictionary<string, FaceDeviceDataInfo>();
        /// <summary>
        /// 设备
        /// </summary>
        public static ConcurrentDictionary<string, IWebSocketConnection> dic_Sockets = new ConcurrentDictionary<string, IWebSocketConnection>();
        /// <summary>
        /// 心跳
        /// </summary>
        public static ConcurrentDictionary<string, DateTime> HeartBeatTioeOut = new ConcurrentDictionary<string, DateTime>();
        /// <summary>
        /// 心跳定时器
        /// </summary>
        public static System.Timers.Timer HeartBeatTimer = new System.Timers.Timer(15000);
        /// <summary>
        /// 是否初始化
        /// </summary>
        public static bool InitFlag = false;

        /// <summary>
        /// Buffers raw "get_user_list" replies for GetPersons. Both sides lock on this list while
        /// touching it and RecvFlag.
        /// </summary>
        private static List<string> ReceiveMessage = new List<string>();
        /// <summary>
        /// Set by the message handler when a reply is buffered, and cleared by GetPersons before it
        /// sends a request.
        /// </summary>
        private static bool RecvFlag = false;
        private static int RequestId = 0;

        /// <summary>
        /// 错误码
        /// </summary>
        private static Dictionary<int, string> CodeMessage = new Dictionary<int, string>()
        {
            { 0, "" }, { 1, "" }, { 2, "" }, { 3, "" }, { 4, "" }, { 5, "" }, { 6, "" }, { 7, "" }, { 8, "" }, { 9, "" },
            { 10, "" }, { 11, "" }, { 12, "" }, { 13, "" }, { 14, "" }, { 15, "" }, { 16, "" },
            { 20, "" }, { 21, "" }, { 22, "" }, { 23, "" }, { 24, "" }, { 25, "" }, { 26, "" },
            { 30, "" }, { 35, "" }, { 36, "" }, { 37, "" }, { 38, "" }, { 39, "" }, { 40, "" }, { 41, "" },
            { 50, "" }, { 51, "" }, { 52, "" }, { 53, "" }, { 54, "" }, { 55, "" },
            { 70, "" }, { 71, "" }, { 72, "" }, { 73, "" },
            { -1, "" }, { -2, "" }, { -3, "" }, { -4, "" }, { -5, "" }, { -6, "" }, { -7, "" }, { -8, "" }, { -9, "" }, { -10, "" },
            { -11, "" }, { -12, "" }, { -13, "" }, { -14, "" }, { -15, "" }, { -16, "" }, { -17, "" }, { -18, "" }, { -19, "" }, { -20, "" },
            { -21, "" }, { -22, "" }, { -23, "" }, { -24, "" }, { -25, "" }, { -26, "" }, { -27, "" }, { -28, "" }, { -29, "" }, { -30, "" },
            { -31, "" }, { -32, "" }, { -33, "" }, { -34, "" }, { -35, "" }, { -36, "" }, { -37, "" }, { -38, "" }, { -39, "" }, { -40, "" },
            { -41, "" }, { -42, "" }, { -43, "" }, { -44, "" }, { -45, "" }, { -46, "" }, { -47, "" }, { -48, "" }, { -49, "" }, { -50, "" },
            { -51, "" }, { -52, "" }, { -53, "" }, { -54, "" }, { -55, "" }, { -56, "" }, { -57, "" }, { -58, "" },
            { -60, "" }, { -61, "" }, { -62, "" },
            { -70, "" }, { -71, "" }, { -72, "" }, { -75, "" }, { -76, "" },
            { -80, "" }, { -82, "" }, { -83, "" },
            { -1100, "" }
        };

        /// <summary>
        /// 关闭
        /// </summary>
        public static void Close()
        {
            // The timer is stopped before the server is disposed. dic_Sockets and HeartBeatTioeOut
            // keep their entries after Close.
            HeartBeatTimer.Stop();
            if (server != null)
            {
                // Any exception from Dispose is swallowed, so Close always completes.
                try
                {
                    server.Dispose();
                }
                catch (Exception e)
                {
                }
            }
        }
        /// <summary>
        /// 更新设备列表
        /// </summary>
        public static void UpdateFaceDeviceList()
        {
            // The map is cleared first, so a failed query leaves it empty rather than stale.
            QuareLioFaceDevice.Clear();

            MySqlManager.MySqlManager msm = new MySqlManager.MySqlManager();
            string query = $"select SerialNumber,IP,Type from { MySqlTableDefine.FaceDevice }";
            query += ";";
            DataTable res = msm.Query(query);

            if (res == null)
            {
                LogHelper.Error("设备查询错误");
                return;
            }
            for (int i = 0; i < res.Rows.Count; i++)
            {
                DataRow dr = res.Rows[i];
                // Each column is cast straight to string; a DBNull value in a column throws
                // InvalidCastException.
                FaceDeviceDataInfo info = new FaceDeviceDataInfo((string)dr["IP"], (string)dr["SerialNumber"]);
                info.Type = (string)dr["Type"];
                // Dictionary.Add throws on a repeated SerialNumber, and the rows already added
                // stay in the map.
                QuareLioFaceDevice.Add((string)dr["SerialNumber"], info);
            }
        }

        #region Fleck 服务端
        public static void StartClientConnect()
        {
            try
            {
                #region 
                // Listens on all local interfaces, port 8080.
                server = new WebSocketServer("ws://0.0.0.0:8080");
                server.Start(socket =>
                {
                    socket.OnOpen = () =>
                    {
                        // An opened connection is only logged. It is not keyed to a device until
                        // that device sends "reg_device".
                        LogHelper.Info("新客户端：" + socket.ConnectionInfo.ClientIpAddress);
                    };
                    socket.OnClose = () =>
                    {
                        // A connection that never registered has no id here, so closing it changes
                        // nothing.
                        string id = get_id(socket);
                        if (string.IsNullOrEmpty(id))
                            return;
                        if (dic_Sockets.Keys.Contains(id))
                            dic_Sockets.TryRemove(id, out _);

                        if (HeartBeatTioeOut.ContainsKey(id))
                            HeartBeatTioeOut.TryRemove(id, out _);
                        LogHelper.Info("机器掉线");
                    };
                    socket.OnMessage = message =>
                    {
                        LogHelper.Info("收到消息：" + message);
                        //切换json为JObject对象
                        JObject ret_json = JObject.Parse(message);
                        // Every incoming message is answered with this "get_time_sync" reply
                        // before its cmd is examined.
                        socket.Send(JsonConvert.SerializeObject(new { cmd = "get_time_sync", ret = true }));
                        string cmd = ret_json["cmd"].ToString();
                        string id = ret_json["id"].ToString();
                        if (cmd == "reg_device")
                        {
                            // Registering overwrites any earlier connection stored under the same
                            // id, and restarts its heartbeat time.
                            dic_Sockets[id] = socket;
                            HeartBeatTioeOut[id] = DateTime.Now;
                            socket.Send(JsonConvert.SerializeObject(new { cmd = "reg_device", ret = true, result = 0 }));//接受注册消息
                        }
                        else if (cmd == "keep_alive")
                        {
                            socket.Send(JsonConvert.SerializeObject(new { cmd = "keep_alive", ret = true, id = id, sn = ret_json["sn"], result = 0 }));

                            // Only ids still in HeartBeatTioeOut are refreshed. Once HeartBeatCall
                            // has dropped an id, keep-alives do not bring it back; only a new
                            // "reg_device" does.
                            if (HeartBeatTioeOut.ContainsKey(id))
                            {
                                HeartBeatTioeOut[id] = DateTime.Now;
                            }//更新心跳状态
                        }
                        else if (cmd == "get_user_list")
                        {
                            // The reply is added under the same lock GetPersons uses, and RecvFlag
                            // ends its polling loop early.
                            lock (ReceiveMessage)
                            {
                                ReceiveMessage.Add(message);
                                RecvFlag = true;
                            }
                        }
                        else if (cmd == "request_sub_devices")
                        {
                            // Only the first element of "results" is read, and its dev_numb is
                            // echoed back as sn in a "set_sub_device" message.
                            if (ret_json["results"][0]["dev_numb"] != null)
                            {
                                string dev_numb = ret_json["results"][0]["dev_numb"].ToString();
                                socket.Send(JsonConvert.SerializeObject(new { cmd = "set_sub_device", ret = true, sn = dev_numb }));
                            }

                        }
                    };
                });
                #endregion
                // entries older than 45 s leave HeartBeatTioeOut every 15 s
                HeartBeatTimer.Elapsed -= HeartBeatCall;
                // Unsubscribing first means a second StartClientConnect call does not attach
                // HeartBeatCall twice.
                HeartBeatTimer.Elapsed += HeartBeatCall;
                HeartBeatTimer.Start();
            }
            catch (Exception e)
            {
                // Errors while creating or starting the server are logged and not rethrown; in
                // that case the heartbeat timer is not started.
                LogHelper.Error(e);
            }
        }
        #endregion
        /// <summary>
        /// 保存人员信息到设备权限列表
        /// </summary>
        /// <param name="SerialNo">设备序列号</param>
        /// <param name="PersonsInfo">人员信息</param>
        /// <param name="ErrMessage"></param>
        #region 
        public static bool SavePersons(string SerialNo, PersonsInfo PersonsInfo, out string ErrMessage)
        {

            // Returns false only when the serial number has no registered connection. An exception
            // while building or sending the message is logged, and the method still returns true.
            ErrMessage = string.Empty;
            try
            {
                if (!dic_Sockets.ContainsKey(SerialNo))
                {
                    ErrMessage = "设备不在线";
                    return false;
                }
                else
                {
                    UpdateUserJson objUpdateUserJSON = new UpdateUserJson();
                    objUpdateUserJSON.id = SerialNo;
                    objUpdateUserJSON.name = PersonsInfo.Name;
                    objUpdateUserJSON.birthday = "";
                    // jobnum and wnum both carry the person's Wno.
                    objUpdateUserJSON.jobnum = PersonsInfo.Wno;
                    objUpdateUserJSON.wnum = PersonsInfo.Wno;
                    objUpdateUserJSON.infonum = PersonsInfo.IdCard;
                    objUpdateUserJSON.worktype = PersonsInfo.Position;
                    // "男" maps to "Male", "女" maps to "Female", and any other value becomes an
                    // empty string.
                    objUpdateUserJSON.gender = PersonsInfo.Sex == "男" ? "Male" : PersonsInfo.Sex == "女" ? "Female" : "";
                    objUpdateUserJSON.height = "";
                    objUpdateUserJSON.weight = "";
                    objUpdateUserJSON.checkperiod = "";
                    objUpdateUserJSON.checkresult = "";
                    objUpdateUserJSON.entrytime = "";
                    string res = JsonConvert.SerializeObject(objUpdateUserJSON);
                    dic_Sockets[SerialNo].Send(res);
                    LogHelper.Info(res);
                }

            }
            catch (Exception e)
            {
                LogHelper.Error(e);
            }

            return true;

        }
        #endregion
        /// <summary>
        /// 删除人员的权限
        /// </summary>
        /// <param name="SerialNo">设备序列号</param>
        /// <param name="wno">人员编号</param>
        /// <param name="ErrMessage"></param>
        /// <returns></returns>
        #region 
        public static bool RemovePersons(string SerialNo, string wno, out string ErrMessage)
        {


            // Like SavePersons, returns false only for an unregistered device, and returns true
            // even if sending throws.
            ErrMessage = string.Empty;
            try
            {
                if (!dic_Sockets.ContainsKey(SerialNo))
                {
                    ErrMessage = "设备不在线";
                    return false;
                }
                else
                {
                    DelUserJson objDelUserJson = new DelUserJson();
                    objDelUserJson.id = SerialNo;
                    // type "1" with the person's number selects one entry; RemoveAllPersons sends
                    // type "0" with an empty numb instead.
                    objDelUserJson.type = "1";
                    objDelUserJson.numb = wno;
                    objDelUserJson.isstrict = "false";
                    string res = JsonConvert.SerializeObject(objDelUserJson);
                    dic_Sockets[SerialNo].Send(res);
                    LogHelper.Info(res);
                }

            }
            catch (Exception e)
            {
                LogHelper.Error(e);
            }

            return true;
        }
        #endregion
        /// <summary>
        /// 删除设备权限列表上的所有卡号
        /// </summary>
        /// <param name="SerialNo">设备序列号</param>
        /// <param name="ErrMessage"></param>
        /// <returns></returns>
        #region 
        public static bool RemoveAllPersons(string SerialNo, out string ErrMessage)
        {


            // Same result rules as RemovePersons: false only when the device has no registered
            // connection.
            ErrMessage = string.Empty;
            try
            {
                if (!dic_Sockets.ContainsKey(SerialNo))
                {
                    ErrMessage = "设备不在线";
                    return false;
                }
                else
                {
                    DelUserJson objDelUserJson = new DelUserJson();
                    objDelUserJson.id = SerialNo;
                    objDelUserJson.type = "0";
                    objDelUserJson.numb = "";
                    objDelUserJson.isstrict = "false";
                    string res = JsonConvert.SerializeObject(objDelUserJson);
                    dic_Sockets[SerialNo].Send(res);
                    LogHelper.Info(res);
                }

            }
            catch (Exception e)
            {
                LogHelper.Error(e);
            }

            return true;
        }
        #endregion
        /// <summary>
        /// 获取设备权限列表上的卡号
        /// </summary>
        /// <param name="SerialNo">设备序列号</param>
        /// <param name="WnoList">Wiegand40卡号列表</param>
        /// <param name="ErrMessage"></param>
        /// <returns></returns>
        #region 
        public static bool GetPersons(string SerialNo, out string[] WnoList, out string ErrMessage)
        {
            // WnoList starts as an empty array, so every false return also hands back an empty
            // list.
            WnoList = new string[0];
            ErrMessage = string.Empty;
            if (!dic_Sockets.ContainsKey(SerialNo))
            {
                ErrMessage = "设备不在线";
                return false;
            }
            lock (ReceiveMessage)
            {
                // The buffer and flag are reset before sending, so a reply left over from an
                // earlier call is not taken as this device's answer.
                ReceiveMessage.Clear();
                RecvFlag = false;
            }
            dic_Sockets[SerialNo].Send(JsonConvert.SerializeObject(new { cmd = "get_user_list", id = SerialNo }));
            // Polls up to 30 × 100 ms, about 3 s, and stops as soon as the message handler sets
            // RecvFlag.
            for (int i = 0; i < 30 && !RecvFlag; i++) Thread.Sleep(100);
            lock (ReceiveMessage)
            {
                // Takes the first buffered reply whose id matches SerialNo; replies from other
                // devices in the buffer are passed over.
                JObject reply = ReceiveMessage.Select(JObject.Parse).FirstOrDefault(m => (string)m["id"] == SerialNo);
                if (reply == null)
                {
                    ErrMessage = "设备无应答";
                    return false;
                }
                // A reply without "wnums" yields an empty array, not an error.
                WnoList = reply["wnums"]?.ToObject<string[]>() ?? new string[0];
            }
            return true;
        }
        #endregion


        #region 
        /// <summary>
        /// Maps these properties to the JSON field names the device expects for its time message.
        /// </summary>
        private class TimeSyncInfo
        {
            [JsonProperty("cmd")]
            public string Cmd { set; get; }
            [JsonProperty("date_time")]
            public string DateTimestamp { set; get; }
            [JsonProperty("timezone")]
            public string TimeZone { set; get; }
            [JsonProperty("12hour_time")]
            public bool Hour12Time { set; get; }
            [JsonProperty("auto_dst")]
            public bool AutoDst { set; get; }
        }
        #endregion


        /// <summary>
        /// 设备对时
        /// </summary>
        /// <param name="SerialNo">设备序列号</param>
        /// <returns></returns>
        #region 
        public static bool TimeSync(string SerialNo, out string ErrMessage)
        {
            // Returns false only for an unregistered device. Send errors are logged, and the
            // method still returns true.
            ErrMessage = string.Empty;
            try
            {
                if (!dic_Sockets.ContainsKey(SerialNo))
                {
                    ErrMessage = "设备不在线";
                    return false;
                }
                else
                {
                    TimeSyncInfo t = new TimeSyncInfo();
                    t.Cmd = "time_sync_response";//20230303133930
                    // Local server time as 14 digits, year through seconds, in yyyyMMddHHmmss
                    // format.
                    t.DateTimestamp = DateTime.Now.ToString("yyyyMMddHHmmss");
                    t.TimeZone = "Asia/Shanghai";
                    t.Hour12Time = true;
                    t.AutoDst = true;
                    string msg = JsonConvert.SerializeObject(t);
                    // Unlike the other commands, this message is sent with a trailing "\r\n".
                    dic_Sockets[SerialNo].Send(msg + "\r\n");

                    LogHelper.Info($"对时信息{ msg}");
                }
            }
            catch (Exception e)
            {
                LogHelper.Error(e);
            }
            return true;
        }
        #endregion
        /// <summary>
        /// 检查设备序列号是否有效
        /// </summary>
        /// <param name="SerialNo">设备序列号</param>
        /// <param name="FaceDeviceDataInfo">设备数据信息</param>
        /// <returns></returns>
        #region 
        public static bool CheckSerialNo(string SerialNo, out FaceDeviceDataInfo FaceDeviceDataInfo)
        {
            // Checks only the database-loaded QuareLioFaceDevice map, so true says the device is
            // known, not that it is connected.
            FaceDeviceDataInfo = null;
            if (!QuareLioFaceDevice.TryGetValue(SerialNo, out FaceDeviceDataInfo))
            {
                return false;
            }
            return true;
        }
        #endregion
        #region
        private static string get_id(IWebSocketConnection socket)
        {
            // Finds the id by scanning dic_Sockets for this exact connection object. If there is
            // no match, the default pair's Key, which is null, is returned.
            return dic_Sockets.FirstOrDefault(kvp => kvp.Value == socket).Key;
        }
        #endregion

        #region 
        /// <summary>
        /// Removes entries from HeartBeatTioeOut only; the device's connection stays in
        /// dic_Sockets, so commands can still be sent to it. The stale keys are collected into a
        /// list before any are removed. An entry exactly 45 s old stays; one 46 s old is removed on
        /// this tick.
        /// </summary>
        private static void HeartBeatCall(object source, ElapsedEventArgs e)
        {
            DateTime currTime = DateTime.Now;
            var keysToRemove = HeartBeatTioeOut.Where(kvp => (currTime - kvp.Value).TotalSeconds > 45).Select(kvp => kvp.Key).ToList();
            foreach (var key in keysToRemove)
            {
                HeartBeatTioeOut.TryRemove(key, out _);
            }
        }
        #endregion


    }
}
