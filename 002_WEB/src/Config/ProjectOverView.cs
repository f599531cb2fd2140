namespace 隧道施工人员安全管理系统_WEB_.Config
{
    /// <summary>
    /// 项目概况
    /// </summary>
    public class ProjectOverView
    {
        /// <summary>  ///  项目名称  /// </summary>
        public string ProjectTitle { get; set; }
        /// <summary>  /// 单位1  /// </summary>
        public string Unit1 { get; set; }
        /// <summary>  /// 单位名称1  /// </summary>
        public string UnitName1 { get; set; }
        /// <summary>  /// 单位2  /// </summary>
        public string Unit2 { get; set; }
        /// <summary>  /// 单位名称2  /// </summary>
        public string UnitName2 { get; set; }
        /// <summary>  /// 单位3  /// </summary>
        public string Unit3 { get; set; }
        /// <summary>  /// 单位名称3  /// </summary>
        public string UnitName3 { get; set; }
        /// <summary>  /// 单位4  /// </summary>
        public string Unit4 { get; set; }
        /// <summary>  /// 单位名称4  /// </summary>
        public string UnitName4 { get; set; }
        /// <summary>  /// 单位5  /// </summary>
        public string Unit5 { get; set; }
        /// <summary>  /// 单位名称5  /// </summary>
        public string UnitName5 { get; set; }
        /// <summary>  /// 单位6  /// </summary>
        public string Unit6 { get; set; }
        /// <summary>  /// 单位名称6  /// </summary>
        public string UnitName6 { get; set; }
        /// <summary>  /// 单位7  /// </summary>
        public string Unit7 { get; set; }
        /// <summary>  /// 单位名称7  /// </summary>
        public string UnitName7 { get; set; }
        /// <summary>  /// 单位8  /// </summary>
        public string Unit8 { get; set; }
        /// <summary>  /// 单位名称8  /// </summary>
        public string UnitName8 { get; set; }
        /// <summary>  /// 单位9  /// </summary>
        public string Unit9 { get; set; }
        /// <summary>  /// 单位名称9  /// </summary>
        public string UnitName9 { get; set; }
        /// <summary> /// 工程总长度 /// </summary>
        public float OverallLength { get; set; } = 0;
        /// <summary> /// 已完成工程长度 /// </summary>
        public float CompletedLength { get; set; } = 0;
    }
}
