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
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
