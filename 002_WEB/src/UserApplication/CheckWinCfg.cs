/*
 * IsStaticIP sets an empty message and returns true on every call; LocationQuery.ConvertDistance
 * uses its result to decide whether to load a spline table.
 */
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace 隧道施工人员安全管理系统_WEB_.UserApplication
{
    /// <summary>
    /// 检查系统配置
    /// </summary>
    public static class CheckWinCfg
    {
        /// <summary>
        /// 检查静态IP、子网掩码配置
        /// </summary>
        /// <param name="Message"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsStaticIP(out string Message)
        {
            Message = "";
            return true;
        }
    }
}
