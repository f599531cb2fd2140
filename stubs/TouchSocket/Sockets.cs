// Replacement of the TouchSocket library's surface that this repository's code calls
// (namespace TouchSocket.Sockets): a TCP client over System.Net.Sockets with a background
// receive loop, Connected/Closed/Received callbacks, Online and optional reconnection. Written
// from the callers (003's fw_update, 002's LC_UWB/LC_STEP/LC_NRF24); and a UDP session
// (UdpSession, 002's LC_KeyAlarm). Not the library itself.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TouchSocket.Core;

namespace TouchSocket.Sockets
{
    public delegate Task ConnectedEventHandler<TClient>(TClient client, ConnectedEventArgs e);
    public delegate Task ClosedEventHandler<TClient>(TClient client, ClosedEventArgs e);
    public delegate Task ReceivedEventHandler<TClient>(TClient client, ReceivedDataEventArgs e);

    public class ConnectedEventArgs : EventArgs
    {
    }

    public class ClosedEventArgs : EventArgs
    {
        internal ClosedEventArgs(string message) => Message = message;

        /// <summary>Why the connection ended.</summary>
        public string Message { get; }
    }

    public class ReceivedDataEventArgs : EventArgs
    {
        internal ReceivedDataEventArgs(ByteBlock byteBlock) => ByteBlock = byteBlock;

        public ByteBlock ByteBlock { get; }
    }

    /// <summary>An address written "host:port".</summary>
    public class IPHost
    {
        public IPHost(string hostAndPort)
        {
            int colon = hostAndPort.LastIndexOf(':');
            Host = hostAndPort.Substring(0, colon);
            Port = int.Parse(hostAndPort.Substring(colon + 1));
        }

        /// <summary>Any local address, the given port (0: any port).</summary>
        public IPHost(int port)
        {
            Host = IPAddress.Any.ToString();
            Port = port;
        }

        public static implicit operator IPHost(string hostAndPort) => new IPHost(hostAndPort);

        internal string Host { get; }
        internal int Port { get; }

        public IPEndPoint EndPoint
        {
            get
            {
                if (!IPAddress.TryParse(Host, out var address))
                    address = Dns.GetHostAddresses(Host)[0];
                return new IPEndPoint(address, Port);
            }
        }
    }

    /// <summary>Marks a client to connect again after the peer went away.</summary>
    internal class TcpReconnectionPlugin
    {
        internal int PollingIntervalMs = 1000;
    }

    public static class TcpReconnectionExtensions
    {
        public static void UseTcpReconnection(this PluginManager plugins) => plugins.Add(new TcpReconnectionPlugin());
    }

    /// <summary>The client as the callbacks of the device classes name it.</summary>
    public interface ITcpClient
    {
        bool Online { get; }
    }

    /// <summary>TCP client: Connect, Send, Close; received data and state changes come as callbacks.</summary>
    public class TcpClient : ITcpClient, IDisposable
    {
        readonly object sync = new object();
        IPHost remoteIPHost;
        TcpReconnectionPlugin reconnection;
        Socket socket;
        bool closedByUser;

        public ConnectedEventHandler<TcpClient> Connected { get; set; }
        public ClosedEventHandler<TcpClient> Closed { get; set; }
        public ReceivedEventHandler<TcpClient> Received { get; set; }

        /// <summary>True while connected.</summary>
        public bool Online => socket != null;

        /// <summary>The connected socket (null when not connected).</summary>
        public Socket MainSocket => socket;

        public void Setup(TouchSocketConfig config)
        {
            remoteIPHost = config.RemoteIPHost;
            reconnection = config.BuildPlugins().Get<TcpReconnectionPlugin>();
        }

        /// <summary>Connects to the remote host; throws when it cannot be reached.</summary>
        public void Connect()
        {
            Socket s;
            lock (sync)
            {
                if (socket != null) return;
                var endPoint = remoteIPHost.EndPoint;
                s = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                try { s.Connect(endPoint); }
                catch { s.Close(); throw; }
                socket = s;
                closedByUser = false;
            }
            Raise(() => Connected?.Invoke(this, new ConnectedEventArgs()));
            new Thread(() => ReceiveLoop(s)) { IsBackground = true, Name = "TcpClient receive" }.Start();
        }

        public void Send(byte[] buffer)
        {
            Socket s = socket;
            if (s == null) throw new InvalidOperationException("The client is not connected.");
            lock (s)
            {
                int sent = 0;
                while (sent < buffer.Length) sent += s.Send(buffer, sent, buffer.Length - sent, SocketFlags.None);
            }
        }

        public Task SendAsync(byte[] buffer)
        {
            try
            {
                Send(buffer);
                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                var tcs = new TaskCompletionSource<bool>();
                tcs.SetException(ex);
                return tcs.Task;
            }
        }

        /// <summary>Closes the connection; no reconnection follows.</summary>
        public void Close()
        {
            Socket s;
            lock (sync)
            {
                closedByUser = true;
                s = socket;
            }
            if (s == null) return;
            try { s.Shutdown(SocketShutdown.Both); } catch (SocketException) { }
            s.Close();
        }

        public void Dispose() => Close();

        void ReceiveLoop(Socket s)
        {
            var buffer = new byte[65536];
            string message = "closed by the remote host";
            while (true)
            {
                int n;
                try { n = s.Receive(buffer); }
                catch (SocketException ex) { message = ex.Message; break; }
                catch (ObjectDisposedException) { message = "closed"; break; }
                if (n == 0) break;
                var data = new byte[n];
                Buffer.BlockCopy(buffer, 0, data, 0, n);
                Raise(() => Received?.Invoke(this, new ReceivedDataEventArgs(new ByteBlock(data, n))));
            }
            bool reconnect;
            lock (sync)
            {
                socket = null;
                reconnect = !closedByUser && reconnection != null;
            }
            s.Close();
            Raise(() => Closed?.Invoke(this, new ClosedEventArgs(message)));
            while (reconnect)
            {
                Thread.Sleep(reconnection.PollingIntervalMs);
                lock (sync) reconnect = !closedByUser && socket == null;
                if (!reconnect) break;
                try
                {
                    Connect();
                    break;
                }
                catch (SocketException) { }
            }
        }

        // A callback's own exception is reported and does not stop the client.
        static void Raise(Func<Task> callback)
        {
            try
            {
                var task = callback();
                task?.ContinueWith(t => Console.WriteLine(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
    }
}
