// Stand-in for an environment (gas) monitor: a Modbus TCP server on 127.0.0.1 holding 16-bit
// registers. It answers function 03 (read holding registers) with the registers' values, with
// exception 02 (illegal data address) when a register was never set, and with exception 01 for any
// other function. A float takes two registers, big-endian, high word first.
// Usage: GasMonitorStandIn [127.x.y.z:]<port> [register=value ...]   (a value with a '.' is a
// float, else an int16), e.g. GasMonitorStandIn 5020 16390=250 16392=20.9
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GasMonitorStandIn
{
    public class GasMonitor
    {
        readonly ConcurrentDictionary<int, ushort> registers = new ConcurrentDictionary<int, ushort>();
        readonly TcpListener listener;
        int requests;
        int open;

        public GasMonitor(IPAddress address, int port)
        {
            listener = new TcpListener(address, port);
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>Read requests answered so far.</summary>
        public int Requests => requests;

        /// <summary>Connections open now.</summary>
        public int Open => open;

        /// <summary>Milliseconds to wait before each answer (a slow device).</summary>
        public int Delay { get; set; }

        public void SetInt16(int address, short value) => registers[address] = (ushort)value;

        public void SetFloat(int address, float value)
        {
            byte[] b = BitConverter.GetBytes(value);
            registers[address] = (ushort)(b[3] << 8 | b[2]);
            registers[address + 1] = (ushort)(b[1] << 8 | b[0]);
        }

        public void Start()
        {
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "gas monitor" }.Start();
        }

        public void Stop() => listener.Stop();

        void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            Interlocked.Increment(ref open);
            using (client)
            {
                NetworkStream stream = client.GetStream();
                byte[] head = new byte[7];
                try
                {
                    while (ReadExactly(stream, head))
                    {
                        // The MBAP protocol identifier in bytes 2 and 3 is neither checked nor
                        // set, only echoed back, whereas Modbus TCP uses 0 there.
                        byte[] pdu = new byte[(head[4] << 8 | head[5]) - 1];
                        if (!ReadExactly(stream, pdu)) break;
                        byte[] answer = Answer(pdu);
                        Thread.Sleep(Delay);
                        byte[] frame = new byte[7 + answer.Length];
                        Array.Copy(head, frame, 4);
                        frame[4] = (byte)((answer.Length + 1) >> 8);
                        frame[5] = (byte)(answer.Length + 1);
                        frame[6] = head[6];
                        Array.Copy(answer, 0, frame, 7, answer.Length);
                        stream.Write(frame, 0, frame.Length);
                        Interlocked.Increment(ref requests);
                    }
                }
                catch (IOException) { }
            }
            Interlocked.Decrement(ref open);
        }

        byte[] Answer(byte[] pdu)
        {
            if (pdu[0] != 3 || pdu.Length < 5) return new byte[] { (byte)(pdu[0] | 0x80), 1 };
            // The quantity is not checked. Modbus limits a read of holding registers to 1 to 125
            // registers and answers exception 03 (illegal data value) otherwise, but here a count
            // of 0 gets an empty normal answer, and any other count is read as long as each
            // register in the range is set.
            int start = pdu[1] << 8 | pdu[2], count = pdu[3] << 8 | pdu[4];
            byte[] answer = new byte[2 + count * 2];
            answer[0] = 3;
            answer[1] = (byte)(count * 2);
            for (int i = 0; i < count; i++)
            {
                if (!registers.TryGetValue(start + i, out ushort value)) return new byte[] { 0x83, 2 };
                answer[2 + i * 2] = (byte)(value >> 8);
                answer[3 + i * 2] = (byte)value;
            }
            return answer;
        }

        static bool ReadExactly(Stream stream, byte[] buffer)
        {
            int got = 0;
            while (got < buffer.Length)
            {
                int n = stream.Read(buffer, got, buffer.Length - got);
                if (n == 0) return false;
                got += n;
            }
            return true;
        }

        static void Main(string[] args)
        {
            string[] host = (args.Length > 0 ? args[0] : "502").Split(':');
            var monitor = new GasMonitor(host.Length > 1 ? IPAddress.Parse(host[0]) : IPAddress.Loopback, int.Parse(host[host.Length - 1]));
            for (int i = 1; i < args.Length; i++)
            {
                string[] kv = args[i].Split('=');
                if (kv[1].Contains(".")) monitor.SetFloat(int.Parse(kv[0]), float.Parse(kv[1], CultureInfo.InvariantCulture));
                else monitor.SetInt16(int.Parse(kv[0]), short.Parse(kv[1]));
            }
            monitor.Start();
            Console.WriteLine("gas monitor stand-in: Modbus TCP on " + monitor.listener.LocalEndpoint);
            int shown = -1;
            while (true)
            {
                Thread.Sleep(1000);
                if (monitor.Requests != shown) Console.WriteLine("read requests answered: " + (shown = monitor.Requests));
            }
        }
    }
}
