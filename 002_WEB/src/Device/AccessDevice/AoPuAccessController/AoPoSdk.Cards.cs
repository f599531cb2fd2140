/*
 * Wraps an access-control device reached over TCP and either pushes one card record to it or wipes
 * all of them. The constructor builds a TTCPPullCommand and hands it to
 * TTCPControllerManager.GetInstance together with the console address and port from the device
 * record. It then registers event and connection handlers on the controller it gets back. AddCard
 * and RemoveAllCard each send one command through PullTCPCmd, then read its
 * certainCommunicateFlag, startListenThreadState and LastError to choose between success and
 * failure. They clear those flags on the paths that saw them set, and report the outcome as a bool
 * plus ErrMessage.
 */
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using TcpClass.Controller;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Device.AccessDevice.AoPuAccessController
{
    /// <summary>
    /// 写法规整操作。
    /// 1、凡是设备输入类参数，在变量名称上全部包含设备名称，例如：SnAoPuAccessControl 代表传入澳谱门禁序列号
    /// 2、如果输出数据是当前设备结果，操作名称不需要包含澳谱数据，当然一些特殊情况不适用。
    ///     例如多个设备的情况，查询澳普所有可以取得数据错误码，那么就要增加前缀标记是那个设备的错误
    ///     berror返回码来自 RETURN FALSE 后的一句：Marshal.ReadByte(this.PullTCPCmd.TCP.In, 3);
    /// 3、获取错误后，陈列出所有错误码大于0的选项。
    /// </summary>
    public partial class AoPoSdk
    {
        TTCPController TCPClientWorker = null;  //与跑马灯连接的控制器，通过此对象实现对IP继电器设备的操作
        /// <summary>
        /// Sends every card command and also carries the communication flags, LastError and the
        /// reply buffer TCP.In that both methods inspect after each call.
        /// </summary>
        TTCPPullCommand PullTCPCmd = null;

        String LocalIp = "0.0.0.0";  //私有ip地址,无法获取ip地址，默认为“0.0.0.0”
        int LocalPort = 1001;  //私有端口，可上位机自定义，
        String SubnetMask = "255.255.255.0";  //子网掩码，存疑
        String BroadcastAddress = "255.255.255.255";  //广播地址，存疑

        /// <summary>
        /// 数据配置
        /// </summary>
        隧道施工人员安全管理系统_WEB_.Data.AccessDeviceDataInfo AccessDeviceDataInfo;

        /// <summary>
        /// 标记当前设备是否已经连接到对应的设备上。
        /// </summary>
        bool ConnectFlag;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AoPoSdk(隧道施工人员安全管理系统_WEB_.Data.AccessDeviceDataInfo AccessDeviceDataInfos)
        {
            this.AccessDeviceDataInfo = AccessDeviceDataInfos;
            // The device record must be non-null and carry a RedAlarmDevice, because SerialNo and
            // ConsoleIp are read here at once and a null throws NullReferenceException.
            this.SerialNo = AccessDeviceDataInfos.SerialNo;
            this.Ip = AccessDeviceDataInfos.RedAlarmDevice.ConsoleIp;

            this.PullTCPCmd = new TcpClass.Controller.TTCPPullCommand();
            this.TCPClientWorker = TTCPControllerManager.GetInstance(this.PullTCPCmd, AccessDeviceDataInfos.RedAlarmDevice.ConsoleIp, AccessDeviceDataInfos.RedAlarmDevice.ConsolePort);
            this.TCPClientWorker.IPAddress = this.LocalIp;  //设置tcp客户端ip地址
            this.TCPClientWorker.IPPort = this.LocalPort; //设置tcp客户端端口
            this.TCPClientWorker.OnEvent += EventHandler;
            this.TCPClientWorker.OnConnected += EventSocketConnected;
        }

        /// <summary>
        /// 增加门禁卡
        /// </summary>
        /// <param name="index"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddCard(int index, string name, int cardno, out string ErrMessage)
        {
            // ErrMessage starts empty, and one failure path below returns false without filling
            // it.
            ErrMessage = string.Empty;
            int condidone = 3; //长期成员
            int CONNO = 1; //设备号
            int id = 1;
            byte[] fordata = new byte[10];
            fordata[0] = 0xFF; //临时成员用户开始时间
            fordata[1] = 0xFF;
            fordata[2] = 0xFF;
            fordata[3] = 0xFF;
            fordata[4] = 0xFF; //临时成员用户结束时间、
            fordata[5] = 0xFF;
            fordata[6] = 0xFF;
            fordata[7] = 0xFF;
            // The byte cast keeps only the low eight bits, so the year is stored modulo 256, while
            // a month from 1 to 12 fits unchanged.
            fordata[8] = (byte)DateTime.Now.Year; // 临时成员用户开始时间: 年
            fordata[9] = (byte)DateTime.Now.Month; // 临时成员用户开始时间: 月
            byte fordatalen = 10;

            //10.1.18	设置出入人员表
            int r = PullTCPCmd.AcsSetCardParam((byte)CONNO, (short)id, cardno, condidone, index, 0, 0, 0xFF, fordata, fordatalen);
            // The flag is read after the call to tell whether an exchange with the device took
            // place; the code looks at the return code r only when it is true.
            if (PullTCPCmd.certainCommunicateFlag == true)
            {
                // On ACE_S_OK the message appends showResult applied to the byte at offset 3 of
                // TCP.In, the return code the class notes point to; a failure uses LastError
                // instead.
                if (r == (int)EmRetInterface.ACE_S_OK)
                {
                    // Both branches clear certainCommunicateFlag, so the next command's check does
                    // not see this exchange's true value unless that command sets it again.
                    PullTCPCmd.certainCommunicateFlag = false;
                    ErrMessage = "证件同步成功：" + this.showResult(true, (Marshal.ReadByte(this.PullTCPCmd.TCP.In, 3)));
                    return true;
                }
                else
                {
                    PullTCPCmd.certainCommunicateFlag = false;
                    ErrMessage = "证件同步失败：" + this.showResult(false, PullTCPCmd.LastError);
                    return false;
                }
            }
            else
            {
                //设备通讯错误
                if (PullTCPCmd.startListenThreadState == false)
                {
                    // With the listen thread not started, only a lerr of 5326 fills ErrMessage;
                    // any other value returns false with ErrMessage still empty.
                    if (TCPClientWorker.lerr == 5326)
                    {
                        ErrMessage = "系统网络错误：";
                        return false;
                    }
                    return false;
                }
                else
                {
                    // Here the listen thread was running yet no exchange was confirmed, so both
                    // flags are reset before the failure is reported.
                    PullTCPCmd.startListenThreadState = false;
                    PullTCPCmd.certainCommunicateFlag = false;
                    ErrMessage = "继电器控制失败：";
                    return false;
                }
            }
        }

        /// <summary>
        /// 清空门禁卡
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RemoveAllCard(out string ErrMessage)
        {
            ErrMessage = string.Empty;

            // Passes 1, the same value AddCard uses as its device number, and then judges the
            // result exactly as AddCard does.
            int r = PullTCPCmd.AcsRemoveAllCard(1);
            if (PullTCPCmd.certainCommunicateFlag == true)
            {
                if (r == (int)EmRetInterface.ACE_S_OK)
                {
                    PullTCPCmd.certainCommunicateFlag = false;
                    ErrMessage = "证件读取成功：" + this.showResult(true, (Marshal.ReadByte(this.PullTCPCmd.TCP.In, 3))) + "";
                    return true;
                }
                else
                {
                    PullTCPCmd.certainCommunicateFlag = false;
                    ErrMessage = "证件读取失败：" + this.showResult(false, PullTCPCmd.LastError);
                    return false;
                }
            }
            else
            {
                //设备通讯错误
                if (PullTCPCmd.startListenThreadState == false)
                {
                    if (TCPClientWorker.lerr == 5326)
                    {
                        ErrMessage = "系统网络错误：";
                        return false;
                    }
                    return false;
                }
                else
                {
                    PullTCPCmd.startListenThreadState = false;
                    PullTCPCmd.certainCommunicateFlag = false;
                    ErrMessage = "证件读取阶段失败：";
                    return false;
                }
            }
        }
    }
}
