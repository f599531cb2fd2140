// Replacement of the TouchSocket library's UDP surface that this repository's code calls
// (namespace TouchSocket.Sockets): UdpSession bound to a local IPHost over System.Net.Sockets,
// Send to an endpoint, a background receive loop handing each datagram to Received, and the
// UdpDataHandlingAdapter base class. Written from the caller (002's LC_KeyAlarm); not the library.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TouchSocket.Core;

namespace TouchSocket.Sockets
{
    public delegate Task UdpReceivedEventHandler(EndPoint remote, ReceivedDataEventArgs e);

    /// <summary>Base of the adapters handed to SetDataHandlingAdapter; the stream passes through as received.</summary>
    public abstract class SingleStreamDataHandlingAdapter
    {
    }

    /// <summary>Base of the adapters handed to SetUdpDataHandlingAdapter; datagrams pass through whole.</summary>
    public abstract class UdpDataHandlingAdapter
    {
    }

    /// <summary>UDP socket bound by Start to the configured IPHost.</summary>
    public class UdpSession : IDisposable
    {
        IPHost bindIPHost;
        Socket socket;

        public UdpReceivedEventHandler Received { get; set; }

        /// <summary>True while bound.</summary>
        public bool Online => socket != null;

        /// <summary>The bound local endpoint.</summary>
        public EndPoint LocalEndPoint => socket?.LocalEndPoint;

        public void Setup(TouchSocketConfig config)
        {
            bindIPHost = config.BindIPHost ?? new IPHost(0);
            config.UdpAdapter?.Invoke();
        }

        /// <summary>Binds the socket; throws when the address cannot be bound.</summary>
        public void Start()
        {
            if (socket != null) return;
            var s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try { s.Bind(bindIPHost.EndPoint); }
            catch { s.Close(); throw; }
            socket = s;
            new Thread(() => ReceiveLoop(s)) { IsBackground = true, Name = "UdpSession receive" }.Start();
        }

        public void Send(EndPoint endPoint, byte[] buffer)
        {
            Socket s = socket;
            if (s == null) throw new InvalidOperationException("The session is not started.");
            s.SendTo(buffer, endPoint);
        }

        public void Close()
        {
            Socket s = socket;
            socket = null;
            s?.Close();
        }

        public void Dispose() => Close();

        void ReceiveLoop(Socket s)
        {
            var buffer = new byte[65536];
            while (true)
            {
                EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                int n;
                try { n = s.ReceiveFrom(buffer, ref remote); }
                catch (SocketException) { if (socket == s) continue; return; }
                catch (ObjectDisposedException) { return; }
                var data = new byte[n];
                Array.Copy(buffer, data, n);
                try { Received?.Invoke(remote, new ReceivedDataEventArgs(new ByteBlock(data, n))); } catch { }
            }
        }
    }
}
