namespace 隧道施工人员安全管理系统_WEB_.Config
{
    /// <summary>
    /// Database sync target. Switch defaults to true, while Ip stays null and Port zero unless set.
    /// </summary>
    public class DbSyncer
    {
        /// <summary>   ///同步数据库  /// </summary>
        public bool Switch { get; set; } = true;
        /// <summary>   ///数据库IP地址   /// </summary>
        public string Ip { get; set; }
        /// <summary>   ///数据库端口   /// </summary>
        public int Port { get; set; }
    }
}
