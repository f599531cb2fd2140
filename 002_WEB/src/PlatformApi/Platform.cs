/*
 * Platform.Close stops GeneralWS's connect and push timers and then closes its shared WebSocket
 * client. Init is empty, and PlatformMode is never read here.
 */
using TouchSocket.Core;
using TouchSocket.Sockets;

namespace 隧道施工人员安全管理系统_WEB_.PlatformApi
{
    public static class Platform
    {
        private static string PlatformMode = "";

        public static void Close()
        {
                GeneralWS.ConnectTimer.Enabled = false;
               
            GeneralWS.PushTimer.Enabled = false;
                GeneralWS.client.SafeClose();
        }

        public static void Init()
        {
        }
    }
}
