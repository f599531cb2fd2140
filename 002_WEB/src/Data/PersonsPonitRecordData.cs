/*
 * Holds one point record of a person at a place in the tunnel: card, name, area, subdomain,
 * distance and time, plus contact, branch, device, direction, work type, record type and picture.
 * It is built empty or copied from a PersonsRecordData.
 */
using System;

namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class PersonsPonitRecordData
    {
        private int id;
        private int cardId;
        private string name;
        private string area;
        private string subdomain;
        private float distance;
        /// <summary>
        /// Time is the moment of the record.
        /// </summary>
        private DateTime time;
        public int Id { get => id; set => id = value; }
        public int CardId { get => cardId; set => cardId = value; }
        public string Name { get => name; set => name = value; }
        public string Area { get => area; set => area = value; }
        public string Subdomain { get => subdomain; set => subdomain = value; }
        public float Distance { get => distance; set => distance = value; }
        public DateTime Time { get => time; set => time = value; }
        public string Phone { get; set; }
        public string IdCard { get; set; }
        public string Branch { get; set; }
        public string Device { get; set; }
        public string Direction { get; set; }
        public string WorkType { get; set; }
        public int Type { get; set; }
        public string Picture { get; set; }

        /// <summary>
        /// Leaves every member at its default, for callers that fill the record property by
        /// property.
        /// </summary>
        public PersonsPonitRecordData()
        {
        }

        /// <summary>
        /// Point record of an access record (PersonsStatistics.PersonsRecord).
        /// </summary>
        public PersonsPonitRecordData(PersonsRecordData record)
        {
            // Id, Phone and IdCard are not copied, so Id stays 0 and Phone and IdCard stay null.
            CardId = record.CardId;
            Name = record.Name;
            Area = record.Area;
            Subdomain = record.Subdomain;
            Distance = record.Distance;
            Time = record.Time;
            Branch = record.Branch;
            // WorkType comes from the record's Position and Device from its DeviceName; the other
            // members keep their names.
            WorkType = record.Position;
            Device = record.DeviceName;
            Direction = record.Direction;
            Type = record.Type;
            Picture = record.Picture;
        }
    }
}
