namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// One car's entrance or exit, kept by CarStatistics (CarsRecordData, CarRecordData5).
    /// </summary>
    public class CarsRecordData
    {
    }
}
