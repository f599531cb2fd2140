using System;

namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// 考勤记录
    /// </summary>
    public class PersonsRecordData
    {
        /// <summary>
        /// Attendance record with the person's card, position in the tunnel, capture device and
        /// picture. Time is the moment of the pass (PersonsStatistics.PersonsRecord).
        /// </summary>
        private int id;
        private int cardId;
        private string name;
        private float distance;
        private string area;
        private string subdomain;
        private string direction;
        private string deviceName;
        private DateTime time;
        private string picture;
        private string branch;
        private string position;
        public int Id { get => id; set => id = value; }
        public int CardId { get => cardId; set => cardId = value; }
        public string Name { get => name; set => name = value; }
        /// <summary>
        /// Distance is a float, so a position along the tunnel may be fractional and is not limited
        /// to fixed points.
        /// </summary>
        public float Distance { get => distance; set => distance = value; }
        public string Area { get => area; set => area = value; }
        public string Subdomain { get => subdomain; set => subdomain = value; }
        public string Direction { get => direction; set => direction = value; }
        public string DeviceName { get => deviceName; set => deviceName = value; }
        public DateTime Time { get => time; set => time = value; }
        /// <summary>
        /// Members PersonsStatistics sets on a pass: safe-distance device area, record type,
        /// distances, photo and the card's connect time.
        /// </summary>
        public string Subtunnel { get; set; }
        public int Type { get; set; }
        public float AlarmDistance { get; set; }
        public float MinDistance { get; set; }
        public string PicturesBase64 { get; set; }
        public FaceRecordPictrueApiData StrangerFaceRecordPictrueApiData { get; set; }
        public FaceRecordPictrueApiData FaceRecordPictrueApiData { get; set; }
        public DateTime ConnectTime { get; set; }
        public string Picture { get => picture; set => picture = value; }
        public string Branch { get => branch; set => branch = value; }
        public string Position { get => position; set => position = value; }
        /// <summary>
        /// Columns of an access-record row beside the person (AccessRecordModel).
        /// </summary>
        public string CameraType { get; set; }
        public string CameraID { get; set; }
        public string SnapTime { get; set; }
        public string GateNo { get; set; }
        public string State { get; set; }
        public string AccessMethod { get; set; }
    }
}
