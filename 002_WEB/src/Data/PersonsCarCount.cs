/*
 * Groups integer counts of dump trucks, forklifts and persons with counts of online cards split by
 * state.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class PersonsCarCount
    {
        public int DumpTruckCount { get; set; }

        public int ForkliftCount { get; set; }

        public int PersonsCount { get; set; }

        /// <summary>
        /// Online cards by state (PersonsStatistics.GetPersonCarCount).
        /// </summary>
        public int AllCount { get; set; }
        /// <summary>
        /// These four state counts and the low-power count sit beside AllCount as independent
        /// setters.
        /// </summary>
        public int RunCount { get; set; }
        public int PrepareCount { get; set; }
        public int SignCount { get; set; }
        public int CloseCount { get; set; }
        public int LowPowerCount { get; set; }
    }
}
