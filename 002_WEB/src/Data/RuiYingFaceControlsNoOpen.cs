/*
 * Wraps a single RuiYingFaceControlsPictureAck and carries no other data.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class RuiYingFaceControlsNoOpen
    {
        public RuiYingFaceControlsPictureAck PictureAck { get; set; }
    }
}
