/*
 * Keeps a TouchSocket TCP client connected to one device described by StepDeviceDataInfo.
 * StartClientConnect closes any earlier client, builds a new one for TCPHost:TCPPort, tries one
 * connect, then starts a timer chosen by Way. For TCPClient a one-second check rebuilds the whole
 * client while it is offline; for TCPServer a 60-second check reconnects the same client.
 * Connection and disconnection events are logged.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using TouchSocket.Core;
using TouchSocket.Sockets;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.PointingDevice
{
    public class LC_STEP
    {

        private TcpClient tcpClient;
        private StepDeviceDataInfo StepDeviceDataInfo;
        private System.Timers.Timer HeartBeatTimer;
        private System.Timers.Timer ConnectTimer;
        public int Id { get; set; }
        public string Ip { get; set; }
        private int Port { get; set; }
        private string Host { get; set; }
        public LC_STEP(StepDeviceDataInfo Sdd)
        {
            StepDeviceDataInfo = Sdd;
            Ip = Sdd.TCPHost;
            Port = Sdd.TCPPort;
            Host = Sdd.TCPHost;
        }

        /// <summary>
        /// Stops both timers before closing the client, so no tick starts a reconnect on a client
        /// being disposed; every use is null-conditional, so this can run before
        /// StartClientConnect.
        /// </summary>
        public void Close()
        {
            try
            {
                HeartBeatTimer?.Stop();
                ConnectTimer?.Stop();
                tcpClient?.Close();
                tcpClient?.SafeDispose();
                LogMessage.Info("断开连接->============" + StepDeviceDataInfo.Name + "===============");
            }
            catch (Exception) { }

        }

        public void StartClientConnect()
        {
            try
            {
                // Closing first means a restart from HeartBeatCall leaves no earlier timer or
                // client running beside the new ones.
                Close();
                TouchSocketConfig config = new TouchSocketConfig();
                config.SetRemoteIPHost(Host + ":" + Port)
                    .ConfigurePlugins(a =>
                    {
                    });
                tcpClient = new TcpClient();
                tcpClient.Connected = TcpClient_Connected;
                tcpClient.Closed = TcpClient_Closed;
                tcpClient.Received = TcpClient_Received;
                tcpClient.Setup(config);
                // The connect is attempted before Way is checked, so for "UDP" a TCP connect has
                // already been tried when the exception is thrown and logged. A failed connect is
                // logged and the timers below still start, so an unreachable device is retried.
                try { tcpClient.Connect(); } catch (Exception ex) { LogMessage.Info(StepDeviceDataInfo.Name + "-连接异常：" + ex.Message); }
                if (StepDeviceDataInfo.Way == "UDP")
                {
                    throw new Exception("暂不支持UDP通信：" + StepDeviceDataInfo.Way);
                }
                else if (StepDeviceDataInfo.Way == "TCPClient")
                {
                    // A new timer is created on each restart; the previous one was stopped by
                    // Close at the top of this method.
                    HeartBeatTimer = new System.Timers.Timer(1000) { AutoReset = true, Enabled = true };
                    HeartBeatTimer.Elapsed += HeartBeatCall;
                }
                else if (StepDeviceDataInfo.Way == "TCPServer")
                {
                    // For TCPServer the same client is kept and Connect is only called again,
                    // every 60 s, while it is offline.
                    ConnectTimer = new System.Timers.Timer(60000) { AutoReset = true, Enabled = true };
                    ConnectTimer.Elapsed += Connect;
                }
                else
                {
                    LogMessage.Info(StepDeviceDataInfo.Name + "数据通信方式错误：" + StepDeviceDataInfo.Way);
                }

            }
            catch (Exception ex) { LogMessage.Error(ex); }
        }

        /// <summary>
        /// Reconnects the existing client in place; a failure is logged and tried again on the next
        /// tick.
        /// </summary>
        private void Connect(object source, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                if (!tcpClient.Online)
                {
                    tcpClient.Connect();
                }
            }
            catch (Exception ex)
            {
                LogMessage.Info(StepDeviceDataInfo.Name + "-重连异常：" + ex.Message);
            }
        }

        private Task TcpClient_Received(ITcpClient client, ReceivedDataEventArgs e)
        {
            try
            {

                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                LogMessage.Info(StepDeviceDataInfo.Name + "-接收报文异常：" + ex.Message);
                return Task.CompletedTask;
            }
        }

        private Task TcpClient_Closed(ITcpClient client, ClosedEventArgs e)
        {
            LogMessage.Info(StepDeviceDataInfo.Name + "断开连接->" + e.Message);
            return Task.CompletedTask;
        }

        private Task TcpClient_Connected(ITcpClient client, ConnectedEventArgs e)
        {
            LogMessage.Info(StepDeviceDataInfo.Name + "连接成功->");
            return Task.CompletedTask;
        }
        /// <summary>
        /// Runs every second for TCPClient: an offline client is discarded and rebuilt through
        /// StartClientConnect, which also replaces this timer; exceptions are ignored until the
        /// next tick.
        /// </summary>
        private void HeartBeatCall(object source, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                if (!tcpClient.Online)
                {
                    StartClientConnect();
                }
            }
            catch (Exception ex) { }
        }
    }


}
