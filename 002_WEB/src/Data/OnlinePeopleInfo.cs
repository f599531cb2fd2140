using System;

namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// One person currently underground. Their position, battery level and time spent inside are
    /// kept up to date through UpdateTime.
    /// </summary>
    public class OnlinePeopleInfo
    {
        private int cardId;
        private string name;
        private float location;
        private float coordinateX;
        private float coordinateY;
        private float coordinateZ;
        private string area;
        private string subdomain;
        private string branch;
        private string position;
        /// <summary>
        /// Power is a byte, so the battery level is held within 0 to 255.
        /// </summary>
        private byte power;
        /// <summary>
        /// Warning starts as true, so a new entry counts as warned until something clears it.
        /// </summary>
        private bool warning = true;
        /// <summary>
        /// UpdateTime and EnterTime default to DateTime.MinValue until they are assigned.
        /// </summary>
        private DateTime updateTime;
        private DateTime enterTime;
        /// <summary>
        /// StayTime is held as a string rather than derived from EnterTime here, so it is only as
        /// current as its last assignment.
        /// </summary>
        private string stayTime;
        public int CardId { get => cardId; set => cardId = value; }
        public string Name { get => name; set => name = value; }
        public float Location { get => location; set => location = value; }
        public float CoordinateX { get => coordinateX; set => coordinateX = value; }
        public float CoordinateY { get => coordinateY; set => coordinateY = value; }
        public float CoordinateZ { get => coordinateZ; set => coordinateZ = value; }
        public string Area { get => area; set => area = value; }
        public string Subdomain { get => subdomain; set => subdomain = value; }
        public string Branch { get => branch; set => branch = value; }
        public string Position { get => position; set => position = value; }
        public byte Power { get => power; set => power = value; }
        public bool Warning { get => warning; set => warning = value; }
        public DateTime UpdateTime { get => updateTime; set => updateTime = value; }
        public DateTime EnterTime { get => enterTime; set => enterTime = value; }
        public string StayTime { get => stayTime; set => stayTime = value; }
    }
}
