using System;
using System.Collections.Generic;
using log4net;
using Dapper;
using System.Net.Sockets;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Holds the add, remove, query and change operations for locator devices, plus their state and
    /// calibrated location.
    /// </summary>
    public class PointDeviceModel
    {
        /// <summary>
        /// 添加定位设备
        /// </summary>
        /// <param name="RequestObj">定位设备添加对象</param>
        /// <param name="ErrMessage">异常的消息内容</param>
        /// <returns>返回操作结果</returns>
        public bool PointDeviceAdd(PointingDeviceData RequestObj, out string ErrMessage)
        {
            return true;
        }

        /// <summary>
        /// 删除定位设备
        /// </summary>
        /// <param name="RequestObj">删除请求ID数据</param>
        /// <param name="ErrMessage">异常的消息内容</param>      
        /// <exception cref="Exception">删除失败异常</exception>
        /// <returns>返回操作结果</returns>
        public bool PointDeviceRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {

            return true;
        }

        /// <summary>
        /// 查询定位设备
        /// </summary>
        /// <param name="PointingDeviceDataInfo">定位设备查询结果对象</param>
        /// <param name="ErrMessage">异常的消息内容</param>
        /// <returns>返回操作结果</returns>
        public bool PointDeviceQuery(out List<PointingDeviceDataInfo> PointingDeviceDataInfo, out string ErrMessage)
        {

            return true;
        }

        /// <summary>
        /// 修改定位设备
        /// </summary>
        /// <param name="RequestObj">定位设备修改内容</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool PointDeviceChange(PointingDeviceData RequestObj, out string ErrMessage)
        {
            return true;
        }

        /// <summary>
        /// 改变设备状态
        /// </summary>
        /// <param name="Id">ID</param>
        /// <param name="State">状态</param>
        public bool PointDeviceState(int Id, string State)
        {
            return true;
        }

        /// <summary>
        /// 标定位置
        /// </summary>
        /// <param name="Id">ID</param>
        /// <param name="location">长宽</param>
        public bool SetPointDeviceLocation(int Id, float location)
        {
            return true;
        }
    }
}
