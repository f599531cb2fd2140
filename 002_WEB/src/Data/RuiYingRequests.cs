using System.Collections.Generic;

namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// Registration of a RuiYing face terminal (api/RuiYing/GetDeviceDefaultData): its serial number.
    /// </summary>
    public class RuiYingRegister
    {
        public int RequestId { get; set; }
        public string SerialNo { get; set; }
    }

    /// <summary>
    /// Cards sent to a RuiYing face terminal (api/RuiYing/CardSendData): the terminal's serial number
    /// and the card numbers.
    /// </summary>
    public class RuiYingCompilationSendData
    {
        public int RequestId { get; set; }
        public string SerialNo { get; set; }
        public List<int> Cards { get; set; }
    }
}
