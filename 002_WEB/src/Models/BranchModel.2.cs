/*
 * Branch add, remove, query and change operations that, as shown, reach no database: each returns
 * true with an empty ErrMessage.
 */
using 隧道施工人员安全管理系统_WEB_.Data;
using System.Collections.Generic;

using System.Collections.Generic;
using MySql.Data.MySqlClient;
using Dapper;


namespace 隧道施工人员安全管理系统_WEB_.Models
{
    public class BranchModel
    {
        public bool BranchAdd(BranchData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        public bool BranchRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        public bool BranchQuery(out List<BranchDataInfo> BranchDataInfo, out string ErrMessage)
        {
            // The out list is new and empty, never null, so callers may enumerate it at once.
            BranchDataInfo = new List<BranchDataInfo>();
            ErrMessage = "";
            return true;
        }

        public bool BranchChange(BranchData RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }
    }
}
