// Replacement of the Fleck WebSocket server library's surface that this repository's code calls
// (Fleck is not served by the registry): WebSocketServer(location), SupportedSubProtocols, Start,
// Dispose, and per connection OnOpen/OnClose/OnMessage/OnError, Send, IsAvailable, ConnectionInfo.
// Written from the callers (002_WEB QuareLioGeneralFace, RuiYingGeneralFace); the WebSocket work is
// handed on to WebSocketSharp-netstandard. Not the library itself.
using System;
using System.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace Fleck
{
    public interface IWebSocketConnectionInfo
    {
        Guid Id { get; }
        string ClientIpAddress { get; }
        int ClientPort { get; }
        string Host { get; }
        string NegotiatedSubProtocol { get; }
    }

    public interface IWebSocketConnection
    {
        Action OnOpen { get; set; }
        Action OnClose { get; set; }
        Action<string> OnMessage { get; set; }
        Action<Exception> OnError { get; set; }
        /// <summary>
        /// Fleck's Send returns a Task; here it returns nothing.
        /// </summary>
        void Send(string message);
        void Close();
        bool IsAvailable { get; }
        IWebSocketConnectionInfo ConnectionInfo { get; }
    }

    internal class WebSocketConnectionInfo : IWebSocketConnectionInfo
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string ClientIpAddress { get; set; }
        public int ClientPort { get; set; }
        public string Host { get; set; }
        public string NegotiatedSubProtocol { get; set; }
    }

    internal class Connection : IWebSocketConnection
    {
        internal Behavior Behavior;
        internal readonly WebSocketConnectionInfo Info = new WebSocketConnectionInfo();

        public Action OnOpen { get; set; } = () => { };
        public Action OnClose { get; set; } = () => { };
        public Action<string> OnMessage { get; set; } = m => { };
        public Action<Exception> OnError { get; set; } = e => { };
        public IWebSocketConnectionInfo ConnectionInfo => Info;
        public bool IsAvailable => Behavior.IsOpen;
        public void Send(string message) => Behavior.SendText(message);
        public void Close() => Behavior.CloseSession();
    }

    internal class Behavior : WebSocketBehavior
    {
        internal WebSocketServer Owner;
        private readonly Connection connection = new Connection();

        internal bool IsOpen => State == WebSocketState.Open;
        internal void SendText(string message) { if (IsOpen) Send(message); }
        internal void CloseSession() => Sessions.CloseSession(ID);

        protected override void OnOpen()
        {
            connection.Behavior = this;
            connection.Info.ClientIpAddress = Context.UserEndPoint.Address.ToString();
            connection.Info.ClientPort = Context.UserEndPoint.Port;
            connection.Info.Host = Context.Host;
            connection.Info.NegotiatedSubProtocol = Protocol;
            Owner.Config(connection);
            connection.OnOpen();
        }

        protected override void OnMessage(MessageEventArgs e)
        {
            // Binary frames are dropped here; Fleck hands them to OnBinary, which this stub does
            // not have.
            if (e.IsText) connection.OnMessage(e.Data);
        }

        protected override void OnClose(CloseEventArgs e) => connection.OnClose();

        protected override void OnError(ErrorEventArgs e) => connection.OnError(e.Exception ?? new Exception(e.Message));
    }

    public class WebSocketServer : IDisposable
    {
        private readonly WebSocketSharp.Server.WebSocketServer server;
        internal Action<IWebSocketConnection> Config;

        public string[] SupportedSubProtocols { get; set; } = new string[0];

        public WebSocketServer(string location)
        {
            var uri = new Uri(location);
            server = new WebSocketSharp.Server.WebSocketServer(System.Net.IPAddress.Parse(uri.Host), uri.Port, false);
        }

        public void Start(Action<IWebSocketConnection> config)
        {
            Config = config;
            // Only the first supported subprotocol is handed on to WebSocketSharp, whereas Fleck
            // picks, from the whole list, the first one the client also offers.
            string protocol = SupportedSubProtocols.FirstOrDefault();
            // Only the path "/" is served, while Fleck accepts a connection at any path.
            server.AddWebSocketService<Behavior>("/", c =>
            {
                c.Owner = this;
                if (!string.IsNullOrEmpty(protocol)) c.Protocol = protocol;
                c.IgnoreExtensions = true;
            });
            server.Start();
        }

        public void Dispose()
        {
            server.Stop();
        }
    }
}
