using System;

namespace 隧道施工人员安全管理系统_WEB_.DataProcessing
{
    /// <summary>
    /// 官方方法
    /// </summary>
    public static class 官方方法
    {
        /// <summary>
        /// 浮点数绝对值
        /// </summary>
        public static float getfabsf(float value)
        {
            return Math.Abs(value);
        }
    }
}
