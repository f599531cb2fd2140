using System;
using System.Collections.Generic;
using log4net;
using Dapper;
using System.Net.Sockets;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Holds the add, remove, query and change operations for safe-distance sections. Only the
    /// query takes a base ID.
    /// </summary>
    public class SafeDistanceSectionModel
    {
        /// <summary>
        /// 添加安全距离区段
        /// </summary>
        /// <param name="RequestObj">安全距离区段添加对象</param>
        /// <param name="ErrMessage">异常的消息内容</param>
        /// <returns>返回操作结果</returns>
        public bool SafeDistanceSectionAdd(SafeDistanceSectionData RequestObj, out string ErrMessage)
        {
            return true;
        }

        /// <summary>
        /// 删除安全距离区段
        /// </summary>
        /// <param name="RequestObj">删除请求ID数据</param>
        /// <param name="ErrMessage">异常的消息内容</param>      
        /// <exception cref="Exception">删除失败异常</exception>
        /// <returns>返回操作结果</returns>
        public bool SafeDistanceSectionRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {

            return true;
        }

        /// <summary>
        /// 查询安全距离区段
        /// </summary>
        /// <param name="SafeDistanceSectionDataInfo">安全距离区段查询结果对象</param>
        /// <param name="ErrMessage">异常的消息内容</param>
        /// <returns>返回操作结果</returns>
        public bool SafeDistanceSectionQuery(int BaseId, out List<SafeDistanceSectionDataInfo> SafeDistanceSectionDataInfo, out string ErrMessage)
        {

            return true;
        }

        /// <summary>
        /// 修改安全距离区段
        /// </summary>
        /// <param name="RequestObj">安全距离区段修改内容</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool SafeDistanceChange(SafeDistanceSectionData RequestObj, out string ErrMessage)
        {
            return true;
        }
    }
}
