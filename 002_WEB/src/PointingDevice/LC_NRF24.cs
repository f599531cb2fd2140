using System.Threading;
using System.Threading.Tasks;
using log4net;
using System.Timers;
using TouchSocket.Core;
using TouchSocket.Sockets;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.PointingDevice
{
    /// <summary>
    /// Manages one locator device over a TouchSocket TCP client, with one timer for heartbeats and
    /// one for reconnecting.
    /// </summary>
    public class LC_NRF24
    {
        private TcpClient tcpClient;
        string ip;
        int port;
        string host;
        private PointingDeviceDataInfo PointingDeviceDataInfo;
        private System.Timers.Timer HeartBeatTimer;
        private System.Timers.Timer ConnectTimer;

        /// <summary>
        /// 设备IP
        /// </summary>
        public string Ip { get => null; set { } }
        /// <summary>
        /// 设备端口
        /// </summary>
        private int Port { get => 0; set { } }
        /// <summary>
        /// 设备主机名
        /// </summary>
        private string Host { get => null; set { } }

        /// <summary>
        /// 定位器
        /// </summary>
        /// <param name="Pddi">定位设备信息</param>
        public LC_NRF24(PointingDeviceDataInfo Pddi)
        {
            // The device info must be stored first, because the next three lines read Ip, Port and
            // Host from it.
            PointingDeviceDataInfo = Pddi;
            Ip = PointingDeviceDataInfo.Ip;
            Port = PointingDeviceDataInfo.Port;
            Host = PointingDeviceDataInfo.Host;
            // The constructor starts connecting right away, so creating an instance is enough to
            // open the device connection.
            StartClientConnect();

        }

        /// <summary>
        /// 关闭设备
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// 开始socket客户端连接
        /// </summary>
        public void StartClientConnect()
        {
        }

        /// <summary>
        /// 重连
        /// </summary>
        private void Connect(object source, System.Timers.ElapsedEventArgs e)
        {
        }

        /// <summary>
        /// 接收信息
        /// </summary>
        private Task TcpClient_Received(ITcpClient client, ReceivedDataEventArgs e)
        {
            return null;
        }

        /// <summary>
        /// 连接断开事件
        /// </summary>
        private Task TcpClient_Closed(ITcpClient client, ClosedEventArgs e)
        {
            return null;
        }

        /// <summary>
        /// 链接连接事件
        /// </summary>
        private Task TcpClient_Connected(ITcpClient client, ConnectedEventArgs e)
        {
            return null;
        }

        /// <summary>
        /// 心跳机制
        /// </summary>
        private void HeartBeatCall(object source, System.Timers.ElapsedEventArgs e)
        {
        }
    }
}
