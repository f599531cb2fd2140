namespace 隧道施工人员安全管理系统_WEB_.Config
{
    /// <summary>
    /// Distance change filter settings. Time and Distance both default to zero while Switch
    /// defaults to true.
    /// </summary>
    public class FluctuationFiltering
    {
        /// <summary>   ///距离变化过滤  /// </summary>
        public bool Switch { get; set; } = true;
        /// <summary>  ///  过滤时间(秒)  /// </summary>
        public int Time { get; set; } = 0;
        /// <summary> /// 变化米数 /// </summary>
        public int Distance { get; set; } = 0;

    }

}
