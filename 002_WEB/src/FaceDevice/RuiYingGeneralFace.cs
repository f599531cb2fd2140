/*
 * Runs a WebSocket server that face terminals connect to, tracks their connections and sends them
 * person commands. Each open socket is kept in ClientConnectInfo under its connection Id. A
 * terminal whose DeviceInfo serial number passes FaceDeviceRecognition.CheckDevice is kept in
 * RuiYingFaceDevice, with that connection Id in ConnectInfo. SavePersons, RemovePersons,
 * RemoveAllPersons and GetPersons go through Request, which finds the socket through both maps,
 * sends a command, then polls the shared ReceiveMessage list that OnMessage fills for the reply
 * with the same requestID. A 15-second heartbeat drops dead connections and refreshes each
 * device's EnableInfo.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Fleck;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.UserApplication;
using 隧道施工人员安全管理系统_WEB_.Statistics;
using System.Threading;

namespace 隧道施工人员安全管理系统_WEB_.FaceDevice
{
    public static class RuiYingGeneralFace
    {
        private static WebSocketServer server;
        /// <summary>
        /// Registered terminals by serial number; ConnectInfo holds the Id of the socket the
        /// terminal registered on, and is set to empty when that socket closes.
        /// </summary>
        public static Dictionary<string, FaceDeviceDataInfo> RuiYingFaceDevice = new Dictionary<string, FaceDeviceDataInfo>();
        /// <summary>
        /// Open sockets keyed by ConnectionInfo.Id as a string, each with the time it was last seen
        /// available; socket callbacks, the heartbeat and Request all lock it before use.
        /// </summary>
        public static Dictionary<string, ClientConnectInfo> ClientConnectInfo = new Dictionary<string, ClientConnectInfo>();
        /// <summary>
        /// Every 15000 ms this runs HeartBeatCall, once StartClientConnect has subscribed and
        /// started it.
        /// </summary>
        private static System.Timers.Timer HeartBeatTimer = new System.Timers.Timer(15000);
        private static int RequestId = 0;

        /// <summary>
        /// Raw text of replies to Request, appended by OnMessage and cleared by Request before each
        /// send; RecvFlag turns true once something has been added since the last clear.
        /// </summary>
        private static List<string> ReceiveMessage = new List<string>();
        private static bool RecvFlag = false;
        public static bool InitFlag = false;

        /// <summary>
        /// Stops the heartbeat and disposes the server; exceptions are swallowed, so this can also
        /// run when nothing was started.
        /// </summary>
        public static void Close()
        {
            try
            {
                HeartBeatTimer.Stop();
                if(server != null)
                {
                    server.Dispose();
                }
            }
            catch(Exception ) { }
        }

        /// <summary>
        /// Restarts the listener, so terminals must connect again and send DeviceInfo before
        /// Request can reach them; the one-second pause comes between disposing the old server and
        /// binding the same port again.
        /// </summary>
        public static void UpdateFaceDeviceList()
        {
            Close();
            Thread.Sleep(1000);
            StartClientConnect();
        }

        public static void StartClientConnect()
        {
            try
            {
          
                // Listens on all interfaces at port 48502 and offers the faceAccess subprotocol.
                server  = new WebSocketServer("ws://0.0.0.0:48502");
                server.SupportedSubProtocols = new[] { "faceAccess"};
                server.Start(socket =>
                {
                    // A new socket is only recorded by its connection Id; it is tied to a serial
                    // number later, when the terminal sends DeviceInfo.
                    socket.OnOpen = () =>
                    {
                        LogMessage.Debug(socket.ConnectionInfo.Id + "m连接成功" + socket.ConnectionInfo.Host.ToString() + ":" + socket.ConnectionInfo.ClientPort);
                        ClientConnectInfo Client = new ClientConnectInfo() { Socket = socket, Time = DateTime.Now, Connected = true };
                        lock (ClientConnectInfo)
                        {
                            ClientConnectInfo[socket.ConnectionInfo.Id.ToString()] = Client;
                        }
                    };
                    // The connection entry is removed and every device bound to it gets an empty
                    // ConnectInfo, so Request reports it offline and the next heartbeat marks it
                    // 设备离线.
                    socket.OnClose = () =>
                    {
                        LogMessage.Debug(socket.ConnectionInfo.Id + "m断开连接" + socket.ConnectionInfo.Host.ToString() + ":" + socket.ConnectionInfo.ClientPort);
                        lock (ClientConnectInfo)
                        {
                            ClientConnectInfo.Remove(socket.ConnectionInfo.Id.ToString());
                        }
                        lock (RuiYingFaceDevice)
                        {
                            foreach (FaceDeviceDataInfo ii in RuiYingFaceDevice.Values.Where(d => d.ConnectInfo == socket.ConnectionInfo.Id.ToString()))
                            {
                                ii.ConnectInfo = "";
                            }
                        }
                    };
                    socket.OnMessage = message =>
                    {
                            if(message == "") { return; }
                        try
                        {
                            // A message without an operator key throws here and is only logged by
                            // the catch below; the DeviceInfo and SetPersonApiInfo branches also
                            // need requestID.
                            Dictionary<string, object> MessageInfo = JsonConvert.DeserializeObject<Dictionary<string, object>>(message);
                            // DeviceInfo is always answered with success and its serialNo echoed
                            // as Code, whether or not the serial is registered.
                            if (MessageInfo["operator"].ToString() == "DeviceInfo")
                            {
                                DataBody DeviceInformation = new DataBody();
                                DeviceInformation.Success = true;
                                DeviceInformation.Code = MessageInfo["serialNo"].ToString();
                                // A registered terminal is kept by its serial number with the Id of its connection.
                                if (CheckSerialNo(DeviceInformation.Code, out string SerialNo, out FaceDeviceDataInfo Face))
                                {
                                    Face.ConnectInfo = socket.ConnectionInfo.Id.ToString();
                                    lock (RuiYingFaceDevice)
                                    {
                                        RuiYingFaceDevice[SerialNo] = Face;
                                    }
                                }
                                RequestInfo DeviceInformationInfo = new RequestInfo()
                                {
                                    RequestId = Convert.ToInt32(MessageInfo["requestID"]),
                                    OperatorName = "DeviceInfo",
                                    Success = true,
                                    DataBody = DeviceInformation
                                };
                                try
                                {
                                    socket.Send(JsonConvert.SerializeObject(DeviceInformationInfo));
                                }
                                catch (Exception ex)
                                {
                                    LogMessage.Debug(ex.Message);
                                }
                            }
                            else if(MessageInfo["operator"].ToString() == "SetPersonApiInfo")
                            {
                                // SetPersonApiInfo is acknowledged with success and no data;
                                // nothing is stored.
                                RequestInfo DeviceInformationInfo = new RequestInfo()
                                {
                                    RequestId = Convert.ToInt32(MessageInfo["requestID"]),
                                    OperatorName = "SetPersonApiInfo",
                                    Success = true
                                };
                                try
                                {
                                    socket.Send(JsonConvert.SerializeObject(DeviceInformationInfo));
                                }
                                catch (Exception ex)
                                {
                                    LogMessage.Debug(ex.Message);
                                }
                            }
                            else
                            {
                                // Any other message answers a request sent to the terminal.
                                lock (ReceiveMessage)
                                {
                                    // The text is kept unparsed; Request parses it later and
                                    // matches on requestID.
                                    ReceiveMessage.Add(message);
                                    RecvFlag = true;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            LogMessage.Debug("1111111111" + e.Message);
                        }
                    };
                    socket.OnError = (Exception e) =>
                    {
                        LogMessage.Debug(e.Message);
                    };

                });
                // Removing the handler before adding it keeps a single HeartBeatCall subscription
                // on the static timer when StartClientConnect runs again after
                // UpdateFaceDeviceList.
                HeartBeatTimer.Elapsed -= HeartBeatCall;
                HeartBeatTimer.Elapsed += HeartBeatCall;
                HeartBeatTimer.Start();
            }
            catch (Exception ex)
            {
                LogMessage.Info("监听程序异常->" + ex.Message);
            }
        }


        /// <summary>
        /// Sends AddPerson with the person's Wno as code, together with Name and CardId; the reply
        /// body is not used.
        /// </summary>
        public static bool SavePersons(string SerialNo, PersonsInfo PersonsInfo, out string ErrMessage)
        {
            try
            {
                return Request(SerialNo, "AddPerson", new { code = PersonsInfo.Wno, name = PersonsInfo.Name, cardId = PersonsInfo.CardId }, out _, out ErrMessage);
            }
            catch (Exception ex)
            {
                ErrMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Deletes by code, the same value that SavePersons sends from Wno.
        /// </summary>
        public static bool RemovePersons(string SerialNo, string code, out string ErrMessage)
        {
            try
            {
                return Request(SerialNo, "DeletePerson", new { code = code }, out _, out ErrMessage);
            }
            catch (Exception ex)
            {
                ErrMessage = ex.Message;
                return false;
            }
        }

        public static bool RemoveAllPersons(string SerialNo, out string ErrMessage)
        {
            try
            {
                return Request(SerialNo, "DeleteAllPerson", null, out _, out ErrMessage);
            }
            catch (Exception ex)
            {
                ErrMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns the string array in the reply's data field; a successful reply without data
        /// gives an empty list, not a failure. Example:
        /// {"requestID":7,"success":true,"data":["A01","A02"]} gives WnoList ["A01","A02"].
        /// </summary>
        public static bool GetPersons(string SerialNo, out string[] WnoList, out string ErrMessage)
        {
            try
            {
                // Set before Request because the out parameter must also be assigned on the early
                // false return.
                WnoList = new string[0];
                if (Request(SerialNo, "GetPersons", null, out JObject Reply, out ErrMessage) == false) return false;
                WnoList = Reply["data"]?.ToObject<string[]>() ?? new string[0];
                return true;
            }
            catch (Exception ex)
            {
                ErrMessage = ex.Message;
                WnoList = new string[0];
                return false;
            }
        }

        private static bool TimeSync(string SerialNo, out string ErrMessage)
        {
            try
            {
                ErrMessage = "";
                return true;
            }
            catch (Exception ex)
            {
                ErrMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Keys are copied under the lock and each one is looked up again, because OnOpen and
        /// OnClose can change the map between iterations.
        /// </summary>
        private static void HeartBeatCall(object source, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                List<string> OutId;
                lock (ClientConnectInfo)
                {
                    OutId = ClientConnectInfo.Keys.ToList<string>();
                }
                foreach (string ii in OutId)
                {
                    lock (ClientConnectInfo)
                    {
                        if (ClientConnectInfo.ContainsKey(ii) == false) { continue; }
                        // Time is refreshed on every tick where the socket is available, so an
                        // unavailable entry is removed on the first tick more than 60 s after it
                        // was last seen available. Example: seen at t=0 and unavailable
                        // afterwards, it is kept at t=15 through t=60 and removed at about t=75.
                        ClientConnectInfo[ii].Connected = ClientConnectInfo[ii].Socket.IsAvailable;
                        if (ClientConnectInfo[ii].Connected)
                        {
                            ClientConnectInfo[ii].Time = DateTime.Now;
                        }
                        else
                        {
                            if (DateTime.Now > ClientConnectInfo[ii].Time.AddSeconds(60))
                            {
                                ClientConnectInfo.Remove(ii);
                            }
                        }
                    }
                }

                #region 设备更新
                lock (RuiYingFaceDevice)
                {
                    // EnableInfo shows the connection Id of a bound device, or 设备离线 when
                    // ConnectInfo is empty.
                    foreach (FaceDeviceDataInfo ii in RuiYingFaceDevice.Values)
                    {
                        if (ii.ConnectInfo == "")
                        {
                            ii.EnableInfo = "设备离线";
                        }
                        else
                        {
                            ii.EnableInfo = ii.ConnectInfo;
                        }
                    }
                }
                #endregion
            }
            catch (Exception exception)
            {
                LogMessage.Error(exception);
            }
        }

        /// <summary>
        /// Counts up to 999999 and then wraps: from 999999 the increment gives 1000000, which is
        /// reset, so the next Id is 0.
        /// </summary>
        public static int GetId()
        {
            RequestId++;
            if (RequestId > 999999)
            {
                RequestId = 0;
            }

            return RequestId;
        }

        /// <summary>
        /// SerialNo is the input unchanged; whether the device is known, and its record, come from
        /// FaceDeviceRecognition.CheckDevice.
        /// </summary>
        public static bool CheckSerialNo(string path, out string SerialNo, out FaceDeviceDataInfo FaceDeviceDataInfo)
        {
            SerialNo = path;
            return FaceDeviceRecognition.CheckDevice(path, out FaceDeviceDataInfo);
        }

        /// <summary>
        /// Sends {"operator","requestID","data"} to the terminal registered with SerialNo and waits
        /// up to 3 seconds for its reply with the same requestID; true when the reply says success.
        /// </summary>
        private static bool Request(string SerialNo, string OperatorName, object Data, out JObject Reply, out string ErrMessage)
        {
            Reply = null;
            ErrMessage = "";
            IWebSocketConnection Socket = null;
            // Both maps are locked in this order. A device counts as online only when its serial
            // is registered and its ConnectInfo names an entry in ClientConnectInfo; a null
            // ConnectInfo is looked up as empty and is not found.
            lock (RuiYingFaceDevice)
            lock (ClientConnectInfo)
            {
                if (RuiYingFaceDevice.TryGetValue(SerialNo, out FaceDeviceDataInfo Face) && ClientConnectInfo.TryGetValue(Face.ConnectInfo ?? "", out ClientConnectInfo Client))
                {
                    Socket = Client.Socket;
                }
            }
            if (Socket == null)
            {
                ErrMessage = "设备不在线";
                return false;
            }
            int Id = GetId();
            lock (ReceiveMessage)
            {
                // Clearing before the send drops replies left from earlier requests, so only
                // replies that arrive after this point are searched.
                ReceiveMessage.Clear();
                RecvFlag = false;
            }
            Socket.Send(JsonConvert.SerializeObject(new Dictionary<string, object> { ["operator"] = OperatorName, ["requestID"] = Id, ["data"] = Data }));
            // Polls 30 times with 100 ms sleeps, about 3 s. Each poll parses every stored reply
            // again and takes the first one whose requestID equals Id.
            for (int i = 0; i < 30; i++)
            {
                lock (ReceiveMessage)
                {
                    Reply = RecvFlag ? ReceiveMessage.Select(JObject.Parse).FirstOrDefault(m => (int?)m["requestID"] == Id) : null;
                }
                if (Reply != null) break;
                Thread.Sleep(100);
            }
            if (Reply == null)
            {
                ErrMessage = "设备无应答";
                return false;
            }
            // Success needs success to be boolean true; a missing, null or false value reports
            // 设备操作失败.
            if ((bool?)Reply["success"] != true)
            {
                ErrMessage = "设备操作失败";
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Time is when the socket was last seen available; HeartBeatCall removes the entry once 60 s
    /// have passed since then.
    /// </summary>
    public class ClientConnectInfo
    {
        public IWebSocketConnection Socket { get; set; }
        public DateTime Time { get; set; }
        public bool Connected { get; set; }
    }
}
