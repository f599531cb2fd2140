/*
 * Debounces repeated reads of a card. CheckAccessInterlock returns true when the same card comes
 * again within InterlockTime seconds of its recorded time, and false otherwise. It keeps one
 * AccessInterlock per card in a shared concurrent dictionary and logs the first repeat of each
 * window to a per-card text file.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.CompilerServices;

namespace 隧道施工人员安全管理系统_WEB_.Statistics
{
    public static class AccessStatistics
    {
        public static ConcurrentDictionary<int, AccessInterlock> AccessInterlockData = new();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckAccessInterlock(int card, int InterlockTime)
        {
            if (AccessInterlockData.TryAdd(card, new AccessInterlock { Time = DateTime.Now }))
            {
                return false;
            }
            if (AccessInterlockData.TryGetValue(card, out AccessInterlock accessInterlock))
            {
                if (DateTime.Now > accessInterlock.Time.AddSeconds(InterlockTime))
                {
                    accessInterlock.Time = DateTime.Now;
                    return false;
                }
                // The 2000-01-01 marker means this repeat is already logged; because that time
                // lies far in the past, the next call takes the expiry branch, gets false and
                // restarts the window.
                if (accessInterlock.Time != DateTime.Parse("2000-01-01"))
                {
                    Directory.CreateDirectory("AccessStatisticsLog");
                    File.AppendAllText(@$"AccessStatisticsLog\{card}.txt", $"[ERROR] {DateTime.Now} > {accessInterlock.Time.AddSeconds(InterlockTime)}\r\n");
                    accessInterlock.Time = DateTime.Parse("2000-01-01");
                }
                return true;
            }
            return false;
        }
    }

    public class AccessInterlock
    {
        private DateTime _Time;
        public DateTime Time { get => _Time; set => _Time = value; }
    }
}
