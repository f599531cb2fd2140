using System.Collections.Generic;
using 隧道施工人员安全管理系统_WEB_.UserApplication;
using log4net;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;

namespace 隧道施工人员安全管理系统_WEB_.Export
{
    /// <summary>
    /// Exports record lists to spreadsheet files. The doc comments say each method returns a
    /// download address, or an empty string on failure.
    /// </summary>
    public class ExcelExport
    {
        /// <summary>
        /// 导出定位卡记录
        /// </summary>
        /// <param name="PersonsRecordData">定位卡记录数据集合</param>
        /// <returns>返回文件下载地址，如果失败则返回字符串空</returns>
        public string PersonsRecordExport(List<PersonsRecordData> PersonsRecordData)
        {
            return null;
        }

        /// <summary>
        /// 导出车辆记录
        /// </summary>
        /// <param name="CarsRecordData">车辆记录数据集合</param>
        /// <returns>返回文件下载地址，如果失败则返回字符串空</returns>
        public string CarsRecordExport(List<CarsRecordData> CarsRecordData)
        {
            return null;
        }

        /// <summary>
        /// 导出人员定位记录
        /// </summary>
        /// <param name="PersonsPonitRecordData">人员定位记录数据集合</param>
        /// <returns>返回文件下载地址，如果失败则返回字符串空</returns>
        public string PersonsPointRecordExport(List<PersonsPonitRecordData> PersonsPonitRecordData)
        {
            return null;
        }

        /// <summary>
        /// 导出人员扫描值记录
        /// </summary>
        /// <param name="EMFactorDataValueRecord">扫描值记录数据集合</param>
        /// <returns>返回文件下载地址，如果失败则返回字符串空</returns>
        public string EMFactorValueRecordExport(List<EMFactorDataValueRecord> EMFactorDataValueRecord)
        {
            return null;
        }
    }
}
