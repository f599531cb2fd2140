/*
 * Wraps one 3D map configuration record, its Id and client text, with the id of the request that
 * sent it.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// 3D地图配置
    /// </summary>
    public class Map3DConfig
    {
        public int RequestId { get; set; }
        public Map3DConfigInfo Data { get; set; }
    }

    public class Map3DConfigInfo
    {
        public int Id { get; set; }
        /// <summary>
        /// 客户端的配置内容, 原样保存
        /// </summary>
        public string Config { get; set; }
    }
}
