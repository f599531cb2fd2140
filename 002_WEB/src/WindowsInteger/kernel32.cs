/*
 * Exposes the Win32 SetLocalTime call through a by-value overload that passes its own copy by ref.
 */
using System.Runtime.InteropServices;

namespace 隧道施工人员安全管理系统_WEB_.WindowsInteger
{
    /// <summary>
    /// Windows kernel32 调用（设置本地时间），按 UserApplication/SystemActivetion.cs 的调用写成
    /// </summary>
    public static class kernel32
    {
        /// <summary>
        /// Win32 SYSTEMTIME
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SystemTime
        {
            /// <summary>
            /// Eight 16-bit fields in this order, with sequential layout, match the Win32
            /// SYSTEMTIME layout; reordering them would set the wrong fields.
            /// </summary>
            public short wYear;
            public short wMonth;
            public short wDayOfWeek;
            public short wDay;
            public short wHour;
            public short wMinute;
            public short wSecond;
            public short wMilliseconds;
        }

        /// <summary>
        /// With SetLastError, a false result can be explained by Marshal.GetLastWin32Error right
        /// after the call.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetLocalTime(ref SystemTime time);

        /// <summary>
        /// 设置本地时间
        /// </summary>
        public static bool SetLocalTime(SystemTime time)
        {
            return SetLocalTime(ref time);
        }
    }
}
