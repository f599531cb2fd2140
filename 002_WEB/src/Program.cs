using System;
using System.Windows.Forms;

namespace 隧道施工人员安全管理系统_WEB_
{
    internal static class Program
    {
        /// <summary>
        /// 程序入口：打开主窗口 Form1
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // a second start brings the running window forward and ends
            System.Diagnostics.Process instance = RunningInstance.RunningCheck();
            if (instance != null)
            {
                try
                {
                    RunningInstance.HandleRunningInstance(instance);
                }
                catch (TypeLoadException)
                {
                    // User32 exists on Windows only (Mono: DllNotFound / EntryPointNotFound)
                }
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
