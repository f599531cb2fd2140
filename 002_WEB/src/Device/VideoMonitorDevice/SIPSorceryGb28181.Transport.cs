/*
 * Part of the GB28181 SIP service. Init loads the settings and starts the server, and two
 * overloads send a request or a response through the shared _sipTransport to a given endpoint.
 * GetMessageBody builds a Catalog query addressed to the device a response came from, and
 * RtpSendPsServer only logs the answered invite.
 */
using System.Net;
using System.Threading.Tasks;
using SIPSorcery.SIP;

namespace 隧道施工人员安全管理系统_WEB_.Device.VideoMonitorDevice
{
    /// <summary>
    /// GB28181协议：配置、SIP收发
    /// </summary>
    public partial class SIPSorceryGb28181
    {
        /// <summary>
        /// 读取配置并启动SIP服务
        /// </summary>
        public void Init()
        {
            // Configs is assigned before the server starts, and GetMessageBody reads the server
            // ID, IP, port and transport from it.
            Configs = new GB28181.ConfigItems();
            StartServerHandler();
        }

        /// <summary>
        /// 发送请求
        /// </summary>
        private async Task SIPTransportRequestSend(SIPEndPoint localSIPEndPoint, SIPEndPoint remoteEndPoint, SIPRequest sipRequest)
        {
            await _sipTransport.SendRequestAsync(remoteEndPoint, sipRequest);
        }

        /// <summary>
        /// 发送响应
        /// </summary>
        private async Task SIPTransportRequestSend(SIPEndPoint localSIPEndPoint, SIPEndPoint remoteEndPoint, SIPResponse sipResponse)
        {
            await _sipTransport.SendResponseAsync(remoteEndPoint, sipResponse);
        }

        /// <summary>
        /// 目录查询(Catalog)的MESSAGE请求，发往响应所对应的设备
        /// </summary>
        private SIPRequest GetMessageBody(SIPResponse response)
        {
            // The target is the response's To URI, so the query goes back to the device that
            // answered, and that URI's user part becomes the DeviceID in the body.
            SIPURI uri = response.Header.To.ToURI;
            SIPRequest request = new SIPRequest(SIPMethodsEnum.MESSAGE, uri);
            // Each query opens a new dialog with CSeq 1, a fresh Call-ID, and a random From tag,
            // Via branch and SN; the branch keeps the z9hG4bK prefix that RFC 3261 requires.
            request.Header.CSeq = 1;
            request.Header.From = new SIPFromHeader(null, new SIPURI(Configs.SIPServerId, $"{Configs.SIPServerIP}:{Configs.SipAgentPort}", null), GetRandomNumber(1, 999999999).ToString());
            request.Header.To = new SIPToHeader(null, uri, null);
            request.Header.CallId = System.Guid.NewGuid().ToString();
            request.Header.Vias = SIPViaSetHeader.ParseSIPViaHeader($"SIP/2.0/{Configs.SIPTransport} {Configs.SIPServerIP}:{Configs.SipAgentPort};rport;branch=z9hG4bK{GetRandomNumber(1, 999999999)}");
            request.Header.ContentType = "Application/MANSCDP+xml";
            request.Body = $"<?xml version=\"1.0\"?>\r\n<Query>\r\n<CmdType>Catalog</CmdType>\r\n<SN>{GetRandomNumber(1, 99999)}</SN>\r\n<DeviceID>{uri.User}</DeviceID>\r\n</Query>\r\n";
            return request;
        }

        /// <summary>
        /// PS流服务：设备的PS流由流媒体服务器在 openRtpServer 打开的端口上接收(StartVideoHandler)，这里不再另起RTP服务
        /// </summary>
        private Task RtpSendPsServer(GB28181.SIPAccountBinding SIPAccountBinding, int timeout)
        {
            UserApplication.LogHelper.Info($"设备{SIPAccountBinding.SIPUsername}已应答邀请, 流地址 rtp/{SIPAccountBinding.SIPUsername}");
            return Task.CompletedTask;
        }
    }
}
