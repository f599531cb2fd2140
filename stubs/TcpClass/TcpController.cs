// Replacement of the access controller vendor's TcpClass SDK (namespace TcpClass.Controller): only
// the members 002_WEB's AoPoSdk calls, written from that caller; not the SDK itself. It speaks to
// the controller over TCP (client to the controller's ip:port), one command and one reply at a time:
//   request  02 <cmd> <conNo> <len lo> <len hi> <payload> <sum> 03
//   reply    02 <cmd> <conNo> <status> <len lo> <len hi> <payload> <sum> 03     (status 0 = done)
// sum = low byte of the sum of all bytes before it. Commands: 0x21 set a card
// (payload: index u32, cardNo u32, id u16, condition u8, 3 time bytes, the extra data), 0x22 remove all cards.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace TcpClass.Controller
{
    public enum EmRetInterface
    {
        ACE_S_OK = 0,
        ACE_E_FAIL = 1,
        ACE_E_COMM = 2,
    }

    public delegate void AcsEventHandler(RAcsEvent Event, TTCPControllerBase Object);
    public delegate void AcsConnectedHandler(bool link);

    public class TTCPControllerBase
    {
        /// <summary>Local address and port of the client as the caller sets them (kept, not bound).</summary>
        public string IPAddress;
        public int IPPort;
        /// <summary>Last socket error code (0 when none).</summary>
        public int lerr;

        public event AcsEventHandler OnEvent;
        public event AcsConnectedHandler OnConnected;

        protected void RaiseConnected(bool link) => OnConnected?.Invoke(link);
        protected void RaiseEvent(RAcsEvent e) => OnEvent?.Invoke(e, this);
    }

    /// <summary>The link to one controller; In holds the last reply (unmanaged, 512 bytes).</summary>
    public class TTCPController : TTCPControllerBase
    {
        readonly object sync = new object();
        readonly string host;
        readonly int port;
        TcpClient client;

        public IntPtr In { get; } = Marshal.AllocHGlobal(512);

        public TTCPController(string host, int port)
        {
            this.host = host;
            this.port = port;
        }

        public bool Connected => client != null;

        /// <summary>Connects to the controller; false (and lerr set) when it cannot be reached.</summary>
        public bool Start()
        {
            lock (sync)
            {
                if (client != null) return true;
                var c = new TcpClient();
                try
                {
                    c.Connect(host, port);
                    c.ReceiveTimeout = 3000;
                }
                catch (SocketException ex)
                {
                    c.Close();
                    lerr = ex.ErrorCode;
                    return false;
                }
                client = c;
                lerr = 0;
            }
            RaiseConnected(true);
            return true;
        }

        public void Close()
        {
            TcpClient c;
            lock (sync) { c = client; client = null; }
            if (c == null) return;
            c.Close();
            RaiseConnected(false);
        }

        /// <summary>Sends one command and reads its reply into In; null when the link fails.</summary>
        internal byte[] Command(byte cmd, byte conNo, byte[] payload)
        {
            if (!Start()) return null;
            lock (sync)
            {
                try
                {
                    var frame = new List<byte> { 0x02, cmd, conNo, (byte)payload.Length, (byte)(payload.Length >> 8) };
                    frame.AddRange(payload);
                    frame.Add(Sum(frame, frame.Count));
                    frame.Add(0x03);
                    var stream = client.GetStream();
                    stream.Write(frame.ToArray(), 0, frame.Count);
                    byte[] head = Read(stream, 6);
                    int len = head[4] | head[5] << 8;
                    byte[] rest = Read(stream, len + 2);
                    var reply = new byte[6 + rest.Length];
                    head.CopyTo(reply, 0);
                    rest.CopyTo(reply, 6);
                    if (reply[0] != 0x02 || reply[1] != cmd || reply[reply.Length - 1] != 0x03 || reply[reply.Length - 2] != Sum(reply, reply.Length - 2))
                        throw new IOException("bad reply");
                    Marshal.Copy(reply, 0, In, Math.Min(reply.Length, 512));
                    return reply;
                }
                catch (Exception ex) when (ex is IOException || ex is SocketException || ex is ObjectDisposedException)
                {
                    lerr = (ex as SocketException)?.ErrorCode ?? (ex.InnerException as SocketException)?.ErrorCode ?? -1;
                    client?.Close();
                    client = null;
                    return null;
                }
            }
        }

        static byte[] Read(NetworkStream stream, int n)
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

        static byte Sum(IList<byte> data, int count)
        {
            int s = 0;
            for (int i = 0; i < count; i++) s += data[i];
            return (byte)s;
        }
    }

    /// <summary>One controller per controller address, shared by every caller that names it.</summary>
    public static class TTCPControllerManager
    {
        static readonly Dictionary<string, TTCPController> controllers = new Dictionary<string, TTCPController>();

        public static TTCPController GetInstance(TTCPPullCommand cmd, string ip, int port)
        {
            lock (controllers)
            {
                if (!controllers.TryGetValue(ip + ":" + port, out var controller))
                {
                    controller = new TTCPController(ip, port);
                    controllers[ip + ":" + port] = controller;
                }
                cmd.TCP = controller;
                return controller;
            }
        }
    }

    /// <summary>The access commands; each sets the flags that the caller reads after it.</summary>
    public class TTCPPullCommand
    {
        public TTCPController TCP;
        /// <summary>True when the controller answered the last command.</summary>
        public bool certainCommunicateFlag;
        /// <summary>True when the link was up but the answer was not understood.</summary>
        public bool startListenThreadState;
        /// <summary>Status byte of the last reply that was not done.</summary>
        public byte LastError;

        public int AcsSetCardParam(byte conNo, short id, int cardNo, int condition, int index, int startTime, int endTime, int doors, byte[] fordata, byte fordatalen)
        {
            var payload = new List<byte>();
            payload.AddRange(BitConverter.GetBytes(index));
            payload.AddRange(BitConverter.GetBytes(cardNo));
            payload.AddRange(BitConverter.GetBytes(id));
            payload.Add((byte)condition);
            payload.Add((byte)startTime);
            payload.Add((byte)endTime);
            payload.Add((byte)doors);
            for (int i = 0; i < fordatalen; i++) payload.Add(fordata[i]);
            return Run(0x21, conNo, payload.ToArray());
        }

        public int AcsRemoveAllCard(byte conNo) => Run(0x22, conNo, new byte[0]);

        int Run(byte cmd, byte conNo, byte[] payload)
        {
            byte[] reply = TCP.Command(cmd, conNo, payload);
            certainCommunicateFlag = reply != null;
            startListenThreadState = false;
            if (reply == null) return (int)EmRetInterface.ACE_E_COMM;
            if (reply[3] == 0) return (int)EmRetInterface.ACE_S_OK;
            LastError = reply[3];
            return (int)EmRetInterface.ACE_E_FAIL;
        }
    }
}
