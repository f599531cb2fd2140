/*
 * Parses command-line switches and runs one of five modes: a self-test of the IP parser and ping
 * engine, a UI check that drives a MainForm through reflection, an ARP/TCP probe of listed hosts,
 * a network diagnostic report, or, by default, the interactive window. The test modes log each
 * assertion through Check and Write into the shared _report buffer and the console. They then save
 * that buffer as a UTF-8 file in the temp folder and turn the failure count into the exit code.
 * The UI check also keeps a separate progress file, written at numbered steps and by a background
 * heartbeat thread that runs between StartProgress and StopProgress. Exceptions escaping the ARP,
 * UI and diagnostic modes go to CrashLog, which writes a crash file, shows a message box and leads
 * to exit code 1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace LanPing
{
    /// <summary>
    /// All members are static, so the report buffer and progress fields below are process-wide
    /// state shared by every mode.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Progress file used by AppendProgress; while it is null or empty every progress line is
        /// dropped.
        /// </summary>
        private static string _progressPath;
        /// <summary>
        /// Read by the heartbeat thread on every loop; volatile so that thread sees StopProgress
        /// clearing it without a lock.
        /// </summary>
        private static volatile bool _progressRunning;
        /// <summary>
        /// Reference point for the elapsed whole seconds printed in progress and heartbeat lines.
        /// </summary>
        private static DateTime _progressStart;
        /// <summary>
        /// Buffer that collects every Write line; SelfTest and UiTest create it fresh, so in the
        /// other modes Write only prints to the console.
        /// </summary>
        private static StringBuilder _report;

        /// <summary>
        /// STA is required by WinForms and by the Clipboard call in NetDiag. Switches match
        /// case-insensitively and may appear in any order, but precedence is fixed after parsing:
        /// -selftest, then -arpcheck, -uitest, -netdiag, otherwise the GUI. The return value is the
        /// process exit code, 0 or 1.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            bool selfTest = false;
            bool uiTest = false;
            bool netDiag = false;
            bool arpCheck = false;
            string uiTestLog = null;
            string diagTarget = null;
            List<string> arpTargets = new List<string>();

            // Single pass over args; consumed values are not skipped, so they are read again as
            // plain args, match no switch and are ignored.
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                if (string.Equals(arg, "-arpcheck", StringComparison.OrdinalIgnoreCase))
                {
                    arpCheck = true;
                    for (int j = i + 1; j < args.Length; j++)
                    {
                        if (args[j].StartsWith("-"))
                        {
                            break;
                        }
                        arpTargets.Add(args[j]);
                    }
                }
                else if (string.Equals(arg, "-selftest", StringComparison.OrdinalIgnoreCase)
                      || string.Equals(arg, "--selftest", StringComparison.OrdinalIgnoreCase))
                {
                    selfTest = true;
                }
                else if (string.Equals(arg, "-uitest", StringComparison.OrdinalIgnoreCase))
                {
                    uiTest = true;
                    // The optional log path is taken only when the next arg does not look like a
                    // switch.
                    if (i + 1 < args.Length && !args[i + 1].StartsWith("-"))
                    {
                        uiTestLog = args[i + 1];
                    }
                }
                else if (string.Equals(arg, "-netdiag", StringComparison.OrdinalIgnoreCase))
                {
                    netDiag = true;
                    // Optional host to diagnose; when absent NetDiag derives one from the local
                    // address.
                    if (i + 1 < args.Length && !args[i + 1].StartsWith("-"))
                    {
                        diagTarget = args[i + 1];
                    }
                }
            }

            // Self-test overrides every other switch and is not routed through CrashLog; only its
            // engine part has its own try/catch.
            if (selfTest)
            {
                return SelfTest();
            }

            int exitCode;
            if (arpCheck)
            {
                try
                {
                    exitCode = ArpCheck(arpTargets);
                }
                catch (Exception ex)
                {
                    CrashLog("arpcheck", ex);
                    exitCode = 1;
                }
            }
            else if (uiTest)
            {
                try
                {
                    exitCode = UiTest(uiTestLog);
                }
                catch (Exception ex)
                {
                    CrashLog("uitest", ex);
                    exitCode = 1;
                }
            }
            else if (netDiag)
            {
                // -console is looked for only in this mode, anywhere in args, and makes NetDiag
                // print instead of showing the report window.
                bool consoleOnly = false;
                foreach (string arg in args)
                {
                    if (string.Equals(arg, "-console", StringComparison.OrdinalIgnoreCase))
                    {
                        consoleOnly = true;
                    }
                }
                try
                {
                    exitCode = NetDiag(diagTarget, consoleOnly);
                }
                catch (Exception ex)
                {
                    CrashLog("netdiag", ex);
                    exitCode = 1;
                }
            }
            else
            {
                // GUI mode: an exception escaping the message loop is shown directly to the user
                // and becomes exit code 1, without a crash file.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                try
                {
                    Application.Run(new MainForm());
                    exitCode = 0;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("程序运行出错：\r\n" + ex.Message, "设备通讯检测工具", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    exitCode = 1;
                }
            }
            return exitCode;
        }

        /// <summary>
        /// For each target runs an ARP lookup and then a TCP port probe, adding one line per probe
        /// and a blank separator, and writes the text to LanPingTool.arpcheck.txt in the temp
        /// folder. Nothing is printed, and the result is 0 whatever the probes find; an empty
        /// target list still writes the header. A failed file write throws back to Main, which
        /// records it as an arpcheck crash.
        /// </summary>
        private static int ArpCheck(List<string> targets)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("设备在线检测(ARP) 命令行验证");
            sb.AppendLine("时间: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            sb.AppendLine("本机 IP: " + (IpParser.GetLocalAddress() ?? "(未知)"));
            sb.AppendLine();
            foreach (string target in targets)
            {
                string mac;
                bool arpOk = SystemPing.TryArp(target, out mac);
                sb.AppendLine(target + "  ARP -> " + (arpOk ? "在线, MAC=" + mac : "未查到"));
                int port, elapsedMs;
                // elapsedMs is printed in both outcomes, so a probe that finds no open port still
                // shows how long it took.
                bool tcpOk = SystemPing.TryTcp(target, out port, out elapsedMs);
                sb.AppendLine(target + "  TCP -> " + (tcpOk
                    ? "在线, " + port + " 端口开放 (" + elapsedMs + " ms)"
                    : "无开放端口 (" + elapsedMs + " ms)"));
                sb.AppendLine();
            }
            string path = Path.Combine(Path.GetTempPath(), "LanPingTool.arpcheck.txt");
            // UTF8Encoding(true) writes a byte-order mark, so Windows editors detect UTF-8 for the
            // Chinese text.
            File.WriteAllText(path, sb.ToString(), new UTF8Encoding(true));
            return 0;
        }

        private static int NetDiag(string target, bool consoleOnly)
        {
            if (string.IsNullOrEmpty(target))
            {
                string local = IpParser.GetLocalAddress();
                if (!string.IsNullOrEmpty(local))
                {
                    // Only a four-part dotted address is rewritten; anything else leaves target
                    // empty so it falls through to loopback.
                    string[] parts = local.Split('.');
                    if (parts.Length == 4)
                    {
                        target = parts[0] + "." + parts[1] + "." + parts[2] + ".1";
                    }
                }
                if (string.IsNullOrEmpty(target))
                {
                    target = "127.0.0.1";
                }
            }

            string report = NetworkDiagnostics.Build(target);
            string savedPath;
            // A null savedPath is shown as the save-failed note in both output paths.
            NetworkDiagnostics.Save(report, out savedPath);
            try
            {
                // The clipboard can be unavailable, e.g. held by another process; the copy is
                // best-effort and its failure is ignored.
                Clipboard.SetText(report);
            }
            catch (Exception)
            {
            }

            if (consoleOnly)
            {
                Console.WriteLine(report);
                Console.WriteLine("报告已保存到: " + (savedPath ?? "(保存失败)"));
                return 0;
            }

            MessageBox.Show(report + "\r\n\r\n报告已保存到:\r\n" + (savedPath ?? "(保存失败)") + "\r\n(同时已复制到剪贴板, 可直接粘贴发给我)",
                "网络诊断报告", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return 0;
        }

        /// <summary>
        /// Builds MainForm without a message loop, pumps events by hand with Application.DoEvents,
        /// and checks layout, colours, table setup and a short start/stop cycle. Private fields and
        /// handlers are reached by reflection, so renaming _lblParse, _cmbChannel, _table, _engine,
        /// OnLocalClick, OnStartClick, OnStopClick or RefreshDisplay makes the matching checks fail
        /// or be skipped. Returns 1 when any check failed, else 0, after writing the log, which
        /// defaults to LanPingTool.uitest.log in temp.
        /// </summary>
        private static int UiTest(string logPath)
        {
            if (string.IsNullOrEmpty(logPath))
            {
                logPath = Path.Combine(Path.GetTempPath(), "LanPingTool.uitest.log");
            }
            _report = new StringBuilder();
            int failures = 0;
            // Set before the form is constructed, so the flag is already on during construction
            // and for every handler called below.
            MainForm.SuppressDialogs = true;
            // The progress file sits beside the log; the numbered step lines plus the heartbeat
            // show the last step reached if a run stops responding.
            StartProgress(Path.Combine(Path.GetDirectoryName(logPath), "uitest.progress.txt"));
            MainForm form = new MainForm();
            Progress("1 界面已构建");
            try
            {
                try
                {
                    // Fixed size so the width and position checks measure a known window rather
                    // than the default size.
                    form.Width = 1000;
                    form.Height = 760;
                    try
                    {
                        // Handle creation can fail without a window session; layout is still
                        // attempted on the unshown form.
                        form.CreateControl();
                    }
                    catch (Exception)
                    {
                    }
                    form.PerformLayout();
                    Application.DoEvents();
                    Progress("1b 布局完成");

                    List<Control> all = new List<Control>();
                    // Flat depth-first pre-order list of every descendant; FindControlByText scans
                    // it, so the first control in that order whose Text matches wins.
                    CollectControls(form, all, 0);
                    Write("控件总数: " + all.Count);
                    // The six buttons must exist and be larger than 8 px each way; their
                    // visibility is checked only once the form is shown.
                    CheckControl(ref failures, form, all, "开始测试", true);
                    CheckControl(ref failures, form, all, "结束测试", true);
                    CheckControl(ref failures, form, all, "加入本机网段", true);
                    CheckControl(ref failures, form, all, "清空重填", true);
                    CheckControl(ref failures, form, all, "导出结果(Excel)", true);
                    CheckControl(ref failures, form, all, "复制结果", true);

                    string[] buttonTexts = { "开始测试", "结束测试", "加入本机网段", "清空重填", "导出结果(Excel)", "复制结果" };
                    foreach (string text in buttonTexts)
                    {
                        Button button = FindControlByText(all, text) as Button;
                        if (button == null)
                        {
                            failures++;
                            Write("[失败] 找不到按钮「" + text + "」");
                        }
                        else
                        {
                            // Fits when width minus horizontal padding is at least the measured
                            // text width, e.g. 200 px wide with 10 px padding each side leaves 180
                            // px, enough for 150 px of text.
                            Size textSize = TextRenderer.MeasureText(button.Text, button.Font);
                            int innerWidth = button.Width - button.Padding.Horizontal;
                            Check(ref failures, "按钮「" + text + "」宽度足够显示文字", innerWidth >= textSize.Width,
                                "按钮内宽 " + innerWidth + "px / 文字 " + textSize.Width + "px (按钮总宽 " + button.Width + "px)");
                        }
                    }

                    // The first multiline TextBox in tree order is taken as the IP input.
                    TextBox input = FindTextBox(form);
                    Button btnLocal = FindControlByText(all, "加入本机网段") as Button;
                    Button btnClear = FindControlByText(all, "清空重填") as Button;
                    if (input != null && btnLocal != null && btnClear != null)
                    {
                        // ScreenLeft includes the form's own Left in both values, so that offset
                        // cancels out in the comparisons.
                        int inputLeft = ScreenLeft(input);
                        int inputRight = inputLeft + input.Width;
                        int localLeft = ScreenLeft(btnLocal);
                        int localRight = localLeft + btnLocal.Width;
                        Check(ref failures, "两个功能按钮等宽等高",
                            Math.Abs(btnLocal.Width - btnClear.Width) <= 1 && Math.Abs(btnLocal.Height - btnClear.Height) <= 1,
                            "加入本机网段 " + btnLocal.Width + "x" + btnLocal.Height + " / 清空重填 " + btnClear.Width + "x" + btnClear.Height);
                        // The button must start right of the input with a gap of 1 to 16 px, e.g.
                        // with the input's right edge at 500 a button left of 508 passes, while
                        // 500 or 520 fails.
                        Check(ref failures, "功能按钮位于输入框右侧",
                            localLeft > inputRight && Math.Abs(localLeft - inputRight) <= 16,
                            "输入框右边=" + inputRight + " / 按钮左边=" + localLeft + " / 按钮右边=" + localRight);
                        // At least 100 px tall; the detail estimates rows at 19 px each, so 114 px
                        // shows as about 6 rows.
                        Check(ref failures, "输入框有足够高度(可填多个 IP)", input.Height >= 100,
                            "输入框高 " + input.Height + "px(约 " + input.Height / 19 + " 行)");
                        Check(ref failures, "功能按钮比普通按钮大", btnLocal.Height >= 45 && btnLocal.Width >= 180,
                            btnLocal.Width + "x" + btnLocal.Height);
                    }
                    else
                    {
                        failures++;
                        Write("[失败] 找不到输入框或两个功能按钮");
                    }

                    // GetBrightness is the HSL lightness from 0 to 1; below 0.35 counts as a dark
                    // background.
                    Check(ref failures, "窗体为深色底", form.BackColor.GetBrightness() < 0.35f,
                        "#" + form.BackColor.Name + " 亮度 " + form.BackColor.GetBrightness().ToString("0.00"));

                    // GetField returns null when the field is missing or of another type, and this
                    // check is then skipped without a failure.
                    Label parseLabel = GetField<Label>(form, "_lblParse");
                    if (parseLabel != null)
                    {
                        Check(ref failures, "提示文字为浅色(深色底上可读)", parseLabel.ForeColor.GetBrightness() > 0.5f,
                            "亮度 " + parseLabel.ForeColor.GetBrightness().ToString("0.00"));
                    }

                    ComboBox channel = GetField<ComboBox>(form, "_cmbChannel");
                    if (channel != null)
                    {
                        // A null selection converts to an empty string, so no selection fails the
                        // check.
                        Check(ref failures, "默认探测通道为端口探测(TCP)",
                            Convert.ToString(channel.SelectedItem).IndexOf("端口探测") >= 0,
                            "当前默认=" + Convert.ToString(channel.SelectedItem) + " / 可选 " + channel.Items.Count + " 个通道");
                    }

                    DataGridView grid = FindGrid(form);
                    if (grid == null)
                    {
                        failures++;
                        Write("[失败] 找不到结果表格");
                    }
                    else
                    {
                        StringBuilder headers = new StringBuilder();
                        foreach (DataGridViewColumn column in grid.Columns)
                        {
                            if (headers.Length > 0)
                            {
                                headers.Append(" | ");
                            }
                            headers.Append(column.HeaderText);
                        }
                        // 13 columns are expected; the header texts are logged so a mismatch shows
                        // which columns exist.
                        Check(ref failures, "结果表格列数(应为 13)", grid.Columns.Count == 13,
                            "列=" + grid.Columns.Count + " [" + headers + "]");
                        Check(ref failures, "表格已铺满可用宽度", grid.AutoSizeColumnsMode == DataGridViewAutoSizeColumnsMode.Fill,
                            grid.AutoSizeColumnsMode.ToString());
                        Check(ref failures, "表格只读且隐藏行头", grid.ReadOnly && !grid.RowHeadersVisible,
                            "ReadOnly=" + grid.ReadOnly + " RowHeaders=" + grid.RowHeadersVisible);
                        Check(ref failures, "表格为深色底",
                            grid.BackgroundColor.GetBrightness() < 0.35f && grid.ColumnHeadersDefaultCellStyle.BackColor.GetBrightness() < 0.4f,
                            "表格底亮度 " + grid.BackgroundColor.GetBrightness().ToString("0.00")
                            + " / 表头亮度 " + grid.ColumnHeadersDefaultCellStyle.BackColor.GetBrightness().ToString("0.00"));
                    }

                    TextBox ipBox = FindTextBox(form);
                    if (ipBox == null)
                    {
                        failures++;
                        Write("[失败] 找不到 IP 输入框");
                    }
                    else
                    {
                        Button localButton = FindControlByText(all, "加入本机网段") as Button;
                        if (localButton != null && localButton.Enabled)
                        {
                            // If the click left the box empty, e.g. because PerformClick did
                            // nothing on the unshown form, the handler is called directly by
                            // reflection.
                            localButton.PerformClick();
                            Application.DoEvents();
                            if (ipBox.TextLength == 0)
                            {
                                InvokeHandler(form, "OnLocalClick");
                            }
                            // When no local subnet text can be produced, expected is null and the
                            // check only requires a non-empty box.
                            string expected = IpParser.ToRangeText(IpParser.GetLocalSubnet());
                            string parseText = GetField<Label>(form, "_lblParse").Text;
                            Check(ref failures, "点击「加入本机网段」自动填入网段",
                                ipBox.TextLength > 0 && (expected == null || ipBox.Text.IndexOf(expected) >= 0),
                                "输入框=<" + ipBox.Text + "> 期望包含 <" + expected + ">");
                            Check(ref failures, "网段填好后能识别出目标", parseText.IndexOf("已识别") >= 0, parseText);
                        }

                        ipBox.Text = "127.0.0.1" + Environment.NewLine + "192.0.2.1" + Environment.NewLine + "abc.def";
                        Application.DoEvents();
                        Button startButton = FindControlByText(all, "开始测试") as Button;
                        Button stopButton = FindControlByText(all, "结束测试") as Button;
                        Progress("2 准备点击开始");
                        if (startButton != null)
                        {
                            startButton.PerformClick();
                        }
                        Application.DoEvents();
                        // An empty table after the click means the start handler did not run, so
                        // it is invoked directly.
                        if (GetField<DataTable>(form, "_table").Rows.Count == 0)
                        {
                            Write("  提示: PerformClick 未触发处理函数, 改为直接调用 OnStartClick");
                            InvokeHandler(form, "OnStartClick");
                        }
                        Application.DoEvents();
                        Progress("3 已点击开始");
                        Check(ref failures, "点击开始后按钮状态切换", startButton != null && !startButton.Enabled,
                            "开始按钮 Enabled=" + (startButton == null ? "?" : startButton.Enabled.ToString()));

                        // Pumps the message queue for about 4.5 s in 50 ms steps so the engine can
                        // send probes and any UI-thread work posted meanwhile is processed.
                        Stopwatch wait = Stopwatch.StartNew();
                        while (wait.ElapsedMilliseconds < 4500L)
                        {
                            Application.DoEvents();
                            Thread.Sleep(50);
                        }
                        Progress("4 等待完成, 引擎运行中=" + EngineRunningProbe(form));
                        // RefreshDisplay is called directly so the table reflects the engine
                        // counters before CrossCheck compares them; an exception here reaches the
                        // outer catch and counts as a failure.
                        InvokeRefresh(form);
                        Progress("5 已刷新界面");

                        PingEngine engine = GetField<PingEngine>(form, "_engine");
                        DataTable table = GetField<DataTable>(form, "_table");
                        if (engine == null || table == null)
                        {
                            failures++;
                            Write("[失败] 无法读取引擎/数据表");
                        }
                        else
                        {
                            Label previewLabel = GetField<Label>(form, "_lblParse");
                            Write("解析预览: " + (previewLabel == null ? "(无)" : previewLabel.Text));
                            // 2 rows means abc.def was dropped and both addresses were kept.
                            Check(ref failures, "表格行数等于目标数", table.Rows.Count == 2,
                                "行数=" + table.Rows.Count + " (abc.def 应被忽略)");
                            Check(ref failures, "引擎已启动并累计发送", engine.IsRunning && engine.Targets.Count == 2,
                                "发送统计=" + DumpSent(engine));
                            Write("通道检查: 使用系统通道=" + engine.UsingSystemChannel
                                + " / 本机禁止直接发 ICMP=" + engine.IcmpBlocked
                                + " / ping.exe=" + (SystemPing.PingPath ?? "找不到"));
                            if (table.Rows.Count >= 2)
                            {
                                DumpRow(table, 0);
                                DumpRow(table, 1);
                            }
                            CrossCheck(ref failures, engine, table);

                            // Stopping mirrors starting: click first, and call OnStopClick by
                            // reflection only if the engine is still running.
                            if (stopButton != null)
                            {
                                stopButton.PerformClick();
                            }
                            Application.DoEvents();
                            if (engine.IsRunning)
                            {
                                InvokeHandler(form, "OnStopClick");
                            }
                            Application.DoEvents();
                            Progress("6 已点击结束");
                            Check(ref failures, "点击结束后按钮状态切换", startButton != null && startButton.Enabled,
                                "开始按钮 Enabled=" + (startButton == null ? "?" : startButton.Enabled.ToString()));
                            Check(ref failures, "结束后引擎已停止", !engine.IsRunning, "IsRunning=" + engine.IsRunning);
                        }
                    }

                    StringBuilder layout = new StringBuilder();
                    Progress("7 开始转储布局");
                    // Each control is indented two spaces per ancestor, and its Text is added when
                    // shorter than 70 characters, with line breaks flattened to spaces.
                    foreach (Control control in all)
                    {
                        layout.AppendLine(string.Format("{0}{1} [{2},{3} {4}x{5}] visible={6} enabled={7}",
                            new string(' ', GetDepth(control) * 2), control.GetType().Name,
                            control.Left, control.Top, control.Width, control.Height,
                            control.Visible, control.Enabled));
                        if (!string.IsNullOrEmpty(control.Text) && control.Text.Length < 70)
                        {
                            layout.AppendLine("  文本: " + control.Text.Replace("\r", " ").Replace("\n", " "));
                        }
                    }
                    Write("");
                    Write("===== 控件布局 =====");
                    Write(layout.ToString());

                    try
                    {
                        Progress("8 开始渲染预览图");
                        // The PNG is saved in the same folder as the log.
                        string previewPath = Path.Combine(Path.GetDirectoryName(logPath), "界面预览.png");
                        form.Width = 1000;
                        form.Height = 740;
                        // DrawToBitmap needs a visible, laid-out form; without a desktop session
                        // this throws, and the error is logged but not counted as a failure.
                        form.Visible = true;
                        form.PerformLayout();
                        Application.DoEvents();
                        using (Bitmap bitmap = new Bitmap(form.Width, form.Height))
                        {
                            form.DrawToBitmap(bitmap, new Rectangle(0, 0, form.Width, form.Height));
                            bitmap.Save(previewPath, ImageFormat.Png);
                        }
                        Write("界面预览图: " + previewPath);
                    }
                    catch (Exception ex)
                    {
                        Write("界面预览图生成失败(当前环境无窗口会话): " + ex.Message);
                    }
                }
                catch (Exception ex)
                {
                    failures++;
                    Write("[失败] 界面自检异常: " + ex);
                }
            }
            finally
            {
                // Close and Dispose are guarded separately so a failure in one can neither skip
                // the other nor keep StopProgress from running.
                Progress("9 准备关闭窗体");
                try
                {
                    form.Close();
                }
                catch (Exception)
                {
                }
                try
                {
                    form.Dispose();
                }
                catch (Exception)
                {
                }
                Progress("10 窗体已释放");
                StopProgress();
            }

            Write("");
            Write(failures == 0 ? "界面自检结果: 全部通过" : "界面自检结果: 有 " + failures + " 项失败");
            try
            {
                // A failed log write is ignored; the exit code still reports the result of the
                // checks.
                File.WriteAllText(logPath, _report.ToString(), new UTF8Encoding(true));
                Console.WriteLine("界面自检日志: " + logPath);
            }
            catch (Exception)
            {
            }
            Progress("11 日志已写入");
            return failures != 0 ? 1 : 0;
        }

        /// <summary>
        /// Writes the time, tag and full exception text to LanPingTool.&lt;tag&gt;.crash.txt in
        /// temp, then shows the message. Each step swallows its own failure, so CrashLog never
        /// throws back into Main, even without a desktop for the message box.
        /// </summary>
        private static void CrashLog(string tag, Exception ex)
        {
            try
            {
                string path = Path.Combine(Path.GetTempPath(), "LanPingTool." + tag + ".crash.txt");
                File.WriteAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + tag + "\r\n" + ex, new UTF8Encoding(true));
            }
            catch (Exception)
            {
            }
            try
            {
                MessageBox.Show("程序内部错误：" + ex.Message, "设备通讯检测工具", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates or overwrites the progress file with a start line, then starts a thread that
        /// appends a heartbeat with the elapsed seconds every 2 s until StopProgress. As a
        /// background thread it does not keep the process alive after Main returns. Any setup
        /// failure is swallowed, leaving the test to run without progress output.
        /// </summary>
        private static void StartProgress(string path)
        {
            try
            {
                _progressPath = path;
                _progressStart = DateTime.Now;
                File.WriteAllText(path, "开始 " + _progressStart.ToString("HH:mm:ss") + "\r\n", new UTF8Encoding(true));
                _progressRunning = true;
                Thread heartbeat = new Thread(() =>
                {
                    while (_progressRunning)
                    {
                        Thread.Sleep(2000);
                        // Checked again after the sleep so no heartbeat is appended once
                        // StopProgress has run during the wait.
                        if (!_progressRunning)
                        {
                            return;
                        }
                        AppendProgress("  ...心跳 " + (int)(DateTime.Now - _progressStart).TotalSeconds + " 秒");
                    }
                });
                heartbeat.IsBackground = true;
                heartbeat.Start();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Prefixes whole seconds elapsed since StartProgress, e.g. "12s  " followed by the step
        /// text.
        /// </summary>
        private static void Progress(string message)
        {
            AppendProgress((int)(DateTime.Now - _progressStart).TotalSeconds + "s  " + message);
        }

        /// <summary>
        /// Called from both the UI thread and the heartbeat thread without a lock; any IO error is
        /// swallowed and that line is lost.
        /// </summary>
        private static void AppendProgress(string message)
        {
            try
            {
                if (string.IsNullOrEmpty(_progressPath))
                {
                    return;
                }
                File.AppendAllText(_progressPath, message + "\r\n", new UTF8Encoding(true));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only clears the flag; the heartbeat thread ends after its current sleep.
        /// </summary>
        private static void StopProgress()
        {
            _progressRunning = false;
        }

        /// <summary>
        /// Returns "?" when _engine cannot be read, otherwise the running state and channel flag
        /// for the progress line.
        /// </summary>
        private static string EngineRunningProbe(MainForm form)
        {
            PingEngine engine = GetField<PingEngine>(form, "_engine");
            if (engine == null)
            {
                return "?";
            }
            return engine.IsRunning + "/系统通道=" + engine.UsingSystemChannel;
        }

        /// <summary>
        /// Compares each table row with the engine target at the same index, so the table must list
        /// targets in engine order; a count mismatch is one failure and ends the comparison. Per
        /// row it checks sent and received counts, that lost equals timeouts plus errors, and that
        /// the shown loss is within 0.05 of LossRate unless nothing was sent. It then logs totals
        /// and the per-packet byte count.
        /// </summary>
        private static void CrossCheck(ref int failures, PingEngine engine, DataTable table)
        {
            List<TargetStats> targets = engine.Targets;
            if (targets.Count != table.Rows.Count)
            {
                failures++;
                Write("[失败] 引擎目标数与表格行数不一致: " + targets.Count + " / " + table.Rows.Count);
                return;
            }

            for (int i = 0; i < targets.Count; i++)
            {
                int sent = Convert.ToInt32(table.Rows[i]["发送"]);
                int recv = Convert.ToInt32(table.Rows[i]["接收"]);
                Check(ref failures, "第 " + (i + 1) + " 行发送/接收与引擎一致",
                    sent == targets[i].Sent && recv == targets[i].Recv,
                    "表格 " + sent + "/" + recv + "  引擎 " + targets[i].Sent + "/" + targets[i].Recv);

                int lost = Convert.ToInt32(table.Rows[i]["丢失"]);
                // e.g. a cell reading "25.0%" parses to 25.0, which passes against a LossRate of
                // 25.0.
                double shownLoss = ParsePercent(Convert.ToString(table.Rows[i]["丢包率"]));
                double expectedLoss = targets[i].LossRate;
                Check(ref failures, "第 " + (i + 1) + " 行丢包率与计数自洽",
                    lost == targets[i].Timeout + targets[i].Error
                    && (targets[i].Sent == 0 || Math.Abs(shownLoss - expectedLoss) < 0.05),
                    "丢失=" + lost + " 丢包率=" + table.Rows[i]["丢包率"] + " (期望 " + expectedLoss.ToString("0.0") + "%)");
            }

            long totalSent, totalRecv, totalLost, totalError;
            double rate, seconds;
            engine.GetTotals(out totalSent, out totalRecv, out totalLost, out totalError, out rate, out seconds);
            Write("汇总: 发送=" + totalSent + " 接收=" + totalRecv + " 丢包=" + totalLost + " 错误=" + totalError
                + " 用时=" + seconds.ToString("0.0") + "s 速率=" + PingEngine.FormatRate(rate) + "(" + PingEngine.FormatKbps(rate) + ")");
            // 28 bytes of IPv4 and ICMP headers (20 + 8) are added to the payload; with a 32-byte
            // payload that is 60 bytes, and the formula line formats 60 × 2 / 1 = 120.
            Write("口径检查: 每包字节=" + (engine.PayloadBytes + 28)
                + "  单包速率公式=" + PingEngine.FormatRate((engine.PayloadBytes + 28) * 2d / 1d));
        }

        /// <summary>
        /// Strips '%', turns a full-width '（' into '(', cuts everything from the first '(' on, then
        /// parses with the invariant culture, e.g. "12.5% (3/24)" gives 12.5. Empty or unparsable
        /// text gives -1, which lies outside the 0.05 tolerance for any loss from 0 to 100.
        /// </summary>
        private static double ParsePercent(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return -1d;
            }
            string value = text.Replace("%", "").Replace("（", "(").Trim();
            int paren = value.IndexOf('(');
            // With paren > 0, text that starts with '(' is kept whole and then fails to parse,
            // giving -1.
            if (paren > 0)
            {
                value = value.Substring(0, paren).Trim();
            }
            double result;
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return -1d;
        }

        /// <summary>
        /// Host=Sent pairs joined by ", " for the check's detail text.
        /// </summary>
        private static string DumpSent(PingEngine engine)
        {
            StringBuilder sb = new StringBuilder();
            foreach (TargetStats target in engine.Targets)
            {
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                sb.Append(target.Host + "=" + target.Sent);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads cells by their Chinese column names; a renamed column throws, and the caller's
        /// catch turns that into a failure.
        /// </summary>
        private static void DumpRow(DataTable table, int index)
        {
            DataRow row = table.Rows[index];
            Write("第 " + (index + 1) + " 行: IP=" + row["IP地址"] + " 状态=" + row["状态"] + " 发送=" + row["发送"]
                + " 接收=" + row["接收"] + " 丢失=" + row["丢失"] + " 丢包率=" + row["丢包率"] + " 成功率=" + row["成功率"]
                + " 平均延迟=" + row["平均延迟"] + " 抖动=" + row["抖动"] + " 速率=" + row["通信速率"]);
        }

        /// <summary>
        /// Passes when the control exists, is larger than 8 px each way and, if visibility is
        /// demanded and the form is shown, is visible. The detail reports size, visibility and the
        /// parent's type name.
        /// </summary>
        private static void CheckControl(ref int failures, Form form, List<Control> all, string text, bool mustBeVisible)
        {
            Control control = FindControlByText(all, text);
            bool visibleOk = !mustBeVisible || !form.Visible || (control != null && control.Visible);
            bool ok = control != null && visibleOk && control.Width > 8 && control.Height > 8;
            Control parent = control == null ? null : control.Parent;
            Check(ref failures, "控件「" + text + "」存在且尺寸正常", ok,
                control == null
                    ? "找不到"
                    : string.Format("{0}x{1} visible={2} 容器={3}", control.Width, control.Height, control.Visible,
                        parent == null ? "?" : parent.GetType().Name));
        }

        /// <summary>
        /// Calls a private instance method as an event handler with a null sender and
        /// EventArgs.Empty. A missing method is silently ignored, and an exception thrown inside it
        /// is logged as a hint without counting a failure.
        /// </summary>
        private static void InvokeHandler(MainForm form, string methodName)
        {
            MethodInfo method = typeof(MainForm).GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic);
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(form, new object[] { null, EventArgs.Empty });
            }
            catch (Exception ex)
            {
                Write("[提示] 调用 " + methodName + " 出错: " + ex.Message);
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on Text; returns null when no control matches.
        /// </summary>
        private static Control FindControlByText(List<Control> all, string text)
        {
            foreach (Control control in all)
            {
                if (control.Text == text)
                {
                    return control;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first grid in depth-first order, or null.
        /// </summary>
        private static DataGridView FindGrid(Control root)
        {
            foreach (Control control in AllChildren(root))
            {
                DataGridView grid = control as DataGridView;
                if (grid != null)
                {
                    return grid;
                }
            }
            return null;
        }

        /// <summary>
        /// Only multiline boxes qualify; the first one in depth-first order is returned.
        /// </summary>
        private static TextBox FindTextBox(Control root)
        {
            foreach (Control control in AllChildren(root))
            {
                TextBox textBox = control as TextBox;
                if (textBox != null && textBox.Multiline)
                {
                    return textBox;
                }
            }
            return null;
        }

        /// <summary>
        /// Lazy depth-first pre-order: each child is yielded before its own descendants, the same
        /// order CollectControls produces.
        /// </summary>
        private static IEnumerable<Control> AllChildren(Control root)
        {
            foreach (Control child in root.Controls)
            {
                yield return child;
                foreach (Control descendant in AllChildren(child))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// Eager version of the same pre-order walk, appending each child before its descendants.
        /// </summary>
        private static void CollectControls(Control root, List<Control> list, int depth)
        {
            foreach (Control child in root.Controls)
            {
                list.Add(child);
                CollectControls(child, list, depth + 1);
            }
        }

        /// <summary>
        /// Sums Left of the control and every ancestor including the form, e.g. 10 inside a panel
        /// at 20 on a form at 100 gives 130. Borders are not added, so the value is only for
        /// comparing controls within one form.
        /// </summary>
        private static int ScreenLeft(Control control)
        {
            int left = 0;
            for (Control current = control; current != null; current = current.Parent)
            {
                left += current.Left;
            }
            return left;
        }

        /// <summary>
        /// Counts ancestors: a control placed directly on the form gives 1, one inside a panel
        /// gives 2.
        /// </summary>
        private static int GetDepth(Control control)
        {
            int depth = 0;
            for (Control current = control.Parent; current != null; current = current.Parent)
            {
                depth++;
            }
            return depth;
        }

        /// <summary>
        /// Unlike InvokeHandler this has no try/catch, so an exception from RefreshDisplay
        /// propagates to the caller.
        /// </summary>
        private static void InvokeRefresh(MainForm form)
        {
            MethodInfo method = typeof(MainForm).GetMethod("RefreshDisplay", BindingFlags.Instance | BindingFlags.NonPublic);
            if (method != null)
            {
                method.Invoke(form, null);
            }
        }

        /// <summary>
        /// Searches the runtime type for a private instance field, so private fields declared in
        /// base classes are not found. Returns null when the field is missing or its value is not a
        /// T.
        /// </summary>
        private static T GetField<T>(object instance, string name) where T : class
        {
            FieldInfo field = instance.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
            if (field == null)
            {
                return default(T);
            }
            return field.GetValue(instance) as T;
        }

        private static int SelfTest()
        {
            _report = new StringBuilder();
            int failures = 0;

            ParseResult single = IpParser.Parse("192.168.1.1");
            Check(ref failures, "单个 IP", single.Hosts.Count == 1 && single.Hosts[0] == "192.168.1.1", single.Hosts.Count + " 个");

            ParseResult multi = IpParser.Parse("192.168.1.1, 192.168.1.2\n192.168.1.1");
            Check(ref failures, "多行/逗号/去重", multi.Hosts.Count == 2, multi.Hosts.Count + " 个");

            // Short form: the last-octet range 10-13 must expand inclusively to 4 hosts ending at
            // .13.
            ParseResult shortRange = IpParser.Parse("192.168.1.10-13");
            Check(ref failures, "简写 IP 段", shortRange.Hosts.Count == 4 && shortRange.Hosts[3] == "192.168.1.13",
                string.Join(",", shortRange.Hosts.ToArray()));

            ParseResult fullRange = IpParser.Parse("10.0.0.1-10.0.0.3");
            Check(ref failures, "完整 IP 段", fullRange.Hosts.Count == 3, string.Join(",", fullRange.Hosts.ToArray()));

            // /29 covers 8 addresses, .0 to .7; dropping the network .0 and the broadcast .7
            // leaves 6, starting at .1.
            ParseResult cidr = IpParser.Parse("192.168.5.0/29");
            Check(ref failures, "CIDR 网段(去网络号/广播)", cidr.Hosts.Count == 6 && cidr.Hosts[0] == "192.168.5.1",
                string.Join(",", cidr.Hosts.ToArray()));

            // All three entries must be reported as errors with no host kept, while the two
            // hostname cases below must be accepted as single hosts.
            ParseResult invalid = IpParser.Parse("abc.def, 1.2.3, 999.1.1.1");
            Check(ref failures, "非法输入被识别为错误", invalid.Hosts.Count == 0 && invalid.Errors.Count == 3,
                "目标=[" + string.Join(",", invalid.Hosts.ToArray()) + "] 错误=[" + string.Join(" | ", invalid.Errors.ToArray()) + "]");

            ParseResult hostName = IpParser.Parse("localhost");
            Check(ref failures, "主机名单段", hostName.Hosts.Count == 1 && hostName.Hosts[0] == "localhost", hostName.Hosts.Count + " 个");

            ParseResult dottedName = IpParser.Parse("pc1.corp.local");
            Check(ref failures, "主机名多段", dottedName.Hosts.Count == 1 && dottedName.Hosts[0] == "pc1.corp.local", dottedName.Hosts.Count + " 个");

            string subnet = IpParser.GetLocalSubnet();
            string rangeText = IpParser.ToRangeText(subnet);
            Write("本机 IP: " + IpParser.GetLocalAddress() + "    本机网段: " + subnet + "    简写: " + rangeText);

            // 512 must format as "512 B/s" without decimals, and 2048 as "2.0 KB/s".
            Check(ref failures, "速率格式化",
                PingEngine.FormatRate(512d) == "512 B/s" && PingEngine.FormatRate(2048d) == "2.0 KB/s",
                PingEngine.FormatRate(512d) + " / " + PingEngine.FormatRate(2048d));

            // Bytes 0, 1, 2, … 31: the increasing sequence PayloadMatchesDefault must accept for a
            // 32-byte payload, while the all-zero buffer below must be rejected.
            byte[] sequence = new byte[32];
            for (int i = 0; i < sequence.Length; i++)
            {
                sequence[i] = (byte)(i & 255);
            }
            bool sequenceMatches = PingEngine.PayloadMatchesDefault(32, sequence);
            byte[] zeros = new byte[32];
            bool zerosDiffer = !PingEngine.PayloadMatchesDefault(32, zeros);
            Check(ref failures, "探测包载荷与 .NET 默认写法一致(递增序列)", sequenceMatches,
                "前 8 字节=" + BitConverter.ToString(sequence, 0, 8));
            Check(ref failures, "载荷不再是全 0(已回退到已验证可用的写法)", zerosDiffer,
                "全 0 判断=" + (zerosDiffer ? "不同" : "相同"));

            string local = IpParser.GetLocalAddress();
            string gateway = null;
            if (!string.IsNullOrEmpty(local))
            {
                string[] parts = local.Split('.');
                if (parts.Length == 4)
                {
                    gateway = parts[0] + "." + parts[1] + "." + parts[2] + ".1";
                }
            }
            string gatewayMac = null;
            // ARP runs only when a gateway could be guessed; a missing answer is logged as
            // skipped, not counted as a failure.
            bool arpOk = !string.IsNullOrEmpty(gateway) && SystemPing.TryArp(gateway, out gatewayMac);
            Write("ARP 探测网关 " + gateway + ": " + (arpOk ? "在线, MAC=" + gatewayMac : "未响应（可能无网关或跨网段）"));
            if (arpOk)
            {
                Check(ref failures, "ARP 通道可用(能查到网关 MAC)", true, "网关 " + gateway + " -> " + gatewayMac);
            }
            else
            {
                Write("[跳过] 本环境 ARP 通道无响应, 未做断言(设备在线检测在有局域网权限的电脑上使用)");
            }

            try
            {
                PingEngine engine = new PingEngine();
                List<string> hosts = new List<string>();
                hosts.Add("127.0.0.1");
                hosts.Add("192.0.2.1");
                engine.Start(hosts, 32, 500, 200);
                Thread.Sleep(3200);
                // The counters read below are the ones left after Stop(true), about 3.2 s after
                // Start.
                engine.Stop(true);

                List<TargetStats> targets = engine.Targets;
                TargetStats loopback = targets[0];
                TargetStats unreachable = targets[1];
                bool usingSystem = engine.UsingSystemChannel;
                // Treated as restricted when the system channel is in use, the engine reports ICMP
                // as blocked, or a target's last error reads as access denied or contains the
                // marker word.
                bool restricted = usingSystem || engine.IcmpBlocked
                    || IsAccessDenied(loopback.LastError) || IsAccessDenied(unreachable.LastError)
                    || loopback.LastError.IndexOf("禁止", StringComparison.OrdinalIgnoreCase) >= 0;

                if (usingSystem)
                {
                    Write("[注意] 当前使用系统 Ping 通道(ping.exe)");
                    Check(ref failures, "兜底通道(ping.exe)可用", SystemPing.PingPath != null && loopback.Sent > 0,
                        "ping.exe=" + (SystemPing.PingPath ?? "找不到") + " 已发送=" + loopback.Sent
                        + " 收到=" + loopback.Recv + " 状态=" + loopback.StatusText);
                    // Loss must equal timeouts over sent as a percentage, e.g. 6 sent and 3
                    // timeouts give 50.0; with nothing sent the expected value is 0.
                    bool consistent = Math.Abs(loopback.LossRate
                        - (loopback.Sent == 0 ? 0d : (double)loopback.Timeout / loopback.Sent * 100d)) < 0.001;
                    Check(ref failures, "兜底通道丢包率与计数自洽", consistent,
                        "丢包率=" + loopback.LossRate.ToString("0.0") + "% 超时=" + loopback.Timeout + " 发送=" + loopback.Sent);
                }
                else if (restricted)
                {
                    Write("[注意] 本机安全策略不允许程序直接发 ICMP（" + loopback.LastError + "）");
                    Write("       软件自身的通道收不到回包(ping.exe 在本环境同样被拦)。");
                    Write("       在有正常网络权限的电脑上双击运行即可收到回包;");
                    Write("       若本机确实限制程序发 ICMP, 可在界面上勾选『使用系统 Ping 通道』。");
                    bool consistent = Math.Abs(loopback.LossRate
                        - (loopback.Sent == 0 ? 0d : (double)loopback.Timeout / loopback.Sent * 100d)) < 0.001;
                    Check(ref failures, "受限环境下丢包率与计数仍自洽", consistent,
                        "丢包率=" + loopback.LossRate.ToString("0.0") + "% 发送=" + loopback.Sent + " 超时=" + loopback.Timeout);
                    Check(ref failures, "受限环境下已正确标记禁止 ICMP", engine.IcmpBlocked, "IcmpBlocked=" + engine.IcmpBlocked);
                }
                else
                {
                    // Normal path: loopback needs at least 3 sends, all answered; the unreachable
                    // address needs at least 2 sends and no answer; and RTTs must satisfy min ≤
                    // max and min ≤ average.
                    Check(ref failures, "环回地址应全部成功",
                        loopback.Sent >= 3 && loopback.Recv == loopback.Sent && loopback.SuccessRate > 99.9,
                        string.Format("发送 {0} / 接收 {1} / 平均 {2:0.0} ms / 速率 {3}",
                            loopback.Sent, loopback.Recv, loopback.AvgRtt, PingEngine.FormatRate(loopback.RateBps)));
                    Check(ref failures, "不可达地址应丢包", unreachable.Sent >= 2 && unreachable.Recv == 0,
                        string.Format("发送 {0} / 接收 {1} / 丢包率 {2:0.0}%", unreachable.Sent, unreachable.Recv, unreachable.LossRate));
                    Check(ref failures, "往返时间统计合理",
                        loopback.RttMin >= 0 && loopback.RttMax >= loopback.RttMin && loopback.AvgRtt >= loopback.RttMin,
                        string.Format("最快 {0} / 最慢 {1} / 平均 {2:0.0}", loopback.RttMin, loopback.RttMax, loopback.AvgRtt));
                    Check(ref failures, "报表字段完整", loopback.StatusText == "正常" && unreachable.StatusText != "正常",
                        loopback.StatusText + " / " + unreachable.StatusText);
                }
                Write("诊断: 环回 出错=" + loopback.ExceptionCount + " 最后错误=" + loopback.LastError
                    + "  |  不可达 出错=" + unreachable.ExceptionCount + " 最后错误=" + unreachable.LastError);
            }
            catch (Exception ex)
            {
                // Any exception from the engine part counts as one failure, and only its message
                // is logged.
                failures++;
                Write("[失败] Ping 引擎异常: " + ex.Message);
            }

            Write(failures == 0 ? "自检结果: 全部通过" : "自检结果: 有 " + failures + " 项失败");
            try
            {
                string logPath = Path.Combine(Path.GetTempPath(), "LanPingTool.selftest.log");
                File.WriteAllText(logPath, _report.ToString(), new UTF8Encoding(true));
                Write("自检日志: " + logPath);
            }
            catch (Exception)
            {
            }
            return failures != 0 ? 1 : 0;
        }

        /// <summary>
        /// Appends to _report when a test mode has created it and echoes the line to the console;
        /// console errors are swallowed so logging never aborts a test.
        /// </summary>
        private static void Write(string line)
        {
            if (_report != null)
            {
                _report.AppendLine(line);
            }
            try
            {
                TextWriter output = Console.Out;
                if (output != null)
                {
                    output.WriteLine(line);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Null or empty gives false; otherwise matches the Chinese phrase or either English
        /// wording, ignoring case.
        /// </summary>
        private static bool IsAccessDenied(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                return false;
            }
            return message.IndexOf("拒绝访问", StringComparison.OrdinalIgnoreCase) >= 0
                || message.IndexOf("Access is denied", StringComparison.OrdinalIgnoreCase) >= 0
                || message.IndexOf("access denied", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Every assertion goes through here: a false result adds one to failures, and each result
        /// is logged as a pass or fail line with its detail.
        /// </summary>
        private static void Check(ref int failures, string name, bool ok, string detail)
        {
            if (!ok)
            {
                failures++;
            }
            Write((ok ? "[通过] " : "[失败] ") + name + "  -> " + detail);
        }
    }
}
