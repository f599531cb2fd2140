
namespace 隧道施工人员安全管理系统_WEB_.Statistics
{
    /// <summary>
    /// 临时存放 上传给 前端 / 工具人 处理的文件的路径
    /// </summary>
    public static class FacePictureUploadStatistics
    {
        /// <summary>
        /// This is a single static slot, so each new set replaces the path held for any earlier
        /// upload.
        /// </summary>
        public static string FacePictureUploadPicture {  set; get; }

    }
}
