using System;
using System.Data;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Statistics;

namespace 隧道施工人员安全管理系统_WEB_.SoftwareDataSource
{
    /// <summary>
    /// Keeps the beacon anchors with their state in BeaconAnchorStatistics.BeaconAnchorList. Init()
    /// loads them from `BluetoothBeaconAnchorDevice` at start-up; BeaconAnchorDeviceModel keeps the
    /// list in step after each write.
    /// </summary>
    public static class SDBeaconAnchorDevice
    {
        public static bool Init()
        {
            DataTable Result;
            if (!SQLHelper.ExecuteDataTable(SystemConfig.Instance().DBCon, "SELECT `Id`, `Address`, `Server`, `Interval`, `Port`, `Name`, `Place`, `Description`, `DepartmentID`, `DepartmentName`, `Flag` FROM `BluetoothBeaconAnchorDevice`;", out Result))
            {
                return false;
            }
            BeaconAnchorStatistics.BeaconAnchorList.Clear();
            foreach (DataRow row in Result.Rows)
            {
                Insert(new BeaconAnchorDeviceDataInfo()
                {
                    Id = Convert.ToInt32(row[0]),
                    Address = row[1].ToString(),
                    Server = row[2].ToString(),
                    Interval = Convert.ToInt32(row[3]),
                    Port = Convert.ToInt32(row[4]),
                    Name = row[5].ToString(),
                    Place = row[6].ToString(),
                    Description = row[7].ToString(),
                    DepartmentID = Convert.ToInt32(row[8]),
                    Status = "未激活",
                    Flag = row[10].ToString(),
                }, row[9].ToString(), false);
            }
            return true;
        }

        /// <summary>
        /// With Replace an entry of the same Id is overwritten; without it the call returns false
        /// for an Id already held.
        /// </summary>
        public static bool Insert(BeaconAnchorDeviceDataInfo Device, string DepartmentName, bool Replace)
        {
            Device.DepartmentName = DepartmentName;
            if (Replace)
            {
                BeaconAnchorStatistics.BeaconAnchorList[Device.Id] = Device;
                return true;
            }
            return BeaconAnchorStatistics.BeaconAnchorList.TryAdd(Device.Id, Device);
        }

        public static void Remove(int Id)
        {
            BeaconAnchorStatistics.BeaconAnchorList.TryRemove(Id, out _);
        }

        /// <summary>
        /// Takes the values the model passes and keeps Name, Place, Description and Status as held.
        /// A device not held yet is added. Returns "" or a message.
        /// </summary>
        public static string Change(BeaconAnchorDeviceDataInfo Device, string DepartmentName)
        {
            BeaconAnchorDeviceDataInfo Held;
            if (!BeaconAnchorStatistics.BeaconAnchorList.TryGetValue(Device.Id, out Held))
            {
                Device.Status = "未激活";
                Insert(Device, DepartmentName, false);
                return "设备不在内存列表中，已加入";
            }
            Held.DepartmentName = DepartmentName;
            Held.Address = Device.Address;
            Held.Server = Device.Server;
            Held.Interval = Device.Interval;
            Held.Port = Device.Port;
            Held.Flag = Device.Flag;
            return "";
        }

        /// <summary>
        /// Flag follows the database: "1" only for "true". False when no anchor has this Id.
        /// </summary>
        public static bool ChangeState(int Id, string State)
        {
            BeaconAnchorDeviceDataInfo Held;
            if (!BeaconAnchorStatistics.BeaconAnchorList.TryGetValue(Id, out Held))
            {
                return false;
            }
            Held.Flag = State == "true" ? "1" : "0";
            return true;
        }
    }
}
