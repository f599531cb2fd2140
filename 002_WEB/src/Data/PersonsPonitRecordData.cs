namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// Checkpoint passage record. It holds only card, name, place and time, with no device,
    /// picture, branch or position.
    /// </summary>
    public class PersonsPonitRecordData
    {
        private int id;
        private int cardId;
        private string name;
        private string area;
        private string subdomain;
        private float distance;
        /// <summary>
        /// Time is kept as a string, so any sorting or comparing of it is textual.
        /// </summary>
        private string time;
        public int Id { get => id; set => id = value; }
        public int CardId { get => cardId; set => cardId = value; }
        public string Name { get => name; set => name = value; }
        public string Area { get => area; set => area = value; }
        public string Subdomain { get => subdomain; set => subdomain = value; }
        public float Distance { get => distance; set => distance = value; }
        public string Time { get => time; set => time = value; }
    }
}
