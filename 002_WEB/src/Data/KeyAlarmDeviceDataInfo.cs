/*
 * Mutable record of one key-alarm device with its group, location, department, lamp and timing
 * fields. It has no logic, so any checking or conversion of these values is left to the code that
 * fills or reads it.
 */
using System;

namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class KeyAlarmDeviceDataInfo
    {
        public int Id { get; set; }
        /// <summary>Address of the screen, "ip:port" (LC_KeyAlarm sends to it).</summary>
        public string Ip { get; set; }
        /// <summary>
        /// SequenceId and GroupNumber are bytes, so each holds only 0 to 255.
        /// </summary>
        public byte SequenceId { get; set; }
        public string State { get; set; }
        public string GroupName { get; set; }
        public byte GroupNumber { get; set; }
        public string Version { get; set; }
        public string Name { get; set; }
        public string Place { get; set; }
        /// <summary>
        /// Nothing here keeps DepartmentID and DepartmentName consistent with each other.
        /// </summary>
        public int DepartmentID { get; set; }
        public string DepartmentName { get; set; }
        public string LampAddress { get; set; }
        public string LampArea { get; set; }
        /// <summary>
        /// Times, warnings, errors and status are plain strings, and nothing here checks their
        /// format.
        /// </summary>
        public string ResponseTime { get; set; }
        public string ClosureTime { get; set; }
        public string CloseWarning { get; set; }
        public string OpenWarning { get; set; }
        public string Error { get; set; }
        public string Status { get; set; }
        public string Flag { get; set; }
    }
}
