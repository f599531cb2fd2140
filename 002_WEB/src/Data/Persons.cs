/*
 * Plain data holders: PersonsData pairs a request number with one PersonsInfo record for a person,
 * holding identity, card, branch, position, contact, presence and sign-in fields. Phone is a
 * read-only alias of ContactWay that Newtonsoft.Json skips, so the serialized output carries the
 * contact number only under ContactWay.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class PersonsData
    {
        public int RequestId { get; set; }
        public PersonsInfo Data { get; set; }
    }
    public class PersonsInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Sex { get; set; }
        public int Age { get; set; }
        public int CardId { get; set; }
        public string Wno { get; set; }
        public string Branch { get; set; }
        public string Position { get; set; }
        public string IdCard { get; set; }
        public string ContactWay { get; set; }
        public bool Exists { get; set; }
        public string Picture { get; set; }
        public bool SignIn { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Members PersonsStatistics reads: contact (ContactWay), subdomain, duty state
        /// ("在岗", "下岗"), class type and emergency time.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string Phone => ContactWay;
        public string Subdomain { get; set; }
        public string State { get; set; }
        public int StaffClassType { get; set; }
        public int EmergencyTime { get; set; }
    }
}
