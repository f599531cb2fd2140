/*
 * Gives the integer x and y of a QuareLio text display position.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class QuareLioFaceControlsTextDisplaysPosition
    {
        public int x { get; set; }
        public int y { get; set; }
    }
}
