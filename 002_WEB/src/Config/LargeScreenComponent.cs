/*
 * Holds two plain settings classes for a large-screen layout. One names a component per screen
 * position as a string, and the other holds integer lists per position. The classes share no code,
 * and their positions only partly match: the device class has no Large or CenterDown entries.
 */
using System.Collections.Generic;

namespace 隧道施工人员安全管理系统_WEB_.Config
{
    public class LargeScreenComponent
    {
        public string LargeScreenUpLeftComponent {  get; set; }
        public string LargeScreenCenterLeftComponent { get; set; }
        public string LargeScreenDownLeftComponent { get; set; }

        public string LargeScreenUpRightComponent { get; set; }
        public string LargeScreenCenterRightComponent { get; set; }
        public string LargeScreenDownRightComponent { get; set; }
        public string LargeScreenCenterComponent { get; set; }
        public string LargeScreenLargeComponent { get; set; }
        public string LargeScreenCenterDownLeftComponent { get; set; }
        public string LargeScreenCenterDownRightComponent { get; set; }
    }
    public class ComponentLinkDevice
    {
        /// <summary>
        /// Every list starts null rather than empty until it is assigned.
        /// </summary>
        public List<int> UpLeftDevice { get; set; }
        public List<int> CenterLeftDevice { get; set; }
        public List<int> DownLeftDevice { get; set; }

        public List<int> UpRightDevice { get; set; }
        public List<int> CenterRightDevice { get; set; }
        public List<int> DownRightDevice { get; set; }
        public List<int> CenterDevice { get; set; }
    }
}
