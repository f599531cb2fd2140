// Stand-in for a key-alarm screen: a UDP socket on 127.0.x.x that receives the program's
// key-alarm frames (LC_KeyAlarm) and keeps them. Frames starting 4C 45 ("LE", the screen frame:
// [2] sequence, [3] group, [4] state 01) are answered with the end frame 4C 45 <seq> <group> 07 00 00;
// the 21-byte control frames of KeyAlarmStatistics ([7] sequence, [8] 0x30, [9] group, [10] count)
// get the same end frame with their sequence and group.
// Usage: KeyAlarmStandIn [127.x.y.z:]<port>
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace KeyAlarmStandIn
{
    public class KeyAlarmDevice
    {
        readonly UdpClient udp;
        readonly List<byte[]> frames = new List<byte[]>();

        public KeyAlarmDevice(IPAddress address, int port)
        {
            udp = new UdpClient(new IPEndPoint(address, port));
        }

        public int Port => ((IPEndPoint)udp.Client.LocalEndPoint).Port;

        public string Address => ((IPEndPoint)udp.Client.LocalEndPoint).Address.ToString();

        /// <summary>The frames received so far.</summary>
        public List<byte[]> Frames { get { lock (frames) return new List<byte[]>(frames); } }

        public Action<string> Log = Console.WriteLine;

        public void Start()
        {
            new Thread(ReceiveLoop) { IsBackground = true, Name = "key-alarm screen" }.Start();
        }

        public void Stop() => udp.Close();

        void ReceiveLoop()
        {
            while (true)
            {
                IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                byte[] data;
                try { data = udp.Receive(ref remote); }
                catch (SocketException) { continue; }
                catch (ObjectDisposedException) { return; }
                lock (frames) frames.Add(data);
                Log("frame from " + remote + ": " + BitConverter.ToString(data, 0, Math.Min(data.Length, 24)));
                byte seq, group;
                if (data.Length >= 5 && data[0] == 0x4C && data[1] == 0x45 && data[4] == 0x01) { seq = data[2]; group = data[3]; }
                else if (data.Length >= 11 && data[8] == 0x30) { seq = data[7]; group = data[9]; }
                else continue;
                byte[] end = { 0x4C, 0x45, seq, group, 0x07, 0x00, 0x00 };
                try { udp.Send(end, end.Length, remote); } catch (SocketException) { }
            }
        }

        public static void Main(string[] args)
        {
            string arg = args.Length > 0 ? args[0] : "127.0.0.1:9800";
            int colon = arg.LastIndexOf(':');
            var address = colon < 0 ? IPAddress.Loopback : IPAddress.Parse(arg.Substring(0, colon));
            var device = new KeyAlarmDevice(address, int.Parse(arg.Substring(colon + 1)));
            device.Start();
            Console.WriteLine("key-alarm screen on udp " + device.Address + ":" + device.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
