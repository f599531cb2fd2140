/*
 * Plain property bag for one person's record; it holds no logic, so values are only what the code
 * filling it sets.
 */
using System;

namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class GetFacePersons
    {
        public int Type { get; set; }
        public string CredentialType { get; set; }
        public string Code { get; set; }
        public string GroupName { get; set; }
        public string Name { get; set; }
        public string Sex { get; set; }
        /// <summary>
        /// Birthday is a string, so nothing here parses or checks the date.
        /// </summary>
        public string Birthday { get; set; }
    }
}
