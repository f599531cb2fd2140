/*
 * Carries a single integer setting, which stays zero unless assigned.
 */
namespace 隧道施工人员安全管理系统_WEB_.Config
{
    public class TagWorkConfig
    {
        /// <summary> /// 设备运行时设置 /// </summary>
        public int WorkTime { get; set; } = 0;


    }


}
