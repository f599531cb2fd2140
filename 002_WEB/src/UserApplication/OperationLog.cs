/*
 * Collects operation records in a shared concurrent queue. Add stamps each record with the local
 * time as "yyyy-MM-dd HH:mm:ss", enqueues it and returns true every time. Entries stay queued
 * until a reader dequeues them.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.UserApplication
{
    public static class OperationLog
    {
        public static ConcurrentQueue<OperationLogDataInfo> OperationLogDataInfoList = new();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Add(string operation,string api,string api_name,bool success)
        {
            OperationLogDataInfo dataInfo = new OperationLogDataInfo
            {
                Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                Operation = operation,
                Api = api,
                ApiName = api_name,
                Success = success
            };
            OperationLogDataInfoList.Enqueue(dataInfo);
            return true;
        }
    }

}
