using System;
using System.Collections.Generic;
using log4net;
using Dapper;
using System.Net.Sockets;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Holds the add, remove, query, change and state operations for step devices.
    /// </summary>
    public class StepDeviceModel
    {
        /// <summary>
        /// 添加位设备
        /// </summary>
        /// <param name="RequestObj">位设备添加对象</param>
        /// <param name="ErrMessage">异常的消息内容</param>
        /// <returns>返回操作结果</returns>
        public bool StepDeviceAdd(StepDeviceData RequestObj, out string ErrMessage)
        {
            return true;
        }

        /// <summary>
        /// 删除位定设备
        /// </summary>
        /// <param name="RequestObj">删除请求ID数据</param>
        /// <param name="ErrMessage">异常的消息内容</param>      
        /// <exception cref="Exception">删除失败异常</exception>
        /// <returns>返回操作结果</returns>
        public bool StepDeviceRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {

            return true;
        }

        /// <summary>
        /// 查询位定设备
        /// </summary>
        /// <param name="StepDeviceDataInfo">位定设备查询结果对象</param>
        /// <param name="ErrMessage">异常的消息内容</param>
        /// <returns>返回操作结果</returns>
        public bool StepDeviceQuery(out List<StepDeviceDataInfo> StepDeviceDataInfo, out string ErrMessage)
        {

            return true;
        }

        /// <summary>
        /// 修改位定设备
        /// </summary>
        /// <param name="RequestObj">位定设备修改内容</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool StepDeviceChange(StepDeviceData RequestObj, out string ErrMessage)
        {
            return true;
        }

        /// <summary>
        /// 改变设备状态
        /// </summary>
        /// <param name="Id">ID</param>
        /// <param name="State">状态</param>
        public bool StepDeviceState(int Id, string State)
        {
            return true;
        }
    }
}
