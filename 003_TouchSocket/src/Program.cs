using System;
using System.Windows.Forms;

namespace 基站配置工具
{
    static class Program
    {
        /// <summary>
        /// Starts the UDP listener and opens the firmware update dialog for the base station
        /// whose address is the first argument.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            ch9120_udp.InitUdp();
            Application.Run(new fw_update(args[0]));
            ch9120_udp.Close();
        }
    }
}
