namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// The current value of one factor of an environment-monitoring device
    /// (EMStatistics.EMFactorDataValues, keyed by the device's name).
    /// </summary>
    public class EMFactorDataValue
    {
        public string Name { get; set; }
        public float Value { get; set; }
        public string Color { get; set; }
        public string Time { get; set; }
    }

    /// <summary>
    /// EMStatistics.PushEMSDataEvent: a new value of a factor of a device.
    /// </summary>
    public delegate void PushEMSData(EMFactorDataValue data, EMDeviceDataInfo dev);
}
