namespace 隧道施工人员安全管理系统_WEB_.Config
{
    /// <summary> /// 启用人员数据表同步数据库 /// </summary>
    public class PersonsSyncDb
    {
        /// <summary>   ///启用同步  /// </summary>
        public bool Switch { get; set; } = true;
        /// <summary>   ///数据库IP地址   /// </summary>
        public string Ip { get; set; }
    }
}
