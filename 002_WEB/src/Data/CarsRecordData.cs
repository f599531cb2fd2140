namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// One car's entrance or exit, kept by CarStatistics (CarsRecordData, CarRecordData5).
    /// AccessRecordModel reads it from a CarsAccessRecord row: PlateNumber from the JSON in
    /// CarAccessRecordBasic, the rest from the row's columns.
    /// </summary>
    public class CarsRecordData
    {
        public string PlateNumber { get; set; }
        public string CameraType { get; set; }
        public string CameraID { get; set; }
        public string SnapTime { get; set; }
        public string GateNo { get; set; }
        public string Output { get; set; }
    }
}
