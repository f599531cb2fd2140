using System;
using System.Collections.Generic;
using log4net;
using Dapper;
using System.Net.Sockets;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    /// <summary>
    /// Holds the add, remove and query operations for video devices. There is no change operation
    /// here.
    /// </summary>
    public class VideoDeviceModel
    {
        /// <summary>
        /// 添加视频设备
        /// </summary>
        /// <param name="RequestObj">视频设备添加对象</param>
        /// <param name="ErrMessage">异常的消息内容</param>
        /// <returns>返回操作结果</returns>
        public bool VideoDeviceAdd(VideoDeviceData RequestObj, out string ErrMessage)
        {
            return true;
        }

        /// <summary>
        /// 删除视频设备
        /// </summary>
        /// <param name="RequestObj">删除请求ID数据</param>
        /// <param name="ErrMessage">异常的消息内容</param>      
        /// <exception cref="Exception">删除失败异常</exception>
        /// <returns>返回操作结果</returns>
        public bool VideoDeviceRemove(GeneralIdDeleteClass RequestObj, out string ErrMessage)
        {

            return true;
        }

        /// <summary>
        /// 查询视频设备
        /// </summary>
        /// <param name="VideoDeviceDataInfo">视频设备查询结果对象</param>
        /// <param name="ErrMessage">异常的消息内容</param>
        /// <returns>返回操作结果</returns>
        public bool VideoDeviceQuery(out List<VideoDeviceDataInfo> VideoDeviceDataInfo, out string ErrMessage)
        {

            return true;
        }
    }
}
