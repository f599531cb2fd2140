/*
 * Init and Close are placeholder lifecycle hooks: neither does any work, and each returns true.
 */
namespace 隧道施工人员安全管理系统_WEB_.PlatformApi.ChongQingPlatform1
{
    public static class CQPlatformInit
    {
        public static bool Init()
        {
            return true;
        }
        public static bool Close()
        {
            return true;
        }
    }
    
}
