namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// One current environment-factor value (DataSyncModel.EmFactorRealTimeSync).
    /// </summary>
    public class EMFactorRealTimeValue
    {
    }
}
