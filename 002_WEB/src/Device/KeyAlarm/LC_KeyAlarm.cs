/*
 * Sends alarm text frames over UDP to display screens listed in the keyalarmdevice table. Init
 * loads every row that has an Ip, builds one instance for all of them and starts a UDP session,
 * which Connect retries every 10 s until it starts. SendParse compares
 * FixedAddressController.WaittingAlarm with ShowAlarm and sends each screen either a 270-byte
 * frame listing the pending alarms or a stop frame built the same way without text, while
 * SendGroup sends a caller's ready frame to one group. The session and the device list are static,
 * so Init must have run before any send.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using Timer = System.Timers.Timer;
using TouchSocket.Core;
using TouchSocket.Sockets;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.FixedAddress;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.Device.KeyAlarm
{
    public class LC_KeyAlarm
    {
        /// <summary>
        /// One UDP session shared by every instance and by the static send methods; Connect
        /// replaces it whenever it is not online.
        /// </summary>
        private static UdpSession udpService;
        private bool CloseFlag;

        public string Ip;
        private int Port;

        /// <summary>
        /// Set by the constructor and read by SendParse and SendGroup, so it holds the devices of
        /// the most recently built instance.
        /// </summary>
        private static List<KeyAlarmDeviceDataInfo> KeyAlarmDeviceDataInfo;

        /// <summary>
        /// Reruns Connect every 10 s until a session starts.
        /// </summary>
        private System.Timers.Timer ConnectTimer;

        private static System.Timers.Timer KeyAlarmSendTimer = new System.Timers.Timer(2000);
        private byte SequenceId;
        /// <summary>
        /// Keeps the first device's Ip, so data needs at least one entry; Init returns before
        /// construction when the query finds none.
        /// </summary>
        public LC_KeyAlarm(List<KeyAlarmDeviceDataInfo> data)
        {
            this.Ip = data[0].Ip;
            KeyAlarmDeviceDataInfo = data;
            this.ConnectTimer = new System.Timers.Timer(10000);
            this.ConnectTimer.Elapsed += Connect;
            this.ConnectTimer.AutoReset = true;
        }

        public bool Close()
        {
            // The flag is set before the timer stops, so any later tick returns at its first
            // check.
            this.CloseFlag = true;
            this.ConnectTimer.Stop();
            try
            {
                // Errors from closing an absent or already closed session are swallowed so Close
                // always returns true.
                udpService.Close();
                udpService.Dispose();
            }
            catch (Exception ex) { }
            return true;
        }

        public void StartClientConnect()
        {
            this.ConnectTimer.Start();
            // The first attempt runs right away on the caller's thread; the timer only covers
            // later retries.
            this.Connect(null, null);
        }
        private void Connect(object source, System.Timers.ElapsedEventArgs e)
        {
            if (this.CloseFlag == true) return;

            object LockObj = new object();
            lock (LockObj)
            {
                if (udpService != null)
                {
                    // A session that is online is kept, so a tick after a successful start does
                    // nothing.
                    if (udpService.Online == true) return;
                    try
                    {
                        udpService.Close();
                    }
                    catch (Exception ex) { }
                }


                udpService = new UdpSession();//创建UDP服务器
                // Incoming datagrams are accepted and ignored.
                udpService.Received = (remote, ee) => 
                {
                    return EasyTask.CompletedTask;
                };
                try
                {
                    //根据配置文件设置启动端口和IP
                    udpService.Setup(new TouchSocketConfig()//载入配置     
                        .SetBindIPHost(new IPHost(0))
                        .SetUdpDataHandlingAdapter(()=> { return new MyDataHandlingAdapter(1024); }));//重新设置新连接的适配器,只有当bind多地址时，才有用。           
                    // A successful start stops the retry timer; a failure in Setup or Start
                    // restarts it below unless Close has run.
                    udpService.Start();//启动UDP监听
                    this.ConnectTimer.Stop();

                }
                catch (Exception ec)
                {
                    try
                    {
                        if (udpService != null)
                        {

                            udpService.Close();
                        }
                        if (this.CloseFlag == false) this.ConnectTimer.Start();
                        LogHelper.Error("UDP连接失败，原因：" + ec.Message.ToString());
                        return;
                    }
                    catch (Exception ex)
                    {
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// The screens of table keyalarmdevice with an address, started with the program.
        /// </summary>
        public static LC_KeyAlarm Instance;

        public static bool Init()
        {
            // The query leaves out rows with an empty Ip; a failed query makes Init return false
            // without creating an instance.
            if (!SQLHelper.ExecuteDataTable(SystemConfig.Instance().DBCon, "SELECT `Id`, `Ip`, `GroupNumber` FROM `keyalarmdevice` WHERE `Ip` <> '';", out System.Data.DataTable Result))
            {
                return false;
            }
            List<KeyAlarmDeviceDataInfo> Devices = new List<KeyAlarmDeviceDataInfo>();
            foreach (System.Data.DataRow row in Result.Rows)
            {
                Devices.Add(new KeyAlarmDeviceDataInfo { Id = Convert.ToInt32(row[0]), Ip = row[1].ToString(), GroupNumber = (byte)Convert.ToInt32(row[2]) });
            }
            // No screens means no instance and no session, so SendParse returns at once and
            // SendGroup returns false.
            if (Devices.Count == 0) return true;
            Instance = new LC_KeyAlarm(Devices);
            Instance.StartClientConnect();
            return true;
        }

        //静态区
        private static void KeyAlarmTimerCall(object sender, ElapsedEventArgs e)
        {
            SendParse();
        }

        public static void SendParse()
        {
            if (udpService == null) return;
            foreach (var k in KeyAlarmDeviceDataInfo)
            {
                try
                {
                    byte[] cmd;
                    // Pending alarms are the WaittingAlarm entries past the first ShowAlarm.Count
                    // ones; with none pending, every screen gets a stop frame.
                    if (FixedAddressController.WaittingAlarm.Count - FixedAddressController.ShowAlarm.Count <= 0)
                    {
                        if (CreateStopSendData(k.SequenceId, k.GroupNumber, out cmd))
                        {
                            SendData(k.Ip, cmd);
                        }
                    }
                    else
                    {
                        string info = "";
                        int count = 0;
                        // Example: with 5 waiting and 3 shown, entries 3 and 4 are joined into the
                        // text, each as its address plus 号 and then 报警 or 挂起, and count becomes 2.
                        for (int i = FixedAddressController.ShowAlarm.Count; i < FixedAddressController.WaittingAlarm.Count; i++)
                        {
                            info += FixedAddressController.WaittingAlarm[i].Addr + "号" + (FixedAddressController.WaittingAlarm[i].Alarm == true ? "报警" : "挂起") + " ";
                            count++;
                        }

                        // Convert.ToByte throws above 255, and the catch below swallows it,
                        // skipping that screen for this round.
                        if (CreateSendData(k.SequenceId, k.GroupNumber, Convert.ToByte(count), info, out cmd))
                        {
                            SendData(k.Ip, cmd);
                        }

                    }

                }
                catch (Exception ex)
                {

                }

            }
        }

        //组合合成
        private static byte[] Combine(params byte[][] arrays)
        {
            // 创建一个新的字节数组，长度为所有数组长度的总和
            int totalLength = arrays.Sum(x => x.Length);
            // Concatenates the arrays in argument order; with the nine parts used below the result
            // is 48 bytes.
            byte[] combined = new byte[totalLength];

            // 遍历每个数组，将其内容复制到 combined 数组中
            int offset = 0;
            foreach (var array in arrays)
            {
                Array.Copy(array, 0, combined, offset, array.Length);
                offset += array.Length;
            }

            return combined;
        }

        public static bool CreateSendData(byte sequence_id, byte group_number, byte alarm_count, string text, out byte[] create_data)
        {
            byte[] SendHead = { 0x4c, 0x45 };
            byte[] Sequence = { sequence_id };//应答标识，1字节，0~255循环，监控中心产生应答标识并保存，当服务器返回带标识的结束标记帧时，判断应答标识，关闭对应报警屏
            byte[] GroupNumber = { group_number };//子机组号，1个字节，0~255，1表示第1组，16表示第16组。根据监控中心和分布式服务器之间的对应关系连接
            byte[] FrameState = { 0x01 };//07H为回答帧 0x01
            byte[] ErrorCode = { 0x00 };
            byte[] FrameLength = { 0x00 };
            byte[] AlarmCount = { alarm_count };
            var TextBytes = Encoding.UTF8.GetBytes("0001" + text);
            byte[] AlarmInfo = new byte[40];
            byte[] SendIndex = { 0 };
            byte[] ETX = { 0x03 };
            // The nine parts total 48 bytes: sequence, group, state, error code, length and count
            // at 0–5, the 40-byte info block at 6–45, then index and ETX at 46–47.
            byte[] SendData = Combine(Sequence, GroupNumber, FrameState, ErrorCode, FrameLength, AlarmCount, AlarmInfo, SendIndex, ETX);
            byte[] SendDatas = new byte[270];
            Array.Copy(SendHead, 0, SendDatas, 0, 2);
            // 48 - 43 = 5, so only sequence, group, state, error code and length reach offsets 2–6
            // of the 270-byte frame.
            Array.Copy(SendData, 0, SendDatas, 2, SendData.Length-43);
            // "0001" and the text start at offset 11 as UTF-8; more than 259 bytes makes
            // Array.Copy throw, which SendParse catches.
            Array.Copy(TextBytes, 0, SendDatas, 2+9, TextBytes.Length);
            // The index byte and ETX go to offsets 255–256.
            Array.Copy(SendData, SendData.Length-2, SendDatas, 255, 2);

            create_data = SendDatas;
            return true;
        }

        public static bool CreateStopSendData(byte sequence_id, byte group_number, out byte[] create_data)
        {
            byte[] SendHead = { 0x4c, 0x45 };
            byte[] Sequence = { sequence_id };//应答标识，1字节，0~255循环，监控中心产生应答标识并保存，当服务器返回带标识的结束标记帧时，判断应答标识，关闭对应报警屏
            byte[] GroupNumber = { group_number };//子机组号，1个字节，0~255，1表示第1组，16表示第16组。根据监控中心和分布式服务器之间的对应关系连接
            byte[] FrameState = { 0x01 };//07H为回答帧 0x01
            byte[] ErrorCode = { 0x00 };
            byte[] FrameLength = { 0x00 };
            byte[] AlarmCount = { 0 };
            byte[] AlarmInfo = new byte[40];
            byte[] SendIndex = { 0 };
            byte[] ETX = { 0x03 };
            byte[] SendData = Combine(Sequence, GroupNumber, FrameState, ErrorCode, FrameLength, AlarmCount, AlarmInfo, SendIndex, ETX);
            byte[] SendDatas = new byte[270];
            Array.Copy(SendHead, 0, SendDatas, 0, 2);
            // 48 - 4 = 44 bytes land at offsets 2–45, the six header bytes with a count of 0 plus
            // 38 zero bytes of the info block; everything else stays zero apart from 255–256.
            Array.Copy(SendData, 0, SendDatas, 2, SendData.Length - 4);
            // The index byte and ETX go to offsets 255–256.
            Array.Copy(SendData, SendData.Length - 2, SendDatas, 255, 2);

            create_data = SendDatas;
            return true;
        }

        /// <summary>
        /// Sends to the screen at ip ("ip:port"). Any failure, including a null session, comes back as false.
        /// </summary>
        public static bool SendData(string ip, byte[] data)
        {
            try
            {
                // IPHost parses the string into the endpoint; an address it cannot parse throws
                // and, like a failed send, gives false.
                udpService.Send(new IPHost(ip).EndPoint, data);//发送数据
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Sends a frame built by KeyAlarmStatistics to the screens of the group; false when no
        /// screen of the group took it.
        /// </summary>
        public static bool SendGroup(byte group_number, byte[] data)
        {
            if (udpService == null || KeyAlarmDeviceDataInfo == null) return false;
            bool sent = false;
            // The |= keeps sent true once any screen accepts the frame, and the loop still tries
            // every screen of the group.
            foreach (var k in KeyAlarmDeviceDataInfo.Where(k => k.GroupNumber == group_number))
            {
                sent |= SendData(k.Ip, data);
            }
            return sent;
        }


    }
}
