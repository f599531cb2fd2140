/*
 * Declares an empty VideoSurveillance class in the TencentCloudApi namespace.
 */
namespace 隧道施工人员安全管理系统_WEB_.TencentCloudApi
{
    public class VideoSurveillance
    {
    }
}
