// Stand-in for a positioning (UWB / NRF24) or step device: a TCP server on 127.0.x.x that accepts
// the program's client connection and answers the work-area notice frames of LC_UWB:
//   55 AA 04 <cmd> <d0> <d1> <d2> BB
//   cmd 91 set notice (d0 type, d1 mode), 92 clear notice, 93 query notice
// Each is answered with the same cmd, d0/d1 the notice held and d2 = 1 while a notice is on.
// Anything else is ignored.
// Usage: PositioningStandIn [127.x.y.z:]<port>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace PositioningStandIn
{
    public class PositioningDevice
    {
        readonly TcpListener listener;
        int connections;

        public PositioningDevice(IPAddress address, int port)
        {
            listener = new TcpListener(address, port);
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public string Address => ((IPEndPoint)listener.LocalEndpoint).Address.ToString();

        /// <summary>Connections accepted so far.</summary>
        public int Connections => connections;

        /// <summary>The notice held: on, type and mode.</summary>
        public bool NoticeOn { get; private set; }
        public byte NoticeType { get; private set; }
        public byte NoticeMode { get; private set; }

        /// <summary>Called with every notice frame received.</summary>
        public Action<string> Log = Console.WriteLine;

        public void Start()
        {
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "positioning device" }.Start();
        }

        public void Stop() => listener.Stop();

        void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                Interlocked.Increment(ref connections);
                Log("connected: " + client.Client.RemoteEndPoint);
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                var pending = new List<byte>();
                byte[] buffer = new byte[1024];
                try
                {
                    int n;
                    while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        for (int i = 0; i < n; i++) pending.Add(buffer[i]);
                        while (pending.Count >= 8)
                        {
                            if (pending[0] != 0x55 || pending[1] != 0xAA || pending[2] != 0x04 || pending[7] != 0xBB)
                            {
                                pending.RemoveAt(0);
                                continue;
                            }
                            byte[] answer = Answer(pending[3], pending[4], pending[5]);
                            pending.RemoveRange(0, 8);
                            if (answer != null) stream.Write(answer, 0, answer.Length);
                        }
                    }
                }
                catch (IOException) { }
                Log("disconnected");
            }
        }

        byte[] Answer(byte cmd, byte type, byte mode)
        {
            switch (cmd)
            {
                case 0x91: NoticeOn = true; NoticeType = type; NoticeMode = mode; Log($"notice set: type {type}, mode {mode}"); break;
                case 0x92: NoticeOn = false; Log("notice cleared"); break;
                case 0x93: Log("notice queried: " + (NoticeOn ? "on" : "off")); break;
                default: return null;
            }
            return new byte[] { 0x55, 0xAA, 0x04, cmd, NoticeType, NoticeMode, (byte)(NoticeOn ? 1 : 0), 0xBB };
        }

        static void Main(string[] args)
        {
            string[] host = (args.Length > 0 ? args[0] : "9001").Split(':');
            var device = new PositioningDevice(host.Length > 1 ? IPAddress.Parse(host[0]) : IPAddress.Loopback, int.Parse(host[host.Length - 1]));
            device.Start();
            Console.WriteLine("positioning device stand-in on " + device.listener.LocalEndpoint);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
