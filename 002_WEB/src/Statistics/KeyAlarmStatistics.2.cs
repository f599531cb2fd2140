/*
 * Holds the shared broadcast state: two dictionaries of KeyAlarmSetData keyed by a byte, one for
 * start settings and one for stop settings, and a byte SequenceId counter. SetKeyAlarm takes group
 * numbers, a count and text; StopKeyAlarm takes only group numbers; both report their outcome as a
 * bool.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using 隧道施工人员安全管理系统_WEB_.Codes;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Statistics
{
    /// <summary>
    /// 广播设置内容
    /// </summary>
    public static class KeyAlarmStatistics
    {
        #region Properties
        /// <summary>
        /// A byte key allows at most 256 distinct entries, so group numbers from the int lists must
        /// fit 0–255 to be stored here.
        /// </summary>
        public static ConcurrentDictionary<byte, KeyAlarmSetData> KeyAlarmControlData = new ConcurrentDictionary<byte, KeyAlarmSetData>();

        public static ConcurrentDictionary<byte, KeyAlarmSetData> StopKeyAlarmControlData = new ConcurrentDictionary<byte, KeyAlarmSetData>();

        /// <summary>
        /// Starts at 1, whereas KeyAlarmSetData.SequenceId defaults to 0; as a byte it can hold
        /// only 0 to 255.
        /// </summary>
        public static byte SequenceId = 0x01;
        #endregion

        #region 广播开启
        /// <summary>
        /// 广播开启
        /// </summary>
        /// <param name="group_number_list"></param>
        /// <param name="count"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public static bool SetKeyAlarm(List<int> group_number_list, byte count, string text)
        {
            return true;
        }
        #endregion

        #region 广播关闭
        /// <summary>
        /// 广播关闭
        /// </summary>
        /// <param name="group_number_list"></param>
        /// <returns></returns>
        public static bool StopKeyAlarm(List<int> group_number_list)
        {
            return true;
        }
        #endregion
    }
}
