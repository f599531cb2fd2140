/*
 * Keeps the live state of one person's card in the tunnel: identity, a linear location and x/y/z
 * coordinates, area and subdomain, battery power and times. A larger group of auto-properties
 * carries online state, heartbeat and timeout values, location drift and filter values, entrance
 * and export flags and the picture link. Nothing here computes or checks any value, so each object
 * is a mutable holder whose consistency depends on whoever writes it.
 */
using System;

namespace 隧道施工人员安全管理系统_WEB_.Data
{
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
        /// <summary>
        /// Position is nullable, unlike Location, so a missing position reads as null rather than
        /// 0.
        /// </summary>
        private float? position;
        /// <summary>
        /// Power is a byte and so holds 0 to 255; a wider value has to be converted by the caller
        /// before assignment.
        /// </summary>
        private byte power;
        /// <summary>
        /// Warning starts true, so a new person reads as warned until it is cleared.
        /// </summary>
        private bool warning = true;
        /// <summary>
        /// Both times stay DateTime.MinValue until set, which tells an unset time apart from a real
        /// one.
        /// </summary>
        private DateTime updateTime;
        private DateTime enterTime;
        /// <summary>
        /// StayTime (whole minutes since ConnectTime) is not derived here, so it is only as
        /// current as its last assignment.
        /// </summary>
        private int stayTime;
        public int CardId { get => cardId; set => cardId = value; }
        public string Name { get => name; set => name = value; }
        public float Location { get => location; set => location = value; }
        public float CoordinateX { get => coordinateX; set => coordinateX = value; }
        public float CoordinateY { get => coordinateY; set => coordinateY = value; }
        public float CoordinateZ { get => coordinateZ; set => coordinateZ = value; }
        public string Area { get => area; set => area = value; }
        public string Subdomain { get => subdomain; set => subdomain = value; }
        public string Branch { get => branch; set => branch = value; }
        public float? Position { get => position; set => position = value; }
        public byte Power { get => power; set => power = value; }
        public bool Warning { get => warning; set => warning = value; }
        public DateTime UpdateTime { get => updateTime; set => updateTime = value; }
        public DateTime EnterTime { get => enterTime; set => enterTime = value; }
        public int StayTime { get => stayTime; set => stayTime = value; }
        /// <summary>
        /// Members read and written by PersonsStatistics (state, timing, fluctuation filter, direction).
        /// </summary>
        public int OnlineState { get; set; }
        public DateTime ConnectTime { get; set; }
        public int HeartbeatCycle { get; set; }
        public int OnlineCycle { get; set; }
        public DateTime LastClassTime { get; set; }
        public bool IsTimeOut { get; set; }
        public bool IsPreheat { get; set; }
        public int OfflineCompletedTime { get; set; }
        public float DriftDistance { get; set; }
        /// <summary>
        /// LocationTime is nullable, unlike ConnectTime and LastClassTime, which default to
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? LocationTime { get; set; }
        public string LocationArea { get; set; }
        public float LocationDeviation { get; set; }
        public float Change { get; set; }
        public float FilterValue { get; set; }
        public bool IsSetFluctuationFilter { get; set; }
        public bool Entrance { get; set; }
        public bool PositionEntrance { get; set; }
        public string DeviceName { get; set; }
        public string State { get; set; }
        public string PictureUuid { get; set; }
        public int StaffClassType { get; set; }
        public bool IsForceEnter { get; set; }
        public bool ExportAlarm { get; set; }
        public int SafeCasqueCode { get; set; }
        public bool ForceEntry { get; set; }
        public bool ExportState { get; set; }
        public string PositionState { get; set; }
    }
}
