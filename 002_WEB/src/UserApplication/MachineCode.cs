/*
 * Produces a machine identifier from the CPU. GetMachineCodeString asks one shared instance for
 * GetCpuInfo, which reads ProcessorId through the WMI class Win32_Processor.
 */
using System.Runtime.CompilerServices;
using System.Management;

namespace 隧道施工人员安全管理系统_WEB_.UserApplication
{
    public class MachineCode
    {
        static MachineCode machineCode = new();

        /// <summary>
        /// 获取机器码
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMachineCodeString()
        {
            return machineCode.GetCpuInfo();
        }

        /// <summary>
        /// 获取CPU的信息
        /// 因容易与主板产生冲突，故ulr我们只获取CPU的信息
        /// </summary>
        /// <returns>cpu序列号</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCpuInfo() //获取CPU名称 
        {
            string strCpuID = "";
            try
            {
                ManagementClass mc = new("Win32_Processor");
                ManagementObjectCollection moc = mc.GetInstances();
                // With several processor instances the loop keeps the last ProcessorId; with none,
                // the result is an empty string.
                foreach (ManagementObject mo in moc)
                {
                    strCpuID = mo.Properties["ProcessorId"].Value.ToString();
                }
                moc = null;
                mc = null;
                return strCpuID;
            }
            catch
            {
                // Any exception, including a null ProcessorId value, yields "unknow", which
                // callers then compare like any other machine code.
                return "unknow";
            }
        }
    }
}
