/*
 * Creates and holds the clients of the positioning and step devices. Init reads every record from
 * both device tables and starts one client per record. Each Reload method closes and drops the
 * clients of one Id, then starts a new one from a fresh query. Close shuts them all. The three
 * public lists are the shared state: each writer works under Sync, builds a new list and assigns
 * it, so a list read earlier is never modified afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.PointingDevice
{
    /// <summary>
    /// Clients of the positioning devices (table pointingdevice: LC_NRF24 when the record's Version
    /// names NRF24, else LC_UWB) and of the step devices (table stepdevice: LC_STEP).
    /// Lists are replaced, never changed in place.
    /// </summary>
    public static class PointingDeviceInit
    {
        /// <summary>
        /// A reader that takes one of these lists once can iterate it safely while a reload runs,
        /// because writers here assign a new list instead of editing the old one.
        /// </summary>
        public static List<LC_UWB> LC_UWB_LIST = new List<LC_UWB>();
        public static List<LC_NRF24> LC_NRF24_LIST = new List<LC_NRF24>();
        public static List<LC_STEP> LC_STEP_LIST = new List<LC_STEP>();
        /// <summary>
        /// Guards the read-copy-assign of all three lists, so two concurrent writers cannot drop
        /// each other's additions.
        /// </summary>
        private static readonly object Sync = new object();

        /// <summary>
        /// Connects every positioning and step device of the database.
        /// </summary>
        public static bool Init()
        {
            bool Result = new PointDeviceModel().PointDeviceQuery(out List<PointingDeviceDataInfo> Devices, out string ErrMessage);
            foreach (PointingDeviceDataInfo Device in Devices)
            {
                StartPointingDevice(Device);
            }
            // The &= keeps a false result from the first query. Init returns true only when both
            // queries succeed, yet a failed positioning query does not stop the step devices from
            // starting.
            Result &= new StepDeviceModel().StepDeviceQuery(out List<StepDeviceDataInfo> StepDevices, out ErrMessage);
            foreach (StepDeviceDataInfo Device in StepDevices)
            {
                StartStepDevice(Device);
            }
            return Result;
        }

        /// <summary>
        /// Closes the client of positioning device Id and connects it anew from its record.
        /// </summary>
        public static bool ReloadPointingDevice(int Id, out string ErrMessage)
        {
            // The table is queried before anything is closed, so a failed query leaves the running
            // client untouched.
            if (!new PointDeviceModel().PointDeviceQuery(out List<PointingDeviceDataInfo> Devices, out ErrMessage))
            {
                return false;
            }
            // Null when the Id is no longer in the table. The old client is still closed below, so
            // a deleted device is stopped and then reported missing.
            PointingDeviceDataInfo Device = Devices.FirstOrDefault(d => d.Id == Id);
            lock (Sync)
            {
                // Both lists are searched because the record's Version may now pick the other
                // client type than the one made earlier.
                LC_UWB_LIST.Where(u => u.Id == Id).ToList().ForEach(u => u.Close());
                LC_NRF24_LIST.Where(n => n.Id == Id).ToList().ForEach(n => n.Close());
                LC_UWB_LIST = LC_UWB_LIST.Where(u => u.Id != Id).ToList();
                LC_NRF24_LIST = LC_NRF24_LIST.Where(n => n.Id != Id).ToList();
            }
            if (Device == null)
            {
                ErrMessage = "设备不存在!";
                return false;
            }
            // StartPointingDevice takes Sync itself, so the new client is added under the lock.
            StartPointingDevice(Device);
            return true;
        }

        /// <summary>
        /// Closes the client of step device Id and connects it anew from its record.
        /// </summary>
        public static bool ReloadStepDevice(int Id, out string ErrMessage)
        {
            if (!new StepDeviceModel().StepDeviceQuery(out List<StepDeviceDataInfo> Devices, out ErrMessage))
            {
                return false;
            }
            StepDeviceDataInfo Device = Devices.FirstOrDefault(d => d.Id == Id);
            lock (Sync)
            {
                // These are the same steps as for a positioning device, with one list: query
                // first, close and drop the old client under Sync, then report a missing record or
                // start a new client.
                LC_STEP_LIST.Where(s => s.Id == Id).ToList().ForEach(s => s.Close());
                LC_STEP_LIST = LC_STEP_LIST.Where(s => s.Id != Id).ToList();
            }
            if (Device == null)
            {
                ErrMessage = "设备不存在!";
                return false;
            }
            StartStepDevice(Device);
            return true;
        }

        public static void Close()
        {
            lock (Sync)
            {
                // Every client is closed before the lists are emptied. If a Close throws, the
                // exception leaves the method before the assignments, and the lists stay as they
                // were.
                LC_UWB_LIST.ForEach(u => u.Close());
                LC_NRF24_LIST.ForEach(n => n.Close());
                LC_STEP_LIST.ForEach(s => s.Close());
                LC_UWB_LIST = new List<LC_UWB>();
                LC_NRF24_LIST = new List<LC_NRF24>();
                LC_STEP_LIST = new List<LC_STEP>();
            }
        }

        private static void StartPointingDevice(PointingDeviceDataInfo Device)
        {
            LogHelper.Info("定位设备连接：" + Device.Name + " " + Device.TCPHost + ":" + Device.TCPPort);
            lock (Sync)
            {
                // The match ignores case, so a Version of "nrf24-v2" picks LC_NRF24, while a null
                // or any other Version picks LC_UWB.
                if (Device.Version != null && Device.Version.ToUpper().Contains("NRF24"))
                {
                    // Only Id is set on this client, and no StartClientConnect call is made for it
                    // here.
                    LC_NRF24_LIST = LC_NRF24_LIST.Concat(new[] { new LC_NRF24(Device) { Id = Device.Id } }).ToList();
                    return;
                }
                LC_UWB Uwb = new LC_UWB(Device) { Id = Device.Id, Name = Device.Name };
                // The connect call runs before the client joins the list, so any UWB client found
                // in the list has had its connect call.
                Uwb.StartClientConnect();
                LC_UWB_LIST = LC_UWB_LIST.Concat(new[] { Uwb }).ToList();
            }
        }

        private static void StartStepDevice(StepDeviceDataInfo Device)
        {
            LogHelper.Info("步距设备连接：" + Device.Name + " " + Device.TCPHost + ":" + Device.TCPPort);
            lock (Sync)
            {
                LC_STEP Step = new LC_STEP(Device) { Id = Device.Id };
                Step.StartClientConnect();
                LC_STEP_LIST = LC_STEP_LIST.Concat(new[] { Step }).ToList();
            }
        }
    }
}
