using System;
using System.Collections.Generic;
using System.Linq;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.Statistics
{
    /// <summary>
    /// Recognition pushes of the face terminals (api/QuareLio/Subscription, api/RuiYing/Subscription):
    /// the terminal by its serial number in the face-device registry, the picture saved, a known
    /// person let in or out by the device's direction ("OUT" lets out), a stranger recorded.
    /// </summary>
    public static class FaceDeviceRecognition
    {
        public static bool CheckDevice(string SerialNo, out FaceDeviceDataInfo FaceDeviceDataInfo)
        {
            FaceDeviceDataInfo = null;
            if (string.IsNullOrEmpty(SerialNo) || !new FaceDeviceModel().FaceDeviceQuery(out List<FaceDeviceDataInfo> List, out _)) return false;
            FaceDeviceDataInfo = List.FirstOrDefault(e => e.SerialNo == SerialNo);
            return FaceDeviceDataInfo != null;
        }

        /// <summary>
        /// True for a known person (entered or let out), false for a stranger.
        /// </summary>
        public static bool Recognition(FaceDeviceDataInfo Face, int CardId, string Picture)
        {
            if (CardId == 0 || !PersonsStatistics.CheckPersonExists(CardId, out PersonsInfo Person))
            {
                FacePictureCapture.StrangerSave(Picture, out string StrangerUuid, out _);
                PersonsStatistics.StrangerFaceRecordPictrueApiDatas = FaceRecord(null, Face, StrangerUuid);
                PersonsStatistics.SetStrangerRecentlyRecord(Face.Area, Face.Name, StrangerUuid);
                return false;
            }
            FacePictureCapture.Save(Picture, out string Uuid, out _);
            // the last face before the pass, which compares its Uuid with the pass's picture id
            PersonsStatistics.FaceRecordPictrueApiDatas = FaceRecord(Person, Face, Uuid);
            PersonsStatistics.FaceRecordPictrueApiDatas5.Enqueue(PersonsStatistics.FaceRecordPictrueApiDatas);
            while (PersonsStatistics.FaceRecordPictrueApiDatas5.Count > 5 && PersonsStatistics.FaceRecordPictrueApiDatas5.TryDequeue(out _)) { }
            if (Face.Direction == "OUT")
            {
                PersonsStatistics.PersonExport(CardId, 0, Face.Area, Face.Name, Uuid, true, true, "人脸");
            }
            else
            {
                PersonsStatistics.PersonEntrance(CardId, Face.Area, Face.Name, 0, 100, false, Uuid, true, true, 0, "人脸");
            }
            PersonsStatistics.SetRecentlyRecord(CardId, Face.Area, Face.Name, Uuid);
            return true;
        }

        /// <summary>
        /// The face of a recognition: the person (null for a stranger), the device, the saved picture's id.
        /// </summary>
        private static FaceRecordPictrueApiData FaceRecord(PersonsInfo Person, FaceDeviceDataInfo Face, string Uuid)
        {
            return new FaceRecordPictrueApiData
            {
                Id = Person?.Id.ToString(),
                Name = Person == null ? "陌生人" : Person.Name,
                Branch = Person?.Branch,
                Position = Person?.Position,
                DeviceName = Face.Name,
                Area = Face.Area,
                Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                Picture = Uuid,
                Uuid = Uuid
            };
        }
    }
}
