namespace 隧道施工人员安全管理系统_WEB_.Config
{
    /// <summary> /// 接口平台 /// </summary>
    public class PlatformPort
    {
        /// <summary>   ///启用  /// </summary>
        public bool Switch { get; set; } = true;
        /// <summary>  名称  /// </summary>
        public string Name { get; set; }
        /// <summary> 唯一标识 /// </summary>
        public string UUID { get; set; }
        /// <summary> API地址 /// </summary>
        public string Url { get; set; }
        /// <summary>  ///AppKey   /// </summary>
        public string AppKey { get; set; }
        /// <summary>  ///SecretKey  /// </summary>
        public string SecretKey { get; set; }
    }



}
