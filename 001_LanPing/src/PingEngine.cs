/*
 * Probes a list of hosts over and over on parallel worker threads, keeps per-host counters, and
 * can also build a one-off text report that tries four reachability channels against one address.
 * Start creates one TargetStats per host and spreads the hosts across worker threads in an
 * interleaved way. Each worker loops over its own hosts, and SendOnce sends each probe through the
 * channel picked by the volatile flags, then writes the outcome into that host's TargetStats. A
 * one-second timer turns byte counts into rates, and the last worker to exit stops the timer and
 * raises Completed. Readers get a copy of the target list, but the TargetStats objects in it are
 * shared and are written without locks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LanPing
{
    // 单个目标的统计（由发包线程写，UI 周期性读快照）。
    internal sealed class TargetStats
    {
        /// <summary>
        /// Each probe result reaches these fields only through the Add methods below, except
        /// ExceptionCount, which the engine increments directly.
        /// </summary>
        public readonly string Host;
        /// <summary>
        /// Position of the host in the list given to Start; the workers assign targets by this same
        /// index order.
        /// </summary>
        public readonly int Index;
        /// <summary>
        /// Every Add method increments Sent, so Sent always equals Recv + Timeout + Error.
        /// </summary>
        public int Sent;
        public int Recv;
        public int Timeout;
        public int Error;
        public int ExceptionCount;
        /// <summary>
        /// Only AddReply adds to this sum; AvgRtt divides it by Recv.
        /// </summary>
        public long RttSum;
        /// <summary>
        /// -1 means no round-trip time yet; the first AddReply replaces both RttMin and RttMax
        /// because any real time is at least 0.
        /// </summary>
        public int RttMin = -1;
        public int RttMax = -1;
        public int LastRtt = -1;
        public int LastStatus; // 0=等待 1=正常 2=超时 3=出错
        public string LastError = "";
        /// <summary>
        /// These two non-empty markers change the words StatusText uses; the Add methods for other
        /// channels never clear them.
        /// </summary>
        public string ArpMac = "";   // ARP 通道从响应里拿到的 MAC，空表示当前不是 ARP 通道
        public string ArpNote = "";  // TCP 端口探测时记录开放的端口号
        public long Bytes;
        /// <summary>
        /// Value of Bytes at the last SampleRates call; RateBps is the growth since then divided by
        /// the tick interval.
        /// </summary>
        public long BytesCheckpoint;
        public double RateBps;
        // 环形保存最近的往返时间，用来计算抖动
        private readonly int[] _samples;
        /// <summary>
        /// _sampleCount grows up to 32 and then stays there, while _sampleCursor is the next slot
        /// to overwrite and wraps to 0.
        /// </summary>
        private int _sampleCount;
        private int _sampleCursor;
        /// <summary>
        /// Recomputed only in AddReply, so ARP, TCP and failed probes leave it unchanged.
        /// </summary>
        public double JitterMs;

        public TargetStats(string host, int index)
        {
            Host = host;
            Index = index;
            // Jitter covers at most the last 32 replies.
            _samples = new int[32];
        }

        public void AddReply(int rtt, long bytes)
        {
            // A success counts as both sent and received. Example: replies of 5 ms and then 9 ms
            // give RttMin 5, RttMax 9, RttSum 14.
            Sent++;
            Recv++;
            LastRtt = rtt;
            LastStatus = 1;
            RttSum += rtt;
            if (RttMin < 0 || rtt < RttMin) RttMin = rtt;
            if (rtt > RttMax) RttMax = rtt;
            Bytes += bytes;
            LastError = "";
            // Ring write. After 33 replies the 33rd lands in slot 0, the cursor moves to 1 and the
            // count stays at 32, so slot 1 now holds the oldest sample.
            _samples[_sampleCursor] = rtt;
            _sampleCursor = (_sampleCursor + 1) % _samples.Length;
            if (_sampleCount < _samples.Length) _sampleCount++;
            JitterMs = ComputeJitter();
        }

        public void AddFailure(bool timeout, string message, long bytes)
        {
            // RTT statistics and jitter samples are left alone; only the counters, status and
            // LastRtt change.
            Sent++;
            if (timeout)
            {
                Timeout++;
                LastStatus = 2;
            }
            else
            {
                Error++;
                LastStatus = 3;
            }
            LastRtt = -1;
            Bytes += bytes;
            // An empty message keeps the previous LastError instead of wiping it.
            if (!string.IsNullOrEmpty(message)) LastError = message;
        }

        // ARP 通道：设备已响应，视为一次"成功"；MAC 写进 ArpMac 程序界面显示用
        public void AddArpReply(string mac)
        {
            // Counts as a reply but adds no round-trip time, bytes or jitter sample, so LastRtt is
            // set to -1.
            Sent++;
            Recv++;
            LastStatus = 1;
            LastRtt = -1;
            ArpMac = mac;
            LastError = "";
        }

        // TCP 通道：端口连接成功视为"设备在线"，端口号写进 ArpNote 方便回头看
        public void AddOnlineReply(string note)
        {
            // Same as the ARP reply, except that the note is stored instead of a MAC.
            Sent++;
            Recv++;
            LastStatus = 1;
            LastRtt = -1;
            ArpNote = note;
            LastError = "";
        }

        /// <summary>
        /// Only timeouts count as lost. Example: Sent 10, Recv 7, Timeout 2, Error 1 gives LossRate
        /// 20.0 and SuccessRate 70.0.
        /// </summary>
        public double LossRate { get { return Sent == 0 ? 0 : (double)Timeout / Sent * 100.0; } }
        public double SuccessRate { get { return Sent == 0 ? 0 : (double)Recv / Sent * 100.0; } }
        public double AvgRtt { get { return Recv == 0 ? 0 : (double)RttSum / Recv; } }

        public string StatusText
        {
            get
            {
                if (Sent == 0) return "等待";
                // With a non-empty MAC or port note the words become online/offline instead of
                // normal/timeout.
                if (LastStatus == 1) return (ArpMac.Length == 0 && ArpNote.Length == 0) ? "正常" : "在线";
                if (LastStatus == 2) return (ArpMac.Length == 0 && ArpNote.Length == 0) ? "超时" : "离线";
                if (LastStatus == 3) return "出错";
                return "等待";
            }
        }

        // 相邻往返时间之差的平均值
        private double ComputeJitter()
        {
            // With fewer than two samples there is no difference to average. Once the ring is
            // full, the cursor points at the oldest sample, so the walk starts there. Example:
            // samples 10, 14, 11 give (4 + 3) / 2 = 3.5 ms.
            if (_sampleCount < 2) return 0;
            int first = _sampleCount < _samples.Length ? 0 : _sampleCursor;
            int prev = _samples[first];
            long sum = 0;
            for (int i = 1; i < _sampleCount; i++)
            {
                int idx = (first + i) % _samples.Length;
                int cur = _samples[idx];
                sum += Math.Abs(cur - prev);
                prev = cur;
            }
            return (double)sum / (_sampleCount - 1);
        }
    }

    /// <summary>
    /// Two lists that are created empty and whose references cannot be replaced.
    /// </summary>
    internal sealed class ParseResult
    {
        public readonly List<string> Hosts = new List<string>();
        public readonly List<string> Errors = new List<string>();
    }

    // 诊断：弄清楚本机为什么系统 ping 不通。
    // 功能：把所有通道（.NET ICMP / ping.exe / ARP / TCP 端口）综合测一遍，生成一份文字报告。
    internal static class NetworkDiagnostics
    {
        /// <summary>
        /// Runs all four channels one after another on the calling thread, so it blocks for several
        /// seconds. A null or empty target falls back to the loopback address.
        /// </summary>
        public static string Build(string target)
        {
            if (string.IsNullOrEmpty(target)) target = "127.0.0.1";

            StringBuilder log = new StringBuilder();
            log.AppendLine("设备通讯检测工具 网络诊断报告");
            log.AppendLine("时间: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            log.AppendLine("诊断目标: " + target);
            log.AppendLine();
            log.AppendLine("Windows: " + Environment.OSVersion.VersionString);
            log.AppendLine("64 位系统: " + Environment.Is64BitOperatingSystem);
            log.AppendLine(".NET 版本: " + Environment.Version);
            log.AppendLine("本机 IP: " + (IpParser.GetLocalAddress() ?? "(未知)"));
            log.AppendLine("本机网段: " + (IpParser.GetLocalSubnet() ?? "(未知)"));
            log.AppendLine("ping.exe: " + (SystemPing.PingPath ?? "(找不到)"));
            log.AppendLine();

            log.AppendLine("【通道一】.NET ICMP 套接字（软件默认走的通道）");
            // The in-process ICMP channel is tested first and ping.exe second; both results feed
            // the conclusion.
            bool viaNet = DiagChannel(log, target, false);
            log.AppendLine();
            log.AppendLine("【通道二】Windows 自带 ping.exe");
            bool viaPing = DiagChannel(log, target, true);
            log.AppendLine();

            log.AppendLine("【通道三】ARP 设备在线检测（不使用 ICMP，不受禁止 Ping 影响）");
            string arpMac;
            bool arpOk = SystemPing.TryArp(target, out arpMac);
            if (arpOk) log.AppendLine("  成功: 设备在线, MAC = " + arpMac);
            else log.AppendLine("  未取得 MAC 地址（设备可能不在同一网段、已关机，或跨路由）");
            log.AppendLine();

            log.AppendLine("【通道四】TCP 端口探测（不使用 ICMP，最通用）");
            int tcpPort;
            int tcpRtt;
            // tcpRtt is printed on failure too, as the time spent before giving up.
            bool tcpOk = SystemPing.TryTcp(target, out tcpPort, out tcpRtt);
            if (tcpOk) log.AppendLine("  成功: 设备在线, " + tcpPort + " 端口开放（耗时 " + tcpRtt + " ms）");
            else log.AppendLine("  常见端口(445/135/80/22/3389…)都没有开放, 或耗时过长（" + tcpRtt + " ms）");
            log.AppendLine();

            log.AppendLine("【结论】");
            // Any ICMP success wins. Otherwise, an ARP or TCP success means the device answers but
            // ICMP fails on this machine. Otherwise all channels failed.
            if (viaNet || viaPing)
            {
                log.AppendLine("· 能收到 ICMP 回应：软件收发正常，结果可用。");
            }
            else if (arpOk || tcpOk)
            {
                log.AppendLine("· ICMP 两条通道都没有回应，但设备确实在线" +
                    (arpOk ? "（MAC=" + arpMac + "）" : "（" + tcpPort + " 端口开放）") + "：");
                log.AppendLine("  是本机这一侧不允许程序收发 ICMP（常见于安全软件、终端管控策略、");
                log.AppendLine("  受限账号或沙箱环境）。");
                log.AppendLine("  处理办法：把界面右下角「探测通道」改成『设备在线检测(ARP)』");
                log.AppendLine("  或『端口探测(TCP)』，就能正常判断哪些设备在线。");
            }
            else
            {
                log.AppendLine("· 四条通道全部失败：该地址当前确实联系不上");
                log.AppendLine("  （设备已关机 / 不在同一网段 / 防火墙与安全策略同时拦截）。");
                log.AppendLine("  请先在命令行执行 ping " + target + " 对照；若命令行能通而这里不通，");
                log.AppendLine("  请把本报告发给我。");
            }
            return log.ToString();
        }

        /// <summary>
        /// Makes three attempts and returns true if at least one got a reply. In the ping.exe
        /// branch, a false return from TryPing means the process could not be started, not that the
        /// host is silent.
        /// </summary>
        private static bool DiagChannel(StringBuilder log, string target, bool useSystemPing)
        {
            bool any = false;
            if (useSystemPing)
            {
                if (SystemPing.PingPath == null)
                {
                    log.AppendLine("  ping.exe 不存在, 跳过");
                    return false;
                }
                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        int rtt;
                        bool timeout;
                        bool ok = SystemPing.TryPing(target, 1000, 32, out rtt, out timeout);
                        if (!ok)
                        {
                            log.AppendLine("  第 " + (i + 1) + " 次: 无法启动 ping.exe");
                        }
                        else if (timeout)
                        {
                            log.AppendLine("  第 " + (i + 1) + " 次: 无应答（超时）");
                        }
                        else
                        {
                            any = true;
                            log.AppendLine("  第 " + (i + 1) + " 次: 成功, 往返 " + rtt + " ms");
                        }
                    }
                    catch (Exception ex)
                    {
                        log.AppendLine("  第 " + (i + 1) + " 次: 异常 " + ex.GetType().Name + " -> " + ex.Message);
                    }
                }
                return any;
            }

            try
            {
                // One Ping object is reused for all three attempts. The outer catch covers
                // failures in creating it, and the inner catch keeps one failed attempt from
                // skipping the rest.
                using (Ping ping = new Ping())
                {
                    for (int i = 0; i < 3; i++)
                    {
                        try
                        {
                            // 32 zero bytes with a 1000 ms timeout per attempt.
                            PingReply reply = ping.Send(target, 1000, new byte[32]);
                            if (reply == null) log.AppendLine("  第 " + (i + 1) + " 次: 没有返回对象");
                            else if (reply.Status == IPStatus.Success)
                            {
                                any = true;
                                log.AppendLine("  第 " + (i + 1) + " 次: 成功, 往返 " + reply.RoundtripTime + " ms");
                            }
                            else
                            {
                                log.AppendLine("  第 " + (i + 1) + " 次: " + reply.Status + "（未收到应答）");
                            }
                        }
                        catch (Exception ex)
                        {
                            // The inner exception message is added because the outer one alone may
                            // not show the cause.
                            log.AppendLine("  第 " + (i + 1) + " 次: 异常 " + ex.GetType().Name + " -> " + ex.Message
                                + "；内部: " + (ex.InnerException == null ? "无" : ex.InnerException.Message));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.AppendLine("  通道初始化失败: " + ex.GetType().Name + " -> " + ex.Message);
            }
            return any;
        }

        // 把刚才测出来的每个目标发送/接收/丢包情况追加到诊断报告后面
        public static string BuildWithResults(string target, List<TargetStats> targets, PingEngine engine)
        {
            // Runs the full diagnostic first, so this also blocks. The per-target section is added
            // only for a non-empty list, and the engine may be null.
            StringBuilder b = new StringBuilder(Build(target));
            if (targets != null && targets.Count > 0)
            {
                b.AppendLine();
                b.AppendLine("【刚才这一轮的测试结果】");
                if (engine != null && engine.IcmpBlocked)
                    b.AppendLine("· 本机禁止程序直接发 ICMP，已使用 ping.exe 兜底通道。");
                foreach (TargetStats t in targets)
                {
                    b.AppendLine("  " + t.Host + "  状态=" + t.StatusText
                        + "  发送=" + t.Sent + "  接收=" + t.Recv + "  超时=" + t.Timeout + "  出错=" + t.Error
                        + "  丢包率=" + t.LossRate.ToString("0.0") + "%"
                        + (string.IsNullOrEmpty(t.LastError) ? "" : "  最后提示=" + t.LastError));
                }
            }
            return b.ToString();
        }

        // 保存诊断报告：优先写桌面，失败再写临时目录
        public static string Save(string text, out string path)
        {
            // Writes UTF-8 with a byte-order mark, replacing any file of the same name. The
            // desktop is tried first and the temp folder second; on double failure both the return
            // value and path are null.
            path = null;
            try
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                    "设备通讯检测工具_诊断报告.txt");
                File.WriteAllText(path, text, new UTF8Encoding(true));
                return path;
            }
            catch (Exception)
            {
                try
                {
                    path = Path.Combine(Path.GetTempPath(),
                        "设备通讯检测工具_诊断报告.txt");
                    File.WriteAllText(path, text, new UTF8Encoding(true));
                    return path;
                }
                catch (Exception) { path = null; return null; }
            }
        }
    }

    // 多目标周期发包引擎。
    // 每个工作线程独立持有一个 System.Net.NetworkInformation.Ping 对象，负责互不重叠的目标集合，
    // 让 N 个目标并行发送。
    internal sealed class PingEngine
    {
        /// <summary>
        /// Guards the target list itself; the fields of each TargetStats are not locked.
        /// </summary>
        private readonly object _sync = new object();
        private readonly List<TargetStats> _targets = new List<TargetStats>();
        /// <summary>
        /// Volatile so that worker threads see flag changes made on other threads without a lock.
        /// </summary>
        private volatile bool _running;
        private volatile bool _stopping;
        private volatile bool _useSystemChannel;
        private volatile bool _useArpChannel;
        private volatile bool _useTcpChannel;
        private volatile bool _icmpBlocked;
        /// <summary>
        /// Set to the worker count before any thread starts, so a worker that exits at once cannot
        /// bring it to zero early.
        /// </summary>
        private int _activeWorkers;
        private int _payloadBytes = 32;
        private int _timeoutMs = 1000;
        private int _intervalMs = 1000;
        private int _workerCount = 1;
        /// <summary>
        /// Each worker adds one per pass over its own targets, so with 4 workers one interval adds
        /// about 4.
        /// </summary>
        private int _rounds;
        private Stopwatch _watch;
        private Timer _tickTimer;
        private Thread[] _threads;
        /// <summary>
        /// Divisor for the rate calculation; it matches the 1000 ms timer period.
        /// </summary>
        private double _tickIntervalSeconds = 1.0;

        /// <summary>
        /// Raised on the worker thread that exits last, not on the caller's thread.
        /// </summary>
        public event EventHandler Completed;

        public bool IsRunning { get { return _running; } }

        public int Rounds { get { return _rounds; } }

        public double ElapsedSeconds
        {
            get { return _watch == null ? 0 : _watch.Elapsed.TotalSeconds; }
        }

        public List<TargetStats> Targets
        {
            // A new list is returned, but it holds the same TargetStats objects that workers are
            // still updating.
            get { lock (_sync) { return new List<TargetStats>(_targets); } }
        }

        public int PayloadBytes { get { return _payloadBytes; } }

        /// <summary>
        /// SendOnce reads the flags on every probe, so a change takes effect on the next probe.
        /// When several are set, the order is ARP, then TCP, then ping.exe, then in-process ICMP.
        /// </summary>
        public bool UsingSystemChannel
        {
            get { return _useSystemChannel; }
            set { _useSystemChannel = value; }
        }

        public bool UsingArpChannel
        {
            get { return _useArpChannel; }
            set { _useArpChannel = value; }
        }

        public bool UsingTcpChannel
        {
            get { return _useTcpChannel; }
            set { _useTcpChannel = value; }
        }

        /// <summary>
        /// Cleared by Start and set by SendOnce when a PingException is judged to be blocked ICMP.
        /// </summary>
        public bool IcmpBlocked { get { return _icmpBlocked; } }

        public void Start(IList<string> hosts, int payloadBytes, int timeoutMs, int intervalMs)
        {
            // A previous run is stopped and fully joined before the target list is replaced.
            if (hosts == null || hosts.Count == 0) throw new ArgumentException("目标列表为空");
            Stop(true);

            lock (_sync)
            {
                _targets.Clear();
                for (int i = 0; i < hosts.Count; i++) _targets.Add(new TargetStats(hosts[i], i));
            }
            // Example clamps: payload 70000 becomes 65500, timeout 50 becomes 100, interval 0
            // becomes 100.
            _payloadBytes = Math.Max(0, Math.Min(65500, payloadBytes));
            _timeoutMs = Math.Max(100, Math.Min(10000, timeoutMs));
            _intervalMs = Math.Max(100, Math.Min(60000, intervalMs));
            _rounds = 0;
            _stopping = false;
            _icmpBlocked = false;

            // Example: 8 processors and 100 hosts give min(100, max(2, 32)) = 32 workers; a single
            // host gives 1 worker. Never more than 64.
            int workers = Math.Min(_targets.Count, Math.Max(2, Environment.ProcessorCount * 4));
            workers = Math.Min(workers, 64);
            _workerCount = workers;
            _activeWorkers = workers;
            _watch = Stopwatch.StartNew();
            _running = true;

            _threads = new Thread[workers];
            for (int w = 0; w < workers; w++)
            {
                Thread t = new Thread(WorkerMain);
                t.IsBackground = true;
                t.Name = "PingWorker" + w;
                _threads[w] = t;
                t.Start(w);
            }
            // The first tick comes one second after start, then every second.
            _tickTimer = new Timer(OnTick, null, 1000, 1000);
        }

        public void Stop(bool wait)
        {
            // Workers check _stopping between probes and between sleep slices, so a probe already
            // in progress still runs to its end. With wait false this returns at once.
            _stopping = true;
            _running = false;
            if (_tickTimer != null)
            {
                try { _tickTimer.Dispose(); } catch (Exception) { }
                _tickTimer = null;
            }
            if (_watch != null) _watch.Stop();
            if (wait && _threads != null)
            {
                foreach (Thread t in _threads)
                {
                    if (t == null) continue;
                    // The wait lets the in-flight probe finish (a TCP probe can take 16 × 250 ms),
                    // so no worker outlives the stop and Completed has fired when this returns.
                    try { t.Join(); }
                    catch (Exception) { }
                }
                _threads = null;
            }
        }

        public void GetTotals(out long sent, out long recv, out long timeout, out long error,
            out double totalBps, out double elapsedSeconds)
        {
            // totalBps is the sum of the per-target rates from the last sample, not a new
            // measurement.
            sent = 0;
            recv = 0;
            timeout = 0;
            error = 0;
            totalBps = 0;
            List<TargetStats> snapshot = Targets; // 释放锁后再统计
            foreach (TargetStats t in snapshot)
            {
                sent += t.Sent;
                recv += t.Recv;
                timeout += t.Timeout;
                error += t.Error;
                totalBps += t.RateBps;
            }
            elapsedSeconds = ElapsedSeconds;
        }

        // 工作线程主循环：按工作线程编号取出自己负责的目标子集，依次 ping
        private void WorkerMain(object state)
        {
            // Interleaved split. Example: 3 workers and 7 targets give worker 0 targets 0, 3, 6;
            // worker 1 targets 1, 4; worker 2 targets 2, 5.
            int worker = (int)state;
            List<TargetStats> mine = new List<TargetStats>();
            lock (_sync)
            {
                for (int i = worker; i < _targets.Count; i += _workerCount)
                    mine.Add(_targets[i]);
            }

            Ping ping = null;
            try
            {
                ping = new Ping();
            }
            catch (Exception ex)
            {
                // If the Ping object cannot be created, all of this worker's targets get the
                // message and the worker ends without sending.
                foreach (TargetStats t in mine)
                {
                    t.ExceptionCount++;
                    t.LastError = "无法初始化 Ping: " + ex.Message;
                }
                FinishWorker();
                return;
            }

            // 28 = 20-byte IPv4 header + 8-byte ICMP header. A reply then counts twice this
            // (request plus answer). Example: 32-byte payload gives 60 per packet and 120 per
            // reply.
            int perPingBytes = _payloadBytes + 28; // 近似的 ICMP 回显包大小
            byte[] buffer = new byte[_payloadBytes];
            // Same pattern as BuildPayload.
            for (int i = 0; i < buffer.Length; i++) buffer[i] = (byte)(i & 0xFF);

            try
            {
                while (!_stopping)
                {
                    // The interval is measured from the start of the pass. Example: interval 1000
                    // ms and a 300 ms pass give a 700 ms sleep, taken as 500 + 200. A pass longer
                    // than the interval gives no sleep.
                    long loopStart = _watch.ElapsedMilliseconds;
                    foreach (TargetStats t in mine)
                    {
                        if (_stopping) break;
                        SendOnce(ping, t, buffer, perPingBytes);
                    }

                    if (_stopping) break;

                    long elapsed = _watch.ElapsedMilliseconds - loopStart;
                    long sleepMs = _intervalMs - elapsed;
                    // 每 500ms 拆分一次睡眠，Stop() 能更快返回
                    while (sleepMs > 0 && !_stopping)
                    {
                        int sliceLimit = (int)Math.Min(sleepMs, 500);
                        Thread.Sleep(sliceLimit);
                        sleepMs -= sliceLimit;
                    }

                    // Reached after the sleep even if a stop came during it; a stop during sending
                    // skips it through the break above.
                    Interlocked.Increment(ref _rounds);
                }
            }
            catch (Exception ex)
            {
                foreach (TargetStats t in mine)
                {
                    t.ExceptionCount++;
                    t.LastError = ex.Message;
                }
            }
            finally
            {
                // The finally block ensures FinishWorker runs once per worker, however the loop
                // ended.
                try { if (ping != null) ping.Dispose(); } catch (Exception) { }
                FinishWorker();
            }
        }

        private void SendOnce(Ping ping, TargetStats target, byte[] buffer, int perPingBytes)
        {
            if (_useArpChannel)
            {
                SendViaArp(target);
                return;
            }
            if (_useTcpChannel)
            {
                SendViaTcp(target, perPingBytes);
                return;
            }
            if (_useSystemChannel)
            {
                SendViaSystemPing(target, perPingBytes);
                return;
            }
            try
            {
                // RoundtripTime is a long, so it is capped at int.MaxValue before being stored.
                PingReply reply = ping.Send(target.Host, _timeoutMs, buffer);
                if (reply == null)
                {
                    // A null reply is recorded as a timeout.
                    target.AddFailure(true, "无应答", 0);
                    return;
                }
                if (reply.Status == IPStatus.Success)
                {
                    target.AddReply((int)Math.Min(int.MaxValue, reply.RoundtripTime), perPingBytes * 2L);
                }
                else
                {
                    // Only TimedOut counts as a timeout; every other non-success status counts as
                    // an error with a translated message.
                    bool timedOut = reply.Status == IPStatus.TimedOut;
                    target.AddFailure(timedOut, StatusText(reply.Status), 0);
                }
            }
            catch (PingException ex)
            {
                target.ExceptionCount++;
                // A blocked result is recorded as a timeout, not an error, and also sets the
                // engine-wide flag that the report reads.
                bool blocked = SystemPing.IsIcmpBlocked(ex);
                if (blocked) _icmpBlocked = true;
                target.AddFailure(blocked, blocked ? "本机禁止 Ping（拒绝访问）" : ShortMessage(ex), 0);
            }
            catch (Exception ex)
            {
                target.ExceptionCount++;
                target.AddFailure(false, ShortMessage(ex), 0);
            }
        }

        // ARP 探测通道：目标要么返回 ARP 响应（在线），要么视为离线，不依赖 ICMP
        private void SendViaArp(TargetStats target)
        {
            string mac;
            // A missing ARP answer is recorded as a timeout. Once a MAC has been stored,
            // StatusText shows it as offline.
            bool ok = SystemPing.TryArp(target.Host, out mac);
            if (ok)
            {
                target.AddArpReply(mac);
                return;
            }
            target.AddFailure(true, "无 ARP 响应", 0);
        }

        // TCP 探测通道：用常见端口的连接结果判断设备是否在线
        private void SendViaTcp(TargetStats target, int perPingBytes)
        {
            int port;
            int rtt;
            // The connect time returned here is not recorded, so the TCP channel adds no RTT
            // statistics.
            bool ok = SystemPing.TryTcp(target.Host, out port, out rtt);
            if (ok)
            {
                target.AddOnlineReply(string.Format("端口 {0} 开放", port));
                return;
            }
            target.AddFailure(true, "无开放端口", 0);
        }

        // 兜底通道：用 Windows 自带的 ping.exe 测一发（禁止程序发送 ICMP 的环境也能跑）
        private void SendViaSystemPing(TargetStats target, int perPingBytes)
        {
            int rtt;
            bool timeout;
            // The timeout is raised to at least 1500 ms for this channel. A non-timeout result
            // with a negative rtt is still counted as a timeout.
            bool ok = SystemPing.TryPing(target.Host, Math.Max(_timeoutMs, 1500),
                _payloadBytes, out rtt, out timeout);
            if (!ok)
            {
                target.ExceptionCount++;
                target.AddFailure(false, "系统 ping 无法启动", 0);
                return;
            }
            if (!timeout && rtt >= 0)
                target.AddReply(rtt, perPingBytes * 2L);
            else
                target.AddFailure(true, "请求超时", 0);
        }

        private void FinishWorker()
        {
            // Only the worker that brings the counter to zero runs the teardown and raises the
            // event.
            if (Interlocked.Decrement(ref _activeWorkers) > 0) return;
            _running = false;
            _stopping = true;
            if (_tickTimer != null)
            {
                try { _tickTimer.Dispose(); } catch (Exception) { }
                _tickTimer = null;
            }
            if (_watch != null) _watch.Stop();
            // The handler is copied first so that an unsubscribe on another thread between the
            // check and the call does no harm. Handler exceptions are swallowed.
            EventHandler handler = Completed;
            if (handler != null)
            {
                try { handler(this, EventArgs.Empty); } catch (Exception) { }
            }
        }

        private void OnTick(object state)
        {
            // Exceptions are swallowed because an exception escaping a timer callback on the
            // thread pool would end the process.
            try { SampleRates(); }
            catch (Exception) { }
        }

        // 在定时器回调或 UI 线程里计算每个目标的吞吐率
        public void SampleRates()
        {
            // Each target's rate is its byte growth since the previous call divided by the fixed
            // interval, never less than 0.2 s. Example: Bytes going from 1200 to 2400 gives 1200
            // B/s.
            double dt = Math.Max(0.2, _tickIntervalSeconds);
            List<TargetStats> snapshot = Targets;
            foreach (TargetStats t in snapshot)
            {
                long delta = t.Bytes - t.BytesCheckpoint;
                t.BytesCheckpoint = t.Bytes;
                t.RateBps = delta / dt;
            }
        }

        private static string StatusText(IPStatus status)
        {
            // Statuses not listed fall back to the enum name.
            switch (status)
            {
                case IPStatus.TimedOut: return "请求超时";
                case IPStatus.DestinationHostUnreachable: return "目标主机不可达";
                case IPStatus.DestinationNetworkUnreachable: return "目标网络不可达";
                case IPStatus.DestinationPortUnreachable: return "目标端口不可达";
                case IPStatus.DestinationUnreachable: return "目标不可达";
                case IPStatus.TtlExpired: return "TTL 到期";
                case IPStatus.BadDestination: return "目标地址无效";
                case IPStatus.PacketTooBig: return "数据包过大";
                case IPStatus.HardwareError: return "硬件错误";
                default: return status.ToString();
            }
        }

        private static string ShortMessage(Exception ex)
        {
            // The inner message is added, line breaks are turned into spaces, and the result is
            // cut to 60 characters.
            if (ex == null) return "";
            Exception inner = ex.InnerException;
            string msg = ex.Message;
            if (inner != null && !string.IsNullOrEmpty(inner.Message))
                msg = msg + " (" + inner.Message + ")";
            msg = msg.Replace("\r", " ").Replace("\n", " ");
            if (msg.Length > 60) msg = msg.Substring(0, 60);
            return msg;
        }

        // 生成一个固定的 0..N-1 回显体
        public static byte[] BuildPayload(int length)
        {
            // Byte i holds i mod 256; for example, index 257 holds 1.
            byte[] b = new byte[length];
            for (int i = 0; i < b.Length; i++) b[i] = (byte)(i & 0xFF);
            return b;
        }

        // 判断一段回显体是否和"默认 0..N-1"一致
        public static bool PayloadMatchesDefault(int length, byte[] payload)
        {
            byte[] expected = BuildPayload(length);
            // A null payload or a length mismatch is rejected before any byte is compared.
            if (payload == null || payload.Length != expected.Length) return false;
            for (int i = 0; i < expected.Length; i++)
                if (payload[i] != expected[i]) return false;
            return true;
        }

        public static string FormatRate(double bytesPerSecond)
        {
            // Binary steps of 1024. Example: 1536 gives "1.5 KB/s", and 3145728 gives "3.00 MB/s".
            if (bytesPerSecond <= 0) return "0 B/s";
            if (bytesPerSecond < 1024) return bytesPerSecond.ToString("0") + " B/s";
            double kb = bytesPerSecond / 1024.0;
            if (kb < 1024) return kb.ToString("0.0") + " KB/s";
            return (kb / 1024.0).ToString("0.00") + " MB/s";
        }

        public static double ToKbps(double bytesPerSecond)
        {
            // 用十进制单位（1 kbps = 1000 bits/s）。
            return bytesPerSecond * 8.0 / 1000.0;
        }

        public static string FormatKbps(double bytesPerSecond)
        {
            double kbps = ToKbps(bytesPerSecond);
            // Example: 1250000 B/s gives 10000 kbps, shown as "10.00 Mbps".
            if (kbps < 1000) return kbps.ToString("0.0") + " kbps";
            return (kbps / 1000.0).ToString("0.00") + " Mbps";
        }
    }
}
