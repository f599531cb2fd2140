// Replacement of the SIPSorcery library's SIP transport (not served by any registry), written from
// the calls in 002_WEB/src/Device/VideoMonitorDevice/SIPSorceryGb28181*.cs: a UDP channel that
// receives SIP text, parses it and hands requests and responses to the transport's events, and
// sends requests and responses as SIP text to an end point.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace SIPSorcery.SIP
{
    public class SIPEndPoint
    {
        public SIPProtocolsEnum Protocol;
        public IPAddress Address;
        public int Port;

        public SIPEndPoint(SIPProtocolsEnum protocol, IPEndPoint endPoint)
        {
            Protocol = protocol;
            Address = endPoint.Address;
            Port = endPoint.Port;
        }

        public IPEndPoint GetIPEndPoint() => new IPEndPoint(Address, Port);

        public override string ToString() => $"{Protocol}:{Address}:{Port}";
    }

    public abstract class SIPChannel : IDisposable
    {
        public string ID = Guid.NewGuid().ToString("N").Substring(0, 8);
        public SIPEndPoint ListeningSIPEndPoint;
        internal Action<SIPChannel, SIPEndPoint, byte[]> MessageReceived;
        public abstract Task SendAsync(IPEndPoint destination, byte[] data);
        public abstract void Dispose();
    }

    public class SIPUDPChannel : SIPChannel
    {
        readonly UdpClient udp;
        bool closed;

        public SIPUDPChannel(IPEndPoint listen)
        {
            udp = new UdpClient(listen);
            ListeningSIPEndPoint = new SIPEndPoint(SIPProtocolsEnum.udp, (IPEndPoint)udp.Client.LocalEndPoint);
            Task.Run(Receive);
        }

        async Task Receive()
        {
            while (!closed)
            {
                UdpReceiveResult r;
                try { r = await udp.ReceiveAsync(); }
                catch (SocketException) { continue; }
                catch (ObjectDisposedException) { return; }
                MessageReceived?.Invoke(this, new SIPEndPoint(SIPProtocolsEnum.udp, r.RemoteEndPoint), r.Buffer);
            }
        }

        public override async Task SendAsync(IPEndPoint destination, byte[] data)
        {
            await udp.SendAsync(data, data.Length, destination);
        }

        public override void Dispose()
        {
            closed = true;
            udp.Close();
        }
    }

    public class SIPTransport
    {
        readonly List<SIPChannel> channels = new List<SIPChannel>();

        public event Func<SIPEndPoint, SIPEndPoint, SIPRequest, Task> SIPTransportRequestReceived;
        public event Func<SIPEndPoint, SIPEndPoint, SIPResponse, Task> SIPTransportResponseReceived;
        /// <summary>Raised when a received message can't be parsed or its handler throws.</summary>
        public event Action<SIPEndPoint, string, Exception> SIPTransportError;

        public void AddSIPChannel(SIPChannel channel)
        {
            channel.MessageReceived = Received;
            channels.Add(channel);
        }

        /// <summary>
        /// Every send goes through the first channel added, whatever the destination's protocol,
        /// whereas SIPSorcery picks a channel that matches the protocol of the end point it sends
        /// to.
        /// </summary>
        public SIPChannel GetSipChannel() => channels.FirstOrDefault();

        async void Received(SIPChannel channel, SIPEndPoint remote, byte[] data)
        {
            string text = Encoding.UTF8.GetString(data);
            try
            {
                if (text.StartsWith("SIP/2.0"))
                {
                    SIPResponse response = SIPResponse.ParseSIPResponse(text);
                    response.LocalSIPEndPoint = channel.ListeningSIPEndPoint;
                    response.RemoteSIPEndPoint = remote;
                    if (SIPTransportResponseReceived != null) await SIPTransportResponseReceived(channel.ListeningSIPEndPoint, remote, response);
                }
                else
                {
                    SIPRequest request = SIPRequest.ParseSIPRequest(text);
                    request.LocalSIPEndPoint = channel.ListeningSIPEndPoint;
                    request.RemoteSIPEndPoint = remote;
                    if (SIPTransportRequestReceived != null) await SIPTransportRequestReceived(channel.ListeningSIPEndPoint, remote, request);
                }
            }
            catch (Exception ex)
            {
                SIPTransportError?.Invoke(remote, text, ex);
            }
        }

        public Task SendRequestAsync(SIPEndPoint destination, SIPRequest request) => Send(destination, request.ToString());

        public Task SendResponseAsync(SIPEndPoint destination, SIPResponse response) => Send(destination, response.ToString());

        Task Send(SIPEndPoint destination, string text)
        {
            SIPChannel channel = GetSipChannel() ?? throw new InvalidOperationException("no SIP channel");
            return channel.SendAsync(destination.GetIPEndPoint(), Encoding.UTF8.GetBytes(text));
        }

        public void Shutdown()
        {
            foreach (var c in channels) c.Dispose();
            channels.Clear();
        }
    }
}
