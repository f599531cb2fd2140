using System.Collections.Generic;

namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// The current factor values of one environment monitor (DataSyncModel.EmFactorRealTimeSync).
    /// </summary>
    public class EMFactorRealTimeValue
    {
        public string DeviceName { get; set; }
        public List<EMFactorDataValue> Factors { get; set; }
    }
}
