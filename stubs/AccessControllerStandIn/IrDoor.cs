// Stand-in for an infrared door controller (002_WEB's IrAccess): a TCP server on 127.0.x.x that
// accepts the program's connection and sends a heartbeat frame every second in IrAccess's framing:
//   AA 55 <len hi> <len lo> <cmd> <sum>   (len = whole frame, big-endian; cmd 0 = heartbeat;
//   sum = low byte of the sum of the bytes before it)
// Usage: AccessControllerStandIn [127.x.y.z:]<port> ir
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace AccessControllerStandIn
{
    public class IrDoor
    {
        readonly TcpListener listener;
        int connections;

        public IrDoor(IPAddress address, int port)
        {
            listener = new TcpListener(address, port);
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public string Address => ((IPEndPoint)listener.LocalEndpoint).Address.ToString();

        public int Connections => connections;

        public Action<string> Log = Console.WriteLine;

        public void Start()
        {
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "ir door" }.Start();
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
                new Thread(() => Beat(client)) { IsBackground = true }.Start();
            }
        }

        void Beat(TcpClient client)
        {
            using (client)
            {
                var frame = new byte[] { 0xAA, 0x55, 0x00, 0x06, 0x00, 0x00 };
                frame[5] = (byte)(frame[0] + frame[1] + frame[2] + frame[3] + frame[4]);
                try
                {
                    while (true)
                    {
                        client.GetStream().Write(frame, 0, frame.Length);
                        Thread.Sleep(1000);
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }
        }
    }
}
