namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// 睿影人脸控制说明
    /// </summary>
    public class RuiYingFaceControls
    {
        /// <summary>
        /// 图片响应
        /// </summary>
        public RuiYingFaceControlsPictureAck PictureAck { get; set; }

        /// <summary>
        /// 开闸语音提示
        /// </summary>
        public RuiYingFaceControlsDoorOpenAndShowTips DoorOpenAndShowTips { get; set; }

    }

    /// <summary>
    /// Result defaults to true, so a new acknowledgement reports success unless explicitly set to
    /// false.
    /// </summary>
    public class RuiYingFaceControlsPictureAck
    {
        /// <summary>
        /// true-成功 false-失败
        /// </summary>
        public bool Result { get; set; } = true;

        /// <summary>
        /// Carries the picture identifier back in the reply.
        /// </summary>
        public string PicID { get; set; }

    }

}
