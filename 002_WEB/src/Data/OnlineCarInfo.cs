/*
 * Holds one vehicle now in the tunnel by plate, name, area, device and update time, all strings
 * that start empty, so none reads as null unless a caller assigns null.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class OnlineCarInfo
    {
        private string plateNumber =  "";
        private string name = "";
        private string area= "";
        private string deviceName =  "";
        private string updatetime =  "";
        public string PlateNumber { get => plateNumber; set => plateNumber = value; }
        public string Name { get => name; set => name = value; }
        public string Area { get => area; set => area = value; }
        public string DeviceName { get => deviceName; set => deviceName = value; }
        public string Updatetime { get => updatetime; set => updatetime = value; }
    }
}
