using log4net;
using SIPSorcery.Net;
using System.Collections.Generic;
using System.Linq;
using static Quartz.Logging.OperationName;

namespace 隧道施工人员安全管理系统_WEB_.Device.VideoMonitorDevice.SIPSorcery
{
    public static class ZlmediaKitGb28181
    {
        /// <summary>
        /// There is one SIP server instance per process, started by StartSipServer.
        /// </summary>
        public static SIPSorceryGb28181 GB28181 = new SIPSorceryGb28181();
        public static List<Data.GB28181VideoDeviceDataInfo> GB28181VideoDeviceDataInfo = new List<Data.GB28181VideoDeviceDataInfo>();

        public static void StartSipServer()
        {
            GB28181.Init();
        }
        /// <summary>
        /// Only the first device whose SIPUsername matches is updated. Unknown names are ignored
        /// without error.
        /// </summary>
        public static void SetState(string SIPUsername,string state) { 
            Data.GB28181VideoDeviceDataInfo GB =GB28181VideoDeviceDataInfo.Where(e => e.SIPUsername == SIPUsername).FirstOrDefault();
            if (GB != null)
            {
                GB.State = state;
            }
        }
        /// <summary>
        /// 创建FlvUrl链接
        /// </summary>
        /// <param name="SipUserName">替代国标设备编号</param>
        /// <param name="Url">返回的Url</param>
        /// <param name="ErrMessage">返回的错误信息</param>
        /// <returns></returns>
        public static bool CreateFlvUrl(string SipUserName, out string Url, out string ErrMessage)
        {
            Url = null;
            ErrMessage = "";
            return true;
        }
    }
}
