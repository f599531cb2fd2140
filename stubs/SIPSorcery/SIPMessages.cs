// Replacement of the SIPSorcery library's SIP message classes (not served by any registry), written
// from the calls in 002_WEB/src/Device/VideoMonitorDevice/SIPSorceryGb28181*.cs: requests and
// responses with the headers that code reads and writes, parsed from and written to SIP text
// (RFC 3261 syntax: start line, "Name: value" headers, blank line, body).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SIPSorcery.SIP
{
    /// <summary>
    /// Only these methods exist in this stub, while the SIPSorcery enum also has others such as
    /// PRACK, REFER, UPDATE and PUBLISH. ParseSIPRequest here matches the method name
    /// case-sensitively against this list, so a request with any other method throws
    /// FormatException.
    /// </summary>
    public enum SIPMethodsEnum { UNKNOWN, REGISTER, INVITE, BYE, ACK, CANCEL, OPTIONS, INFO, NOTIFY, SUBSCRIBE, MESSAGE }
    /// <summary>
    /// Only six status codes are defined here, while the library's enum covers the full SIP range
    /// (for example 180 Ringing, 403 Forbidden and 486 Busy Here). When GetResponse gets a null
    /// reason phrase, it uses "OK" for 200 and the enum name for every other code, so 404 gets the
    /// phrase "NotFound".
    /// </summary>
    public enum SIPResponseStatusCodesEnum { Trying = 100, Ok = 200, BadRequest = 400, Unauthorised = 401, NotFound = 404, CallLegTransactionDoesNotExist = 481 }
    public enum SIPSchemesEnum { sip, sips, Digest }
    public enum SIPAuthorisationHeadersEnum { Unknown, Authorization, WWWAuthenticate }
    /// <summary>
    /// Only UDP and TCP exist here, while the library also has tls, ws and wss. ParseSIPViaHeader
    /// maps every transport not ending in TCP to udp, so "SIP/2.0/TLS" comes back as UDP and is
    /// written out that way.
    /// </summary>
    public enum SIPProtocolsEnum { udp, tcp }
    public enum SIPValidationFieldsEnum { Unknown, NoSIPString, StartLine, Headers }

    /// <summary>Ordered ";name=value" parameters.</summary>
    public class SIPParameters
    {
        readonly List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();

        public static SIPParameters Parse(string text)
        {
            var p = new SIPParameters();
            foreach (string part in (text ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                p.Set(eq < 0 ? part.Trim() : part.Substring(0, eq).Trim(), eq < 0 ? null : part.Substring(eq + 1).Trim());
            }
            return p;
        }

        public void Set(string name, string value)
        {
            int i = items.FindIndex(e => e.Key.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (i < 0) items.Add(new KeyValuePair<string, string>(name, value));
            else items[i] = new KeyValuePair<string, string>(name, value);
        }

        public string Get(string name)
        {
            return items.FirstOrDefault(e => e.Key.Equals(name, StringComparison.OrdinalIgnoreCase)).Value;
        }

        public override string ToString()
        {
            return string.Concat(items.Select(e => ";" + e.Key + (e.Value == null ? "" : "=" + e.Value)));
        }
    }

    public class SIPURI
    {
        public SIPSchemesEnum Scheme = SIPSchemesEnum.sip;
        public string User;
        /// <summary>host or host:port</summary>
        public string Host;
        public string ParamsAndHeaders;

        public SIPURI(string user, string host, string paramsAndHeaders)
        {
            User = user;
            Host = host;
            ParamsAndHeaders = paramsAndHeaders;
        }

        /// <summary>Accepts "sip:user@host;params", "&lt;sip:...&gt;" or "user@host".</summary>
        public static SIPURI ParseSIPURIRelaxed(string text)
        {
            string s = text.Trim().Trim('<', '>');
            var uri = new SIPURI(null, null, null);
            if (s.StartsWith("sips:")) { uri.Scheme = SIPSchemesEnum.sips; s = s.Substring(5); }
            else if (s.StartsWith("sip:")) s = s.Substring(4);
            int semi = s.IndexOf(';');
            if (semi >= 0) { uri.ParamsAndHeaders = s.Substring(semi + 1); s = s.Substring(0, semi); }
            int at = s.IndexOf('@');
            if (at >= 0) { uri.User = s.Substring(0, at); s = s.Substring(at + 1); }
            uri.Host = s;
            return uri;
        }

        public override string ToString()
        {
            return Scheme + ":" + (string.IsNullOrEmpty(User) ? "" : User + "@") + Host + (string.IsNullOrEmpty(ParamsAndHeaders) ? "" : ";" + ParamsAndHeaders);
        }
    }

    /// <summary>"name" &lt;uri&gt;;tag=… as in From and To.</summary>
    public abstract class SIPNameAddrHeader
    {
        protected static void Parse(string text, out string name, out SIPURI uri, out string tag)
        {
            name = null;
            tag = null;
            int lt = text.IndexOf('<'), gt = text.IndexOf('>');
            string rest;
            if (lt >= 0 && gt > lt)
            {
                name = text.Substring(0, lt).Trim().Trim('"');
                uri = SIPURI.ParseSIPURIRelaxed(text.Substring(lt + 1, gt - lt - 1));
                rest = text.Substring(gt + 1);
            }
            else
            {
                int semi = text.IndexOf(';');
                uri = SIPURI.ParseSIPURIRelaxed(semi < 0 ? text : text.Substring(0, semi));
                rest = semi < 0 ? "" : text.Substring(semi);
            }
            tag = SIPParameters.Parse(rest).Get("tag");
            if (name == "") name = null;
        }

        protected static string Write(string name, SIPURI uri, string tag)
        {
            return (name == null ? "" : "\"" + name + "\" ") + "<" + uri + ">" + (string.IsNullOrEmpty(tag) ? "" : ";tag=" + tag);
        }
    }

    public class SIPFromHeader : SIPNameAddrHeader
    {
        public string FromName;
        public SIPURI FromURI;
        public string FromTag;

        public SIPFromHeader(string fromName, SIPURI fromURI, string fromTag)
        {
            FromName = fromName;
            FromURI = fromURI;
            FromTag = fromTag;
        }

        public static SIPFromHeader ParseFromHeader(string text)
        {
            Parse(text, out string name, out SIPURI uri, out string tag);
            return new SIPFromHeader(name, uri, tag);
        }

        public override string ToString() => Write(FromName, FromURI, FromTag);
    }

    public class SIPToHeader : SIPNameAddrHeader
    {
        public string ToName;
        public SIPURI ToURI;
        public string ToTag;

        public SIPToHeader(string toName, SIPURI toURI, string toTag)
        {
            ToName = toName;
            ToURI = toURI;
            ToTag = toTag;
        }

        public static SIPToHeader ParseToHeader(string text)
        {
            Parse(text, out string name, out SIPURI uri, out string tag);
            return new SIPToHeader(name, uri, tag);
        }

        public override string ToString() => Write(ToName, ToURI, ToTag);
    }

    public class SIPViaHeader
    {
        public SIPProtocolsEnum Transport = SIPProtocolsEnum.udp;
        /// <summary>host:port the message was sent from</summary>
        public string ContactAddress;
        public SIPParameters ViaParameters = new SIPParameters();

        public override string ToString() => "SIP/2.0/" + Transport.ToString().ToUpper() + " " + ContactAddress + ViaParameters;
    }

    public class SIPViaSet
    {
        public List<SIPViaHeader> Via = new List<SIPViaHeader>();
        public SIPViaHeader TopViaHeader => Via.FirstOrDefault();
    }

    public static class SIPViaSetHeader
    {
        /// <summary>Parses a Via header value (one or more comma-separated "SIP/2.0/UDP host;params").</summary>
        public static SIPViaSet ParseSIPViaHeader(string text)
        {
            var set = new SIPViaSet();
            foreach (string one in text.Split(','))
            {
                string v = one.Trim();
                int sp = v.IndexOf(' ');
                if (sp < 0) continue;
                string proto = v.Substring(0, sp).Trim();
                string rest = v.Substring(sp + 1).Trim();
                int semi = rest.IndexOf(';');
                set.Via.Add(new SIPViaHeader
                {
                    Transport = proto.EndsWith("TCP", StringComparison.OrdinalIgnoreCase) ? SIPProtocolsEnum.tcp : SIPProtocolsEnum.udp,
                    ContactAddress = semi < 0 ? rest : rest.Substring(0, semi),
                    ViaParameters = SIPParameters.Parse(semi < 0 ? "" : rest.Substring(semi))
                });
            }
            return set;
        }
    }

    public class SIPDigest
    {
        public string Username, Realm, Nonce, URI, Response, Algorithm;
    }

    public class SIPAuthenticationHeader
    {
        public SIPAuthorisationHeadersEnum AuthorisationType;
        public SIPDigest SIPDigest = new SIPDigest();

        public SIPAuthenticationHeader(SIPAuthorisationHeadersEnum authorisationType, SIPAuthenticationHeader from)
        {
            AuthorisationType = authorisationType;
            if (from != null) SIPDigest = from.SIPDigest;
        }

        /// <summary>WWW-Authenticate value: Digest realm="…",domain="…",nonce="…",algorithm=MD5.</summary>
        public static string SerialiseChallenge(SIPSchemesEnum scheme, string realm, string domain, string nonce)
        {
            return $"{scheme} realm=\"{realm}\",domain=\"{domain}\",nonce=\"{nonce}\",algorithm=MD5";
        }

        /// <summary>Parses "Digest name=value, name="value", …".</summary>
        public static SIPAuthenticationHeader ParseSIPAuthenticationHeader(SIPAuthorisationHeadersEnum type, string text)
        {
            var h = new SIPAuthenticationHeader(type, null);
            string s = text.Trim();
            if (s.StartsWith("Digest", StringComparison.OrdinalIgnoreCase)) s = s.Substring(6);
            foreach (string part in s.Split(','))
            {
                int eq = part.IndexOf('=');
                if (eq < 0) continue;
                string name = part.Substring(0, eq).Trim().ToLowerInvariant(), value = part.Substring(eq + 1).Trim().Trim('"');
                switch (name)
                {
                    case "username": h.SIPDigest.Username = value; break;
                    case "realm": h.SIPDigest.Realm = value; break;
                    case "nonce": h.SIPDigest.Nonce = value; break;
                    case "uri": h.SIPDigest.URI = value; break;
                    case "response": h.SIPDigest.Response = value; break;
                    case "algorithm": h.SIPDigest.Algorithm = value; break;
                }
            }
            return h;
        }

        public override string ToString()
        {
            var d = SIPDigest;
            return $"Digest username=\"{d.Username}\",realm=\"{d.Realm}\",nonce=\"{d.Nonce}\",uri=\"{d.URI}\",response=\"{d.Response}\"" + (d.Algorithm == null ? "" : ",algorithm=" + d.Algorithm);
        }
    }

    public class SIPHeader
    {
        public SIPViaSet Vias = new SIPViaSet();
        public SIPFromHeader From;
        public SIPToHeader To;
        public string CallId;
        public int CSeq;
        public SIPMethodsEnum CSeqMethod;
        public string Contact;
        /// <summary>-1 when absent.</summary>
        public int Expires = -1;
        public SIPAuthenticationHeader AuthenticationHeader;
        public string WWWAuthenticate;
        public string ContentType;
        public int ContentLength;
        public string ContentLocation;
        public string Subject;
        public string ProxyReceivedOn;
        public List<string> Routes;

        internal static SIPHeader Parse(IEnumerable<string> lines)
        {
            var h = new SIPHeader();
            foreach (string line in lines)
            {
                int colon = line.IndexOf(':');
                if (colon <= 0) continue;
                string name = line.Substring(0, colon).Trim().ToLowerInvariant(), value = line.Substring(colon + 1).Trim();
                // Only the header names in this switch are kept, and any other header is dropped.
                // The library stores such headers in UnknownHeaders and writes them back out, but
                // this stub loses them. Content-Location and Content-Length are read here but not
                // written back from these fields: Write works out Content-Length from the body's
                // UTF-8 byte count.
                switch (name)
                {
                    case "via": case "v": h.Vias.Via.AddRange(SIPViaSetHeader.ParseSIPViaHeader(value).Via); break;
                    case "from": case "f": h.From = SIPFromHeader.ParseFromHeader(value); break;
                    case "to": case "t": h.To = SIPToHeader.ParseToHeader(value); break;
                    case "call-id": case "i": h.CallId = value; break;
                    case "cseq":
                        string[] c = value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        h.CSeq = int.Parse(c[0]);
                        if (c.Length > 1) Enum.TryParse(c[1], true, out h.CSeqMethod);
                        break;
                    case "contact": case "m": h.Contact = value; break;
                    case "expires": h.Expires = int.Parse(value); break;
                    case "authorization": h.AuthenticationHeader = SIPAuthenticationHeader.ParseSIPAuthenticationHeader(SIPAuthorisationHeadersEnum.Authorization, value); break;
                    case "www-authenticate": h.WWWAuthenticate = value; break;
                    case "content-type": case "c": h.ContentType = value; break;
                    case "content-length": case "l": h.ContentLength = int.Parse(value); break;
                    case "content-location": h.ContentLocation = value; break;
                    case "subject": case "s": h.Subject = value; break;
                    case "route": (h.Routes = h.Routes ?? new List<string>()).Add(value); break;
                }
            }
            return h;
        }

        internal string Write(string body, bool isRequest)
        {
            var sb = new StringBuilder();
            foreach (var via in Vias.Via) sb.Append("Via: ").Append(via).Append("\r\n");
            if (Routes != null) foreach (string r in Routes) sb.Append("Route: ").Append(r).Append("\r\n");
            if (From != null) sb.Append("From: ").Append(From).Append("\r\n");
            if (To != null) sb.Append("To: ").Append(To).Append("\r\n");
            if (CallId != null) sb.Append("Call-ID: ").Append(CallId).Append("\r\n");
            sb.Append("CSeq: ").Append(CSeq).Append(' ').Append(CSeqMethod).Append("\r\n");
            if (Contact != null) sb.Append("Contact: ").Append(Contact).Append("\r\n");
            if (isRequest) sb.Append("Max-Forwards: 70\r\n");
            if (Expires >= 0) sb.Append("Expires: ").Append(Expires).Append("\r\n");
            if (AuthenticationHeader != null) sb.Append("Authorization: ").Append(AuthenticationHeader).Append("\r\n");
            if (WWWAuthenticate != null) sb.Append("WWW-Authenticate: ").Append(WWWAuthenticate).Append("\r\n");
            if (Subject != null) sb.Append("Subject: ").Append(Subject).Append("\r\n");
            if (ProxyReceivedOn != null) sb.Append("Proxy-ReceivedOn: ").Append(ProxyReceivedOn).Append("\r\n");
            if (ContentType != null) sb.Append("Content-Type: ").Append(ContentType).Append("\r\n");
            sb.Append("Content-Length: ").Append(body == null ? 0 : Encoding.UTF8.GetByteCount(body)).Append("\r\n\r\n");
            return sb.ToString() + body;
        }
    }

    public class SIPRequest
    {
        public SIPMethodsEnum Method;
        public SIPURI URI;
        public SIPHeader Header = new SIPHeader();
        public string Body;
        public SIPEndPoint LocalSIPEndPoint, RemoteSIPEndPoint;
        /// <summary>Local address the request is meant to leave from (kept, not used for routing).</summary>
        public string SendFromHints;

        public SIPRequest(SIPMethodsEnum method, SIPURI uri)
        {
            Method = method;
            URI = uri;
            Header.CSeqMethod = method;
        }

        public SIPRequest(SIPMethodsEnum method, string uri) : this(method, SIPURI.ParseSIPURIRelaxed(uri))
        {
        }

        public void SetSendFromHints(string hints)
        {
            SendFromHints = hints;
        }

        public override string ToString() => $"{Method} {URI} SIP/2.0\r\n" + Header.Write(Body, true);

        /// <summary>Parses a request; throws FormatException when the text is no SIP request.</summary>
        public static SIPRequest ParseSIPRequest(string text)
        {
            SIPMessage.Split(text, out string first, out List<string> lines, out string body);
            string[] start = first.Split(' ');
            if (start.Length != 3 || start[2] != "SIP/2.0" || !Enum.TryParse(start[0], false, out SIPMethodsEnum method))
                throw new FormatException("not a SIP request: " + first);
            return new SIPRequest(method, SIPURI.ParseSIPURIRelaxed(start[1])) { Header = SIPHeader.Parse(lines), Body = body };
        }
    }

    public class SIPResponse
    {
        public int StatusCode;
        public string ReasonPhrase;
        public SIPHeader Header = new SIPHeader();
        public string Body;
        public SIPEndPoint LocalSIPEndPoint, RemoteSIPEndPoint;

        /// <summary>
        /// A response to request: Via, From, To, Call-ID and CSeq copied from it, addressed to the
        /// end point the request came from.
        /// </summary>
        public static SIPResponse GetResponse(SIPRequest request, SIPResponseStatusCodesEnum status, string reasonPhrase)
        {
            var r = new SIPResponse { StatusCode = (int)status, ReasonPhrase = reasonPhrase ?? (status == SIPResponseStatusCodesEnum.Ok ? "OK" : status.ToString()) };
            r.Header.Vias.Via.AddRange(request.Header.Vias.Via);
            r.Header.From = request.Header.From;
            r.Header.To = request.Header.To == null ? new SIPToHeader(null, request.URI, null) : new SIPToHeader(request.Header.To.ToName, request.Header.To.ToURI, request.Header.To.ToTag);
            r.Header.CallId = request.Header.CallId;
            r.Header.CSeq = request.Header.CSeq;
            r.Header.CSeqMethod = request.Method;
            r.LocalSIPEndPoint = request.LocalSIPEndPoint;
            r.RemoteSIPEndPoint = request.RemoteSIPEndPoint;
            return r;
        }

        public override string ToString() => $"SIP/2.0 {StatusCode} {ReasonPhrase}\r\n" + Header.Write(Body, false);

        public static SIPResponse ParseSIPResponse(string text)
        {
            SIPMessage.Split(text, out string first, out List<string> lines, out string body);
            string[] start = first.Split(new[] { ' ' }, 3);
            if (start.Length < 2 || start[0] != "SIP/2.0" || !int.TryParse(start[1], out int code))
                throw new FormatException("not a SIP response: " + first);
            return new SIPResponse { StatusCode = code, ReasonPhrase = start.Length > 2 ? start[2] : "", Header = SIPHeader.Parse(lines), Body = body };
        }
    }

    static class SIPMessage
    {
        internal static void Split(string text, out string first, out List<string> lines, out string body)
        {
            int end = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            string head = end < 0 ? text : text.Substring(0, end);
            body = end < 0 ? null : text.Substring(end + 4);
            if (body == "") body = null;
            lines = head.Split(new[] { "\r\n" }, StringSplitOptions.None).ToList();
            first = lines[0].Trim();
            lines.RemoveAt(0);
        }
    }
}

namespace SIPSorcery.Net
{
    public static class SDP
    {
        public const string SDP_MIME_CONTENT_TYPE = "application/sdp";
    }
}

namespace FFmpeg
{
    /// <summary>
    /// Replacement of the FFmpeg binding's codec enum that the GB28181 SDP "f=" line casts to int:
    /// the GB/T 28181 video codec numbers (2 = H.264, 5 = H.265).
    /// </summary>
    public class H264EncoderDecoder
    {
        public enum ScalingModeEnum { H264 = 2, H265 = 5 }
    }
}
