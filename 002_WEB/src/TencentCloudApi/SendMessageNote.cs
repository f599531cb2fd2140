using System.Runtime.CompilerServices;

namespace 隧道施工人员安全管理系统_WEB_.TencentCloudApi
{
    /// <summary>
    /// 短信通知
    /// </summary>
    public class SendMessageNote
    {
        /// <summary>
        /// SOS报警短信
        /// </summary>
        /// <param name="Name">人员姓名</param>
        /// <param name="Subdomain">所在子域</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SendSosMessage(string Name, string Subdomain)
        {
        }

        /// <summary>
        /// 气体告警短信
        /// </summary>
        /// <param name="Area">区域</param>
        /// <param name="FactorName">气体类型</param>
        /// <param name="Value">数值</param>
        /// <param name="Unit">单位</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GasAlarmMessage(string Area, string FactorName, string Value, string Unit)
        {
        }

        /// <summary>
        /// 间距告警短信
        /// </summary>
        /// <param name="Area">区域</param>
        /// <param name="Loca">位置</param>
        /// <param name="Dis">距离</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StepAlarmMessage(string Area, string Loca, string Dis)
        {
        }

        /// <summary>
        /// 重点人员告警短信
        /// </summary>
        /// <param name="g_name">群组名</param>
        /// <param name="g_num">群组编号</param>
        /// <param name="message">消息</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void KeyAlarmMessage(string g_name, string g_num, string message)
        {
        }
    }
}
