/*
 * Holds the latest entry and exit records for the home-page push in a queue trimmed to five, with
 * the oldest dropped first.
 */
using System;
using System.Collections.Concurrent;

namespace 隧道施工人员安全管理系统_WEB_.DataProcessing
{
    /// <summary>
    /// 首页推送：最近出入人员（保留最近 5 条）
    /// </summary>
    public static class webSocketServer
    {
        public static ConcurrentQueue<PushRecentlyRecord> Recently = new ConcurrentQueue<PushRecentlyRecord>();

        public static void SetWebSocketRecently(PushRecentlyRecord record)
        {
            Recently.Enqueue(record);
            // Trimming starts at the head, so the oldest record goes first: a sixth record makes
            // Count 6, and one TryDequeue drops the oldest to bring Count back to 5.
            while (Recently.Count > 5 && Recently.TryDequeue(out _))
            {
            }
        }
    }

    /// <summary>
    /// 最近出入人员
    /// </summary>
    public class PushRecentlyRecord
    {
        public string name { get; set; }
        public int cardId { get; set; }
        public DateTime time { get; set; }
        public string status { get; set; }
        public string device { get; set; }
        public string picture { get; set; }
    }
}
