/*
 * Holds one shared, public map from int keys to lists of strings, with no logic of its own.
 */
using Fleck;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;
using System.Timers;
using 隧道施工人员安全管理系统_WEB_.BGHelper.HTTPHelper;
using 隧道施工人员安全管理系统_WEB_.BGHelper.Tool;
using 隧道施工人员安全管理系统_WEB_.Camera;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.EncryptionHelper;
using 隧道施工人员安全管理系统_WEB_.MySqlManager;
using 隧道施工人员安全管理系统_WEB_.RVCHelper;
using 隧道施工人员安全管理系统_WEB_.XMLConfigHelper;

namespace 隧道施工人员安全管理系统_WEB_.Device.FaceDevice
{
    public static class TestQuareLioFace
    {
        /// <summary>
        /// A plain Dictionary, so any concurrent use must be coordinated by its callers.
        /// </summary>
        public static Dictionary<int, List<string>> WaitSendCommand = new Dictionary<int, List<string>>();
    }
}
