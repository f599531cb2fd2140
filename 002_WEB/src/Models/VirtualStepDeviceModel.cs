using System;
using System.Collections.Generic;
using log4net;
using Dapper;
using System.Net.Sockets;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Holds the add, remove, query and change operations for virtual step devices.
    /// </summary>
    public class VirtualStepDeviceModel
    {
        /// <summary>
        /// 添加虚拟步位设备
        /// </summary>
        /// <param name="RequestObj">虚拟步位设备添加对象</param>
        /// <param name="ErrMessage">异常的消息内容</param>
        /// <returns>返回操作结果</returns>
        public bool VirtualStepDeviceAdd(VirtualStepDeviceData RequestObj, out string ErrMessage)
        {
            return true;
        }

        /// <summary>
        /// 删除虚拟步位设备
        /// </summary>
        /// <param name="RequestObj">删除请求ID数据</param>
        /// <param name="ErrMessage">异常的消息内容</param>      
        /// <exception cref="Exception">删除失败异常</exception>
        /// <returns>返回操作结果</returns>
        public bool VirtualStepDeviceRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {

            return true;
        }

        /// <summary>
        /// 查询虚拟步位设备
        /// </summary>
        /// <param name="VirtualStepDeviceDataInfo">虚拟步位设备查询结果对象</param>
        /// <param name="ErrMessage">异常的消息内容</param>
        /// <returns>返回操作结果</returns>
        public bool VirtualStepDeviceQuery(out List<VirtualStepDeviceDataInfo> VirtualStepDeviceDataInfo, out string ErrMessage)
        {

            return true;
        }

        /// <summary>
        /// 修改虚拟步位设备
        /// </summary>
        /// <param name="RequestObj">虚拟步位设备修改内容</param>
        /// <param name="ErrMessage">异常消息</param>
        /// <returns>返回操作结果</returns>
        public bool VirtualStepDeviceChange(VirtualStepDeviceData RequestObj, out string ErrMessage)
        {
            return true;
        }
    }
}
