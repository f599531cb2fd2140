/*
 * Defines what staff events push to listeners. CustomerBackInfo carries one person's name, cardId,
 * alarm, area and idCard text, and three delegates deliver a state change with its type code, a
 * point-error record or an access record.
 */
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.DataProcessing
{
    /// <summary>
    /// 人员状态变化推送内容
    /// </summary>
    public class CustomerBackInfo
    {
        public string name { get; set; }
        public int cardId { get; set; }
        public string alarm { get; set; }
        public string area { get; set; }
        public string idCard { get; set; }
    }

    /// <summary>
    /// 推送人员状态变化（type 1：签到数量、人员状态）
    /// </summary>
    public delegate void PushPersonsInfoChange(CustomerBackInfo info, int type);
    /// <summary>
    /// 推送人员点位错误记录
    /// </summary>
    public delegate void PushPersonPonitData(PersonsPonitRecordData data);
    /// <summary>
    /// 推送人员出入记录
    /// </summary>
    public delegate void PushPersonAccessData(PersonsRecordData data);
}
