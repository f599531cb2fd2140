using System;
using System.Collections.Concurrent;
using System.Data;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;

namespace 隧道施工人员安全管理系统_WEB_.DevicesStatus.FreeSWITCH
{
    /// <summary>
    /// In-memory list of the GB28181 video devices with their state. Init() loads it from
    /// `gb28181videodevice` at start-up; GB28181VideosModel keeps it in step after each write.
    /// </summary>
    public static class SDSGB28181VideosState
    {
        public static ConcurrentDictionary<int, GB28181VideoDeviceDataInfo> Devices = new ConcurrentDictionary<int, GB28181VideoDeviceDataInfo>();

        public static bool Init()
        {
            DataTable Result;
            if (!SQLHelper.ExecuteDataTable(SystemConfig.Instance().DBCon, "SELECT `Id`, `DepartmentID`, `DepartmentName`, `DevUsername`, `DevPassword`, `LocalDomainID`, `ForeignDomainID`, `ForeignIP`, `Port`, `OutputURI`, `Flag` FROM `gb28181videodevice`;", out Result))
            {
                return false;
            }
            Devices.Clear();
            foreach (DataRow row in Result.Rows)
            {
                Insert(new GB28181VideoDeviceDataInfo()
                {
                    Id = Convert.ToInt32(row[0]),
                    DepartmentID = Convert.ToInt32(row[1]),
                    DepartmentName = row[2].ToString(),
                    DevUsername = row[3].ToString(),
                    DevPassword = row[4].ToString(),
                    LocalDomainID = row[5].ToString(),
                    ForeignDomainID = row[6].ToString(),
                    ForeignIP = row[7].ToString(),
                    Port = Convert.ToInt32(row[8]),
                    OutputURI = row[9].ToString(),
                    Status = "未激活",
                    Flag = row[10].ToString(),
                });
            }
            return true;
        }

        /// <summary>
        /// False when a device with this Id is already held.
        /// </summary>
        public static bool Insert(GB28181VideoDeviceDataInfo Device)
        {
            return Devices.TryAdd(Device.Id, Device);
        }

        public static void Remove(int Id)
        {
            Devices.TryRemove(Id, out _);
        }

        /// <summary>
        /// Takes the values the model passes and keeps Status as held. A device not held yet is
        /// added. Returns "" or a message.
        /// </summary>
        public static string Change(GB28181VideoDeviceDataInfo Device)
        {
            GB28181VideoDeviceDataInfo Held;
            if (!Devices.TryGetValue(Device.Id, out Held))
            {
                Device.Status = "未激活";
                Insert(Device);
                return "设备不在内存列表中，已加入";
            }
            Device.Status = Held.Status;
            Devices[Device.Id] = Device;
            return "";
        }

        /// <summary>
        /// Flag follows the database: "1" only for "true". False when Id is no number or no device
        /// has it.
        /// </summary>
        public static bool ChangeState(string Id, string State)
        {
            int Key;
            GB28181VideoDeviceDataInfo Held;
            if (!int.TryParse(Id, out Key) || !Devices.TryGetValue(Key, out Held))
            {
                return false;
            }
            Held.Flag = State == "true" ? "1" : "0";
            return true;
        }
    }
}
