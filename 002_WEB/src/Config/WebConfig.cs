/*
 * Groups the thirteen settings sections into one configuration document, each section starting as
 * a new instance so a freshly built WebConfig has none null; ConfigData pairs such a document with
 * the request id that carries it.
 */
namespace 隧道施工人员安全管理系统_WEB_.Config
{
    /// <summary>
    /// 系统配置文档：由 Config/ 下各配置类组成，整体以 JSON 文本保存在数据库中
    /// </summary>
    public class WebConfig
    {
        /// <summary>
        /// When Newtonsoft fills this object from JSON, a section missing from the text keeps the
        /// default instance set here.
        /// </summary>
        public DataSave DataSave { get; set; } = new DataSave();
        public DbSyncer DbSyncer { get; set; } = new DbSyncer();
        public FluctuationFiltering FluctuationFiltering { get; set; } = new FluctuationFiltering();
        public LargeScreenComponent LargeScreenComponent { get; set; } = new LargeScreenComponent();
        public ComponentLinkDevice ComponentLinkDevice { get; set; } = new ComponentLinkDevice();
        public LedData LedData { get; set; } = new LedData();
        public MessageWarning MessageWarning { get; set; } = new MessageWarning();
        public NetPenetration NetPenetration { get; set; } = new NetPenetration();
        public PersonsSyncDb PersonsSyncDb { get; set; } = new PersonsSyncDb();
        public PersonsTimeOut PersonsTimeOut { get; set; } = new PersonsTimeOut();
        public PlatformPort PlatformPort { get; set; } = new PlatformPort();
        public ProjectOverView ProjectOverView { get; set; } = new ProjectOverView();
        public TagWorkConfig TagWorkConfig { get; set; } = new TagWorkConfig();
    }

    /// <summary>
    /// 设置配置参数请求
    /// </summary>
    public class ConfigData
    {
        public int RequestId { get; set; }
        /// <summary>
        /// Unlike the sections, Data has no initializer, so it stays null when a request omits it.
        /// </summary>
        public WebConfig Data { get; set; }
    }
}
