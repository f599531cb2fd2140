namespace 隧道施工人员安全管理系统_WEB_.Config
{
    /// <summary>
    /// Relay and MQTT upload settings. Switch and AutoUpLoad default to true, MqttPort defaults to
    /// zero, and the MQTT host, user and password come with preset values that any stored setting
    /// overrides.
    /// </summary>
    public class NetPenetration
    {
        /// <summary>  ///  启用  /// </summary>
        public bool Switch { get; set; } = true;
        /// <summary>  ///  服务端Address  /// </summary>
        public string WsDesAddress { get; set; }
        /// <summary>  ///  项目编号  /// </summary>
        public string ProjectCode { get; set; }
        /// <summary>  ///  自动上传  /// </summary>
        public bool AutoUpLoad { get; set; } = true;
        /// <summary>  ///  数据库  /// </summary>
        public string Connection { get; set; }
        /// <summary>  ///  MqttIp  /// </summary>
        public string MqttIp { get; set; } = "203.0.113.10";
        /// <summary>  ///  MqttPort  /// </summary>
        public int MqttPort { get; set; }
        /// <summary>  ///  MqttUser  /// </summary>
        public string MqttUser { get; set; } = "mqtt_site_user";
        /// <summary>  ///  MqttPassword  /// </summary>
        public string MqttPassword { get; set; } = "<MQTT_PASSWORD>";


    }


}
