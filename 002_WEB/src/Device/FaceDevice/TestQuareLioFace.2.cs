/*
 * Declares one public static map from int keys to lists of strings, created empty.
 */
using log4net.Plugin;
using SIPSorcery.Sys;
using System;
using System.Collections.Generic;

namespace 隧道施工人员安全管理系统_WEB_.Device.FaceDevice
{
    public static class TestQuareLioFace
    {
        public static Dictionary<int, List<String>> WaitSendCommand = new Dictionary<int, List<string>>();
    }
}
