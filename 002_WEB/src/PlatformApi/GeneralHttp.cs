/*
 * GeneralHttp declares no fields or methods beyond an empty parameterless constructor, so creating
 * one does nothing.
 */
using Newtonsoft.Json;
using System.Collections.Concurrent;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.PlatformApi;
using 隧道施工人员安全管理系统_WEB_.Services;
using 隧道施工人员安全管理系统_WEB_.Statistics;

namespace 隧道施工人员安全管理系统_WEB_.PlatformApi
{
    public class GeneralHttp
    {
        public GeneralHttp()
        {

        }
    }
}
