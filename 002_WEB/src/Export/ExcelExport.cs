/*
 * Turns lists of record objects into .xlsx files on disk. Each public export method sets a sheet
 * title and a header row, and maps every record to an object array in the same column order. Save
 * writes one sheet with the header in row 0 and one row per record after it. It stores the file in
 * the folder named by the ExportTempPath app setting and returns the file's full path. Any failure
 * inside Save is logged and reported as an empty string instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using 隧道施工人员安全管理系统_WEB_.UserApplication;
using log4net;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Models;

namespace 隧道施工人员安全管理系统_WEB_.Export
{
    public class ExcelExport
    {
        /// <summary>
        /// 导出定位卡记录
        /// </summary>
        /// <param name="PersonsRecordData">定位卡记录数据集合</param>
        /// <returns>返回文件下载地址，如果失败则返回字符串空</returns>
        public string PersonsRecordExport(List<PersonsRecordData> PersonsRecordData)
        {
            // The header and each value array must keep the same order, because Save puts value i
            // under header cell i. A null list throws in Select here, before Save's try, so it
            // surfaces as an exception and not as an empty string.
            return Save("人员出入记录", new[] { "卡号", "姓名", "部门", "职位", "方向", "门禁", "时间", "状态" },
                PersonsRecordData.Select(r => new object[] { r.CardId, r.Name, r.Branch, r.Position, r.Direction, r.GateNo, r.SnapTime, r.State }));
        }

        /// <summary>
        /// 导出车辆记录
        /// </summary>
        /// <param name="CarsRecordData">车辆记录数据集合</param>
        /// <returns>返回文件下载地址，如果失败则返回字符串空</returns>
        public string CarsRecordExport(List<CarsRecordData> CarsRecordData)
        {
            return Save("车辆出入记录", new[] { "车牌号", "相机类型", "相机", "抓拍时间", "道闸", "出入" },
                CarsRecordData.Select(r => new object[] { r.PlateNumber, r.CameraType, r.CameraID, r.SnapTime, r.GateNo, r.Output }));
        }

        /// <summary>
        /// 导出人员定位记录
        /// </summary>
        /// <param name="PersonsPonitRecordData">人员定位记录数据集合</param>
        /// <returns>返回文件下载地址，如果失败则返回字符串空</returns>
        public string PersonsPointRecordExport(List<PersonsPonitRecordData> PersonsPonitRecordData)
        {
            return Save("人员定位记录", new[] { "卡号", "姓名", "区域", "子区域", "距离", "时间" },
                PersonsPonitRecordData.Select(r => new object[] { r.CardId, r.Name, r.Area, r.Subdomain, r.Distance, r.Time.ToString("yyyy-MM-dd HH:mm:ss") }));
        }

        /// <summary>
        /// 导出人员扫描值记录
        /// </summary>
        /// <param name="EMFactorDataValueRecord">扫描值记录数据集合</param>
        /// <returns>返回文件下载地址，如果失败则返回字符串空</returns>
        public string EMFactorValueRecordExport(List<EMFactorDataValueRecord> EMFactorDataValueRecord)
        {
            return Save("环境监测记录", new[] { "设备", "因子", "数值", "时间" },
                EMFactorDataValueRecord.Select(r => new object[] { r.DeviceName, r.Factor, r.Value, r.Time }));
        }

        /// <summary>
        /// One sheet: the header row, then a row per record (numbers as numbers), saved as
        /// name_time.xlsx in the folder of the setting ExportTempPath.
        /// </summary>
        private string Save(string name, string[] header, IEnumerable<object[]> rows)
        {
            try
            {
                IWorkbook workbook = new XSSFWorkbook();
                ISheet sheet = workbook.CreateSheet(name);
                IRow first = sheet.CreateRow(0);
                for (int i = 0; i < header.Length; i++)
                {
                    first.CreateCell(i).SetCellValue(header[i]);
                }
                int n = 1;
                foreach (object[] values in rows)
                {
                    IRow row = sheet.CreateRow(n++);
                    for (int i = 0; i < values.Length; i++)
                    {
                        // Only boxed int and float become numeric cells. Every other type,
                        // including double, decimal and DateTime, is written as its ToString text,
                        // and null is written as empty text.
                        if (values[i] is int || values[i] is float)
                        {
                            row.CreateCell(i).SetCellValue(Convert.ToDouble(values[i]));
                        }
                        else
                        {
                            row.CreateCell(i).SetCellValue(values[i]?.ToString() ?? "");
                        }
                    }
                }
                // GetFullPath resolves a relative setting against the process's current directory.
                // A missing setting makes it throw, which the catch turns into an empty result.
                // CreateDirectory does nothing if the folder already exists.
                string folder = Path.GetFullPath(ConfigurationManager.AppSettings.Get("ExportTempPath"));
                Directory.CreateDirectory(folder);
                // The name is the sheet title plus a timestamp down to the millisecond;
                // FileMode.Create replaces any file already at that path.
                string path = Path.Combine(folder, $"{name}_{DateTime.Now:yyyyMMddHHmmssfff}.xlsx");
                using (FileStream file = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    workbook.Write(file);
                }
                // The returned value is a local file system path, not a URL.
                return path;
            }
            catch (Exception ex)
            {
                LogHelper.Error($"导出{name}失败", ex);
                return "";
            }
        }
    }
}
