using System.Collections.Generic;
using 隧道施工人员安全管理系统_WEB_.Data;
using MySql.Data.MySqlClient;
using Dapper;
using System.Data.SqlTypes;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Map area and subdomain operations; every call returns true and sets each ErrMessage to an
    /// empty string.
    /// </summary>
    public class MapAreaModel
    {
        public bool MapAreaAdd(string Data, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// Data is an empty string, not null, so string methods can be called on it without a null
        /// check.
        /// </summary>
        public bool MapAreaQuery(out string Data, out string ErrMessage)
        {
            Data = "";
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// Batch form that takes a list; AddArea below takes a single AreaData.
        /// </summary>
        public bool AreaAdd(List<MapAreaData> MapAreaData, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        public bool AreaQuery(out List<AreaDataInfo> AreaDataInfo, out string ErrMessage)
        {
            AreaDataInfo = new List<AreaDataInfo>();
            ErrMessage = "";
            return true;
        }

        public bool AddArea(AreaData AreaData, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        public bool ChangeArea(AreaData AreaData, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        /// <summary>
        /// Has no ErrMessage output; the length is not range-checked, so negative or NaN values are
        /// accepted.
        /// </summary>
        public bool ChangeAreaLength(string area_name, float length)
        {
            return true;
        }

        public bool RemoveArea(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }
        public bool AddSubdomain(SubdomainData SubdomainData, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }

        public bool ChangeSubdomain(SubdomainData SubdomainData, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }
        /// <summary>
        /// SuperiorArea is not read; the result is an empty list for any parent area.
        /// </summary>
        public bool QuerySubdomain(out List<SubdomainDataInfo> SubdomainDataInfo, string SuperiorArea, out string ErrMessage)
        {
            SubdomainDataInfo = new List<SubdomainDataInfo>();
            ErrMessage = "";
            return true;
        }

        public bool RemoveSubdomain(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            ErrMessage = "";
            return true;
        }
    }
}
