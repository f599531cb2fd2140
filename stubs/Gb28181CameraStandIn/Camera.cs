// Stand-in for a GB28181 camera on 127.0.0.1 (UDP SIP, using the SIP message classes of
// stubs/SIPSorcery). It sends REGISTER (with a Digest Authorization header carrying its SIP user
// name, Expires 3600) to the SIP server; it answers MESSAGE and BYE with 200 OK; it answers INVITE
// with 200 OK and its own SDP, then connects over TCP to the address and port in the INVITE's SDP
// (c= and m= lines, as the media server's openRtpServer port) and sends one RTP packet (RFC 4571
// length prefix, payload type 96, an MPEG-PS pack header as payload).
// Usage: Gb28181CameraStandIn <sip server ip:port> <sip user name> [local port]
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SIPSorcery.SIP;

namespace Gb28181CameraStandIn
{
    public class Camera : IDisposable
    {
        readonly IPEndPoint server;
        readonly string user;
        readonly UdpClient udp;
        /// <summary>Start line of every message received, in order.</summary>
        public readonly BlockingCollection<string> Received = new BlockingCollection<string>();
        /// <summary>Set when the REGISTER is answered with 200.</summary>
        public readonly ManualResetEventSlim Registered = new ManualResetEventSlim();
        /// <summary>Set when the stream was sent to the port of an INVITE.</summary>
        public readonly ManualResetEventSlim Streamed = new ManualResetEventSlim();
        public string InviteBody;

        public Camera(IPEndPoint server, string user, int localPort = 0)
        {
            this.server = server;
            this.user = user;
            udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, localPort));
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public int LocalPort => ((IPEndPoint)udp.Client.LocalEndPoint).Port;

        public void Register()
        {
            var request = new SIPRequest(SIPMethodsEnum.REGISTER, new SIPURI(null, $"{server.Address}:{server.Port}", null));
            request.Header.Vias = SIPViaSetHeader.ParseSIPViaHeader($"SIP/2.0/UDP 127.0.0.1:{LocalPort};rport;branch=z9hG4bK{Guid.NewGuid():N}");
            request.Header.From = new SIPFromHeader(null, new SIPURI(user, $"127.0.0.1:{LocalPort}", null), Guid.NewGuid().ToString("N").Substring(0, 8));
            request.Header.To = new SIPToHeader(null, new SIPURI(user, $"127.0.0.1:{LocalPort}", null), null);
            request.Header.CallId = Guid.NewGuid().ToString("N");
            request.Header.CSeq = 1;
            request.Header.Contact = $"<sip:{user}@127.0.0.1:{LocalPort}>";
            request.Header.Expires = 3600;
            request.Header.AuthenticationHeader = SIPAuthenticationHeader.ParseSIPAuthenticationHeader(SIPAuthorisationHeadersEnum.Authorization,
                $"Digest username=\"{user}\",realm=\"3402000000\",nonce=\"0\",uri=\"{request.URI}\",response=\"0\"");
            Send(request.ToString(), server);
        }

        void Send(string text, IPEndPoint to)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            udp.Send(data, data.Length, to);
        }

        void Loop()
        {
            while (true)
            {
                IPEndPoint from = null;
                byte[] data;
                try { data = udp.Receive(ref from); } catch (SocketException) { continue; } catch (ObjectDisposedException) { return; }
                string text = Encoding.UTF8.GetString(data);
                Received.Add(text.Split('\r')[0]);
                Console.WriteLine("<- " + text.Split('\r')[0]);
                try
                {
                    if (text.StartsWith("SIP/2.0"))
                    {
                        SIPResponse response = SIPResponse.ParseSIPResponse(text);
                        if (response.StatusCode == 200 && response.Header.CSeqMethod == SIPMethodsEnum.REGISTER) Registered.Set();
                        continue;
                    }
                    SIPRequest request = SIPRequest.ParseSIPRequest(text);
                    request.RemoteSIPEndPoint = new SIPEndPoint(SIPProtocolsEnum.udp, from);
                    if (request.Method == SIPMethodsEnum.ACK) continue;
                    SIPResponse ok = SIPResponse.GetResponse(request, SIPResponseStatusCodesEnum.Ok, null);
                    ok.Header.To.ToTag = ok.Header.To.ToTag ?? Guid.NewGuid().ToString("N").Substring(0, 8);
                    if (request.Method == SIPMethodsEnum.INVITE)
                    {
                        InviteBody = request.Body;
                        ok.Header.ContentType = "application/sdp";
                        ok.Body = $"v=0\r\no={user} 0 0 IN IP4 127.0.0.1\r\ns=Play\r\nc=IN IP4 127.0.0.1\r\nt=0 0\r\nm=video 0 TCP/RTP/AVP 96\r\na=sendonly\r\na=rtpmap:96 PS/90000\r\na=setup:active\r\n";
                    }
                    Send(ok.ToString(), from);
                    if (request.Method == SIPMethodsEnum.INVITE) Stream(request.Body);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("!! " + ex.Message);
                }
            }
        }

        void Stream(string sdp)
        {
            string[] lines = (sdp ?? "").Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            string ip = lines.First(l => l.StartsWith("c=")).Split(' ').Last();
            int port = int.Parse(lines.First(l => l.StartsWith("m=video")).Split(' ')[1]);
            using (var tcp = new TcpClient())
            {
                tcp.Connect(ip, port);
                byte[] ps = { 0x00, 0x00, 0x01, 0xBA, 0x44, 0, 4, 0, 4, 1, 0, 0, 3, 0xF8 };
                byte[] rtp = new byte[12 + ps.Length];
                rtp[0] = 0x80; rtp[1] = 96;
                Array.Copy(ps, 0, rtp, 12, ps.Length);
                byte[] frame = new byte[2 + rtp.Length];
                frame[0] = (byte)(rtp.Length >> 8); frame[1] = (byte)rtp.Length;
                Array.Copy(rtp, 0, frame, 2, rtp.Length);
                tcp.GetStream().Write(frame, 0, frame.Length);
                Thread.Sleep(200);
            }
            Console.WriteLine($"-> RTP sent to {ip}:{port}");
            Streamed.Set();
        }

        public void Dispose()
        {
            udp.Close();
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: Gb28181CameraStandIn <sip server ip:port> <sip user name> [local port]");
                return;
            }
            string[] hp = args[0].Split(':');
            var camera = new Camera(new IPEndPoint(IPAddress.Parse(hp[0]), int.Parse(hp[1])), args[1], args.Length > 2 ? int.Parse(args[2]) : 0);
            camera.Register();
            Console.WriteLine($"camera {args[1]} on udp 127.0.0.1:{camera.LocalPort}, REGISTER sent to {args[0]}");
            Console.WriteLine(camera.Registered.Wait(5000) ? "registered" : "no 200 to REGISTER within 5 s");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
