/*
 * Keeps a TouchSocket TCP connection to one positioning device described by a
 * PointingDeviceDataInfo. The constructor copies the address fields and calls StartClientConnect.
 * That method closes any earlier client and timers, builds a new client with log-only event
 * handlers, and connects. It then picks a watchdog by the device's Way: a 10-second timer that
 * rebuilds the client when it is offline, or a 60-second timer that reconnects the existing
 * client. Close stops both timers and disposes the client, swallowing any error.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using System.Timers;
using TouchSocket.Core;
using TouchSocket.Sockets;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.PointingDevice
{
    public class LC_NRF24
    {
        private TcpClient tcpClient;
        string ip;
        int port;
        string host;
        /// <summary>
        /// Supplies Name for log lines and Way, which selects the reconnection timer.
        /// </summary>
        private PointingDeviceDataInfo PointingDeviceDataInfo;
        private System.Timers.Timer HeartBeatTimer;
        private System.Timers.Timer ConnectTimer;

        public int Id { get; set; }

        /// <summary>
        /// 设备IP
        /// </summary>
        public string Ip { get => ip; set => ip = value; }
        /// <summary>
        /// 设备端口
        /// </summary>
        private int Port { get => port; set => port = value; }
        /// <summary>
        /// 设备主机名
        /// </summary>
        private string Host { get => host; set => host = value; }

        /// <summary>
        /// 定位器
        /// </summary>
        /// <param name="Pddi">定位设备信息</param>
        public LC_NRF24(PointingDeviceDataInfo Pddi)
        {
            PointingDeviceDataInfo = Pddi;
            Ip = PointingDeviceDataInfo.Ip;
            Port = PointingDeviceDataInfo.Port;
            // The connection uses Host and Port; Ip is stored but not used for connecting.
            Host = PointingDeviceDataInfo.Host;
            StartClientConnect();

        }

        /// <summary>
        /// 关闭设备
        /// </summary>
        public void Close()
        {
            try
            {
                // Each step uses ?. so Close also works before any client or timer exists, as on
                // the first StartClientConnect.
                HeartBeatTimer?.Stop();
                ConnectTimer?.Stop();
                tcpClient?.Close();
                tcpClient?.SafeDispose();
                LogMessage.Info("断开连接->============" + PointingDeviceDataInfo.Name + "===============");
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 开始socket客户端连接
        /// </summary>
        public void StartClientConnect()
        {
            try
            {
                // Closing first means a rebuild never leaves an older client or timer running
                // alongside the new one.
                Close();
                TouchSocketConfig config = new TouchSocketConfig();
                config.SetRemoteIPHost(Host + ":" + Port);
                tcpClient = new TcpClient();
                tcpClient.Connected = TcpClient_Connected;
                tcpClient.Closed = TcpClient_Closed;
                tcpClient.Received = TcpClient_Received;
                tcpClient.Setup(config);
                tcpClient.Connect();
                if (PointingDeviceDataInfo.Way == "UDP")
                {
                    throw new Exception("暂不支持UDP通信：" + PointingDeviceDataInfo.Way);
                }
                else if (PointingDeviceDataInfo.Way == "TCPClient")
                {
                    // TCPClient: every 10 seconds, HeartBeatCall rebuilds the whole client through
                    // StartClientConnect whenever it is offline.
                    HeartBeatTimer = new System.Timers.Timer(10000) { AutoReset = true, Enabled = true };
                    HeartBeatTimer.Elapsed += HeartBeatCall;
                }
                else if (PointingDeviceDataInfo.Way == "TCPServer")
                {
                    // TCPServer: every 60 seconds, Connect retries on the existing client when it
                    // is offline.
                    ConnectTimer = new System.Timers.Timer(60000) { AutoReset = true, Enabled = true };
                    ConnectTimer.Elapsed += Connect;
                }
                else
                {
                    LogMessage.Info(PointingDeviceDataInfo.Name + "数据通信方式错误：" + PointingDeviceDataInfo.Way);
                }
            }
            catch (Exception ex) { LogMessage.Error(ex); }
        }

        /// <summary>
        /// 重连
        /// </summary>
        private void Connect(object source, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Only the Online flag is checked, and an online client is left as it is; errors
                // from Connect are only logged.
                if (!tcpClient.Online)
                {
                    tcpClient.Connect();
                }
            }
            catch (Exception ex)
            {
                LogMessage.Info(PointingDeviceDataInfo.Name + "-重连异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 接收信息
        /// </summary>
        private Task TcpClient_Received(ITcpClient client, ReceivedDataEventArgs e)
        {
            // Received data is ignored.
            return Task.CompletedTask;
        }

        /// <summary>
        /// 连接断开事件
        /// </summary>
        private Task TcpClient_Closed(ITcpClient client, ClosedEventArgs e)
        {
            LogMessage.Info(PointingDeviceDataInfo.Name + "断开连接->" + e.Message);
            return Task.CompletedTask;
        }

        /// <summary>
        /// 链接连接事件
        /// </summary>
        private Task TcpClient_Connected(ITcpClient client, ConnectedEventArgs e)
        {
            LogMessage.Info(PointingDeviceDataInfo.Name + "连接成功->");
            return Task.CompletedTask;
        }

        /// <summary>
        /// 心跳机制
        /// </summary>
        private void HeartBeatCall(object source, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                if (!tcpClient.Online)
                {
                    // This runs on a timer thread. StartClientConnect stops this timer and creates
                    // a new one for TCPClient, so the heartbeat continues on the new timer.
                    StartClientConnect();
                }
            }
            catch (Exception ex) { }
        }
    }
}
