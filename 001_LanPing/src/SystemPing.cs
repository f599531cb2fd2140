/*
 * Probes hosts on the local network using operating system tools. ICMP reachability comes from
 * running the system ping.exe once and scraping its localized output for a TTL and a round-trip
 * time (TryPing, ParseRtt, FindMs). TCP reachability comes from connecting to a fixed list of
 * common ports in turn. MAC lookup uses the iphlpapi SendARP call and falls back to parsing the
 * output of `arp -a`, with TryParseIPv4 gating it. The class is static, and its only shared state
 * is the cached ping.exe path. Failures are reported through bool results and reset out values,
 * with most exceptions swallowed inside each method.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;

namespace LanPing
{
    internal static class SystemPing
    {
        /// <summary>
        /// Native ARP request: the caller passes a 6-byte buffer and its size in length, and reads
        /// the byte count actually written back from length.
        /// </summary>
        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        private static extern int SendARP(uint destIp, uint srcIp, byte[] macAddress, ref int length);

        /// <summary>
        /// Lazy cache for PingPath: null means not looked up yet, and the empty string means looked
        /// up and not found, so the file check runs only once.
        /// </summary>
        private static string _pingPath;

        // 简易 TCP 连通性探测：尝试几个常见端口，返回是否可达，
        // 用于"探测被电脑防火墙/ICMP 屏蔽的设备"。
        public static bool TryTcp(string host, out int openPort, out int elapsedMs)
        {
            openPort = -1;
            elapsedMs = 0;
            // Ports are tried in this order and the first one that connects wins, so its position
            // in the list decides which port is reported when several are open.
            int[] ports = new int[] { 80, 445, 135, 139, 22, 3389, 443, 8080, 23, 21, 1433, 3306, 5900, 8000, 9100, 5000 };
            Stopwatch sw = Stopwatch.StartNew();
            foreach (int port in ports)
            {
                TcpClient client = null;
                try
                {
                    client = new TcpClient();
                    IAsyncResult ar = client.BeginConnect(host, port, null, null);
                    // Each port gets at most 250 ms, so an unreachable host costs about 16 × 250 =
                    // 4 seconds before the method returns false.
                    bool ok = ar.AsyncWaitHandle.WaitOne(250, false);
                    if (ok && client.Connected)
                    {
                        openPort = port;
                        // Elapsed time is measured from before the first port, so it includes the
                        // waits on every earlier port that failed, not just the successful
                        // connect.
                        elapsedMs = (int)sw.ElapsedMilliseconds;
                        return true;
                    }
                }
                catch { }
                finally
                {
                    if (client != null) {
                        // The client is closed on every path, including success, so this probe
                        // never leaves a connection open; refused connections or name errors are
                        // swallowed and the next port is tried.
                        try { client.Close(); } catch { }
                    }
                }
            }
            elapsedMs = (int)sw.ElapsedMilliseconds;
            return false;
        }

        public static string PingPath
        {
            get
            {
                if (_pingPath == null)
                {
                    try
                    {
                        string sys = Environment.GetFolderPath(Environment.SpecialFolder.System);
                        string p = Path.Combine(sys, "ping.exe");
                        // Storing "" instead of leaving null records the miss, so a missing
                        // ping.exe is not searched for again on later calls.
                        _pingPath = File.Exists(p) ? p : "";
                    }
                    catch
                    {
                        _pingPath = "";
                    }
                }
                // Callers get null rather than the empty sentinel when ping.exe is unavailable;
                // TryPing returns false in that case.
                return _pingPath.Length == 0 ? null : _pingPath;
            }
        }

        // 判断异常链里是不是因为电脑防火墙 / 组策略（如"禁用出站 ICMP"）
        // 挡掉发包导致的「拒绝访问」Win32 错误（错误码 5 或 SocketError 10013）。
        public static bool IsIcmpBlocked(Exception ex)
        {
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                Win32Exception wex = e as Win32Exception;
                if (wex != null && (wex.NativeErrorCode == 5 || wex.NativeErrorCode == 10013))
                {
                    return true;
                }
                // The text check runs on every exception in the chain, not only on Win32Exception,
                // so any inner exception whose message contains one of these phrases counts as
                // blocked.
                string m = e.Message;
                if (!string.IsNullOrEmpty(m))
                {
                    if (m.IndexOf("拒绝访问", StringComparison.OrdinalIgnoreCase) >= 0
                        || m.IndexOf("Access is denied", StringComparison.OrdinalIgnoreCase) >= 0
                        || m.IndexOf("Permission denied", StringComparison.OrdinalIgnoreCase) >= 0) {
                        return true;
                    }
                }
            }
            return false;
        }

        // 取得目标主机的 MAC 地址
        // 优先发送 ARP 请求获取 MAC 地址(SendARP);
        // 如果 SendARP 失败,则回退到系统 ARP 缓存查表。
        public static bool TryArp(string host, out string mac)
        {
            mac = null;
            uint addr;
            // Only dotted IPv4 literals are accepted; a host name returns false here without any
            // ARP attempt.
            if (!TryParseIPv4(host, out addr))
            {
                return false;
            }
            if (TrySendArp(addr, out mac))
            {
                return true;
            }
            // Reached when SendARP fails or returns an all-zero address; the system cache may
            // still hold an entry for the host.
            return TryArpTable(host, out mac);
        }

        private static bool TrySendArp(uint address, out string mac)
        {
            mac = null;
            try
            {
                byte[] bytes = new byte[6];
                int length = bytes.Length;
                // length is in/out. A non-zero return code, or zero bytes, means no answer.
                // SendARP takes the address in network byte order (first octet first in memory).
                int rc = SendARP((uint)System.Net.IPAddress.HostToNetworkOrder((int)address), 0, bytes, ref length);
                if (rc != 0 || length == 0)
                {
                    return false;
                }
                // An all-zero hardware address is treated as no answer rather than a real MAC.
                bool allZero = true;
                for (int i = 0; i < length; i++)
                {
                    if (bytes[i] != 0)
                    {
                        allZero = false;
                        break;
                    }
                }
                if (allZero)
                {
                    return false;
                }
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < length; i++)
                {
                    if (i > 0)
                    {
                        sb.Append('-');
                    }
                    // Bytes are written as two uppercase hex digits joined by dashes, e.g.
                    // {0x00,0x1A,0x2B,0x3C,0x4D,0x5E} becomes "00-1A-2B-3C-4D-5E", the same shape
                    // FindInArpTable returns.
                    sb.Append(bytes[i].ToString("X2"));
                }
                mac = sb.ToString();
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static bool TryArpTable(string host, out string mac)
        {
            mac = null;
            try
            {
                string arp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "arp.exe");
                if (!File.Exists(arp))
                {
                    return false;
                }
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = arp;
                psi.Arguments = "-a";
                psi.UseShellExecute = false;
                psi.CreateNoWindow = true;
                psi.RedirectStandardOutput = true;
                // arp -a 的输出含本地化状态文字（如中文 Windows 上为"类型"），必须按控制台编码解码
                psi.StandardOutputEncoding = Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.OEMCodePage);
                // 用 ARP 缓存(arp -a，纯本地查询)查 MAC
                using (Process proc = Process.Start(psi))
                {
                    if (proc == null)
                    {
                        return false;
                    }
                    // The whole output is read before waiting, so the 4-second wait only bounds a
                    // process that is still running after closing its output; whatever text was
                    // read is parsed even if the process had to be killed.
                    string output = proc.StandardOutput.ReadToEnd();
                    if (!proc.WaitForExit(4000))
                    {
                        try { proc.Kill(); } catch { }
                    }
                    return FindInArpTable(output, host, out mac);
                }
            }
            catch
            {
                return false;
            }
        }

        private static bool FindInArpTable(string output, string host, out string mac)
        {
            mac = null;
            if (string.IsNullOrEmpty(output))
            {
                return false;
            }
            // Each table row is expected as "address mac type"; lines that don't fit, such as
            // headers, fail the checks below and are skipped.
            string[] lines = output.Replace("\r", "").Split('\n');
            foreach (string line in lines)
            {
                string trimmed = line.Trim();
                if (trimmed.Length == 0)
                {
                    continue;
                }
                string[] parts = trimmed.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                // 排除广播地址 ff-ff-ff-ff-ff-ff 这类占位项
                if (parts.Length >= 2 && string.Equals(parts[0], host, StringComparison.OrdinalIgnoreCase)
                    && LooksLikeMac(parts[1]) && parts[1].IndexOf("ff-ff-ff", StringComparison.OrdinalIgnoreCase) < 0)
                {
                    // Uppercasing makes the table result match the format TrySendArp produces,
                    // e.g. "00-1a-2b-3c-4d-5e" becomes "00-1A-2B-3C-4D-5E".
                    mac = parts[1].ToUpperInvariant();
                    return true;
                }
            }
            return false;
        }

        private static bool LooksLikeMac(string text)
        {
            if (text == null || text.Length != 17)
            {
                return false;
            }
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                // Positions 2, 5, 8, 11 and 14 (where i % 3 == 2) must be dashes and every other
                // position a hex digit, so "00-1a-2b-3c-4d-5e" passes while colon-separated forms
                // do not.
                if ((i % 3) == 2)
                {
                    if (ch != '-')
                    {
                        return false;
                    }
                }
                else
                {
                    if (!Uri.IsHexDigit(ch))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public static bool TryParseIPv4(string text, out uint value)
        {
            value = 0;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            string[] parts = text.Split('.');
            if (parts.Length != 4)
            {
                return false;
            }
            uint result = 0;
            for (int i = 0; i < 4; i++)
            {
                int part;
                // NumberStyles.None rejects signs, spaces and empty parts, so "1..2.3" or
                // "1.2.3.+4" fail here; digit runs too long for an int also fail.
                if (!int.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out part))
                {
                    return false;
                }
                if (part < 0 || part > 255)
                {
                    return false;
                }
                result = (result << 8) | (uint)part;
            }
            value = result;
            return true;
        }

        // 运行系统 ping.exe，解析 rtt 与 TTL
        public static bool TryPing(string host, int timeoutMs, int payloadBytes, out int rttMs, out bool timeout)
        {
            rttMs = -1;
            timeout = false;
            string path = PingPath;
            if (path == null)
            {
                return false;
            }
            // 主机名不能带空白、引号或以 '-' 开头，避免被当成额外的 ping 参数
            if (string.IsNullOrEmpty(host) || host.IndexOfAny(new char[] { ' ', '\t', '\r', '\n', '"' }) >= 0 || host[0] == '-')
            {
                // An unusable host is reported as a completed ping that timed out, not as a
                // failure to run ping.
                timeout = true;
                return true;
            }
            Process proc = null;
            try
            {
                // ping.exe 参数：-n count, -w timeout(ms), -l buffer size(到 65500 左右)
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = path;
                // The timeout is raised to at least 100 ms and the payload is clamped to 0..65500,
                // e.g. timeoutMs 50 and payloadBytes 70000 give "-n 1 -w 100 -l 65500 host".
                psi.Arguments = "-n 1 -w " + Math.Max(100, timeoutMs) + " -l " + Math.Max(0, Math.Min(65500, payloadBytes)) + " " + host;
                psi.UseShellExecute = false;
                psi.CreateNoWindow = true;
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardError = true;
                // ping.exe 按**控制台编码**输出中文（中文 Windows 为 CP936 / GBK 简体）
                psi.StandardOutputEncoding = Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.OEMCodePage);
                proc = Process.Start(psi);
                if (proc == null)
                {
                    return false;
                }
                string output = proc.StandardOutput.ReadToEnd();
                string error = proc.StandardError.ReadToEnd();
                // The process is allowed three seconds beyond ping's own timeout, e.g. 1000 ms
                // gives a 4000 ms wait; if it is still running, it is killed and treated as a
                // timeout.
                if (!proc.WaitForExit(Math.Max(3000, timeoutMs + 3000)))
                {
                    try { proc.Kill(); } catch { }
                    timeout = true;
                    return true;
                }
                string text = output + "\n" + error;
                // 把所有空白去掉再检查关键词
                string compact = text.Replace("\r", "").Replace(" ", "").Replace("\t", "");
                if (!timeout)
                {
                    int ttlIdx = compact.IndexOf("TTL=", StringComparison.OrdinalIgnoreCase);
                    // Without a "TTL=" in the output there is no echo reply, and the failure
                    // phrases also mark a timeout even when a TTL appears elsewhere in the text.
                    timeout = ttlIdx < 0
                        || compact.IndexOf("请求超时", StringComparison.OrdinalIgnoreCase) >= 0
                        || compact.IndexOf("Requesttimedout", StringComparison.OrdinalIgnoreCase) >= 0
                        || compact.IndexOf("无法访问", StringComparison.OrdinalIgnoreCase) >= 0
                        || compact.IndexOf("unreachable", StringComparison.OrdinalIgnoreCase) >= 0;
                }
                if (!timeout)
                {
                    rttMs = ParseRtt(compact);
                }
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (proc != null)
                {
                    try { proc.Dispose(); } catch { }
                }
            }
        }
        /// <summary>
        /// The per-reply time keys are tried first and the summary average and then minimum only as
        /// fallbacks; -1 means no key yielded a number.
        /// </summary>
        private static int ParseRtt(string compact)
        {
            int v = FindMs(compact, "时间=");
            if (v < 0)
            {
                v = FindMs(compact, "time=");
            }
            if (v < 0)
            {
                // Sub-millisecond replies print "time<1ms", which "time=" cannot match; FindMs
                // then reads the 1.
                v = FindMs(compact, "time<");
            }
            if (v < 0)
            {
                v = FindMs(compact, "平均=");
            }
            if (v < 0)
            {
                v = FindMs(compact, "Average=");
            }
            if (v < 0)
            {
                v = FindMs(compact, "Minimum=");
            }
            if (v < 0)
            {
                v = FindMs(compact, "最短=");
            }
            return v;
        }

        private static int FindMs(string text, string key)
        {
            // Only the first occurrence of the key is examined, so with a single echo this is the
            // time of that reply.
            int i = text.IndexOf(key, StringComparison.OrdinalIgnoreCase);
            if (i < 0)
            {
                return -1;
            }
            int start = i + key.Length;
            // Leading '<', '=' or space after the key are skipped, so "time<1ms" and "time=<1ms"
            // both start reading at the digit.
            while (start < text.Length && (text[start] == '<' || text[start] == '=' || text[start] == ' '))
            {
                start++;
            }
            StringBuilder sb = new StringBuilder();
            for (int j = start; j < text.Length; j++)
            {
                char c = text[j];
                // A dot is only kept after at least one digit, and the number ends at the first
                // other character, e.g. "12.6ms" collects "12.6".
                if ((c >= '0' && c <= '9') || (c == '.' && sb.Length > 0))
                {
                    sb.Append(c);
                }
                else if (sb.Length > 0)
                {
                    break;
                }
                else
                {
                    // A non-digit right after the key means the key was not followed by a number,
                    // so this key gives no result.
                    return -1;
                }
            }
            if (sb.Length == 0)
            {
                return -1;
            }
            double v;
            if (double.TryParse(sb.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out v))
            {
                if (v < 0)
                {
                    return 0;
                }
                if (v > int.MaxValue)
                {
                    return int.MaxValue;
                }
                // The value is rounded to whole milliseconds with the default Math.Round, e.g.
                // 12.6 becomes 13 and 0.5 becomes 0.
                return (int)Math.Round(v);
            }
            return -1;
        }
    }
}
