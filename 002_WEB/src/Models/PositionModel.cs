using System.Collections.Generic;
using log4net;
using Dapper;
using System.Net.Sockets;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Holds the add, remove, query and change operations for positions.
    /// </summary>
    public class PositionModel
    {
        /// <summary>
        /// 添加位置
        /// </summary>
        /// <param name="RequestObj">位置对象</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool PositionAdd(PositionData RequestObj, out string ErrMessage)
        {
            return true;
        }

        /// <summary>
        /// 删除位置
        /// </summary>
        /// <param name="RequestObj">位置删除对象</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool PositionRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {
            return true;
        }

        /// <summary>
        /// 查询位置
        /// </summary>
        /// <param name="PositionDataInfo">位置查询结果对象</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool PositionQuery(out List<PositionDataInfo> PositionDataInfo, out string ErrMessage)
        {
            return true;
        }

        /// <summary>
        /// 修改位置
        /// </summary>
        /// <param name="RequestObj">位置修改参数</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool PositionChange(PositionData RequestObj, out string ErrMessage)
        {
            return true;
        }
    }
}
