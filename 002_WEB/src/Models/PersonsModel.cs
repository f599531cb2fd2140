using 隧道施工人员安全管理系统_WEB_.Data;
using System.Collections.Generic;

using System.Collections.Generic;
using MySql.Data.MySqlClient;
using Dapper;


namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Worker data access; every call returns true and sets each ErrMessage to an empty string.
    /// </summary>
    public class PersonsModel
    {
        public bool PersonsAdd(PersonsData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// The removed-persons output is always a new, empty list.
        /// </summary>
        public bool PersonsRemove(GeneralIdDeleteClass RequestObj, out List<PersonsInfo> PersonsInfo, out string ErrMessage)
        {
            PersonsInfo = new List<PersonsInfo>();
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// Overload by card id and name; none of the filters are read and the result is always
        /// empty.
        /// </summary>
        public bool PersonsQuery(int CardId, string Name, bool Exists, out List<PersonsInfo> PersonsInfo, out string ErrMessage)
        {
            PersonsInfo = new List<PersonsInfo>();
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// Overload by branch and position; the Exists flag is not read either, and the list is
        /// always empty.
        /// </summary>
        public bool PersonsQuery(string Branch, string Position, bool Exists, out List<PersonsInfo> PersonsInfo, out string ErrMessage)
        {
            PersonsInfo = new List<PersonsInfo>();
            ErrMessage = "";
            return true;
        }

        public bool PersonsChange(PersonsData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// Disable and enable take the same id class used for deletes.
        /// </summary>
        public bool PersonsDisable(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        public bool PersonsEnable(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// The out list is always new and empty, so callers see no unusual persons.
        /// </summary>
        public bool PersonsUnusualCheck(out List<PersonsInfo> UnusualPersons, out string ErrMessage)
        {
            UnusualPersons = new List<PersonsInfo>();
            ErrMessage = "";
            return true;
        }
    }
}
