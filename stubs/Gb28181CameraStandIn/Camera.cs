// Stand-in for a GB28181 camera on 127.0.0.1 (UDP SIP, using the SIP message classes of
// stubs/SIPSorcery). It sends REGISTER (Expires 3600, or 0 to leave) to the SIP server without
// credentials and answers the server's 401 challenge once with a second REGISTER whose Digest
// Authorization response is computed (RFC 2617 MD5, no qop) from the challenge's realm and nonce and
// the password it is given; it can send a Keepalive MESSAGE; it answers MESSAGE with 200 OK; it
// answers INVITE with 200 OK and its own SDP, then connects over TCP to the address and port in the
// INVITE's SDP (c= and m= lines, as the media server's openRtpServer port) and sends one RTP packet
// (RFC 4571 length prefix, payload type 96, an MPEG-PS pack header as payload); an ACK or BYE with the
// Call-ID and tags of that INVITE's dialog confirms or ends it (BYE: 200), any other BYE gets 481.
// Usage: Gb28181CameraStandIn <sip server ip:port> <sip user name> <sip password> [local port]
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using SIPSorcery.SIP;

namespace Gb28181CameraStandIn
{
    public class Camera : IDisposable
    {
        readonly IPEndPoint server;
        readonly string user, password;
        readonly UdpClient udp;
        int expires;
        string callId, fromTag, dialogCallId, dialogFromTag, dialogTag;
        /// <summary>Start line of every message received, in order.</summary>
        public readonly BlockingCollection<string> Received = new BlockingCollection<string>();
        /// <summary>Set when the REGISTER is answered with 200.</summary>
        public readonly ManualResetEventSlim Registered = new ManualResetEventSlim();
        /// <summary>Set when the stream was sent to the port of an INVITE.</summary>
        public readonly ManualResetEventSlim Streamed = new ManualResetEventSlim();
        /// <summary>Set when an ACK in the INVITE's dialog arrives.</summary>
        public readonly ManualResetEventSlim Acknowledged = new ManualResetEventSlim();
        /// <summary>Set when a BYE in the INVITE's dialog arrives.</summary>
        public readonly ManualResetEventSlim HungUp = new ManualResetEventSlim();
        /// <summary>Number of 200 OK answers to its MESSAGEs.</summary>
        public int MessageAnswers;
        public string InviteBody;

        public Camera(IPEndPoint server, string user, string password, int localPort = 0)
        {
            this.server = server;
            this.user = user;
            this.password = password;
            udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, localPort));
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public int LocalPort => ((IPEndPoint)udp.Client.LocalEndPoint).Port;

        public void Register(int expires = 3600)
        {
            this.expires = expires;
            callId = Guid.NewGuid().ToString("N");
            fromTag = Guid.NewGuid().ToString("N").Substring(0, 8);
            SendRegister(1, null);
        }

        void SendRegister(int cseq, string challenge)
        {
            var request = new SIPRequest(SIPMethodsEnum.REGISTER, new SIPURI(null, $"{server.Address}:{server.Port}", null));
            request.Header.Vias = SIPViaSetHeader.ParseSIPViaHeader($"SIP/2.0/UDP 127.0.0.1:{LocalPort};rport;branch=z9hG4bK{Guid.NewGuid():N}");
            request.Header.From = new SIPFromHeader(null, new SIPURI(user, $"127.0.0.1:{LocalPort}", null), fromTag);
            request.Header.To = new SIPToHeader(null, new SIPURI(user, $"127.0.0.1:{LocalPort}", null), null);
            request.Header.CallId = callId;
            request.Header.CSeq = cseq;
            request.Header.Contact = $"<sip:{user}@127.0.0.1:{LocalPort}>";
            request.Header.Expires = expires;
            if (challenge != null)
            {
                SIPDigest c = SIPAuthenticationHeader.ParseSIPAuthenticationHeader(SIPAuthorisationHeadersEnum.WWWAuthenticate, challenge).SIPDigest;
                string uri = request.URI.ToString();
                string response = Md5($"{Md5($"{user}:{c.Realm}:{password}")}:{c.Nonce}:{Md5($"REGISTER:{uri}")}");
                request.Header.AuthenticationHeader = SIPAuthenticationHeader.ParseSIPAuthenticationHeader(SIPAuthorisationHeadersEnum.Authorization,
                    $"Digest username=\"{user}\",realm=\"{c.Realm}\",nonce=\"{c.Nonce}\",uri=\"{uri}\",response=\"{response}\",algorithm=MD5");
            }
            Send(request.ToString(), server);
        }

        static string Md5(string text)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        /// <summary>Sends a Keepalive MESSAGE (GB/T 28181 Notify) to the SIP server.</summary>
        public void Keepalive()
        {
            var request = new SIPRequest(SIPMethodsEnum.MESSAGE, new SIPURI(null, $"{server.Address}:{server.Port}", null));
            request.Header.Vias = SIPViaSetHeader.ParseSIPViaHeader($"SIP/2.0/UDP 127.0.0.1:{LocalPort};rport;branch=z9hG4bK{Guid.NewGuid():N}");
            request.Header.From = new SIPFromHeader(null, new SIPURI(user, $"127.0.0.1:{LocalPort}", null), Guid.NewGuid().ToString("N").Substring(0, 8));
            request.Header.To = new SIPToHeader(null, new SIPURI(null, $"{server.Address}:{server.Port}", null), null);
            request.Header.CallId = Guid.NewGuid().ToString("N");
            request.Header.CSeq = 1;
            request.Header.ContentType = "Application/MANSCDP+xml";
            request.Body = $"<?xml version=\"1.0\"?>\r\n<Notify>\r\n<CmdType>Keepalive</CmdType>\r\n<SN>1</SN>\r\n<DeviceID>{user}</DeviceID>\r\n<Status>OK</Status>\r\n</Notify>\r\n";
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
                        // the challenge to the first REGISTER is answered once; a 401 to the second is a refusal
                        if (response.StatusCode == 401 && response.Header.CSeqMethod == SIPMethodsEnum.REGISTER && response.Header.CSeq == 1 && response.Header.WWWAuthenticate != null)
                            SendRegister(2, response.Header.WWWAuthenticate);
                        if (response.StatusCode == 200 && response.Header.CSeqMethod == SIPMethodsEnum.MESSAGE) Interlocked.Increment(ref MessageAnswers);
                        continue;
                    }
                    SIPRequest request = SIPRequest.ParseSIPRequest(text);
                    request.RemoteSIPEndPoint = new SIPEndPoint(SIPProtocolsEnum.udp, from);
                    bool inDialog = dialogCallId != null && request.Header.CallId == dialogCallId && request.Header.From?.FromTag == dialogFromTag && request.Header.To?.ToTag == dialogTag;
                    if (request.Method == SIPMethodsEnum.ACK)
                    {
                        if (inDialog) Acknowledged.Set();
                        continue;
                    }
                    SIPResponse ok = SIPResponse.GetResponse(request, request.Method != SIPMethodsEnum.BYE || inDialog ? SIPResponseStatusCodesEnum.Ok : SIPResponseStatusCodesEnum.CallLegTransactionDoesNotExist, null);
                    ok.Header.To.ToTag = ok.Header.To.ToTag ?? Guid.NewGuid().ToString("N").Substring(0, 8);
                    if (request.Method == SIPMethodsEnum.BYE && inDialog) HungUp.Set();
                    if (request.Method == SIPMethodsEnum.INVITE)
                    {
                        dialogCallId = request.Header.CallId;
                        dialogFromTag = request.Header.From?.FromTag;
                        dialogTag = ok.Header.To.ToTag;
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
            if (args.Length < 3)
            {
                Console.WriteLine("Usage: Gb28181CameraStandIn <sip server ip:port> <sip user name> <sip password> [local port]");
                return;
            }
            string[] hp = args[0].Split(':');
            var camera = new Camera(new IPEndPoint(IPAddress.Parse(hp[0]), int.Parse(hp[1])), args[1], args[2], args.Length > 3 ? int.Parse(args[3]) : 0);
            camera.Register();
            Console.WriteLine($"camera {args[1]} on udp 127.0.0.1:{camera.LocalPort}, REGISTER sent to {args[0]}");
            Console.WriteLine(camera.Registered.Wait(5000) ? "registered" : "no 200 to REGISTER within 5 s");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
