/*
 * Runs the built program as a child mono process in one command-line mode and checks its exit
 * code, its standard output and the files it writes. Each test instance gets a fresh temp folder,
 * which is set as TMPDIR and HOME for the child. That way Read finds the logs and reports there,
 * and Dispose removes them. Isolated runs go through unshare -n, where only the loopback interface
 * exists once it is brought up.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace LanPing.Tests
{
    // The program's command-line modes, each run as its own process with its own temp folder.
    // Modes that probe 192.0.2.1 or a guessed gateway run in a private network namespace.
    public class ModeTests : IDisposable
    {
        readonly string _tmp = Path.Combine(Path.GetTempPath(), "lanping-" + Guid.NewGuid().ToString("N"));

        public ModeTests() { Directory.CreateDirectory(_tmp); }

        /// <summary>
        /// An error while deleting the folder is swallowed, so the test's own result stands.
        /// </summary>
        public void Dispose() { try { Directory.Delete(_tmp, true); } catch (Exception) { } }

        int Run(bool isolated, string args, out string stdout)
        {
            string exe = typeof(PingEngine).Assembly.Location;
            // In the isolated case, sh brings lo up inside the new namespace and then execs mono,
            // so the exit code and output are mono's own.
            var psi = isolated
                ? new ProcessStartInfo("unshare", "-n sh -c 'ip link set lo up; exec mono \"" + exe + "\" " + args + "'")
                : new ProcessStartInfo("mono", "\"" + exe + "\" " + args);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.EnvironmentVariables["TMPDIR"] = _tmp;
            psi.EnvironmentVariables["HOME"] = _tmp;
            using (Process p = Process.Start(psi))
            {
                // Output is read to its end before waiting, so a child that fills the pipe cannot
                // block while the parent waits. A child still running after 60 s fails the test.
                stdout = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(60000), "timed out: " + args);
                return p.ExitCode;
            }
        }

        string Read(string name) { return File.ReadAllText(Path.Combine(_tmp, name)); }

        [Fact]
        public void SelfTestPassesInPrivateNamespace()
        {
            string output;
            Assert.Equal(0, Run(true, "-selftest", out output));
            Assert.Contains("[通过] 环回地址应全部成功", output);
            Assert.Contains("自检结果: 全部通过", Read("LanPingTool.selftest.log"));
        }

        [Fact]
        public void UiTestDrivesTheWindowInPrivateNamespace()
        {
            string output;
            Assert.Equal(0, Run(true, "-uitest " + _tmp + "/ui.log", out output));
            string log = Read("ui.log");
            Assert.Contains("[通过] 结束后引擎已停止", log);
            Assert.Contains("界面自检结果: 全部通过", log);
            // The UI mode also writes uitest.progress.txt into the temp folder, and its step 11
            // line must be present.
            Assert.Contains("11 日志已写入", Read("uitest.progress.txt"));
        }

        [Fact]
        public void NetDiagConsolePrintsAndSavesReport()
        {
            string output;
            Assert.Equal(0, Run(true, "-netdiag 127.0.0.1 -console", out output));
            Assert.Contains("能收到 ICMP 回应", output);
            Assert.Contains("ping.exe 不存在, 跳过", output);
            // The same line must appear on the console and in the report file saved under the temp
            // HOME.
            Assert.Contains("能收到 ICMP 回应", Read("设备通讯检测工具_诊断报告.txt"));
        }

        [Fact]
        public void ArpCheckWritesArpThenTcpPerTarget()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            // 8080 is one of the ports TryTcp tries; a busy 8080 is open as well.
            try { listener = new TcpListener(IPAddress.Loopback, 8080); listener.Start(); } catch (SocketException) { }
            try
            {
                string output;
                Assert.Equal(0, Run(false, "-arpcheck 127.0.0.1 127.77.0.2 -x 127.0.0.3", out output));
                string text = Read("LanPingTool.arpcheck.txt");
                Assert.Contains("127.0.0.1  ARP -> 未查到", text);
                Assert.Contains("127.0.0.1  TCP -> 在线, ", text);
                Assert.Contains("127.77.0.2  TCP -> 无开放端口", text);
                Assert.DoesNotContain("127.0.0.3", text);
            }
            finally { listener.Stop(); }
        }
    }
}
