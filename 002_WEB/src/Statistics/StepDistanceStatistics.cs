/*
 * Holds the latest step-distance reading for each device; ReadStepDeviceData packs its arguments
 * into a StepDistanceData and stores it, replacing any earlier reading.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Statistics
{
    public static class StepDistanceStatistics
    {
        //<AID_BID组合,StepDistanceData>
        public static ConcurrentDictionary<string, StepDistanceData> StepDistanceDataList = new ConcurrentDictionary<string, StepDistanceData>();

        //推送步距数据
        public static event PushStepDistanceData PushStepDistanceDataEvent;

        public static void ReadStepDeviceData(int Id, string Name, string Area, float Location, float A_DIS, float B_DIS
            , float C_DIS, float AB_Max, float AC_Max, float BC_Max)
        {
            var sdi = new StepDistanceData(
                Id,
                Location,
                A_DIS,
                B_DIS,
                C_DIS,
                AB_Max,
                AC_Max,
                BC_Max,
                Name,
                Area);
            // The key is the Id as text, for example Id 12 gives "12", so each new reading from
            // that device overwrites the previous one.
            string key = $"{Id}";
            StepDistanceDataList.AddOrUpdate(key, sdi, (k, oldValue) => sdi);
        }
    }
}
