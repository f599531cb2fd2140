/*
 * Holds one face-capture record: who was seen (name, branch, position), which device and area, the
 * time as text, the picture and a warning flag. Every value is a plain settable property, and
 * nothing here parses or validates any of them.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class FaceRecordPictrueApiData
    {
        private string id;
        private string name;
        private string branch;
        private string position;
        private string deviceName;
        private string time;
        private string area;
        private string picture;
        /// <summary>
        /// Warning starts true, so a record whose Warning is never set reads as a warning.
        /// </summary>
        private bool warning = true;

        public string Id { get => id; set => id = value; }
        public string Name { get => name; set => name = value; }
        public string Branch { get => branch; set => branch = value; }
        public string Position { get => position; set => position = value; }
        public string DeviceName { get => deviceName; set => deviceName = value; }
        public string Time { get => time; set => time = value; }
        public string Area { get => area; set => area = value; }
        public string Picture { get => picture; set => picture = value; }
        public bool Warning { get => warning; set => warning = value; }
        /// <summary>
        /// Cached small picture of a pass (PersonsStatistics): its size, picture id and base64.
        /// </summary>
        public string Size { get; set; }
        public string Uuid { get; set; }
        public string _16x20Base64 { get; set; }
    }
}
