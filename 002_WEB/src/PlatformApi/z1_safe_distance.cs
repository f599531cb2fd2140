/*
 * A uuid and six string-typed values, three of them named as maximum distances, with no logic or
 * validation attached.
 */
namespace 隧道施工人员安全管理系统_WEB_.PlatformApi
{
    public class z1_safe_distance
    {
        public string uuid { get; set; }
        public string secondLining { get; set; }
        public string invertedArch { get; set; }
        public string tunnelFace { get; set; }
        public string ecygMaxDistance { get; set; }
        public string eczzmMaxDistance { get; set; }
        public string ygzzmMaxDistance { get; set; }
    }
}
