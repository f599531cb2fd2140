using IoTClient.Clients.Modbus;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Statistics;
using 隧道施工人员安全管理系统_WEB_.UserApplication;
namespace 隧道施工人员安全管理系统_WEB_.EMDevice
{
    /// <summary>
    /// Polls one environmental monitoring device over Modbus TCP every Period seconds and writes
    /// each factor's reading into the shared factor list.
    /// </summary>
    public class LC_EMD
    {
        private ModbusTcpClient client;

        private EMDeviceDataInfo EMDeviceDataInfo;
        private List<EMFactorDataInfo> EMFactorDataInfo;

        public bool ConnectState = false;
        private System.Timers.Timer FactorReadTimer;
        private readonly object ReadLock = new object();
        public int Id { get; set; }
        public string Ip { get; set; }
        public int Port { get; set; }
        private byte SlaveAddress { get; set; }
        private int Period { get; set; }
        public LC_EMD(EMDeviceDataInfo EMDD, List<EMFactorDataInfo> EMF)
        {
            EMDeviceDataInfo = EMDD;
            Port = EMDD.PortNumber;
            Ip = EMDD.IPAddress;
            Period = (int)EMDD.Period;
            SlaveAddress = EMDD.SlaveAddress;
            this.EMFactorDataInfo = EMF;
        }

        public void Start()
        {
            // Period is in seconds; for example 5 gives a 5000 ms interval. A Period of 0 gives a
            // 0 ms interval, which System.Timers.Timer rejects with an exception.
            FactorReadTimer = new System.Timers.Timer(Period*1000) { AutoReset = true, Enabled = false };
            FactorReadTimer.Elapsed += FactorReadTimerCall;
            FactorReadTimer.Start();
        }

        public void Close()
        {
            try
            {
                FactorReadTimer?.Stop();
                client?.Close();
            }
            catch (Exception ex) { }
        }

        private void FactorReadTimerCall(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The read runs off the timer thread, so a slow device does not hold up the timer;
            // a tick that comes while the previous read still runs is skipped, so reads never
            // share the client.
            Task.Run(() =>
            {
                if (!Monitor.TryEnter(ReadLock)) return;
                try { ReadHold0Registers(); } finally { Monitor.Exit(ReadLock); }
            });
        }

        public void ReadHold0Registers()
        {
            try
            {
                int H0RegistersStart = 0;
                // A new connection is opened for every poll and closed afterwards; the field holds
                // only the latest one, which is what Close shuts.
                client = new ModbusTcpClient(Ip,Port);
                client.Connect();
                if (EMDeviceDataInfo.Address == 0)
                {
                    // Address selects the base of the holding-register block: 0 gives 16388 and 1
                    // gives 12288. Any other value leaves the base at 0 and only writes a console
                    // message.
                    H0RegistersStart = 16388;
                }
                else if (EMDeviceDataInfo.Address == 1)
                {
                    H0RegistersStart = 12288;
                }
                else
                {
                    Console.WriteLine("数据回调地址出错");
                }
                foreach (EMFactorDataInfo ii in EMFactorDataInfo)
                {
                    // Factors with no Length configured are skipped, and they keep their previous
                    // Value.
                    if (ii.Length == null) { continue; }
                    if (ReadType((int)ii.Length, H0RegistersStart + ii.Address, out float Value, out string ErrMessage))
                    {
                        ii.Value = Value;
                        EMStatistics.ReadFactor(EMDeviceDataInfo, ii, Value);
                    }
                    else
                    {
                        LogMessage.Info(EMDeviceDataInfo.Name + "设备异常：" + ErrMessage);
                    }
                }
                client?.Close();
            }
            catch (Exception ex)
            {
                // On a communication failure every factor is set to null, so the ConnectState
                // check below reports the device not connected, and its readings are withdrawn.
                foreach (EMFactorDataInfo ii in EMFactorDataInfo)
                {
                    ii.Value = null;
                }
                EMStatistics.EMFactorDataValues.TryRemove(EMDeviceDataInfo.Name, out _);
                LogMessage.Info(EMDeviceDataInfo.Name + "通讯异常：" + ex.Message);
            }
            // ConnectState is false when some factor has no value: never read, or the last poll failed.
            ConnectState = true;
            foreach (EMFactorDataInfo ii in EMFactorDataInfo)
            {
                if (ii.Value == null)
                {
                    ConnectState = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Reads the factor at address from the device's holding registers: one register as a
        /// 16-bit integer, two as a float. A device's error answer returns false with its text.
        /// </summary>
        private bool ReadType(int len, int address, out float Value, out string ErrMessage)
        {
            ErrMessage = "";
            Value = 0;
            if (len == 1)
            {
                var Result = client.ReadInt16(address.ToString(), SlaveAddress);
                Value = Result.Value;
                ErrMessage = Result.Err;
                return Result.IsSucceed;
            }
            else if (len == 2)
            {
                var Result = client.ReadFloat(address.ToString(), SlaveAddress);
                Value = Result.Value;
                ErrMessage = Result.Err;
                return Result.IsSucceed;
            }
            ErrMessage = "数据长度错误：" + len;
            return false;
        }
    }
}
