namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// 文件服务请求（录音录像按分组存放）
    /// </summary>
    public class FileServiceLeSuo
    {
        public int RequestId { get; set; }

        /// <summary>
        /// 分组（文件服务目录下的一个文件夹）
        /// </summary>
        public string Group { get; set; }
    }
}
