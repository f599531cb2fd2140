/*
 * Carries one websocket push: a type string, a uid and a payload of any type.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class GeneralWebsocketPushData
    {
        public int Id { get; set; }
        /// <summary>
        /// NewData
        /// NewAlarm
        /// </summary>
        public string Type { get; set; }

        public string Uid { get; set; }

        public object Data { get; set; }
    }
}
