using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace LanPing
{
    // 把用户写的目标描述解析成一个个主机(IP 或域名)。
    // 支持这几种写法, 用逗号/空格/换行/分号/全角逗号随便分开:
    //   单个: 192.168.1.1   www.example.com
    //   范围: 192.168.1.1-10   192.168.1.1-192.168.1.10
    //   网段: 192.168.1.0/24
    // 域名不解析, 交给系统去解析。
    internal static class IpParser
    {
        /// <summary>
        /// The cap is applied per range or subnet with a warning, and again in AddHost, where hosts
        /// beyond it are dropped without a message.
        /// </summary>
        public const int MaxTargets = 1024;

        private static readonly char[] Separators = new char[] { '\r', '\n', ',', '，', ';', '；', '\t', ' ' };
        /// <summary>
        /// Full-width, en and em dashes are accepted so pasted ranges still parse as ranges.
        /// </summary>
        private static readonly char[] Dashes = new char[] { '-', '－', '–', '—' };

        public static ParseResult Parse(string text)
        {
            // Null or empty text yields an empty result with no errors.
            ParseResult result = new ParseResult();
            if (string.IsNullOrEmpty(text))
            {
                return result;
            }

            StringComparer comparer = StringComparer.OrdinalIgnoreCase;
            // One set serves all tokens, so overlapping ranges add each address once and keep
            // first-seen order; host names match without regard to case.
            HashSet<string> seen = new HashSet<string>(comparer);
            string[] tokens = text.Split(Separators, StringSplitOptions.RemoveEmptyEntries);
            foreach (string raw0 in tokens)
            {
                // Trim drops whitespace that is not in Separators, such as a full-width space; a
                // token made only of such characters is skipped.
                string raw = raw0.Trim();
                if (raw.Length == 0)
                {
                    continue;
                }
                // The dash test runs before the slash test, so a token with both is handled as a
                // range. A dash at index 0 is not a range, and a host name with a dash (my-pc) is
                // not either: both go to AddOne.
                if (raw.IndexOfAny(Dashes) > 0 && !IsHostName(raw))  // 区间, 带横线
                {
                    AddRange(result, seen, raw);
                }
                else if (raw.IndexOf('/') > 0)   // CIDR 网段
                {
                    AddCidr(result, seen, raw);
                }
                else
                {
                    AddOne(result, seen, raw);
                }
            }

            if (result.Hosts.Count > MaxTargets)
            {
                result.Hosts.RemoveRange(MaxTargets, result.Hosts.Count - MaxTargets);
                result.Errors.Add("目标超过 " + MaxTargets.ToString() + " 个, 只保留前 " + MaxTargets.ToString() + " 个");
            }
            return result;
        }

        // 单个地址: 严格 IP 直接加; 否则当作域名(交给系统解析)
        private static void AddOne(ParseResult result, HashSet<string> seen, string token)
        {
            string ip = ParseStrictIPv4(token);
            if (ip != null)
            {
                AddHost(result, seen, ip);
                return;
            }
            // A token that is neither, such as "2026.5" or "12:30", is reported as unrecognised
            // and not added.
            if (IsHostName(token))
            {
                AddHost(result, seen, token);
                return;
            }
            result.Errors.Add("无法识别的写法: " + token);
        }

        // 写死的规则: 就 4 段数字用点隔开, 每段是纯数字, 0~255。
        // 只认这一种; 不用 IPAddress.Parse, 它会把 3 段之类的写法也当成合法。
        private static string ParseStrictIPv4(string text)
        {
            if (text == null || text.Length == 0 || text.Length > 15)
            {
                return null;
            }
            string[] seg = text.Split(new char[] { '.' });
            if (seg.Length != 4)
            {
                return null;
            }
            int[] num = new int[4];
            for (int i = 0; i < 4; i++)
            {
                string s = seg[i];
                if (s.Length == 0 || s.Length > 3)
                {
                    return null;
                }
                for (int j = 0; j < s.Length; j++)
                {
                    if (s[j] < '0' || s[j] > '9')
                    {
                        return null;          // 这个地址关键是正不正确, 空格之类一律不要
                    }
                }
                int v;
                // At most three digits, so the value is at most 999 and cannot overflow; the check
                // below rejects 256 to 999.
                if (!int.TryParse(s, NumberStyles.None, CultureInfo.InvariantCulture, out v))
                {
                    return null;
                }
                if (v > 255)
                {
                    return null;
                }
                num[i] = v;
            }
            // Rebuilding from the parsed ints strips leading zeros, which is what gives AddOne and
            // AddRange their canonical form.
            return num[0].ToString() + "." + num[1].ToString() + "." + num[2].ToString() + "." + num[3].ToString();
        }

        // 区间写法: "192.168.1.1-10" 或 "192.168.1.1-192.168.1.10"
        // 结束部分可以是完整的 IP, 也可以只写最后一段。
        private static void AddRange(ParseResult result, HashSet<string> seen, string token)
        {
            int idx = token.IndexOfAny(Dashes);
            string left = token.Substring(0, idx).Trim();
            string right = token.Substring(idx + 1).Trim();

            string startIp = ParseStrictIPv4(left);
            if (startIp == null)
            {
                result.Errors.Add("写法不正确（IP 要是 4 段数字，例如 192.168.1.1）: " + token);
                return;
            }
            // Parse cannot fail here because startIp is already a canonical dotted quad.
            long start = IpToLong(IPAddress.Parse(startIp));

            string endIp = ParseStrictIPv4(right);
            long end;
            if (endIp != null)                       // "192.168.1.1-192.168.1.10"
            {
                end = IpToLong(IPAddress.Parse(endIp));
                if (end < start)
                {
                    result.Errors.Add("写法不正确（结束地址比起始地址小）: " + token);
                    return;
                }
                AddRangeCore(result, seen, start, end, token);
                return;
            }

            int tail;                                // "192.168.1.1-10" : 最后一段
            if (int.TryParse(right, NumberStyles.Integer, CultureInfo.InvariantCulture, out tail) && tail >= 0 && tail <= 255)
            {
                long candidate = (start & 0xFFFFFF00L) | (uint)tail;
                if (candidate < start)
                {
                    result.Errors.Add("写法不正确: " + token);
                    return;
                }
                AddRangeCore(result, seen, start, candidate, token);
                return;
            }

            result.Errors.Add("写法不正确: " + token);
        }

        private static void AddRangeCore(ParseResult result, HashSet<string> seen, long start, long end, string token)
        {
            long count = end - start + 1;
            if (count > MaxTargets)
            {
                result.Errors.Add("区间过大(" + count.ToString() + " 个): " + token + ", 只取前 " + MaxTargets.ToString() + " 个");
                end = start + MaxTargets - 1;
            }
            for (long value = start; value <= end; value++)
            {
                AddHost(result, seen, LongToIp(value).ToString());
            }
        }

        private static void AddCidr(ParseResult result, HashSet<string> seen, string token)
        {
            // Parse only sends tokens here whose slash is past index 0, so the left substring is
            // never empty.
            int sl = token.IndexOf('/');
            string ipText = ParseStrictIPv4(token.Substring(0, sl).Trim());
            string bitsText = token.Substring(sl + 1).Trim();
            int bits;
            // Prefixes shorter than /8 are rejected, because even a /8 holds far more than the cap
            // allows.
            if (ipText == null || !int.TryParse(bitsText, NumberStyles.Integer, CultureInfo.InvariantCulture, out bits) ||
                bits < 8 || bits > 32)
            {
                result.Errors.Add("写法不正确（网段要写成 192.168.1.0/24 这样）: " + token);
                return;
            }
            long ipValue = IpToLong(IPAddress.Parse(ipText));
            long mask = bits == 0 ? 0 : (0xFFFFFFFFL << (32 - bits)) & 0xFFFFFFFFL;
            long network = ipValue & mask;
            long broadcast = network | (~mask & 0xFFFFFFFFL);
            long start = network;
            long end = broadcast;
            // For /31 (2 addresses) and /32 (1 address) nothing is excluded, so every address in
            // the block is kept.
            if (broadcast - network + 1 > 2)   // 网络地址和广播地址不算设备
            {
                start = network + 1;
                end = broadcast - 1;
            }
            long count = end - start + 1;
            if (count <= 0)
            {
                result.Errors.Add("网段内没有可用地址: " + token);
                return;
            }
            if (count > MaxTargets)
            {
                result.Errors.Add("网段过大(" + count.ToString() + " 个地址): " + token + ", 只取前 " + MaxTargets.ToString() + " 个");
                end = start + MaxTargets - 1;
            }
            for (long value = start; value <= end; value++)
            {
                AddHost(result, seen, LongToIp(value).ToString());
            }
        }

        /// <summary>
        /// Every handler funnels through here. The cap is checked before de-duplication, and
        /// seen.Add returning false on a repeat keeps only the first occurrence.
        /// </summary>
        private static void AddHost(ParseResult result, HashSet<string> seen, string host)
        {
            if (result.Hosts.Count >= MaxTargets)
            {
                return;
            }
            if (seen.Add(host))
            {
                result.Hosts.Add(host);
            }
        }

        // 判断一个写法像不像主机名或域名(只含字母数字和 - _ .)
        // 带点的至少要三段, 除最后一段外每段都要带字母, 最后一段两个字符以上, 这样年月日之类的短字符串不会被当成域名留下来。
        private static bool IsHostName(string token)
        {
            // 253 characters is the DNS limit for a full name.
            if (token.Length == 0 || token.Length > 253)
            {
                return false;
            }
            // char.IsLetterOrDigit also accepts non-ASCII letters, so Unicode host names pass this
            // check.
            foreach (char ch in token)
            {
                if (!(char.IsLetterOrDigit(ch) || ch == '-' || ch == '.' || ch == '_'))
                {
                    return false;
                }
            }
            if (token[0] == '-' || token[token.Length - 1] == '-')
            {
                return false;
            }
            // An empty label rejects "..", as well as a leading or trailing dot.
            string[] labels = token.Split(new char[] { '.' });
            foreach (string label in labels)
            {
                if (label.Length == 0)
                {
                    return false;
                }
            }
            if (labels.Length == 1)
            {
                return HasLetter(labels[0]);          // 单个词当主机名, 但要带字母
            }
            if (labels.Length < 3)
            {
                return false;                          // 两段的一律不认: 2026.5, 12.30, 15.25 都是时间/日期, 不是域名
            }
            for (int i = 0; i < labels.Length - 1; i++)  // 除最后一段外, 每一段都要带字母
            {
                if (!HasLetter(labels[i]))
                {
                    return false;
                }
            }
            string tld = labels[labels.Length - 1];
            return tld.Length >= 2;
        }

        private static bool HasLetter(string text)
        {
            foreach (char ch in text)
            {
                if (char.IsLetter(ch))
                {
                    return true;
                }
            }
            return false;
        }

        private static long IpToLong(IPAddress ip)
        {
            if (ip.AddressFamily != AddressFamily.InterNetwork)
            {
                return -1;
            }
            byte[] b = ip.GetAddressBytes();
            if (b.Length != 4)
            {
                return -1;
            }
            return ((long)b[0] << 24) | ((long)b[1] << 16) | ((long)b[2] << 8) | b[3];
        }

        /// <summary>
        /// The inverse of IpToLong: it keeps only the low 32 bits and writes them back as four
        /// octets, high byte first.
        /// </summary>
        private static IPAddress LongToIp(long value)
        {
            return new IPAddress(new byte[] {
                (byte)((value >> 24) & 0xFF),
                (byte)((value >> 16) & 0xFF),
                (byte)((value >> 8) & 0xFF),
                (byte)(value & 0xFF) });
        }

        /// <summary>
        /// Returns the first private IPv4 in enumeration order. If there is none, it returns the
        /// first other non-link-local IPv4, and it returns null when there is none at all or when
        /// enumeration throws.
        /// </summary>
        public static string GetLocalAddress()
        {
            try
            {
                NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
                string fallback = null;
                foreach (NetworkInterface nic in nics)
                {
                    if (nic.OperationalStatus != OperationalStatus.Up)
                    {
                        continue;
                    }
                    if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback ||
                        nic.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
                    {
                        continue;
                    }
                    IPInterfaceProperties props = nic.GetIPProperties();
                    foreach (UnicastIPAddressInformation info in props.UnicastAddresses)
                    {
                        if (info.Address.AddressFamily != AddressFamily.InterNetwork)
                        {
                            continue;
                        }
                        string text = info.Address.ToString();
                        // 169.254.x.x is the link-local range an interface gets when it has no
                        // assigned address, so it is skipped.
                        if (text.StartsWith("169.254."))
                        {
                            continue;
                        }
                        if (IsPrivate(text))
                        {
                            return text;
                        }
                        if (fallback == null)
                        {
                            fallback = text;
                        }
                    }
                }
                return fallback;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        public static string GetLocalSubnet()
        {
            try
            {
                NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
                string fallback = null;
                foreach (NetworkInterface nic in nics)
                {
                    if (nic.OperationalStatus != OperationalStatus.Up)
                    {
                        continue;
                    }
                    if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback ||
                        nic.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
                    {
                        continue;
                    }
                    IPInterfaceProperties props = nic.GetIPProperties();
                    foreach (UnicastIPAddressInformation info in props.UnicastAddresses)
                    {
                        if (info.Address.AddressFamily != AddressFamily.InterNetwork)
                        {
                            continue;
                        }
                        string text = info.Address.ToString();
                        if (text.StartsWith("169.254."))
                        {
                            continue;
                        }
                        int bits = MaskBits(info.IPv4Mask);
                        // A mask of 0 bits, or a missing one, is skipped, and so are /31 and /32.
                        // A /31 or /32 has no separate network and broadcast address to drop, so
                        // it would not give a normal host range.
                        if (bits <= 0 || bits >= 31)
                        {
                            continue;
                        }
                        long network = IpToLong(info.Address) & MaskOf(bits);
                        string cidr = LongToIp(network).ToString() + "/" + bits.ToString();
                        if (IsPrivate(text))
                        {
                            return cidr;
                        }
                        if (fallback == null)
                        {
                            fallback = cidr;
                        }
                    }
                }
                return fallback;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        // 把网段写法(192.168.1.0/24)换成区间写法(192.168.1.1-254)
        public static string ToRangeText(string subnet)
        {
            if (string.IsNullOrEmpty(subnet))
            {
                return null;
            }
            int s = subnet.IndexOf('/');
            if (s <= 0)
            {
                return subnet;
            }
            IPAddress ip;
            int bits;
            // Unlike AddCidr, the prefix length is not range-checked here; MaskOf clamps values
            // below 0 or above 32.
            if (!IPAddress.TryParse(subnet.Substring(0, s), out ip) ||
                !int.TryParse(subnet.Substring(s + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out bits))
            {
                return subnet;
            }

            long network = IpToLong(ip) & MaskOf(bits);
            long broadcast = network | (~MaskOf(bits) & 0xFFFFFFFFL);
            long start = network;
            long end = broadcast;
            if (broadcast - network + 1 > 2)
            {
                start = network + 1;
                end = broadcast - 1;
            }
            if (end < start)
            {
                return subnet;
            }

            long count = end - start + 1;
            if (count > MaxTargets)
            {
                end = start + MaxTargets - 1;
            }
            string first = LongToIp(start).ToString();
            string last = LongToIp(end).ToString();
            string[] fp = first.Split(new char[] { '.' });
            string[] lp = last.Split(new char[] { '.' });
            if (fp[0] == lp[0] && fp[1] == lp[1] && fp[2] == lp[2])
            {
                return fp[0] + "." + fp[1] + "." + fp[2] + "." + fp[3] + "-" + lp[3];
            }
            return first + "-" + last;
        }

        private static bool IsPrivate(string addr)
        {
            if (addr.StartsWith("10."))
            {
                return true;
            }
            if (addr.StartsWith("192.168."))
            {
                return true;
            }
            if (addr.StartsWith("172."))
            {
                string[] p = addr.Split(new char[] { '.' });
                int second;
                if (p.Length == 4 &&
                    int.TryParse(p[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out second) &&
                    second >= 16 && second <= 31)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Example: 20 bits gives 0xFFFFF000. At 0 or below the mask is empty, and at 32 or above
        /// all bits are set.
        /// </summary>
        private static long MaskOf(int bits)
        {
            if (bits <= 0)
            {
                return 0;
            }
            if (bits >= 32)
            {
                return 0xFFFFFFFFL;
            }
            return (0xFFFFFFFFL << (32 - bits)) & 0xFFFFFFFFL;
        }

        private static int MaskBits(IPAddress mask)
        {
            if (mask == null)
            {
                return 0;
            }
            long value = IpToLong(mask);
            if (value < 0)
            {
                return 0;
            }
            int n = 0;
            for (int i = 31; i >= 0; i--)
            {
                if ((value & (1L << i)) == 0)
                {
                    break;
                }
                n++;
            }
            return n;
        }
    }
}
