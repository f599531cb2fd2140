using log4net.Appender;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using TouchSocket.Core;
using TouchSocket.Http;
using TouchSocket.Http.WebSockets;
using TouchSocket.Sockets;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Services;
using 隧道施工人员安全管理系统_WEB_.Statistics;
using 隧道施工人员安全管理系统_WEB_.Util;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Timers;
using 隧道施工人员安全管理系统_WEB_.APIModel;
using System.Windows.Forms;

namespace 隧道施工人员安全管理系统_WEB_.PlatformApi
{
    public partial class GeneralWS
    {
        public static int Id = 1; //客户注册的唯一的ID
        public static string Uuid = "";
        public static string AppKey = "";
        public static string SecretKey = "";
        private string ApiUrl = ""; // WebSocket 服务地址

        public static WebSocketClient client = new WebSocketClient(); // 创建一个 WebSocket 客户端实例
        public static System.Timers.Timer ConnectTimer = new System.Timers.Timer(); 
        public static System.Timers.Timer PushTimer = new System.Timers.Timer();

        public string PlatformName = null;

        private static ConcurrentBag<OnlinePeopleInfo> PersnsLocationList = new ConcurrentBag<OnlinePeopleInfo>(); // 缓存人员定位数据
        private static ConcurrentBag<EMFactorDataValue> EnvironmentMonitorList = new ConcurrentBag<EMFactorDataValue>(); // 缓存环境监测数据
        private static ConcurrentBag<PersonsRecordData> PersonsRecordList = new ConcurrentBag<PersonsRecordData>(); // 缓存出入门禁记录数据
        private static ConcurrentBag<GeneralSafaDistanceData> GeneralSafaDistanceList = new ConcurrentBag<GeneralSafaDistanceData>();

        private static ConcurrentDictionary<int, SendDataAndTime> SendData = new ConcurrentDictionary<int, SendDataAndTime>();

        private static Thread SendTh = new Thread(SendThCall); // 发送数据线程（独立）

        public string[] ActivePushData;

        private static long PushTickCount = 0;

        public static bool ConnectFlag = false;

        
        // 加载httpconfig参数 并初始化
        public void Init()
        {
            ApiUrl = MySqlCmdCollection.Instance.GetHttpConfig().ApiUrl;
            AppKey = MySqlCmdCollection.Instance.GetHttpConfig().AppKey;
            SecretKey = MySqlCmdCollection.Instance.GetHttpConfig().SecretKey;
            PlatformName = ConfigFileHelper.Get("平台选择");

            EventDispatcher.PersonsPoint += PersonsPointCall;  // 实时上传监听事件       
            EventDispatcher.PersonsAccess += PersonsAccessCall;  // 实时上传监听事件      
            EventDispatcher.EMSData += EMSDataCall;  // 实时上传监听事件
            EventDispatcher.StepDistanceData += StepDistanceCall;  // 实时上传监听事件
            
            if (client.Connected == false)
            {
                ConnectTimer.Elapsed += new ElapsedEventHandler(ConnectTimerCall); //到达时间的时候执行事件；
                ConnectTimer.Interval = 25000;//设置计时器的事件间隔（1000 = 1秒）
                ConnectTimer.AutoReset = true;//设置是执行一次（false）还是一直执行(true)；
                ConnectTimer.Enabled = true;//是否执行System.Timers.Timer.Elapsed事件；

                SendTh.Priority = ThreadPriority.Highest;
                SendTh.IsBackground = true;
                SendTh.Start();
                return;
            }

        }

        private static void SendThCall()
        {
            while (true)
            {
                for (int i = 1; i <= 1000; i++)
                {
                    if (SendData.ContainsKey(i))
                    {
                        switch (SendData[i].State)
                        {
                            case SendState.InitialState:
                                if (SendData[i].SendCnt < SettingHelper.Instance.CurrentSetting.MaxPlatformSendCnt)
                                {
                                    // 发送数据
                                    if (ConnectFlag == true)
                                    {
                                        client.Send(SendData[i].Data);
                                        SendData[i].SendCnt++;

                                        // 更新状态和时间
                                        SendData[i].State = SendState.AwaitState;
                                        SendData[i].Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                                    }
                                }
                                else
                                {
                                    // 超过最大发送次数，移除该数据
                                    while (SendData.TryRemove(i, out _)) { }
                                }
                                break;

                            case SendState.SuccessState:
                            case SendState.FailedState:
                                var finishedData = SendData[i];

                                _ = Task.Run(() =>
                                {
                                    LogOperationSettingHelper.Instance.SaveWebSocketLogData(new WebSocketLogData()
                                    {
                                        CMD = JsonConvert.DeserializeObject<GeneralWSRequestData>(finishedData.Data).Type,
                                        Response = finishedData.State == SendState.FailedState ? "发送失败" : "发送成功",
                                        CreateTime = DateTime.Now,
                                        Meg = "无"
                                    });
                                });
                                // 移除该数据
                                while (SendData.TryRemove(i, out _)) { }
                                break;

                            case SendState.TimeoutState:
                                // 重新发送数据
                                SendData[i].State = SendState.InitialState;
                                break;

                            case SendState.AwaitState:
                                // 检查是否超过响应超时时间
                                if (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - SendData[i].Timestamp >= SettingHelper.Instance.CurrentSetting.MaxPlatformResponseTimeOut)
                                {
                                    // 更新状态为超时状态
                                    SendData[i].State = SendState.TimeoutState;
                                }
                                break;
                        }
                    }
                }
                Thread.Sleep(1000);
            }
        }

        private void CreateData()
        {
            List<OnlinePeopleInfo> PersnsLocation = new List<OnlinePeopleInfo>();

            while (PersnsLocationList.TryTake(out var personSafeEntity))
            {
                PersnsLocation.Add(personSafeEntity);
            }

            List<EMFactorDataValue> EnvironmentMonitor = new List<EMFactorDataValue>();

            while (EnvironmentMonitorList.TryTake(out var fixedPointEnvironmentEntity))
            {
                EnvironmentMonitor.Add(fixedPointEnvironmentEntity);
            }

            List<PersonsRecordData> PersonsRecord = new List<PersonsRecordData>();
            while (PersonsRecordList.TryTake(out PersonsRecordData personRecordEntity))
            {
                PersonsRecord.Add(personRecordEntity);
            }

            List<GeneralSafaDistanceData> GeneralSafaDistance = new List<GeneralSafaDistanceData>();
            while (GeneralSafaDistanceList.TryTake(out var PersonsStaticEntity))
            {
                GeneralSafaDistance.Add(PersonsStaticEntity);
            }

            foreach (var item in ActivePushData)
            {
                switch (item)
                {
                    case "Punchcard":
                        // 推送数据
                        foreach (OnlinePeopleInfo customData in PersnsLocation)
                        {
                            GeneralWSRequestData generaldata = CreateGeneralData(customData, "Punchcard");


                            string genearlJsonData = JsonConvert.SerializeObject(generaldata);
                            if (!SendData.TryAdd(idx, new SendDataAndTime() { Data = genearlJsonData }))
                                LogHelpUI.Info($"--------------- WebSocket推送失败");

                            if (idx < 1000)
                                idx++;
                            else
                            {
                                idx = 1;
                            }
                        }
                        break;
                    case "Sensors":
                        // 推送数据
                        foreach (EMFactorDataValue customData in EnvironmentMonitor)
                        {
                            GeneralWSRequestData generaldata = CreateGeneralData(customData, "Sensors");

                            string genearlJsonData = JsonConvert.SerializeObject(generaldata);
                            if (!SendData.TryAdd(idx, new SendDataAndTime() { Data = genearlJsonData }))
                                LogHelpUI.Info($"--------------- WebSocket推送失败");

                            if (idx < 1000)
                                idx++;
                            else
                            {
                                idx = 1;
                            }
                        }
                        break;
                    case "VideoRealTimeInfo":
                        // 推送数据
                        foreach (PersonsRecordData customData in PersonsRecord)
                        {
                            GeneralWSRequestData generaldata = CreateGeneralData(customData, "VideoRealTimeInfo");

                            string genearlJsonData = JsonConvert.SerializeObject(generaldata);
                            if (!SendData.TryAdd(idx, new SendDataAndTime() { Data = genearlJsonData }))
                                LogHelpUI.Info($"--------------- WebSocket推送失败");

                            if (idx < 1000)
                                idx++;
                            else
                            {
                                idx = 1;
                            }
                        }
                        break;
                    case "PersonStaticPosition":
                        // 推送数据
                        foreach (GeneralSafaDistanceData customData in GeneralSafaDistance)
                        {
                            GeneralWSRequestData generaldata = CreateGeneralData(customData, "PersonStaticPosition");

                            string genearlJsonData = JsonConvert.SerializeObject(generaldata);
                            if (!SendData.TryAdd(idx, new SendDataAndTime() { Data = genearlJsonData }))
                                LogHelpUI.Info($"--------------- WebSocket推送失败");

                            if (idx < 1000)
                                idx++;
                            else
                            {
                                idx = 1;
                            }
                        }
                        break;
                }
            }
        }


        private void PushTimerCall(object sender, ElapsedEventArgs e)
        {
            PushTimer.Enabled = false;

            if (client.Connected == true)
            {
                CreateData(); // 打包数据
            }

                if (PushTickCount >= 1000)
                    PushTickCount = 0;
                else
                    PushTickCount = PushTickCount + 1;


            PushTimer.Enabled = true;
                
        }


        private void ConnectTimerCall(object sender, ElapsedEventArgs e)
        {
            ConnectTimer.Enabled = false;

            if (ConnectFlag == false)
            {
                /* 建立Websocket链接; */
                string url = ApiUrl.Replace("https", "wss").Replace("http", "ws") + $"/device-access/device/v1/access/{AppKey}/{SecretKey}";
                // 配置WebSocket连接信息
                var config = new TouchSocketConfig() //加载配置
                    .SetRemoteIPHost(url)//远程地址
                    .ConfigureContainer(a =>//容器的配置顺序应该在最前面
                    {
                        a.AddConsoleLogger();//添加一个控制台日志注入（注意：在maui中控制台日志不可用）
                    })
                    .ConfigurePlugins(a =>
                    {
                        a.Add<ReconnectionPlugin>();

                        // 使用WebSocket
                        a.Add<WebSocketPlugin>()
                        .SetCallback((IWebSocket client, HttpContextEventArgs e) =>
                        {/*此处进行连接请求的验证，签名校验通过时允许请求，否则不允许请求。*/
                            if (e.Context.Request.IsGet() &&
                            e.Context.Request.Headers.Get("Upgrade").Equals("websocket", StringComparison.OrdinalIgnoreCase) &&
                            e.Context.Request.Headers.Get("Connection").Equals("Upgrade", StringComparison.OrdinalIgnoreCase) &&
                            e.Context.Request.Headers.Get("Sec-WebSocket-Key").Equals("dGhlIHNhbXBsZSBub25jZQ==")
                            )
                            {
                                string NonceStr = e.Context.Request.Headers.Get("NonceStr");
                                string Timestamp = e.Context.Request.Headers.Get("Timestamp");
                                string DataMd5 = e.Context.Request.Headers.Get("DataMd5");
                                string clientMd5 = GetMd5FromString(Timestamp + NonceStr + AppKey);
                                if (clientMd5 == DataMd5)
                                {
                                    e.IsPermitOperation = true;//允许请求
                                }
                                else
                                {
                                    e.IsPermitOperation = false;//不允许请求
                                }
                            }
                            return EasyTask.CompletedTask;
                        });
                    });

                try
                {
                    client.Setup(config); // 注册Websocket服务
                    client.Connect();
                }
                catch (Exception ex)
                {
                    LogHelpUI.Info($"Websocket连接失败 : {ex.Message}");
                    ConnectTimer.Enabled = true;
                    return;
                }

                client.Closed -= Ws_Closed;
                client.Closed += Ws_Closed; // 注册关闭事件
                client.Received -= Ws_Received;
                client.Received += Ws_Received; // 注册接收事件

                GeneralWSRequestData connectdata = new GeneralWSRequestData();
                connectdata.Type = "Connecting";
                connectdata.SenderType = "DeviceAccess";
                connectdata.Version = "2.2.2";
                connectdata.CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

#if DEBUG
                LogHelpUI.Info("Websocket开始连接 连接信息：" + JsonConvert.SerializeObject(connectdata));
#endif

                client.Send(JsonConvert.SerializeObject(connectdata)); // 发送连接请求
                

                ConnectFlag = true;

                PushTimer.Elapsed -= new ElapsedEventHandler(PushTimerCall);
                PushTimer.Elapsed += new ElapsedEventHandler(PushTimerCall); //到达时间的时候执行事件；
                PushTimer.Interval = 9500;//设置计时器的事件间隔（1000 = 1秒）
                PushTimer.AutoReset = true;//设置是执行一次（false）还是一直执行(true)；
                PushTimer.Enabled = true;//是否执行System.Timers.Timer.Elapsed事件；
            }

            ConnectTimer.Enabled = true;//是否执行System.Timers.Timer.Elapsed事件；                
        }
        
        // --- **** 订阅事件 **** --- /
        private void StepDistanceCall(StepDistanceData data)
        {
            GeneralSafaDistanceData generalSafaDistanceData = new GeneralSafaDistanceData();
            
            generalSafaDistanceData.PersonnelUUID = data.PersonnelUUID;
            generalSafaDistanceData.RegionModelIndexId = data.SchemeDataId;
            generalSafaDistanceData.LocationModelIndexId = data.BuildLocationModelIndexId;
            generalSafaDistanceData.ModelBuildIndexId = data.BuildModelIndexId;
            generalSafaDistanceData.FromTimestamp = data.FromTimestamp;
            generalSafaDistanceData.EndTimestamp = data.Timestamp;
            generalSafaDistanceData.StationaryDistance = data.StationaryDistance;
            generalSafaDistanceData.StationaryDuration = data.StationaryDuration;


            if (generalSafaDistanceData.StationaryDistance > 1 && generalSafaDistanceData.StationaryDuration > 5000
                && PushTickCount % 10 == 0)
                GeneralSafaDistanceList.Add(generalSafaDistanceData);
        }
        private void EMSDataCall(EMFactorDataValue data)
        {
            if (PushTickCount % 10 == 0)
                EnvironmentMonitorList.Add(data);
        }
        private void PersonsAccessCall(PersonsRecordData data)
        {
            PersonsRecordList.Add(data);
        }
        private void PersonsPointCall(OnlinePeopleInfo data)
        {
            if (PushTickCount % 10 == 0)

                PersnsLocationList.Add(data);
        }


        // --- **** WebSocket收发事件 **** --- /
        private Task Ws_Closed(IWebSocketClient client, TouchSocket.Sockets.ClosedEventArgs e)
        {
            LogHelpUI.Info(e.ErrorMessage);
            ConnectFlag = false;

            return EasyTask.CompletedTask;
        }

        private Task Ws_Received(IWebSocketClient client, WSDataFrameEventArgs e)
        {
            // 接收消息响应            
            string receivedText = e.DataFrame.ToText(); 
            ResponseDataHandle(receivedText);

            return EasyTask.CompletedTask;
        }

        private void ResponseDataHandle(string json_data)
        {
            try
            {
                GeneralWsResponseData generalWsResponseData = JsonConvert.DeserializeObject<GeneralWsResponseData>(json_data);

                int id = generalWsResponseData.Id;
                string type = generalWsResponseData.Type;
                string msg = generalWsResponseData.Msg;
                if (type == "connectResult")
                {
                    if (msg == "SUCCESS")
                    {       
                        LogHelpUI.Info("------------Websocket连接成功");
                    }
                    else
                    {
                        LogHelpUI.Info("------------Websocket连接失败");
                    }
                }
                else
                {
                    if (type.Equals("SendAck") && msg.Equals("SUCCESS"))
                    {
                        SendData[id].State = SendState.SuccessState;
                    }
                    else
                    {
                        SendData[id].State = SendState.FailedState;
                    }
                }
                    
            }
            catch (Exception e)
            {
                LogHelpUI.Info($"处理返回数据 : {e  }");
            }
        }


        // --- **** 方法 **** --- /
        public static string GetMd5FromString(string sInput)
        {
            Encoding unicode = new UnicodeEncoding();

            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            return BitConverter.ToString(md5.ComputeHash(unicode.GetBytes(sInput))).Replace("-", "");
        }

        // 随机生成指定长度的字符串
        public string GetRandomStr(int length)
        {
            int m = Guid.NewGuid().ToString().Length - length;
            // 不超过guid长度
            if (m >= 0)
            {
                string s = Guid.NewGuid().ToString().Substring(new Random(Guid.NewGuid().GetHashCode()).Next(m), length);
                char[] chArray = s.ToCharArray();

                // 随机转换为大写字母
                Random random = new Random();
                for (var i = 0; i < chArray.Length; i++)
                {
                    if (random.Next(2) == 1)
                    {
                        chArray[i] = char.ToUpper(chArray[i]);
                    }
                }
                return string.Join("", chArray);
            }
            else
            {
                string tempStr = null;
                for (int i = 0; i < length; i++)
                {
                    tempStr += Guid.NewGuid().GetHashCode().ToString("X").Substring(0, 1);
                }
                return tempStr;
            }
        }
    }

    public class GeneralWsResponseData
    {
        public int Id { get; set; }
        public string Type { get; set; }
        public string Msg { get; set;}
        public object Data { get; set; }
    }

    public class SendDataAndTime
    {
        public int SendCnt { get; set; }
        /*
            初始状态
            发送中待响应
            发送失败
            响应超时
            发送成功
        */
        public SendState State { get; set; }
        public long Timestamp { get; set; }
        public string Data { get; set; }
    }
}
