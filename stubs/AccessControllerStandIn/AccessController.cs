// Stand-in for an access controller: a TCP server on 127.0.x.x speaking the protocol of the TcpClass
// SDK replacement (stubs/TcpClass): 02 <cmd> <conNo> <len lo> <len hi> <payload> <sum> 03.
// 0x21 keeps a card (index u32, cardNo u32, …) under its index, 0x22 removes all cards; each is
// answered 02 <cmd> <conNo> 00 00 00 <sum> 03; a frame with a bad sum is answered with status 1.
// Usage: AccessControllerStandIn [127.x.y.z:]<port>   (with a second argument "ir": IrDoor.cs)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace AccessControllerStandIn
{
    public class AccessController
    {
        readonly TcpListener listener;
        readonly Dictionary<int, int> cards = new Dictionary<int, int>();
        int connections;

        public AccessController(IPAddress address, int port)
        {
            listener = new TcpListener(address, port);
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public string Address => ((IPEndPoint)listener.LocalEndpoint).Address.ToString();

        public int Connections => connections;

        /// <summary>The cards held: index → card number.</summary>
        public Dictionary<int, int> Cards { get { lock (cards) return new Dictionary<int, int>(cards); } }

        public Action<string> Log = Console.WriteLine;

        public void Start()
        {
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "access controller" }.Start();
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
                var stream = client.GetStream();
                try
                {
                    while (true)
                    {
                        byte[] head = Read(stream, 5);
                        int len = head[3] | head[4] << 8;
                        byte[] rest = Read(stream, len + 2);
                        var frame = new byte[5 + rest.Length];
                        head.CopyTo(frame, 0);
                        rest.CopyTo(frame, 5);
                        byte status = 0;
                        if (frame[0] != 0x02 || frame[frame.Length - 1] != 0x03 || frame[frame.Length - 2] != Sum(frame, frame.Length - 2)) status = 1;
                        else if (frame[1] == 0x21)
                        {
                            int index = BitConverter.ToInt32(frame, 5), cardNo = BitConverter.ToInt32(frame, 9);
                            lock (cards) cards[index] = cardNo;
                            Log("card " + cardNo + " at " + index);
                        }
                        else if (frame[1] == 0x22)
                        {
                            lock (cards) cards.Clear();
                            Log("all cards removed");
                        }
                        else status = 2;
                        var reply = new byte[] { 0x02, frame[1], frame[2], status, 0, 0, 0, 0x03 };
                        reply[6] = Sum(reply, 6);
                        stream.Write(reply, 0, reply.Length);
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }
        }

        static byte[] Read(Stream stream, int n)
        {
            var b = new byte[n];
            for (int got = 0; got < n;)
            {
                int r = stream.Read(b, got, n - got);
                if (r <= 0) throw new IOException("closed");
                got += r;
            }
            return b;
        }

        static byte Sum(byte[] data, int count)
        {
            int s = 0;
            for (int i = 0; i < count; i++) s += data[i];
            return (byte)s;
        }

        public static void Main(string[] args)
        {
            string arg = args.Length > 0 ? args[0] : "127.0.0.1:9801";
            int colon = arg.LastIndexOf(':');
            var address = colon < 0 ? IPAddress.Loopback : IPAddress.Parse(arg.Substring(0, colon));
            if (args.Length > 1 && args[1] == "ir")
            {
                var door = new IrDoor(address, int.Parse(arg.Substring(colon + 1)));
                door.Start();
                Console.WriteLine("infrared door controller on " + door.Address + ":" + door.Port);
                Thread.Sleep(Timeout.Infinite);
            }
            var controller = new AccessController(address, int.Parse(arg.Substring(colon + 1)));
            controller.Start();
            Console.WriteLine("access controller on " + controller.Address + ":" + controller.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
