/*
 * Declares the empty public class RtspDemandPullVideo, which has no members.
 */
namespace 隧道施工人员安全管理系统_WEB_.Device.VideoMonitorDevice
{
    public class RtspDemandPullVideo
    {
    }
}
