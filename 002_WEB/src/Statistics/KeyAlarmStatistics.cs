/*
 * Builds 21-byte key-alarm control frames and sends each one to a single group through
 * LC_KeyAlarm.SendGroup. SetKeyAlarm writes the group, the alarm count and up to 9 ASCII text
 * bytes. StopKeyAlarm writes the same header with a zero count and no text. Each call files its
 * KeyAlarmSetData in one of two dictionaries keyed by the current static SequenceId, which neither
 * method changes, so a later call with the same value replaces the earlier entry.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.DataProcessing;
using 隧道施工人员安全管理系统_WEB_.Device.KeyAlarm;

namespace 隧道施工人员安全管理系统_WEB_.Statistics
{
    /// <summary>
    /// 按键报警 数据统计
    /// </summary>
    public static class KeyAlarmStatistics
    {
        /// <summary>
        /// 按键报警 下发设置表
        /// </summary>
        public static ConcurrentDictionary<byte, KeyAlarmSetData> KeyAlarmControlData = new ConcurrentDictionary<byte, KeyAlarmSetData>();
        /// <summary>
        /// 按键报警 关闭 下发设置表
        /// </summary>
        public static ConcurrentDictionary<byte, KeyAlarmSetData> StopKeyAlarmControlData = new ConcurrentDictionary<byte, KeyAlarmSetData>();
        /// <summary>
        /// 协议帧 包序
        /// </summary>
        public static byte SequenceId = 1;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetKeyAlarm(List<int> group_number_list, byte count, string text)
        {
            var data = new KeyAlarmSetData();
            // The entry is stored before its fields are filled. The dictionary holds this same
            // object, so the values set below are visible through KeyAlarmControlData once they
            // are written.
            KeyAlarmControlData.AddOrUpdate(SequenceId, data, (key, oldValue) => data);
            data.SequenceId = SequenceId;
            // Only the first group number is used, cut to a byte (300 becomes 44 under the default
            // unchecked conversion). An empty list makes First() throw before anything is sent,
            // while the empty entry is already in the dictionary.
            data.GroupNumber = (byte)group_number_list.First();
            data.AlarmCount = count;
            data.Text = text;
            data.CreateSendData = new byte[21];
            data.CreateSendData[(int)ProtocolFormat.DataIndex.CmdType] = (byte)ProtocolFormat.HostCmdType.KeyAlarmControlCmdType;
            data.CreateSendData[(int)ProtocolFormat.DataIndex.SequenceId] = data.SequenceId;
            data.CreateSendData[(int)ProtocolFormat.DataIndex.CmdType + 1] = data.GroupNumber;
            data.CreateSendData[(int)ProtocolFormat.DataIndex.CmdType + 2] = data.AlarmCount;
            // The byte after the count holds the fixed value 13 for a start frame; StopKeyAlarm
            // puts 0 in the same place.
            data.CreateSendData[(int)ProtocolFormat.DataIndex.CmdType + 3] = 13;
            // A null Text gives no text bytes, and Encoding.ASCII turns characters outside ASCII
            // into '?'.
            byte[] textBytes = System.Text.Encoding.ASCII.GetBytes(data.Text ?? string.Empty);
            // Text starts at byte 12 and is cut at 9 bytes, so it ends on byte 20, the last one of
            // the frame. "ALARM-ZONE-7" is sent as "ALARM-ZON", and shorter text leaves the rest
            // zero.
            Buffer.BlockCopy(textBytes, 0, data.CreateSendData, 12, Math.Min(textBytes.Length, 9));
            LC_KeyAlarm.SendGroup(data.GroupNumber, data.CreateSendData);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool StopKeyAlarm(List<int> group_number_list)
        {
            var data = new KeyAlarmSetData();
            // Stop requests go to their own table, so a start and a stop with the same SequenceId
            // do not overwrite each other.
            StopKeyAlarmControlData.AddOrUpdate(SequenceId, data, (key, oldValue) => data);
            data.SequenceId = SequenceId;
            data.GroupNumber = (byte)group_number_list.First();
            data.AlarmCount = 0;
            data.Text = null;
            // Same layout as SetKeyAlarm with count 0; bytes 12 to 20 stay zero because no text is
            // copied.
            data.CreateSendData = new byte[21];
            data.CreateSendData[(int)ProtocolFormat.DataIndex.CmdType] = (byte)ProtocolFormat.HostCmdType.KeyAlarmControlCmdType;
            data.CreateSendData[(int)ProtocolFormat.DataIndex.SequenceId] = data.SequenceId;
            data.CreateSendData[(int)ProtocolFormat.DataIndex.CmdType + 1] = data.GroupNumber;
            data.CreateSendData[(int)ProtocolFormat.DataIndex.CmdType + 2] = data.AlarmCount;
            data.CreateSendData[(int)ProtocolFormat.DataIndex.CmdType + 3] = 0;
            LC_KeyAlarm.SendGroup(data.GroupNumber, data.CreateSendData);
            return true;
        }


    }
    /// <summary>
    /// 按键报警信息
    /// </summary>
    public class KeyAlarmSetData
    {
        private byte sequenceId;
        private byte groupNumber;
        private byte alarmCount;
        private string text;
        private int sendCount;
        private byte[] createSendData;
        /// <summary>
        /// 包序
        /// </summary>
        public byte SequenceId { get => sequenceId; set => sequenceId = value; }
        /// <summary>
        /// 组号
        /// </summary>
        public byte GroupNumber { get => groupNumber; set => groupNumber = value; }
        /// <summary>
        /// 报警次数
        /// </summary>
        public byte AlarmCount { get => alarmCount; set => alarmCount = value; }
        /// <summary>
        /// 下发的文本内容
        /// </summary>
        public string Text { get => text; set => text = value; }
        /// <summary>
        /// 下发命令次数
        /// </summary>
        public int SendCount { get => sendCount; set => sendCount = value; }
        /// <summary>
        /// 下发的数据
        /// </summary>
        public byte[] CreateSendData { get => createSendData; set => createSendData = value; }
    }
}
