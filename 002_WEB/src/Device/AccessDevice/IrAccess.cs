/*
 * Maintains a TCP connection to one infrared access door and splits the data the door sends into
 * length-prefixed frames. The constructor fixes the address from the device record and prepares a
 * 10-second auto-reset timer. StartClientConnect starts that timer and also tries to connect at
 * once. Each Connect attempt builds a fresh TouchSocket client and stops the timer only on
 * success. The Closed handler re-enters StartClientConnect, so a dropped link goes back into the
 * retry cycle.
 */
using 隧道施工人员安全管理系统_WEB_.Data;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using TouchSocket.Core;
using TouchSocket.Sockets;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.Device.AccessDevice
{
    public class IrAccess
    {
        private TouchSocket.Sockets.TcpClient tcpClient;
        private string Vender;
        private int ProductID;
        private string DeviceName;
        private AccessDeviceDataInfo AccessDeviceDataInfo;
        private int DeviceAddr;
        private System.Timers.Timer ConnectTimer;

        public string Ip { get; set; }
        private int Port { get; set; }
        private string Host { get; set; }
        private int InterlockTime { get; set; }

        public IrAccess(AccessDeviceDataInfo Pddi)
        {
            this.AccessDeviceDataInfo = Pddi;
            this.Ip = Pddi.Ip;
            this.Port = Pddi.Port;
            this.Host = this.Ip + ":" + this.Port.ToString();

            this.ConnectTimer = new System.Timers.Timer(10000);
            this.ConnectTimer.Elapsed += Connect;
            this.ConnectTimer.AutoReset = true;

        }


        /// <summary>
        /// Throws NullReferenceException when no connection was ever attempted. Stops the reconnect
        /// timer and closes the connection without the Closed handler connecting it again.
        /// </summary>
        public void Close()
        {
            this.ConnectTimer.Stop();
            this.tcpClient.Closed -= TcpClient_Closed;
            this.tcpClient.Close();


        }

        public void StartClientConnect()
        {
            this.ConnectTimer.Start();
            this.Connect(null, null);
        }
        private void Connect(object source, System.Timers.ElapsedEventArgs e)
        {
            object LockObj = new object();
            lock (LockObj)
            {
                // A client that exists, has a socket and is online is left alone, so timer ticks
                // after a successful connect do nothing.
                if (this.tcpClient != null)
                {
                    if (this.tcpClient.MainSocket != null)
                    {
                        if (this.tcpClient.Online == true) return;
                    }
                }

                // Each attempt replaces the client with a new instance and hooks its three
                // handlers afresh.
                tcpClient = new TouchSocket.Sockets.TcpClient();//实例化对象
                {
                    tcpClient.Received += TcpClient_Received;  // 收到数据回调
                    tcpClient.Closed += TcpClient_Closed;      // 连接断开回调
                    tcpClient.Connected += TcpClient_Connected;
                    //根据配置文件设置启动端口和IP
                    try
                    {
                        // Both the receive buffer and the IrHandleAdapter are sized 1024 × 1024 ×
                        // 10 = 10,485,760 bytes.
                        tcpClient.Setup(new TouchSocketConfig()//载入配置 
                            .SetRemoteIPHost(new IPHost("" + this.Ip + ":" + Convert.ToString(Port) + ""))//远程地址
                            .SetBufferLength(1024 * 1024 * 10)//缓冲长度
                            .SetDataHandlingAdapter(() => { return new IrHandleAdapter(1024 * 1024 * 10); }));                   // 设置包长度   

                        //客户端连接到服务器
                        tcpClient.Connect();//连接

                        LogHelper.Info("以太网设备(Ip：" + this.AccessDeviceDataInfo.Ip + " ,Port:" + this.AccessDeviceDataInfo.Port + ")" + "连接成功");
                        this.ConnectTimer.Stop();//连接成功后关定时器
                        return;
                    }
                    catch (Exception ec)
                    {
                        // A failed connect is swallowed. The timer keeps running and tries again
                        // 10 s later.
                        return;
                    }
                }
            }
        }


        //收到数据
        private Task TcpClient_Received(TouchSocket.Sockets.ITcpClient client, TouchSocket.Sockets.ReceivedDataEventArgs e)
        {
            //解析ReceiverBuffer


            int index = 0;
            byte[] RecData;
            // Walks the received block frame by frame, with index marking the start of the next
            // unread frame.
            while (index < e.ByteBlock.Total)
            {
                byte[] Remaining = e.ByteBlock.Span.Slice(index, e.ByteBlock.Total - index).ToArray();
                if (Remaining.Length < 4) break;
                // Bytes 2 and 3 hold the frame length big-endian, and the length counts the whole
                // frame. On little-endian hardware, feeding them swapped into BitConverter reads
                // that length. For example, 0x00 at [2] and 0x14 at [3] gives 20.
                int Len = BitConverter.ToInt16(new byte[] { Remaining[3], Remaining[2] }, 0);
                // Parsing stops on a zero or negative length, or on one longer than the remaining
                // bytes. A truncated or malformed frame therefore ends the loop instead of reading
                // past the data.
                if (Len <= 0 || Len > Remaining.Length) break;
                RecData = new byte[Len];
                Array.Copy(Remaining, 0, RecData, 0, Len);

                index = index + Len;
            }
            return EasyTask.CompletedTask;
        }

        //关闭
        private Task TcpClient_Closed(TouchSocket.Sockets.ITcpClient client, TouchSocket.Sockets.ClosedEventArgs e)
        {
            // Restarts the 10 s reconnect cycle and makes an immediate attempt (not after Close).
            StartClientConnect();
            return EasyTask.CompletedTask;
        }

        //开启
        private Task TcpClient_Connected(TouchSocket.Sockets.ITcpClient client, TouchSocket.Sockets.ConnectedEventArgs e)
        {
            return EasyTask.CompletedTask;
        }

        //发送命令
        private void SendCmd(IrCmd d)
        {
        }

        private byte CalculateChecksum(byte[] data, int len)
        {
            int sum = 0;
            for (int i = 0; i < len; i++)
            {
                sum += data[i];
            }
            // Sums the first len bytes and keeps the low 8 bits. For example, 0xFF + 0x02 = 0x101
            // gives 0x01.
            return (byte)(sum & 0xFF);
        }
    }
}
