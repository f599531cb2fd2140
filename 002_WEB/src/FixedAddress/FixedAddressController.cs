using System.Collections.Generic;

namespace 隧道施工人员安全管理系统_WEB_.FixedAddress
{
    /// <summary>
    /// Alarm lists that LC_KeyAlarm.SendParse reads: the alarms waiting to
    /// be shown and those already shown.
    /// </summary>
    public class FixedAddressController
    {
        public static List<FixedAddressAlarm> WaittingAlarm = new List<FixedAddressAlarm>();
        public static List<FixedAddressAlarm> ShowAlarm = new List<FixedAddressAlarm>();
    }

    public class FixedAddressAlarm
    {
        public string Addr { get; set; }
        public bool Alarm { get; set; }
    }
}
