namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// One stored environment-factor value (EMFactorValueRecordModel, EMStatistics, DataSyncModel;
    /// table emfactorvaluerecord): device DevId / DeviceName, factor FacId / Factor.
    /// </summary>
    public class EMFactorDataValueRecord
    {
        public int Id { get; set; }
        public int DevId { get; set; }
        public string DeviceName { get; set; }
        public int FacId { get; set; }
        public string Factor { get; set; }
        public float Value { get; set; }
        public string Time { get; set; }
    }
}
