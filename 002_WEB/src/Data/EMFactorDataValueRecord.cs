namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// One stored environment-factor value (EMFactorValueRecordModel, EMStatistics, DataSyncModel).
    /// </summary>
    public class EMFactorDataValueRecord
    {
    }
}
