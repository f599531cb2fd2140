/*
 * Runs a GB28181 SIP server on one SIPSorcery UDP channel that lets devices register with digest
 * authentication and then pulls their live video into a media server. StartServerHandler must run
 * first, because every later send and SetSubject use _sipTransport. Incoming requests are routed
 * by SIP method, and responses to an INVITE go to InviteOkHandler. A REGISTER is answered with 401
 * until DigestVerify accepts the password stored in t_db_security; after that the device is kept
 * in SipRegistrations together with its remote endpoint. StartVideoHandler opens an RTP port on
 * the media server, sends an INVITE and stores it on the binding, and the later ACK and BYE reuse
 * that stored dialog.
 */
using Dapper;
using FFmpeg;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SIPSorcery.Net;
using SIPSorcery.SIP;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using static 隧道施工人员安全管理系统_WEB_.Api.QtSever.t_SpecialTrainingController;
using static 隧道施工人员安全管理系统_WEB_.Device.VideoMonitorDevice.GB28181;
using Color = System.Drawing.Color;
using Encoding = System.Text.Encoding;
using Image = System.Drawing.Image;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Timer = System.Timers.Timer;

namespace 隧道施工人员安全管理系统_WEB_.Device.VideoMonitorDevice
{
    /// <summary>
    /// GB28181协议
    /// </summary>
    public partial class SIPSorceryGb28181
    {
        /// <summary>
        /// 配置
        /// </summary>
        private GB28181.ConfigItems Configs;
        /// <summary>
        /// 完成间隔
        /// </summary>
        private bool isDelayRun = false;
        /// <summary>
        /// 完成日志
        /// </summary>
        private bool isDelayRun_bol = false;
        /// <summary>
        /// 锁
        /// </summary>
        private static object _lockObj = new Object();
        /// <summary>
        /// 传输
        /// </summary>
        private SIPTransport _sipTransport;
        /// <summary>
        /// 设备列表
        /// </summary>
        public List<GB28181.SIPAccountBinding> SipRegistrations = new List<GB28181.SIPAccountBinding>();

        /// <summary>
        /// 无效的请求的响应
        /// </summary>
        public bool IsResponseToNotReg
        {
            // Always reports true. The setter below discards any value assigned to it.
            get
            {
                return true;
            }

            set
            {
            }
        }

        /// <summary>
        /// 自动重发已连接的视频流
        /// </summary>
        public bool IsAutoLive
        {
            // Always reports true; assigning to the property has no effect.
            get
            {
                return true;
            }

            set
            {
            }
        }

        /// <summary>
        /// 获取SIP账户绑定
        /// </summary>
        /// <param name="UserName"></param>
        /// <param name="SipAccount"></param>
        /// <returns></returns>
        public bool GetSIPAccountBinding(string UserName, out GB28181.SIPAccountBinding SipAccount)
        {
            // Matches on the exact SIPUsername. If several bindings match, the one added first is
            // returned. If none match, SipAccount is null and the method returns false.
            SipAccount = SipRegistrations.Where(x => x.SIPUsername == UserName).FirstOrDefault();
            return SipAccount != null;
        }

        /// <summary>
        /// 启动28181服务端
        /// </summary>
        public void StartServerHandler()
        {
            // Must run before StartVideoHandler or any other send, because SetSubject and
            // SendRequest read _sipTransport.
            _sipTransport = new SIPTransport();
            // Only one UDP channel is added, bound to SIPServerIP:SipAgentPort. IPAddress.Parse
            // throws when SIPServerIP is not a valid address.
            _sipTransport.AddSIPChannel(new SIPUDPChannel(new IPEndPoint(IPAddress.Parse(Configs.SIPServerIP), Configs.SipAgentPort)));
            // Incoming requests are routed by method. Responses are handled separately, and only
            // those answering an INVITE are acted on.
            _sipTransport.SIPTransportRequestReceived += SIPTransportRequestReceived;
            _sipTransport.SIPTransportResponseReceived += SIPTransportResponseReceived;
            _sipTransport.SIPTransportError += (remote, message, ex) => UserApplication.LogHelper.Error($"SIP消息处理失败 {remote}", ex);
            UserApplication.LogHelper.Info($"GB28181 SIP服务已启动, {Configs.SIPServerIP}:{Configs.SipAgentPort}");
        }

        /// <summary>
        /// 停止服务
        /// </summary>
        public async Task StopServerHandler()
        {
            // 主动关闭视频流连接
            foreach (SIPAccountBinding sipRegistration in SipRegistrations)
            {
                // Only bindings whose IsNat equals the string "0" get a BYE; all other bindings
                // are left untouched.
                if (sipRegistration.IsNat == "0")
                {
                    // Clears RecordPath. A BYE goes out only if this binding has already sent an
                    // INVITE.
                    await StopVideoHandler(sipRegistration);
                }

            }
        }

        /// <summary>
        /// 实时视频推流
        /// </summary>
        /// <returns></returns>
        public async Task StartVideoHandler(GB28181.SIPAccountBinding SIPAccountBinding)
        {
            // 流媒体服务器为该设备打开RTP端口(TCP被动)，再邀请设备向该端口推流
            ZlmediakitParameters P = VideoDeviceInit.PublicParameters;
            using (var httpClient = new System.Net.Http.HttpClient())
            {
                // port=0 asks the media server to choose the port, which comes back in R.port. The
                // device's SIP username is used as the stream id. GetStringAsync throws if the
                // HTTP status is not a success.
                string Status = await httpClient.GetStringAsync($"http://{P.Ip}:{P.Port}/index/api/openRtpServer?secret={P.secret}&port=0&tcp_mode=1&stream_id={SIPAccountBinding.SIPUsername}");
                SIPSorcery.OpenRtpServerRespond R = JsonConvert.DeserializeObject<SIPSorcery.OpenRtpServerRespond>(Status);
                // Any non-zero code stops here, before an INVITE is sent to the device.
                if (R.code != 0)
                {
                    throw new Exception($"openRtpServer: code {R.code}");
                }
                // The SDP tells the device to push to the media server's IP and the returned port.
                // ssrc_url receives a newly generated .mp4 file name.
                string body = GetBodyLive(SIPAccountBinding.SIPUsername, P.Ip, R.port, out string ssrc_url);
                // Keeps the generated file name on the binding; StopVideoHandler resets it to the
                // empty string.
                SIPAccountBinding.RecordPath = ssrc_url;
                // SendRequest stores this INVITE as Invite_SIPRequest; the later ACK and BYE take
                // their Call-ID, From, To and CSeq from it.
                await SendRequest(SIPAccountBinding, SIPMethodsEnum.INVITE, SDP.SDP_MIME_CONTENT_TYPE, SetSubject(SIPAccountBinding), body);
            }
        }

        /// <summary>
        /// 停止实时视频推流
        /// </summary>
        /// <returns></returns>
        private async Task StopVideoHandler(GB28181.SIPAccountBinding SIPAccountBinding)
        {
            // Cleared before the BYE is sent, so it is empty even when no INVITE was ever sent and
            // no BYE goes out.
            SIPAccountBinding.RecordPath = "";
            // 发送 Bye 请求到设备
            await SendBye(SIPAccountBinding);
        }

        /// <summary>
        /// GB28181交互
        /// </summary>
        /// <param name="localSIPEndPoint"></param>
        /// <param name="remoteEndPoint"></param>
        /// <param name="sipRequest"></param>
        /// <returns></returns>
        private async Task SIPTransportRequestReceived(SIPEndPoint localSIPEndPoint, SIPEndPoint remoteEndPoint, SIPRequest sipRequest)
        {
            // BYE, MESSAGE and REGISTER get handlers. NOTIFY, OPTIONS and SUBSCRIBE are accepted
            // but receive no response, and any other method is ignored.
            if (sipRequest.Method == SIPMethodsEnum.BYE)
            {
                // A device's BYE is only answered with 200 OK; the binding, RecordPath and
                // Invite_SIPRequest stay as they are.
                await this.ByeHandler(localSIPEndPoint, remoteEndPoint, sipRequest);
            }
            else if (sipRequest.Method == SIPMethodsEnum.MESSAGE)
            {
                await this.MessageHandler(localSIPEndPoint, remoteEndPoint, sipRequest);
            }
            else if (sipRequest.Method == SIPMethodsEnum.NOTIFY)
            {

            }
            else if (sipRequest.Method == SIPMethodsEnum.OPTIONS)
            {


            }
            else if (sipRequest.Method == SIPMethodsEnum.REGISTER)
            {
                await this.RegisterHandler(localSIPEndPoint, remoteEndPoint, sipRequest);
            }
            else if (sipRequest.Method == SIPMethodsEnum.SUBSCRIBE)
            {

            }
        }

        /// <summary>
        /// Bye交互
        /// </summary>
        /// <param name="sipRequest"></param>
        /// <returns></returns>
        private async Task ByeHandler(SIPEndPoint localSipEndPoint, SIPEndPoint remoteEndPoint, SIPRequest sipRequest)
        {
            // The response is built from the incoming request itself.
            await SendOk(sipRequest);
        }

        /// <summary>
        /// Register交互
        /// </summary>
        /// <param name="sipRequest"></param>
        /// <returns></returns>
        private async Task RegisterHandler(SIPEndPoint localSIPEndPoint, SIPEndPoint remoteEndPoint, SIPRequest sipRequest)
        {
            // A challenge is built when the request has no authentication header or DigestVerify
            // rejects it; the null check short-circuits, so DigestVerify never sees a missing
            // header. The nonce is a new GUID without hyphens, so every challenge differs. When
            // verification succeeds, WWWAuthenticate stays null.
            string WWWAuthenticate = sipRequest.Header.AuthenticationHeader == null || !DigestVerify(sipRequest) ?
                SIPAuthenticationHeader.SerialiseChallenge(SIPSchemesEnum.Digest, "3402000000", "stream.example", Guid.NewGuid().ToString().Replace("-", "")) : null;

            // 判断是否为空，存在添加认证
            sipRequest.Header.AuthenticationHeader = WWWAuthenticate == null ? new SIPAuthenticationHeader(SIPAuthorisationHeadersEnum.Authorization, sipRequest.Header.AuthenticationHeader) : null;

            // 未带认证或密码不符(注册与退出都是)，发送401，进行登录认证
            if (WWWAuthenticate != null)
            {
                // This applies to both registration and deregistration. The handler returns
                // without changing any state, so the device must resend REGISTER with credentials.
                SIPResponse unauthorised = SIPResponse.GetResponse(sipRequest, SIPResponseStatusCodesEnum.Unauthorised, null);
                unauthorised.Header.WWWAuthenticate = WWWAuthenticate;
                await SIPTransportRequestSend(localSIPEndPoint, remoteEndPoint, unauthorised);
                return;
            }

            // 判断Expires是否大于零，为零表示，设备退出
            if (sipRequest.Header.Expires > 0)
            {
                // 注册验证密码
                if (sipRequest.Header.AuthenticationHeader != null)
                {
                    try
                    {
                        // Both the in-memory lookup and the database lookup are keyed by the
                        // digest username.
                        string sipUserName = sipRequest.Header.AuthenticationHeader.SIPDigest.Username;

                        // ToList takes a snapshot of the matches, so the Add below also updates
                        // the local list that is used for the remote endpoint.
                        var SIPAccountBindings = SipRegistrations.Where(x => x.SIPUsername.Equals(sipUserName)).ToList();

                        if (SIPAccountBindings.Count == 0)
                        {
                            // Only a first registration reads the database row. Any exception in
                            // this try block, including one from a query that returns no row, is
                            // logged by the catch, and then no 200 OK is sent.
                            string sql = $"select * from t_db_security where sipUserName='{MySql.Data.MySqlClient.MySqlHelper.EscapeString(sipUserName ?? "")}'";
                            SIPAccountBinding accountBinding = t_DbSecurity.DapperGet<SIPAccountBinding>(sql)[0];
                            accountBinding.RemoteEndPoint = remoteEndPoint;
                            // A new binding is added once; later REGISTERs from the same user only
                            // refresh RemoteEndPoint.
                            SipRegistrations.Add(accountBinding);
                            SIPAccountBindings.Add(accountBinding);
                        }
                        else
                        {
                            // Keeps the most recent source address, because every later request to
                            // the device is sent there.
                            SIPAccountBindings[0].RemoteEndPoint = remoteEndPoint;
                        }

                        // 发送注册请求
                        SIPResponse response = SIPResponse.GetResponse(sipRequest, SIPResponseStatusCodesEnum.Ok, null);
                        // Expires and Contact are echoed back so the device keeps the interval and
                        // contact it asked for.
                        response.Header.Expires = sipRequest.Header.Expires;
                        response.Header.Contact = sipRequest.Header.Contact;

                        // 设置WWWAuthenticate，发送401，进行登录认证
                        response.Header.WWWAuthenticate = WWWAuthenticate;
                        // WWWAuthenticate is always null at this point because a challenge
                        // returned earlier, so no header is added. The first argument is
                        // remoteEndPoint when ContentLocation is not the empty string, and
                        // localSIPEndPoint otherwise.
                        await SIPTransportRequestSend(sipRequest.Header.ContentLocation != "" ? remoteEndPoint : localSIPEndPoint, remoteEndPoint, response);
                    }
                    catch (Exception ex)
                    {
                        UserApplication.LogHelper.Error(ex.ToString());
                    }

                    // This runs even after the catch above has logged a failure. Only a binding
                    // whose IsOnline equals 1 gets the follow-up.
                    SIPAccountBinding SIPAccountBinding = SipRegistrations.Where(x => x.SIPUsername.Equals(sipRequest.Header.AuthenticationHeader.SIPDigest.Username) && x.IsOnline == 1).ToList().FirstOrDefault();
                    if (SIPAccountBinding != null)
                    {
                        // Runs in the background, so the REGISTER handler returns without waiting.
                        // IsRegistered is set only after the 2000 ms delay.
                        Task.Run(async () =>
                        {
                            UserApplication.LogHelper.Info($"设备{SIPAccountBinding.SIPUsername}已成功注册");
                            await Task.Delay(2000);
                            SIPAccountBinding.IsRegistered = true;
                            SIPAccountBinding.RemoteEndPoint = remoteEndPoint;// 用于后续发送消息

                            // 更新设备信息
                            SIPRequest sipMessageRequest = new SIPRequest(SIPMethodsEnum.MESSAGE, SIPAccountBinding.GetURI());
                            // A 200 OK is built from a new MESSAGE request addressed to the
                            // device's URI; GetMessageBody turns it into the request that is
                            // actually sent.
                            SIPResponse response = SIPResponse.GetResponse(sipMessageRequest, SIPResponseStatusCodesEnum.Ok, null);
                            response.Header.CSeqMethod = SIPMethodsEnum.MESSAGE;
                            SIPRequest callerMessageRequest = GetMessageBody(response);
                            // Sent to the RemoteEndPoint that was stored a moment earlier for this
                            // binding.
                            await SIPTransportRequestSend(localSIPEndPoint, SIPAccountBinding.RemoteEndPoint, callerMessageRequest);
                        });
                    }
                }
            }
            else
            {

                // 设备退出
                var SIPAccountBindingDelete = SipRegistrations.Where(p => p.SIPUsername.Equals(sipRequest.Header.AuthenticationHeader.SIPDigest.Username)).Select(p => p).ToList();
                // Only the first matching binding is stopped and removed.
                if (SIPAccountBindingDelete != null && SIPAccountBindingDelete.Count > 0)
                {
                    // The BYE is sent in the background. The binding is removed from
                    // SipRegistrations right away, without waiting for the BYE.
                    Task.Run(async () =>
                    {
                        await StopVideoHandler(SIPAccountBindingDelete[0]);
                    });

                    SIPAccountBindingDelete[0].IsRegistered = false;
                    SipRegistrations.Remove(SIPAccountBindingDelete[0]);

                    // The escaped digest username goes into the statement. Only a row that is
                    // currently online is changed, so repeated deregistrations leave the row
                    // unchanged.
                    string sql = $"update t_db_security set isOnline=0 where isOnline=1 and sipUserName='{MySql.Data.MySqlClient.MySqlHelper.EscapeString(sipRequest.Header.AuthenticationHeader.SIPDigest.Username ?? "")}'";
                    t_DbSecurity.DapperYz(sql);
                }
            }
        }

        /// <summary>
        /// 摘要认证(RFC 2617)：用 t_db_security 中该账户的密码算出 response，与请求所带的比对
        /// </summary>
        private bool DigestVerify(SIPRequest sipRequest)
        {
            // The caller has already checked that AuthenticationHeader is not null.
            SIPDigest digest = sipRequest.Header.AuthenticationHeader.SIPDigest;
            // The username is passed as a parameter. The as-cast turns any non-string result, such
            // as a database null, into null, which counts as a failed check.
            string password = SoftwareDataSource.SQLHelper.ExecuteScalar(SoftwareDataSource.SystemConfig.Instance().DBCon, "select sipPassword from t_db_security where sipUserName=@sipUserName",
                new MySql.Data.MySqlClient.MySqlParameter("@sipUserName", digest.Username ?? "")) as string;
            if (password == null)
            {
                return false;
            }
            // Hashes the UTF-8 text with MD5 and returns it as lowercase hex, so the hash of "" is
            // "d41d8cd98f00b204e9800998ecf8427e".
            Func<string, string> md5 = text => string.Concat(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            // HA1 uses the realm that the request carries.
            string ha1 = md5($"{digest.Username}:{digest.Realm}:{password}");
            // The method enum formats as its name, for example REGISTER:sip:user@host.
            string ha2 = md5($"{sipRequest.Method}:{digest.URI}");
            // The expected response is MD5(HA1:nonce:HA2), without qop, and the comparison ignores
            // case.
            return md5($"{ha1}:{digest.Nonce}:{ha2}").Equals(digest.Response, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Message交互
        /// </summary>
        /// <param name="sipRequest"></param>
        /// <returns></returns>
        private async Task MessageHandler(SIPEndPoint localSipEndPoint, SIPEndPoint remoteEndPoint, SIPRequest sipRequest)
        {
            try
            {
                // The same XML body is parsed as a catalog query, a catalog notify and an alarm
                // notify.
                string body = sipRequest.Body;//获取返回内容的xml数据，进行处理
                GB28181.XmlSerialize xmlSerialize = new GB28181.XmlSerialize();

                GB28181.CatalogReceiveQuery catalogReceiveQuery = xmlSerialize.XmlDeserializeFromString<GB28181.CatalogReceiveQuery>(body);
                GB28181.CatalogReceiveNotify catalogReceiveNotify = xmlSerialize.XmlDeserializeFromString<GB28181.CatalogReceiveNotify>(body);
                GB28181.AlarmReceiveNotify alarmReceiveNotify = xmlSerialize.XmlDeserializeFromString<GB28181.AlarmReceiveNotify>(body);

                // 发送Ok
                await this.SendOk(sipRequest);
            }
            catch (Exception ex)
            {
                UserApplication.LogHelper.Error(ex.ToString());
            }
        }

        /// <summary>
        /// SIP响应
        /// </summary>
        /// <param name="sipResponse"></param>
        /// <returns></returns>
        private async Task SIPTransportResponseReceived(SIPEndPoint localSIPEndPoint, SIPEndPoint remoteEndPoint, SIPResponse sipResponse)
        {
            // Only responses whose CSeq method is INVITE are acted on; all other responses are
            // dropped.
            if (sipResponse.Header.CSeqMethod == SIPMethodsEnum.INVITE)
            {
                await InviteOkHandler(sipResponse);
            }
        }

        /// <summary>
        /// Invite成功的Ok响应处理
        /// </summary>
        /// <param name="sipResponse"></param>
        /// <returns></returns>
        private async Task InviteOkHandler(SIPResponse sipResponse)
        {
            // The device is found by the user part of the To URI. If no binding matches, no ACK is
            // sent.
            GB28181.SIPAccountBinding SIPAccountBinding = SipRegistrations.Where(p => p.SIPUsername.Equals(sipResponse.Header.To.ToURI.User)).Select(p => p).ToList().FirstOrDefault();
            if (SIPAccountBinding == null)
            {
                return;
            }

            string contentType = SDP.SDP_MIME_CONTENT_TYPE;
            string subject = SetSubject(SIPAccountBinding);

            // This SDP is carried in the ACK and advertises LocalIP and RtpSendOutPort.
            string sdp = "v=0\r\n";
            sdp += $"o={SIPAccountBinding.SIPUsername} 0 0 IN IP4 {Configs.LocalIP}\r\n";
            sdp += "s=Play\r\n";
            sdp += $"c=IN IP4 {Configs.LocalIP}\r\n";
            sdp += "t=0 0\r\n";
            sdp += $"m=video {Configs.RtpSendOutPort} RTP/AVP 96\r\n";
            // The loop body runs once with i = 0, so the line written is b=TIAS:0.
            for (int i = 0; i < 1; i++)
            {
                sdp += $"b=TIAS:{i}\r\n";
                sdp += $"a=recvonly\r\n";
                sdp += $"a=rtpmap:96 PS/90000\r\n";
                sdp += $"a=rtpmap:98 H264/90000\r\n";
                sdp += $"a=rtpmap:97 MPEG4/90000\r\n";
                sdp += $"a=fmtp:98 profile-level-id=42e01e;packetization-mode=1\r\n";
                sdp += $"a=fmtp:96 profile-level-id=42e01e;packetization-mode=1\r\n";
                sdp += $"a=setup:passive\r\n";
                sdp += $"a=connection:new\r\n";
                sdp += $"a=rtpmap:99 svac/90000\r\n";
                sdp += $"a=fmtp:99 profile=0;level=4;width=1280;height=720;lowrate=0\r\n";
            }

            // A 9-digit random number padded to 10 characters gets one leading zero; 123456789
            // becomes 0123456789.
            sdp += $"y={GetRandomNumber(100000000, 999999999).ToString().PadLeft(10, '0')}\r\n";
            sdp += $"f=v/2/4/1280/25/1.0a/x/384kbps///\r\n\r\n";

            // 会话的To带上设备在200 OK中给的tag
            SIPAccountBinding.Invite_SIPRequest.Header.To = sipResponse.Header.To;
            // The ACK reuses the INVITE's From, Call-ID and CSeq. Its To now carries the tag from
            // the 200 OK, which the previous line copied in.
            await this.SendRequest(SIPAccountBinding, SIPMethodsEnum.ACK, contentType, subject, sdp);

            // Starts only after the ACK has been sent.
            await this.RtpSendPsServer(SIPAccountBinding, 10000);
        }

        /// <summary>
        /// 请求跟踪
        /// </summary>
        private static void SIPRequestInTraceEvent(SIPEndPoint localSIPEndPoint, SIPEndPoint remoteEndPoint, SIPRequest sipRequest)
        {
        }

        /// <summary>
        /// 请求发送跟踪
        /// </summary>
        private static void SIPRequestOutTraceEvent(SIPEndPoint localSIPEndPoint, SIPEndPoint remoteEndPoint, SIPRequest sipRequest)
        {
        }

        /// <summary>
        /// 响应跟踪
        /// </summary>
        private static void SIPResponseInTraceEvent(SIPEndPoint localSIPEndPoint, SIPEndPoint remoteEndPoint, SIPResponse sipResponse)
        {
        }

        /// <summary>
        /// 响应发送跟踪
        /// </summary>
        private static void SIPResponseOutTraceEvent(SIPEndPoint localSIPEndPoint, SIPEndPoint remoteEndPoint, SIPResponse sipResponse)
        {
        }

        /// <summary>
        /// 无效请求跟踪
        /// </summary>
        private static void SIPBadRequestInTraceEvent(SIPEndPoint localSIPEndPoint, SIPEndPoint remoteEndPoint, string message, SIPValidationFieldsEnum sipErrorField, string rawMessage)
        {
        }

        /// <summary>
        /// 无效响应跟踪
        /// </summary>
        private static void SIPBadResponseInTraceEvent(SIPEndPoint localSIPEndPoint, SIPEndPoint remoteEndPoint, string message, SIPValidationFieldsEnum sipErrorField, string rawMessage)
        {
        }

        /// <summary>
        /// 实时流的INVITE
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="mediaIp"></param>
        /// <param name="mediaPort"></param>
        /// <param name="ssrc_url"></param>
        /// <returns></returns>
        private string GetBodyLive(string userName, string mediaIp, int mediaPort, out string ssrc_url)
        {
            string Ssrc = "0100000001";

            // The name is built from 8 uppercase hex characters of a new GUID, the username and
            // the local date as yyyyMMdd, for example A1B2C3D4_dev_yyyyMMdd.mp4.
            ssrc_url = $"{Guid.NewGuid().ToString().Replace("-", "").Substring(0, 8).ToUpper()}_{userName}_{DateTime.Now.ToString("yyyyMMdd")}.mp4";

            // Replaces the starting value. The result is "0", one digit from 1 to 9 and six digits
            // from 100000 to 999999; for example, 3 and 456789 give 03456789. The padding never
            // takes effect, because the six-digit part always has six digits.
            Ssrc = $"0{GetRandomNumber(1, 9)}{GetRandomNumber(100000, 999999).ToString().PadLeft(6, '0')}";

            // Offers the media server's address for TCP/RTP/AVP in passive setup. Payload 96 is
            // PS.
            string SDPMessage =
                "v=0\r\n" +
                $"o={userName} 0 0 IN IP4 {mediaIp}\r\n" +
                "s=Play\r\n" +
                $"c=IN IP4 {mediaIp}\r\n" +
                "t=0 0\r\n" +
                $"m=video {mediaPort} TCP/RTP/AVP 96\r\n" +
                "a=recvonly\r\n" +
                "a=rtpmap:96 PS/90000\r\n" +
                $"y={Ssrc}\r\n" +
                $"f=v/2/4/{("H265".Equals(Configs.VideoTrans) ? (int)H264EncoderDecoder.ScalingModeEnum.H265 : (int)H264EncoderDecoder.ScalingModeEnum.H264)}/{Configs.VideoSizeQlity}/{Configs.VideoFrameRate}/{Configs.BitRate}k/0/0/1/0/0\r\n" +
                "a=setup:passive\r\n" +
                "a=sendonly\r\n" +
                $"{$"a=streamprofile:{Configs.VideoStreamprofile}\r\n" + $"a=streamnumber:{Configs.VideoStreamnumber}\r\n" + $"a=filesize:{Configs.VideoFilesize}\r\n"}";

            return SDPMessage;
        }

        /// <summary>
        /// r使用默认的方式进行进制的转换
        /// </summary>
        /// <param name="value">待处理的值</param>
        /// <param name="from">进制数值</param>
        /// <param name="to">目标的进制</param>
        /// <returns>指定的数值</returns>
        public static string ConvertBase(string value, int from, int to)
        {
            // Convert only accepts bases 2, 8, 10 and 16 and throws for any other base. For
            // example, ("ff", 16, 2) returns "11111111".
            return Convert.ToString(Convert.ToInt32(value, from), to);
        }

        /// <summary>
        /// 从static静态类中取出一个随机数
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static int GetRandomNumber(int min, int max)
        {
            /* 关于为什么要用同步锁：
            *  这里面有谬论，一般人会觉得随机数是随机的，即使在多线程的情况下
            *  加上lock锁似乎是耗费性能的，但是细想一下，当线程并发执行的时候，
            *  多个线程可能会获取到同样种子值的Random对象，导致产生相同的随机数据，这就不是随机的了。
            *  加上线程锁后，即使并发执行也要挨个new Random,保证每次都不一样。
            *  当然，当线程之间的调用不算频繁的时候，一秒之内的执行足够多次，甚至数百次的时候，
            *  这里的lock锁是没有问题的。  */
            lock (_lockObj)
            {
                // Each call builds a new Random from 8 secure random bytes, so the seed does not
                // depend on the clock.
                byte[] bytes = new byte[8];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(bytes); // 生成安全随机字节
                }
                long seed = BitConverter.ToInt64(bytes, 0);
                // Masking with 0x7FFFFFFF keeps the low 31 bits, which gives a seed from 0 to
                // int.MaxValue.
                Random random = new Random((int)(seed & 0x7FFFFFFF)); // 确保种子为正数
                // max is inclusive because Next excludes its upper bound; (1, 9) becomes Next(1,
                // 10). If max is int.MaxValue, max + 1 wraps to int.MinValue and Next throws.
                return random.Next(min, max + 1);
            }
        }

        /// <summary>
        /// 设置Subject
        /// </summary>
        /// <param name="SIPAccountBinding"></param>
        /// <returns></returns>
        private string SetSubject(GB28181.SIPAccountBinding SIPAccountBinding)
        {
            // The format is device:Rtp_Ssrc,SIPServerId:channelId. It throws if StartServerHandler
            // has not created _sipTransport.
            return $"{SIPAccountBinding.SIPUsername}:{Configs.Rtp_Ssrc},{Configs.SIPServerId}:{_sipTransport.GetSipChannel().ID}";//服务器id:推送码流的
        }

        /// <summary>
        /// SIP请求
        /// </summary>
        /// <returns></returns>
        private async Task SendRequest(GB28181.SIPAccountBinding SIPAccountBinding, SIPMethodsEnum method, string contentType, string subject, string body)
        {
            // The target comes from the binding's own URI, and the request goes to its stored
            // RemoteEndPoint.
            SIPURI remoteSIP = SIPURI.ParseSIPURIRelaxed(SIPAccountBinding.GetURI());

            SIPRequest invite = new SIPRequest(method, remoteSIP);

            invite.Header.CSeqMethod = method;
            // INVITE uses CSeq 1. ACK keeps the INVITE's CSeq and BYE adds one, so the sequence is
            // INVITE 1, ACK 1, BYE 2.
            invite.Header.CSeq = 1;
            invite.Header.ProxyReceivedOn = $"127.0.0.1:{Configs.SipAgentPort};rport=9001";
            invite.Header.Routes = null;

            // The From tag is a number from 1 to 999999998 padded to 10 characters, so 42 becomes
            // 0000000042.
            invite.Header.From = new SIPFromHeader(null, new SIPURI($"{Configs.SIPServerId}", $"{Configs.SIPServerIP}:{Configs.SipAgentPort}", null), new Random().Next(1, 999999999).ToString().PadLeft(10, '0'));
            invite.Header.To = new SIPToHeader(null, remoteSIP, null);

            // INVITE建立会话；ACK与BYE在该会话内，沿用其Call-ID、From/To的tag与CSeq
            if (method != SIPMethodsEnum.INVITE)
            {
                // ACK and BYE require a stored INVITE on this binding. SendBye checks for it;
                // InviteOkHandler relies on StartVideoHandler having run first.
                invite.Header.From = SIPAccountBinding.Invite_SIPRequest.Header.From;
                invite.Header.To = SIPAccountBinding.Invite_SIPRequest.Header.To;
                invite.Header.CSeq = SIPAccountBinding.Invite_SIPRequest.Header.CSeq + (method == SIPMethodsEnum.BYE ? 1 : 0);
            }
            else
            {
                // Stores the INVITE so that the ACK and BYE in the same dialog can reuse its
                // headers.
                SIPAccountBinding.Invite_SIPRequest = invite;
            }

            invite.Body = body;
            // Counts characters. BYE passes an empty body, so its length is 0.
            invite.Header.ContentLength = invite.Body.Length;
            invite.Header.Subject = subject;
            invite.Header.ContentType = contentType;
            // Each INVITE starts a new Call-ID; ACK and BYE copy the INVITE's Call-ID.
            invite.Header.CallId = method == SIPMethodsEnum.INVITE ? Guid.NewGuid().ToString() : SIPAccountBinding.Invite_SIPRequest.Header.CallId;

            // The Via is parsed from a fixed string that includes the configured transport name.
            invite.Header.Vias = SIPViaSetHeader.ParseSIPViaHeader($"SIP/2.0/{Configs.SIPTransport} 127.0.0.1:{Configs.SipAgentPort};rport;branch=z9hG4bK2071570811.0;received=127.0.0.1");

            invite.SetSendFromHints($"127.0.0.1:{Configs.SipAgentPort}");

            // Uses the endpoint recorded by the last REGISTER, which is also the endpoint
            // StopServerHandler's BYE goes to.
            await SIPTransportRequestSend(null, SIPAccountBinding.RemoteEndPoint, invite);
        }

        /// <summary>
        /// 停止实时推流
        /// </summary>
        /// <param name="accountBinding"></param>
        /// <returns></returns>
        private async Task SendBye(GB28181.SIPAccountBinding accountBinding)
        {
            // A binding that never sent an INVITE gets no BYE.
            if (accountBinding.Invite_SIPRequest != null)
            {
                await SendRequest(accountBinding, SIPMethodsEnum.BYE, null, null, "");
            }
        }

        /// <summary>
        /// 发送Ok
        /// </summary>
        /// <param name="sipRequest"></param>
        /// <returns></returns>
        private async Task SendOk(SIPRequest sipRequest)
        {
            // Each 200 OK gets a new random To tag from 1 to 99999998.
            SIPResponse response = SIPResponse.GetResponse(sipRequest, SIPResponseStatusCodesEnum.Ok, null);
            string tag = new Random().Next(1, 99999999).ToString();
            // The response's top Via gets rport set to SipAgentPort.
            response.Header.Vias.TopViaHeader.ViaParameters.Set("rport", Configs.SipAgentPort.ToString());
            response.Header.To.ToTag = tag;
            // This changes the request's top Via, not the response's.
            sipRequest.Header.Vias.TopViaHeader.Transport = SIPProtocolsEnum.udp;//测试
            // The response is sent to its own RemoteSIPEndPoint, not to a stored binding endpoint.
            await SIPTransportRequestSend(null, response.RemoteSIPEndPoint, response);
        }
    }
}
