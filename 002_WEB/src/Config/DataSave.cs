/*
 * Holds data-saving settings: four record switches start enabled, and SaveDay stays 0 until set.
 */
namespace 隧道施工人员安全管理系统_WEB_.Config
{
    public class DataSave
    {
        public bool PersonsPointRecord { get; set; }=true;
        public bool PersonsAccessRecord { get; set; } = true;
        public bool CarsAccessRecord { get; set; } = true;
        public bool EMFactorValueRecord { get; set; } = true;
        public int SaveDay { get; set; }
    }
}
