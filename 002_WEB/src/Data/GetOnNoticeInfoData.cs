using System.Collections.Generic;

namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// 获取设备通报列表返回信息
    /// </summary>
    public class GetOnNoticeInfoData
    {
        /// <summary>
        /// 单键报警执行成功的逃生设备
        /// </summary>
        public List<int> SuccessDeviceList { get; set; }

        /// <summary>
        /// 单键报警执行失败的逃生设备
        /// </summary>
        public List<int> ErrorDeviceList { get; set; }
    }
}
