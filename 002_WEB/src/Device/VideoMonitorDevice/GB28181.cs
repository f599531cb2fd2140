/*
 * Groups the GB28181 settings, the per-device SIP account record, and the MANSCDP XML body types
 * with a deserializer for them. ConfigItems reads three appSettings each time it is constructed
 * and fills the rest with fixed defaults. SIPAccountBinding pairs a stored account with the
 * endpoint the device registered from, and GetURI builds its address from that pair. XmlSerialize
 * turns a message body into one of the [XmlRoot] classes, whose root name decides which body each
 * class accepts.
 */
using System.Configuration;
using System.IO;
using System.Xml.Serialization;
using SIPSorcery.SIP;

namespace 隧道施工人员安全管理系统_WEB_.Device.VideoMonitorDevice
{
    /// <summary>
    /// GB28181 配置、SIP账户绑定与消息体(XML)类型
    /// </summary>
    public class GB28181
    {
        /// <summary>
        /// 配置(appSettings: SIPServerId, SIPServerIP, SipAgentPort；其余为默认值)
        /// </summary>
        public class ConfigItems
        {
            public string SIPServerId { get; set; } = ConfigurationManager.AppSettings["SIPServerId"];
            public string SIPServerIP { get; set; } = ConfigurationManager.AppSettings["SIPServerIP"];
            /// <summary>
            /// A missing SipAgentPort gives 5060, and a value that is not an integer makes
            /// int.Parse throw while the object is built.
            /// </summary>
            public int SipAgentPort { get; set; } = int.Parse(ConfigurationManager.AppSettings["SipAgentPort"] ?? "5060");
            /// <summary>
            /// LocalIP also takes the SIPServerIP setting, so both start out equal.
            /// </summary>
            public string LocalIP { get; set; } = ConfigurationManager.AppSettings["SIPServerIP"];
            public string SIPTransport { get; set; } = "UDP";
            public int RtpSendOutPort { get; set; } = 10000;
            public string Rtp_Ssrc { get; set; } = "0100000001";
            public string VideoTrans { get; set; } = "H264";
            public string VideoSizeQlity { get; set; } = "5";
            public string VideoFrameRate { get; set; } = "25";
            public string BitRate { get; set; } = "2048";
            public string VideoStreamprofile { get; set; } = "0";
            public string VideoStreamnumber { get; set; } = "0";
            public string VideoFilesize { get; set; } = "0";
        }

        /// <summary>
        /// SIP账户绑定：t_db_security 的一行，加上设备注册时的地址
        /// </summary>
        public class SIPAccountBinding
        {
            public string SIPUsername { get; set; }
            public string IsNat { get; set; }
            public int IsOnline { get; set; }
            public string RecordPath { get; set; }
            public bool IsRegistered { get; set; }
            public SIPEndPoint RemoteEndPoint { get; set; }
            public SIPRequest Invite_SIPRequest { get; set; }

            /// <summary>
            /// RemoteEndPoint must be set before this is called; for example, user 1001 at port
            /// 5060 gives sip:1001@&lt;address&gt;:5060.
            /// </summary>
            public string GetURI()
            {
                return $"sip:{SIPUsername}@{RemoteEndPoint.Address}:{RemoteEndPoint.Port}";
            }
        }

        public class XmlSerialize
        {
            /// <summary>
            /// 反序列化；根元素或内容不符时返回默认值
            /// </summary>
            public T XmlDeserializeFromString<T>(string xml)
            {
                try
                {
                    // A null body becomes an empty string, which fails to parse and so also yields
                    // default(T).
                    using (var reader = new StringReader(xml ?? ""))
                    {
                        return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                    }
                }
                catch (System.InvalidOperationException)
                {
                    // XmlSerializer reports a wrong root element, malformed XML or a bad value
                    // such as a non-numeric SN as InvalidOperationException; for example, a
                    // <Notify> body read as CatalogReceiveQuery returns null.
                    return default(T);
                }
            }
        }

        [XmlRoot("Query")]
        public class CatalogReceiveQuery
        {
            public string CmdType { get; set; }
            public int SN { get; set; }
            public string DeviceID { get; set; }
        }

        [XmlRoot("Response")]
        public class CatalogReceiveNotify
        {
            public string CmdType { get; set; }
            public int SN { get; set; }
            public string DeviceID { get; set; }
            public int SumNum { get; set; }
        }

        [XmlRoot("Notify")]
        public class AlarmReceiveNotify
        {
            public string CmdType { get; set; }
            public int SN { get; set; }
            public string DeviceID { get; set; }
            public string AlarmPriority { get; set; }
            public string AlarmTime { get; set; }
        }
    }
}
