/*
 * Keeps one process-wide MapAreaConfigData instance, created by the static constructor before
 * first use.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public static class PublicData
    {
        public static MapAreaConfigData MapAreaConfigData;

        static PublicData()
        {
            MapAreaConfigData = new MapAreaConfigData();
        }
    }
}
