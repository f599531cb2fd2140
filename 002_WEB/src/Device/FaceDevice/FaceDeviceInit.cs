/*
 * Forwards face-terminal operations from the rest of the program to vendor classes. Init loads the
 * device list from configuration and then starts the WebSocket listener, ReloadDevice only
 * re-reads that list, and Close stops the listener. Each per-device method first resolves the
 * serial number through QuareLioGeneralFace.CheckSerialNo, returning false with a device-not-found
 * message on a miss, then branches on the device's Type string. Failures inside a vendor call come
 * back through the same out ErrMessage, which stays null on success.
 */
using System.Linq;
using log4net;
using 隧道施工人员安全管理系统_WEB_.Statistics;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.FaceDevice;

namespace 隧道施工人员安全管理系统_WEB_.Device.FaceDevice
{
    /// <summary>
    /// Face device entry points. Devices of type "华安" are passed on to QuareLioGeneralFace, devices of
    /// type "瑞英" to RuiYingGeneralFace. Other types pass the device lookup and return true without
    /// doing anything.
    /// </summary>
    public static class FaceDeviceInit
    {        
        /// <summary>
        /// The list must be loaded first, because SavePersons finds a device's socket through the
        /// Ip and Port held in that list.
        /// </summary>
        public static bool Init()
        {
            QuareLioGeneralFace.UpdateFaceDeviceList();
            QuareLioGeneralFace.StartClientConnect();
            return true;
        }

        /// <summary>
        /// Rereads the configuration file and adds or replaces entries; the running server and any
        /// connected sockets are left as they are.
        /// </summary>
        public static bool ReloadDevice()
        {
            QuareLioGeneralFace.UpdateFaceDeviceList();
            return true;
        }

        /// <summary>
        /// Stops the heartbeat timer and disposes the server, so Init can start a fresh server on
        /// the same port afterwards.
        /// </summary>
        public static bool Close()
        {
            QuareLioGeneralFace.Close();
            return true;
        }

        public static bool FaceIssue(string SerialNo, string PersonWno,out string ErrMessage)
        {
            ErrMessage = null;          
            if (QuareLioGeneralFace.CheckSerialNo(SerialNo, out var FaceDeviceDataInfo) == false)
            {
                ErrMessage = "未找到设备信息";
                return false;
            }

            if (FaceDeviceDataInfo.Type == "华安")
            {
                // Searches every loaded person for a matching Wno; with duplicates the first one
                // the dictionary yields is taken, and no match ends the call with a
                // person-not-found message.
                PersonsInfo PersonsInfo = PersonsStatistics.PersonsList.Values.FirstOrDefault(p => p.Wno == PersonWno);
                if (PersonsInfo == null)
                {
                    ErrMessage = "未找到人员信息";
                    return false;
                }
                // SavePersons fills ErrMessage itself, so its reason, such as an offline device,
                // passes through unchanged.
                if (QuareLioGeneralFace.SavePersons(SerialNo, PersonsInfo, out ErrMessage) == false) return false;
            }
            else if (FaceDeviceDataInfo.Type == "瑞英")
            {
                PersonsInfo PersonsInfo = PersonsStatistics.PersonsList.Values.FirstOrDefault(p => p.Wno == PersonWno);
                if (PersonsInfo == null)
                {
                    ErrMessage = "未找到人员信息";
                    return false;
                }
                if (RuiYingGeneralFace.SavePersons(SerialNo, PersonsInfo, out ErrMessage) == false) return false;
            }

            return true;

        }

        /// <summary>
        /// Removal needs only the worker number, so unlike FaceIssue no person record is looked up.
        /// </summary>
        public static bool PersonsRemove(string SerialNo, string PersonsWno,out string ErrMessage)
        {
            ErrMessage = null;
            if (QuareLioGeneralFace.CheckSerialNo(SerialNo, out var FaceDeviceDataInfo) == false)
            {
                ErrMessage = "未找到设备信息";
                return false;
            }

            if (FaceDeviceDataInfo.Type == "华安")
            {
                if (QuareLioGeneralFace.RemovePersons(SerialNo, PersonsWno, out ErrMessage) == false) return false;
            }
            else if (FaceDeviceDataInfo.Type == "瑞英")
            {
                if (RuiYingGeneralFace.RemovePersons(SerialNo, PersonsWno, out ErrMessage) == false) return false;
            }

            return true;

        }

        public static bool PersonsAllRemove(string SerialNo, out string ErrMessage)
        {
            ErrMessage = null;
            if (QuareLioGeneralFace.CheckSerialNo(SerialNo, out var FaceDeviceDataInfo) == false)
            {
                ErrMessage = "未找到设备信息";
                return false;
            }

            if (FaceDeviceDataInfo.Type == "华安")
            {
                if (QuareLioGeneralFace.RemoveAllPersons(SerialNo, out ErrMessage) == false) return false;
            }
            else if (FaceDeviceDataInfo.Type == "瑞英")
            {
                if (RuiYingGeneralFace.RemoveAllPersons(SerialNo, out ErrMessage) == false) return false;
            }

            return true;

        }

        /// <summary>
        /// GetFacePersons is set to null first so every return path leaves it assigned; only the
        /// vendor call fills it.
        /// </summary>
        public static bool GetPersons(string SerialNo,out string[] GetFacePersons, out string ErrMessage)
        {
            GetFacePersons = null;
            ErrMessage = null;
            if (QuareLioGeneralFace.CheckSerialNo(SerialNo, out var FaceDeviceDataInfo) == false)
            {
                ErrMessage = "未找到设备信息";
                return false;
            }

            if (FaceDeviceDataInfo.Type == "华安")
            {

                if (QuareLioGeneralFace.GetPersons(SerialNo, out GetFacePersons, out ErrMessage) == false) return false;
            }
            else if (FaceDeviceDataInfo.Type == "瑞英")
            {
                if (RuiYingGeneralFace.GetPersons(SerialNo, out GetFacePersons, out ErrMessage) == false) return false;
            }

            return true;

        }

    }
}
