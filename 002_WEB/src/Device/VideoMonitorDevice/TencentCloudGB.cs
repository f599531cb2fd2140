/*
 * Exposes a static GetVideoAddress that takes a device id and a channel id and returns null.
 */
using TencentCloud.Common;
using Newtonsoft.Json;
namespace 隧道施工人员安全管理系统_WEB_.Device.VideoMonitorDevice
{
    public class TencentCloudGB
    {
        public static string GetVideoAddress(string DevId,string ChId)
        {
            return null;
        }
    }
}
