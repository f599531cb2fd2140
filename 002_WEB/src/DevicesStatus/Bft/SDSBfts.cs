/*
 * Keeps the access devices and key-alarm devices in two dictionaries keyed by Id. Init reloads
 * both from the database and sets every Status to 未激活. Insert adds a device without overwriting
 * one, and Change updates a held device in place or adds a missing one. ChangeState sets Flag, and
 * Remove drops an Id from both lists.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;

namespace 隧道施工人员安全管理系统_WEB_.DevicesStatus.Bft
{
    /// <summary>
    /// In-memory list of the access devices and key-alarm devices with their state. Init() loads it
    /// from `accessdevice` and `keyalarmdevice` at start-up; AccessDeviceModel and KeyAlarmDeviceModel
    /// keep it in step after each write.
    /// </summary>
    public static class SDSBfts
    {
        /// <summary>
        /// Each value is the same object that was handed to Insert, so Change and ChangeState edit
        /// it in place and every reader holding it sees the edit.
        /// </summary>
        public static ConcurrentDictionary<int, AccessDeviceDataInfo> AccessDevices = new ConcurrentDictionary<int, AccessDeviceDataInfo>();
        public static ConcurrentDictionary<int, KeyAlarmDeviceDataInfo> KeyAlarmDevices = new ConcurrentDictionary<int, KeyAlarmDeviceDataInfo>();

        public static bool Init()
        {
            DataTable Result;
            // If this query fails, both lists keep their old contents; if the second query fails,
            // the access list has already been reloaded but the key-alarm list has not.
            if (!SQLHelper.ExecuteDataTable(SystemConfig.Instance().DBCon, "SELECT `Id`, `Name`, `Place`, `DepartmentID`, `DepartmentName`, `LampAddress`, `LampArea`, `Flag` FROM `accessdevice`;", out Result))
            {
                return false;
            }
            // Clear runs only after the query has succeeded, so a failed reload does not empty the
            // list.
            AccessDevices.Clear();
            foreach (DataRow row in Result.Rows)
            {
                // DepartmentName comes from column 4 and is passed separately so that Insert sets
                // it; if the table holds duplicate Ids, the first row is kept because TryAdd
                // refuses later ones.
                Insert(new AccessDeviceDataInfo()
                {
                    Id = Convert.ToInt32(row[0]),
                    Name = row[1].ToString(),
                    Place = row[2].ToString(),
                    DepartmentID = Convert.ToInt32(row[3]),
                    LampAddress = row[5].ToString(),
                    LampArea = row[6].ToString(),
                    Status = "未激活",
                    Flag = row[7].ToString(),
                }, row[4].ToString());
            }
            if (!SQLHelper.ExecuteDataTable(SystemConfig.Instance().DBCon, "SELECT `Id`, `Name`, `Place`, `DepartmentID`, `DepartmentName`, `LampAddress`, `LampArea`, `ResponseTime`, `ClosureTime`, `CloseWarning`, `OpenWarning`, `Error`, `Flag` FROM `keyalarmdevice`;", out Result))
            {
                return false;
            }
            KeyAlarmDevices.Clear();
            foreach (DataRow row in Result.Rows)
            {
                Insert(new KeyAlarmDeviceDataInfo()
                {
                    Id = Convert.ToInt32(row[0]),
                    Name = row[1].ToString(),
                    Place = row[2].ToString(),
                    DepartmentID = Convert.ToInt32(row[3]),
                    LampAddress = row[5].ToString(),
                    LampArea = row[6].ToString(),
                    ResponseTime = row[7].ToString(),
                    ClosureTime = row[8].ToString(),
                    CloseWarning = row[9].ToString(),
                    OpenWarning = row[10].ToString(),
                    Error = row[11].ToString(),
                    Status = "未激活",
                    Flag = row[12].ToString(),
                }, row[4].ToString());
            }
            return true;
        }

        /// <summary>
        /// False when a device with this Id is already held.
        /// </summary>
        public static bool Insert(AccessDeviceDataInfo Device, string DepartmentName)
        {
            // DepartmentName is written before TryAdd, so the passed object is changed even when
            // the add is refused.
            Device.DepartmentName = DepartmentName;
            return AccessDevices.TryAdd(Device.Id, Device);
        }

        public static bool Insert(KeyAlarmDeviceDataInfo Device, string DepartmentName)
        {
            Device.DepartmentName = DepartmentName;
            return KeyAlarmDevices.TryAdd(Device.Id, Device);
        }

        /// <summary>
        /// Ids come from UniqueGenerator, so one Id names at most one device of either kind.
        /// </summary>
        public static void Remove(int Id)
        {
            // Both removes always run, and neither reports whether anything was removed.
            AccessDevices.TryRemove(Id, out _);
            KeyAlarmDevices.TryRemove(Id, out _);
        }

        /// <summary>
        /// Takes the values the model passes and keeps Name, Place and Status as held. A device not
        /// held yet is added. Returns "" or a message.
        /// </summary>
        public static string Change(AccessDeviceDataInfo Device, string DepartmentName)
        {
            AccessDeviceDataInfo Held;
            if (!AccessDevices.TryGetValue(Device.Id, out Held))
            {
                // A device that is not held is inserted whole with its Status reset; the non-empty
                // message tells the caller this happened, while "" means an in-place update.
                Device.Status = "未激活";
                Insert(Device, DepartmentName);
                return "设备不在内存列表中，已加入";
            }
            Held.DepartmentName = DepartmentName;
            Held.LampAddress = Device.LampAddress;
            Held.LampArea = Device.LampArea;
            // LowerLimit and UpperLimit are copied for access devices only.
            Held.LowerLimit = Device.LowerLimit;
            Held.UpperLimit = Device.UpperLimit;
            Held.Flag = Device.Flag;
            return "";
        }

        public static string Change(KeyAlarmDeviceDataInfo Device, string DepartmentName)
        {
            KeyAlarmDeviceDataInfo Held;
            if (!KeyAlarmDevices.TryGetValue(Device.Id, out Held))
            {
                Device.Status = "未激活";
                Insert(Device, DepartmentName);
                return "设备不在内存列表中，已加入";
            }
            Held.DepartmentName = DepartmentName;
            Held.LampAddress = Device.LampAddress;
            Held.LampArea = Device.LampArea;
            // Key-alarm devices copy ResponseTime and ClosureTime but keep their held
            // CloseWarning, OpenWarning and Error.
            Held.ResponseTime = Device.ResponseTime;
            Held.ClosureTime = Device.ClosureTime;
            Held.Flag = Device.Flag;
            return "";
        }

        /// <summary>
        /// Flag follows the database: "1" only for "true". False when no device has this Id.
        /// </summary>
        public static bool ChangeState(int Id, string State)
        {
            AccessDeviceDataInfo Access;
            // Access devices are checked first, then key-alarm devices.
            if (AccessDevices.TryGetValue(Id, out Access))
            {
                // The comparison is case-sensitive, so a State of "True" or "1" sets Flag to "0".
                Access.Flag = State == "true" ? "1" : "0";
                return true;
            }
            KeyAlarmDeviceDataInfo KeyAlarm;
            if (KeyAlarmDevices.TryGetValue(Id, out KeyAlarm))
            {
                KeyAlarm.Flag = State == "true" ? "1" : "0";
                return true;
            }
            return false;
        }
    }
}
