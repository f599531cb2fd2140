/*
 * Keeps a TouchSocket TCP client connected to one device described by PointingDeviceDataInfo and
 * exchanges work-area notice frames with it. StartClientConnect closes any earlier client, tries
 * one connect to TCPHost:TCPPort, then starts a timer chosen by Way. For TCPClient a 10-second
 * check rebuilds the client while it is offline; for TCPServer a 60-second check reconnects the
 * same client. SendNoticeInfo, SendClearNoticeInfo and GetNoticeInfo write 8-byte frames, and
 * TcpClient_Received scans incoming bytes for the answer frames and sets NoticeSuccess from them.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TouchSocket.Core;
using TouchSocket.Sockets;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.PointingDevice
{
    public class LC_UWB
    {

        private TcpClient tcpClient;
        private PointingDeviceDataInfo PointingDeviceDataInfo;
        private bool Entrance;
        /// <summary>
        /// Set to false by SendNoticeInfo and set from d2 of each notice answer by
        /// TcpClient_Received, which runs on the receive thread.
        /// </summary>
        public bool NoticeSuccess;
        public bool WorkConfig;
        public byte WorkTime;
        private List<float> RefAnchorDis;
        private int RefAnchorCountTime;
        private float RefAnchorLocation;
        private int TunnelLengthAnchor;
        private int TunnelLengthAnchorCountTime;
        private List<float> TunnelLengthAnchorDis;
        public ConcurrentDictionary<int, List<float>> SafeDistanceDataList;
        public List<SafeDistanceSectionDataInfo> SafeSectionList;
        private System.Timers.Timer HeartBeatTimer;
        private System.Timers.Timer ConnectTimer;
        private System.Timers.Timer SafeDistanceTimer;
        public int Id { get; set; }
        public string Name { get; set; }
        public string Ip { get; set; }
        private int Port { get; set; }
        private string Host { get; set; }
        private int CDKey { get; set; }
        private float AreaDistanceStart { get; set; }
        private float AppendAreaDistanceStart { get; set; }
        private int RefAnchorId { get; set; }
        public LC_UWB(PointingDeviceDataInfo Pddi)
        {
            PointingDeviceDataInfo = Pddi;
            Ip = Pddi.TCPHost;
            Port = Pddi.TCPPort;
            Host = Pddi.TCPHost;
        }

        /// <summary>
        /// Stops all three timers before closing the client; every use is null-conditional, so this
        /// can run before StartClientConnect.
        /// </summary>
        public void Close()
        {
            try
            {
                HeartBeatTimer?.Stop();
                ConnectTimer?.Stop();
                SafeDistanceTimer?.Stop();
                tcpClient?.Close();
                tcpClient?.SafeDispose();
                LogMessage.Info("断开连接->============" + PointingDeviceDataInfo.Name + "===============");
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
                // A failed connect is logged and the timers below still start, so an unreachable
                // device is retried.
                try { tcpClient.Connect(); } catch (Exception ex) { LogMessage.Info(PointingDeviceDataInfo.Name + "-连接异常：" + ex.Message); }
                if (PointingDeviceDataInfo.Way == "UDP")
                {
                    throw new Exception("暂不支持UDP通信：" + PointingDeviceDataInfo.Way);
                }
                else if (PointingDeviceDataInfo.Way == "TCPClient")
                {
                    // Every 10 s HeartBeatCall checks the link and rebuilds the whole client while
                    // it is offline.
                    HeartBeatTimer = new System.Timers.Timer(10000) { AutoReset = true, Enabled = true };
                    HeartBeatTimer.Elapsed += HeartBeatCall;
                }
                else if (PointingDeviceDataInfo.Way == "TCPServer")
                {
                    // For TCPServer the same client is kept and reconnected every 60 s while it is
                    // offline.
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
                LogMessage.Info(PointingDeviceDataInfo.Name + "-重连异常：" + ex.Message);
            }
        }

        private Task TcpClient_Received(ITcpClient client, ReceivedDataEventArgs e)
        {
            try
            {
                // Only the answers to the notice frames are read: d2 = 1 while the device holds a notice.
                byte[] data = e.ByteBlock.Span.ToArray();
                // The bound i + 8 <= data.Length keeps a whole 8-byte frame inside the block; a
                // frame split across two receives is not matched.
                for (int i = 0; i + 8 <= data.Length; i++)
                {
                    // A frame needs 55 AA, then length 04, then BB at offset 7; at any other
                    // position the scan moves on by one byte.
                    if (data[i] != 0x55 || data[i + 1] != 0xAA || data[i + 2] != 0x04 || data[i + 7] != 0xBB) { continue; }
                    // Only answers to 0x91, 0x92 and 0x93 are read, and with several in one block
                    // the last one decides. Example: 55 AA 04 91 00 00 01 BB sets NoticeSuccess
                    // true; 55 AA 04 93 00 00 00 BB sets it false.
                    if (data[i + 3] == NoticeSetCmd || data[i + 3] == NoticeClearCmd || data[i + 3] == NoticeGetCmd)
                    {
                        NoticeSuccess = data[i + 6] == 1;
                    }
                    // After a whole frame the scan jumps past it: i += 7 plus the loop's i++ moves
                    // on 8 bytes.
                    i += 7;
                }
                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                LogMessage.Info(PointingDeviceDataInfo.Name + "-接收报文异常：" + ex.Message);
                return Task.CompletedTask;
            }
        }

        private Task TcpClient_Closed(ITcpClient client, ClosedEventArgs e)
        {
            LogMessage.Info(PointingDeviceDataInfo.Name + "断开连接->" + e.Message);
            return Task.CompletedTask;
        }

        private Task TcpClient_Connected(ITcpClient client, ConnectedEventArgs e)
        {
            LogMessage.Info(PointingDeviceDataInfo.Name + "连接成功->");
            return Task.CompletedTask;
        }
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

        /// <summary>
        /// Work-area notice frames, in the form of the base-station command frames
        /// (LC_Aoa.GetBaseIdCommand): 55 AA 04 cmd d0 d1 d2 BB; cmd 0x91 sets the notice (d0 type,
        /// d1 mode), 0x92 clears it, 0x93 asks for it. The device answers with the same cmd.
        /// </summary>
        private const byte NoticeSetCmd = 0x91, NoticeClearCmd = 0x92, NoticeGetCmd = 0x93;

        /// <summary>
        /// Builds 55 AA 04 cmd d0 d1 00 BB, so d2 is always 0 on send; a send exception is logged
        /// and not rethrown, so callers are not told of it.
        /// </summary>
        private void SendNoticeCmd(byte cmd, byte d0, byte d1)
        {
            try
            {
                tcpClient.Send(new byte[] { 0x55, 0xAA, 0x04, cmd, d0, d1, 0x00, 0xBB });
            }
            catch (Exception ex)
            {
                LogMessage.Info(PointingDeviceDataInfo.Name + "-发送通知异常：" + ex.Message);
            }
        }

        /// <summary>
        /// NoticeSuccess stays false until the device answers that it holds the notice.
        /// </summary>
        public void SendNoticeInfo(byte type, byte mode)
        {
            // Reset before sending, so only an answer frame received afterwards can set it true.
            NoticeSuccess = false;
            SendNoticeCmd(NoticeSetCmd, type, mode);
        }

        public void SendClearNoticeInfo()
        {
            // Clear and Get do not reset NoticeSuccess; their answers overwrite it with their own
            // d2.
            SendNoticeCmd(NoticeClearCmd, 0x00, 0x00);
        }

        public void GetNoticeInfo()
        {
            SendNoticeCmd(NoticeGetCmd, 0x00, 0x00);
        }

        public void SendWorkConfig(byte time)
        {
        }

        public bool SafeSectionInit()
        {
            return true;
        }

        public bool SafeDataAdd(int cardId, float distance)
        {
            return true;
        }

        private void SafeCalculate()
        {

        }

        private void SafeDistanceComputeCall(object sender, System.Timers.ElapsedEventArgs e)
        {
        }
    }


}
