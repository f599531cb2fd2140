/*
 * Pushes person records to face terminals that connect in as WebSocket clients.
 * UpdateFaceDeviceList fills QuareLioFaceDevice from FaceDevice.json with devices of Type 华安,
 * keyed by serial number, and StartClientConnect starts the server and the heartbeat timer.
 * SavePersons turns a serial number into the configured Ip and Port, finds the live connection
 * under that key, sends a PushCmd and polls RecvFlag, which the OnMessage handler raises when a
 * PushCmd reply arrives. Both setup steps must run before a push can succeed: without the list the
 * serial number is unknown, and without the server no connection is ever registered.
 */
using Fleck;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Web;
using System.Web.Http;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.QuareLioWsProtocol;


namespace 隧道施工人员安全管理系统_WEB_.Device.FaceDevice
{
    /// <summary>
    /// Face terminals connect to this class as WebSocket clients on port 81. Sockets are keyed by
    /// "ip:port". The socket and heartbeat dictionaries are concurrent, since socket callbacks, the
    /// timer and callers share them.
    /// </summary>
    public static class QuareLioGeneralFace
    {

        /// <summary>
        /// Plain dictionary filled only by UpdateFaceDeviceList and read by CheckSerialNo and
        /// SavePersons; entries are added or replaced but never dropped, so a device removed from
        /// the file stays known.
        /// </summary>
        public static Dictionary<string, FaceDeviceDataInfo> QuareLioFaceDevice = new Dictionary<string, FaceDeviceDataInfo>();
        public static ConcurrentDictionary<string, IWebSocketConnection> dic_Sockets = new ConcurrentDictionary<string, IWebSocketConnection>();
        /// <summary>
        /// Maps a connection key to the time after which HeartBeatCall drops that connection from
        /// dic_Sockets.
        /// </summary>
        public static ConcurrentDictionary<string, DateTime> HeartBeatTioeOut = new ConcurrentDictionary<string, DateTime>();
        private static WebSocketServer server;
        /// <summary>
        /// Fires every 15000 ms once StartClientConnect attaches HeartBeatCall and starts it.
        /// </summary>
        public static System.Timers.Timer HeartBeatTimer = new System.Timers.Timer(15000);

        public static bool InitFlag = false;
        /// <summary>
        /// PushCmd replies stored by OnMessage; SavePersons empties it before each send and reads
        /// only index 0.
        /// </summary>
        private static List<string> ReceiveMessage = new List<string>();
        /// <summary>
        /// Raised by OnMessage after a reply is stored, lowered by SavePersons before sending and
        /// after reading; it is one static flag shared by every device.
        /// </summary>
        private static bool RecvFlag = false;
        /// <summary>
        /// Counter advanced only by get_id.
        /// </summary>
        private static int RequestId = 0;

        private static Dictionary<int, string> CodeMessage = new Dictionary<int, string>
        {
            { 0, "OK" },
            { 1, "未知错误" },
            { 2, "请求的参数无效或缺少参数" },
            { 3, "请求方法或参数未实现" },
            { 4, "拒绝授权或无权限" },
            { 5, "认证失败" },
            { 6, "正在处理命令中" },
            { 7, "无法获取设备参数或配置信息" },
            { 8, "请求的数据不存在" },
            { 9, "请求ID、临时人员ID、人员ID已经存在" },
            { 10, "非法请求" },
            { 11, "存储空间不足" },
            { 20, "情景或参数正在被使用" },
            { 21, "通用中试模式" },
            { 22, "请先进入门禁一体机配置模式" },
            { 23, "正在配置或升级其他设备" },
            { 24, "固件升级包名称错误" },
            { 25, "设备未升级" },
            { 26, "串口升级设备未连接" },
            { 30, "暂无上传人脸或头像、卡号等待获取" },
            { 35, "文件上传失败" },
            { 36, "文件为空" },
            { 37, "文件格式不支持" },
            { 38, "图片base64编码错误" },
            { 39, "图片超过大小限制" },
            { 40, "尺寸超出限制范围" },
            { 41, "检测不到人脸" },
            { 16, "命令取消" }
        };

        /// <summary>
        /// Stops the heartbeat timer and the server, and writes a log line.
        /// </summary>
        public static void Close()
        {
            HeartBeatTimer.Stop();
            if (server != null)
            {
                // Errors while disposing are swallowed so Close still writes its log line.
                try
                {
                    server.Dispose();
                }
                catch (Exception e)
                {
                }
            }
            log.Debug($"华安网络通信协议3.2版-人脸识别-初始化完成,成功添加{QuareLioFaceDevice.Count}个设备", System.Reflection.MethodBase.GetCurrentMethod());

        }

        public static void UpdateFaceDeviceList()
        {
            // Reads the whole configured list; entries of any other Type are skipped below.
            ConfigDataHelper<List<FaceDeviceDataInfo>> helper = new ConfigDataHelper<List<FaceDeviceDataInfo>>("FaceDevice.json");
            List<FaceDeviceDataInfo> data = helper.LoadData();
            data.ForEach(face =>
            {
                // ContainsKey then assign or Add works as an upsert, so a SerialNo that appears
                // twice in the file ends up holding its last entry.
                if (face.Type == "华安")
                {
                    if (QuareLioFaceDevice.ContainsKey(face.SerialNo))
                    {
                        QuareLioFaceDevice[face.SerialNo] = face;
                    }
                    else
                    {
                        QuareLioFaceDevice.Add(face.SerialNo, face);
                    }
                }
            });
        }

        public static void StartClientConnect()
        {
            // Each call creates a new server on the same port, so Close must run before another call.
            HeartBeatTimer.Elapsed -= HeartBeatCall;
            // Paired with the removal just above, this leaves exactly one HeartBeatCall handler
            // however often the method runs.
            HeartBeatTimer.Elapsed += HeartBeatCall;
            HeartBeatTimer.Start();

            // Binds every local interface; Fleck calls the lambda below once per new connection to
            // attach its handlers.
            server = new WebSocketServer("ws://0.0.0.0:81");
            server.Start(socket =>
            {
                socket.OnOpen = () =>
                {
                    log.Debug(socket.ConnectionInfo.ClientIpAddress + ":" + socket.ConnectionInfo.ClientPort, System.Reflection.MethodBase.GetCurrentMethod());
                    // A new connection from the same address and port replaces the stored socket
                    // instead of failing on a duplicate key.
                    if (dic_Sockets.ContainsKey(socket.ConnectionInfo.ClientIpAddress + ":" + socket.ConnectionInfo.ClientPort))
                        dic_Sockets[socket.ConnectionInfo.ClientIpAddress + ":" + socket.ConnectionInfo.ClientPort] = socket;                    
                    else
                        dic_Sockets.TryAdd(socket.ConnectionInfo.ClientIpAddress + ":" + socket.ConnectionInfo.ClientPort, socket);
                };
                socket.OnClose = () =>
                {
                    // Only the socket entry is removed; the deadline entry in HeartBeatTioeOut
                    // stays.
                    if (dic_Sockets.ContainsKey(socket.ConnectionInfo.ClientIpAddress + ":" + socket.ConnectionInfo.ClientPort))
                        dic_Sockets.TryRemove(socket.ConnectionInfo.ClientIpAddress + ":" + socket.ConnectionInfo.ClientPort, out _);

                };
                socket.OnMessage = message =>
                {
                    //收到的是文本时，解析数据
                    log.Debug("received:" + message, System.Reflection.MethodBase.GetCurrentMethod());
                    // Built the same way as in OnOpen and OnClose; SavePersons must build the same
                    // string from the configured Ip and Port to find this socket.
                    string ClientKey = socket.ConnectionInfo.ClientIpAddress + ":" + socket.ConnectionInfo.ClientPort;

                    // Every message counts as a heartbeat and pushes the deadline 45 s ahead. The
                    // 15 s timer removes sockets whose deadline has passed; a message puts the
                    // socket back.
                    if (HeartBeatTioeOut.ContainsKey(ClientKey))
                        HeartBeatTioeOut[ClientKey] = DateTime.Now.AddSeconds(45);
                    else
                        HeartBeatTioeOut.TryAdd(ClientKey, DateTime.Now.AddSeconds(45));
                    dic_Sockets[ClientKey] = socket;

                    // The device's answer to a PushCmd is what SavePersons waits for.
                    if (string.Equals(JsonConvert.DeserializeObject<QuareLioSendAndRecv>(message)?.service, "PushCmd", StringComparison.OrdinalIgnoreCase))
                    {
                        // The reply is stored before RecvFlag is raised, so a poller that sees the
                        // flag finds a message at index 0.
                        lock (ReceiveMessage)
                        {
                            ReceiveMessage.Add(message);
                            RecvFlag = true;
                        }
                    }

                    // Every text message, PushCmd replies included, is answered with a
                    // HeartbeatAck that echoes the received text in msg and carries a fixed sn.
                    QuareLioSendAndRecv res = new QuareLioSendAndRecv();
                    res.msg = message;
                    res.param = new QuareLioSendAndRecv.param();
                    res.service = "HeartbeatAck";
                    res.sn = "1006100301287";
                    res.version = "";
                    socket.Send(JsonConvert.SerializeObject(res, Formatting.Indented));
                };
                // Binary frames and pongs are only logged and do not refresh the deadline, so a
                // device that sends nothing else is dropped by the timer.
                socket.OnBinary = message =>
                {
                    //收到的是二进制时，用来支持文件功能，
                    log.Debug("received:" + message, System.Reflection.MethodBase.GetCurrentMethod());
                };
                socket.OnPong = message =>
                {
                    log.Debug("received:" + message, System.Reflection.MethodBase.GetCurrentMethod());
                };
            });


        }

        public static bool SavePersons(string SerialNo, PersonsInfo PersonsInfo, out string ErrMessage)
        {
            ErrMessage = null;


            //查找在线socket列表//如果在线，直接怕推，不在线，等待
            if (!CheckSerialNo(SerialNo, out var fd))
            {
                ErrMessage = "未找到设备";
                return false;
            }

            // The key comes from the configured Ip and Port, so the device must connect from
            // exactly that port; a connection from any other port reads as offline.
            if (!dic_Sockets.TryGetValue(fd.Ip + ":" + fd.Port.ToString(), out var socket))
            {
                ErrMessage = "设备离线";
                return false;
            }

            

            log.Debug("新增下发：" + JsonConvert.SerializeObject(PersonsInfo), System.Reflection.MethodBase.GetCurrentMethod());

            //组建命令


            int Re_trytimes = 0;
            // Sends the person with the next queued command, if any, and returns true once the
            // device answers; no answer, an error or the socket dropped returns false.
            while (dic_Sockets.ContainsKey(fd.Ip + ":" + fd.Port.ToString()))
            {

                try
                {
                    // Takes the device's oldest queued command, or "{}" when the queue is empty,
                    // and removes it so each queued command is sent once.
                    string Cmd = fd.pushCmd.Count > 0 ? fd.pushCmd[0].Cmd : "{}";
                    if (fd.pushCmd.Count > 0) fd.pushCmd.RemoveAt(0);

                    string SendMessage = string.Join(",", Cmd);
                    //开始翻译指定信息
                    QuareLioSendAndRecv SendMsg = new QuareLioSendAndRecv();
                    SendMsg.msg = "请求消息";
                    SendMsg.param = new QuareLioSendAndRecv.param();
                    SendMsg.service = "PushCmd";
                    SendMsg.sn = fd.SerialNo;
                    SendMsg.version = "";

                    // The record is built fresh on every pass; Wno becomes custom_id and FaceId
                    // becomes id_card.
                    QuareLioPerson hf = new QuareLioPerson();
                    //人员基本信息
                    if (PersonsInfo != null)
                    {
                        hf.custom_id = PersonsInfo.Wno;
                        hf.id_card = PersonsInfo.FaceId;
                        hf.name = PersonsInfo.Name;
                    }
                    //桩奥用 tag 可设置为“0”
                    hf.tag = "0";
                    //人员权限开始日期
                    hf.effectBegin = PersonsInfo.CreateTime;
                    //人员权限结束日期
                    //2000-01-01 09:00:00
                    hf.effectEnd = PersonsInfo.LeaveTime;

                    // Every verification and door-mode switch is sent as "0".
                    QuareLioFaceState fs = new QuareLioFaceState();
                    //是否开启远程验证
                    //0：关闭;1：开启
                    fs.RemoteVerificationEnable = "0";
                    fs.SingleDoor = "0";
                    fs.SingleMutual = "0";
                    fs.SingleCombination = "0";
                    fs.DoublePunish = "0";
                    fs.DoubleCombination = "0";
                    fs.DoubleOpenMutual = "0";                    
                    fs.SecondStepMethod = "0";
                    hf.state = fs;

                    // A single authorisation entry with the value "1".
                    string[] US = new string[] { "1" };
                    hf.user_auth = US;

                    SendMsg.param = hf;
                    // hf replaces the empty param set above, so the message sent is the PushCmd
                    // envelope carrying this person.
                    SendMessage = Newtonsoft.Json.JsonConvert.SerializeObject(SendMsg);
                    // The queued Cmd must be valid JSON for QuareLioPerson, or the outer catch
                    // returns false.
                    QuareLioPerson sm = JsonConvert.DeserializeObject<QuareLioPerson>(Cmd);


                    // Locking the socket stops two pushes to the same device from interleaving
                    // their waits; RecvFlag and ReceiveMessage are still shared across devices.
                    Monitor.Enter(socket);
                    try
                    {
                        // Clearing before the send keeps an older reply from being taken as the
                        // answer to this one.
                        RecvFlag = false;
                        ReceiveMessage.RemoveRange(0, ReceiveMessage.Count);
                        socket.Send(SendMessage);
                        DateTime sendTime = DateTime.Now;
                        // Waits for RecvFlag in 100 ms steps and resends every 3 s. After six
                        // resends it gives up with false. OnMessage sets RecvFlag when the device
                        // answers the PushCmd.
                        while (true) //循环内存二次验证
                        {
                            //查找接收数据内容
                            if (RecvFlag)
                            {
                                string resmessage;
                                try
                                {
                                    // The reply is parsed as a deviceprogress; a reply that fails
                                    // to parse is only logged and the push still counts as a
                                    // success.
                                    resmessage = ReceiveMessage[0];
                                    QuareLioSendAndRecv CommandResult = new QuareLioSendAndRecv();
                                    CommandResult.msg = "返回";
                                    CommandResult.param = new QuareLioSendAndRecv.param();
                                    CommandResult.service = "pushcmd";
                                    CommandResult.sn = "1006100301287";
                                    CommandResult.version = "";
                                    CommandResult.message = "aaa";
                                    CommandResult.param = JsonConvert.DeserializeObject<QuareLioSendAndRecv.deviceprogress>(ReceiveMessage[0]);
                                    resmessage = Newtonsoft.Json.JsonConvert.SerializeObject(CommandResult, Formatting.Indented);
                                }
                                catch (Exception ex)
                                {
                                    log.Error(ReceiveMessage[0], System.Reflection.MethodBase.GetCurrentMethod());
                                }

                                RecvFlag = false;
                                // An empty queue is refilled with a HeartbeatAck command, so the
                                // next push takes that as its Cmd instead of "{}".
                                if (fd.pushCmd.Count() == 0)
                                {
                                    fd.pushCmd.Add(new CmdInfo { Cmd = "{msg:\"接收到的心跳信息\",param:{},service:\"HeartbeatAck\",sn:\"1006100301287\",version:\"3.2\"}", LastModTime = DateTime.Now });
                                }
                                return true;
                            }

                            // Worked timing: the first send is at 0 s, resends follow at about 3,
                            // 6, 9, 12, 15 and 18 s while Re_trytimes goes from 0 to 5, and at
                            // about 21 s Re_trytimes is 6 and the call returns false.
                            if ((DateTime.Now - sendTime).TotalMilliseconds > 3000)
                            {
                                if (Re_trytimes > 5)
                                {
                                    return false;
                                }


                                socket.Send(SendMessage);
                                sendTime = DateTime.Now;
                                Re_trytimes++;

                            }

                            // The 100 ms sleep keeps the poll from spinning and sets how quickly a
                            // reply is noticed.
                            Thread.Sleep(100);

                        }
                    }
                    catch (Exception er)
                    {
                        // A send that throws ends the push with false; finally still releases the
                        // socket lock.
                        log.Debug(er.Message.ToString());
                        return false;
                    }
                    finally
                    {
                        //释放代码段
                        Monitor.Exit(socket);
                    }
                }
                catch (Exception ex)
                {
                    try
                    {

                        // Errors while building the message, including a queued Cmd that is not
                        // JSON, end here with false.
                        log.Error(ex.Message.ToString(), System.Reflection.MethodBase.GetCurrentMethod());
                    }
                    catch { }
                    return false;
                }

            }

            // The inner loop leaves only by return, so this point is reached only when the
            // connection vanished between the first lookup and the loop test.
            ErrMessage = "设备离线";
            return false;

            
        }

        public static bool RemovePersons(string SerialNo, string wno, out string ErrMessage)
        {
            ErrMessage = null;



            return true;
        }

        public static bool RemoveAllPersons(string SerialNo, out string ErrMessage)
        {
            ErrMessage = null;



            return true;
        }

        public static bool GetPersons(string SerialNo, out string[] WnoList, out string ErrMessage)
        {
            ErrMessage = null;
            WnoList = null;
           
            return true;
        }

        /// <summary>
        /// Counts up from 1 and wraps from int.MaxValue back to 0, so the value never overflows; it
        /// returns the new value as a decimal string.
        /// </summary>
        private static string get_id()
        {
            if (RequestId == int.MaxValue)
            {
                RequestId = 0;
            }
            else
            {
                RequestId++;
            }

            return RequestId.ToString();
        }

        /// <summary>
        /// Looks only in QuareLioFaceDevice, which UpdateFaceDeviceList fills with devices of Type
        /// 华安 alone.
        /// </summary>
        public static bool CheckSerialNo(string SerialNo,out FaceDeviceDataInfo FaceDeviceDataInfo)
        {
            return QuareLioFaceDevice.TryGetValue(SerialNo, out FaceDeviceDataInfo);
        }

        /// <summary>
        /// Removes the socket but leaves its deadline entry, so the socket's next message puts it
        /// back.
        /// </summary>
        private static void HeartBeatCall(object source, ElapsedEventArgs e)
        {
            // Reads the clock once so every entry in one pass is compared with the same time;
            // removing a key that is already gone does nothing.
            DateTime NowTime = DateTime.Now;
            foreach (var k in HeartBeatTioeOut)
            {
                if (k.Value < NowTime)
                {
                    //超时
                    dic_Sockets.TryRemove(k.Key, out _);
                }
            }
        }
    }
}
