using System;
using System.Collections.Generic;
using log4net;
using Dapper;
using System.Net.Sockets;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Holds the locator base station record operations: querying records, querying track records
    /// and deleting records.
    /// </summary>
    public class PersonsPointRecordModel
    {
        /// <summary>
        /// 定位基站记录信息
        /// </summary>
        /// <param name="PersonsPonitRecordData">定位基站记录信息对象</param>
        /// <param name="ErrMessage">异常的消息内容</param>
        /// <param name="count">行数</param>
        /// <param name="CardId">卡ID</param>
        /// <param name="StartTime">开始时间</param>
        /// <param name="EndTime">结束时间</param>
        /// <returns>返回操作结果</returns>
        public bool QueryPersonsPointRecord(out List<PersonsPonitRecordData> PersonsPonitRecordData, out string ErrMessage, int count, int CardId, string StartTime, string EndTime)
        {
            return true;
        }

        /// <summary>
        /// 删除定位记录信息
        /// </summary>
        /// <param name="RequestObj">删除请求ID数据</param>
        /// <param name="ErrMessage">异常的消息内容</param>      
        /// <exception cref="Exception">删除失败异常</exception>
        /// <returns>返回操作结果</returns>
        public bool RemovePersonPointRecord(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {

            return true;
        }

        /// <summary>
        /// 定位基站追踪记录
        /// </summary>
        /// <param name="PersonsPonitRecordData">定位基站记录信息对象</param>
        /// <param name="ErrMessage">异常的消息内容</param>
        /// <param name="count">行数</param>
        /// <param name="CardId">卡ID</param>
        /// <param name="StartTime">开始时间</param>
        /// <param name="EndTime">结束时间</param>
        /// <returns>返回操作结果</returns>
        public bool QueryPersonsPointTrackRecord(out List<PersonsPonitRecordData> PersonsPonitRecordData, out string ErrMessage, int count, int CardId, string StartTime, string EndTime)
        {
            return true;
        }
    }
}
