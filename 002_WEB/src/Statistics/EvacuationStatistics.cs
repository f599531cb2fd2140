using System.Collections.Generic;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Statistics
{
    /// <summary>
    /// 应急撤离状态卡统计功能
    /// </summary>
    public static class EvacuationStatistics
    {
        /// <summary>
        /// Action功能为'初始化应急撤离状态'的卡Id
        /// </summary>
        public static List<int> EvacuationCardId = new List<int>();

        /// <summary>
        /// 检查接收到的卡Id与全局卡Id数据中是否有匹配项
        /// 如果有，则设置卡的属性值，如果没有，则直接返回
        /// </summary>
        /// <param name="CardIdList"></param>
        public static void CheckEvacuationCardId(List<int> CardIdList)
        {
        }
    }
}
