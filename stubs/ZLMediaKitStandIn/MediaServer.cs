// Stand-in for the ZLMediaKit media server: its HTTP API on 127.0.0.1:<port>, for the calls
// 002_WEB makes (RtspVideo, ZlmediaKitGb28181, SIPSorceryGb28181). No media is pulled or encoded;
// the server keeps the table of streams the calls create and answers from it:
//   /index/api/addStreamProxy  ?secret&vhost&app&stream&url   adds stream app/stream (from url)
//   /index/api/getMediaList    ?secret[&app][&stream]          lists matching streams
//   /index/api/delStreamProxy  ?secret&key                     removes the stream whose vhost/app/stream
//                              is key (the key addStreamProxy answered); flag says whether one was removed
//   /index/api/openRtpServer   ?secret&port&tcp_mode&stream_id opens a TCP (tcp_mode 1/2) or UDP
//                              port on 127.0.0.1; the first bytes received on it add rtp/stream_id
//   /index/api/closeRtpServer  ?secret&stream_id               closes that port
//   GET /<app>/<stream>.live.flv  a known stream answers 200 (FLV header only); an unknown one
//                              posts the on_stream_not_found hook (when a hook url is set), waits
//                              up to 5 s for the stream to appear, else 404.
// Replies are {"code":0,...} as ZLMediaKit gives them; a wrong secret gives code -100.
// Usage: ZLMediaKitStandIn <port> <secret> [hook base url, e.g. http://127.0.0.1:8090/]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZLMediaKitStandIn
{
    public class MediaServer
    {
        public class Stream
        {
            public string vhost, app, stream, schema, originUrl;
        }

        readonly int port;
        readonly string secret, hookUrl;
        HttpListener listener;
        /// <summary>Streams by "app/stream".</summary>
        public readonly ConcurrentDictionary<string, Stream> Streams = new ConcurrentDictionary<string, Stream>();
        /// <summary>Open RTP ports by stream_id.</summary>
        readonly ConcurrentDictionary<string, IDisposable> rtpServers = new ConcurrentDictionary<string, IDisposable>();
        /// <summary>Every API call received, as "path?query", for logs.</summary>
        public readonly ConcurrentQueue<string> Calls = new ConcurrentQueue<string>();

        public MediaServer(int port, string secret, string hookUrl = null)
        {
            this.port = port;
            this.secret = secret;
            this.hookUrl = hookUrl;
        }

        public void Start()
        {
            listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
            foreach (var r in rtpServers.Values) r.Dispose();
            rtpServers.Clear();
        }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                new Thread(() => Handle(ctx)) { IsBackground = true }.Start();
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            var q = ctx.Request.QueryString;
            string path = ctx.Request.Url.AbsolutePath;
            Calls.Enqueue(path + ctx.Request.Url.Query);
            Console.WriteLine($"{ctx.Request.HttpMethod} {ctx.Request.Url.PathAndQuery}");
            try
            {
                if (path.EndsWith(".live.flv"))
                {
                    Play(ctx, path);
                    return;
                }
                JObject reply;
                if (!path.StartsWith("/index/api/"))
                    reply = new JObject { ["code"] = -1, ["msg"] = "unknown api" };
                else if (q["secret"] != secret)
                    reply = new JObject { ["code"] = -100, ["msg"] = "Incorrect secret" };
                else
                    reply = Api(path.Substring("/index/api/".Length), q);
                Send(ctx, 200, "application/json", Encoding.UTF8.GetBytes(reply.ToString(Formatting.None)));
            }
            catch (Exception ex)
            {
                Send(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(ex.Message));
            }
        }

        JObject Api(string name, System.Collections.Specialized.NameValueCollection q)
        {
            switch (name)
            {
                case "getMediaList":
                    var list = Streams.Values.Where(s => (q["app"] == null || s.app == q["app"]) && (q["stream"] == null || s.stream == q["stream"]))
                        .Select(s => new JObject { ["app"] = s.app, ["stream"] = s.stream, ["schema"] = s.schema, ["vhost"] = s.vhost, ["originUrl"] = s.originUrl, ["totalReaderCount"] = 0, ["bytesSpeed"] = 0 }).ToList();
                    var r = new JObject { ["code"] = 0 };
                    if (list.Count > 0) r["data"] = new JArray(list);
                    return r;
                case "addStreamProxy":
                    foreach (string k in new[] { "vhost", "app", "stream", "url" })
                        if (string.IsNullOrEmpty(q[k])) return new JObject { ["code"] = -300, ["msg"] = $"缺少必要参数:{k}" };
                    string key = $"{q["vhost"]}/{q["app"]}/{q["stream"]}";
                    // The entry is added at once and the url is never opened, so an unreachable
                    // source still answers code 0; ZLMediaKit plays the source first and answers
                    // with an error when it cannot be played.
                    if (!Streams.TryAdd(q["app"] + "/" + q["stream"], new Stream { vhost = q["vhost"], app = q["app"], stream = q["stream"], schema = q["schema"] ?? "rtsp", originUrl = q["url"] }))
                        return new JObject { ["code"] = -1, ["msg"] = "This stream already exists" };
                    return new JObject { ["code"] = 0, ["data"] = new JObject { ["key"] = key } };
                case "delStreamProxy":
                    var proxy = Streams.FirstOrDefault(s => $"{s.Value.vhost}/{s.Value.app}/{s.Value.stream}" == q["key"]);
                    return new JObject { ["code"] = 0, ["data"] = new JObject { ["flag"] = proxy.Key != null && Streams.TryRemove(proxy.Key, out _) } };
                case "openRtpServer":
                    string id = q["stream_id"];
                    if (string.IsNullOrEmpty(id)) return new JObject { ["code"] = -300, ["msg"] = "缺少必要参数:stream_id" };
                    if (rtpServers.ContainsKey(id)) return new JObject { ["code"] = -300, ["msg"] = "该stream_id已存在" };
                    int want = int.TryParse(q["port"], out int p) ? p : 0;
                    int opened = (q["tcp_mode"] == "1" || q["tcp_mode"] == "2") ? OpenTcp(id, want) : OpenUdp(id, want);
                    return new JObject { ["code"] = 0, ["port"] = opened };
                case "closeRtpServer":
                    if (rtpServers.TryRemove(q["stream_id"] ?? "", out IDisposable server)) server.Dispose();
                    return new JObject { ["code"] = 0, ["hit"] = server == null ? 0 : 1 };
                default:
                    return new JObject { ["code"] = -1, ["msg"] = "unknown api" };
            }
        }

        int OpenTcp(string id, int want)
        {
            var l = new TcpListener(IPAddress.Loopback, want);
            l.Start();
            rtpServers[id] = new Disposer(l.Stop);
            new Thread(() =>
            {
                try
                {
                    using (var c = l.AcceptTcpClient())
                    {
                        // Any bytes at all on the first accepted connection register the stream,
                        // and nothing more is read after them; ZLMediaKit registers an rtp stream
                        // only once the RTP it receives can be decoded into media, and keeps
                        // receiving after that.
                        if (c.GetStream().Read(new byte[2048], 0, 2048) > 0) AddRtp(id);
                    }
                }
                catch { }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)l.LocalEndpoint).Port;
        }

        int OpenUdp(string id, int want)
        {
            var u = new UdpClient(new IPEndPoint(IPAddress.Loopback, want));
            rtpServers[id] = u;
            new Thread(() =>
            {
                // As with TCP, one datagram of any content registers the stream, and the port is
                // not read again before closeRtpServer disposes it.
                try { IPEndPoint from = null; u.Receive(ref from); AddRtp(id); } catch { }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)u.Client.LocalEndPoint).Port;
        }

        void AddRtp(string id)
        {
            Streams.TryAdd("rtp/" + id, new Stream { vhost = "__defaultVhost__", app = "rtp", stream = id, schema = "rtsp", originUrl = "rtp://" + id });
        }

        void Play(HttpListenerContext ctx, string path)
        {
            string[] parts = path.Trim('/').Split('/');
            string app = parts.Length > 1 ? parts[parts.Length - 2] : "";
            string stream = parts[parts.Length - 1].Replace(".live.flv", "");
            string key = app + "/" + stream;
            if (!Streams.ContainsKey(key) && hookUrl != null)
            {
                var hook = new JObject
                {
                    ["mediaServerId"] = "standin", ["app"] = app, ["id"] = Guid.NewGuid().ToString("N").Substring(0, 8),
                    ["ip"] = ctx.Request.RemoteEndPoint.Address.ToString(), ["params"] = ctx.Request.Url.Query.TrimStart('?'),
                    ["port"] = ctx.Request.RemoteEndPoint.Port, ["schema"] = "rtmp", ["stream"] = stream, ["vhost"] = "__defaultVhost__"
                };
                try
                {
                    using (var http = new HttpClient())
                    {
                        string answer = http.PostAsync(hookUrl.TrimEnd('/') + "/Zlmediakit/hook/on_stream_not_found",
                            new StringContent(hook.ToString(Formatting.None), Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
                        Console.WriteLine("on_stream_not_found -> " + answer);
                    }
                }
                catch (Exception ex) { Console.WriteLine("on_stream_not_found failed: " + ex.GetBaseException().Message); }
                for (int i = 0; i < 50 && !Streams.ContainsKey(key); i++) Thread.Sleep(100);
            }
            if (!Streams.ContainsKey(key))
            {
                Send(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("stream not found"));
                return;
            }
            // FLV file header (version 1, audio+video flags, header size 9) and PreviousTagSize0.
            Send(ctx, 200, "video/x-flv", new byte[] { 0x46, 0x4C, 0x56, 1, 5, 0, 0, 0, 9, 0, 0, 0, 0 });
        }

        static void Send(HttpListenerContext ctx, int status, string type, byte[] body)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        class Disposer : IDisposable
        {
            readonly Action action;
            public Disposer(Action action) { this.action = action; }
            public void Dispose() { action(); }
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: ZLMediaKitStandIn <port> <secret> [hook base url]");
                return;
            }
            var server = new MediaServer(int.Parse(args[0]), args[1], args.Length > 2 ? args[2] : null);
            server.Start();
            Console.WriteLine($"media server stand-in on http://127.0.0.1:{args[0]}/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
