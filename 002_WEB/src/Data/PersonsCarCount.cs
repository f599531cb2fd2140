namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// Current counts of dump trucks, forklifts and people.
    /// </summary>
    public class PersonsCarCount
    {
        public int DumpTruckCount { get; set; }

        public int ForkliftCount { get; set; }

        public int PersonsCount { get; set; }
    }
}
