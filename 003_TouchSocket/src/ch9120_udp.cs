/*
 * Binds a UDP socket to port 60000 on every local address from a background thread, retrying every
 * three seconds until the bind succeeds; Connected then turns true so callers know UDPrece is
 * usable.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace 基站配置工具
{
    public static class ch9120_udp
    {
        public static UdpClient UDPrece;
        public static bool Connected = false;
        static Thread th1;
        public static void InitUdp() {
            th1 = new Thread(Connect);
            th1.IsBackground = true;
            th1.Start();
        }
        static void Connect() {
            while (true) {
                try {
                    UDPrece = new UdpClient(new IPEndPoint(IPAddress.Any, 60000));
                    // Receive calls then fail after two seconds with no data instead of blocking
                    // forever.
                    UDPrece.Client.ReceiveTimeout = 2000;
                    Connected = true;
                    break;
                }
                catch (Exception ex) {
                    Console.WriteLine(ex.Message);
                    Thread.Sleep(3000);
                }
            }
        }
        public static void Close() {
            // Still null until the first bind succeeds, so an earlier Close does nothing.
            if (UDPrece != null) UDPrece.Close();
        }
    }
}
