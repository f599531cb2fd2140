/*
 * Drives MainForm without showing it. Private controls are set and private click handlers are
 * invoked through reflection. The test thread pumps Windows messages itself, so the form's timers
 * and queued callbacks run. Each test starts a loopback ping through StartLoopback, lets it run,
 * and then checks the result table, the summary label, the clipboard, the CSV export or the
 * engine's rate. During export a Forms timer answers the modal dialogs, because the export handler
 * returns only once they are closed. Tests in this assembly run one at a time.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanPing.Tests
{
    // The main window's handlers, called as its buttons call them, on 127.0.0.1 over 常规 Ping.
    public class MainFormTests
    {
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Reads a private instance field of MainForm by name. A wrong name or type throws when the
        /// test runs.
        /// </summary>
        static T Field<T>(MainForm f, string name) { return (T)typeof(MainForm).GetField(name, Any).GetValue(f); }

        /// <summary>
        /// Calls a private event handler with the form as sender and empty event args, as a button
        /// click would.
        /// </summary>
        static void Click(MainForm f, string handler) { typeof(MainForm).GetMethod(handler, Any).Invoke(f, new object[] { f, EventArgs.Empty }); }

        /// <summary>
        /// The test thread owns the form, so sleeping alone would stall it. Calling DoEvents every
        /// 20 ms lets timer ticks and BeginInvoke callbacks run for about ms milliseconds.
        /// </summary>
        static void Pump(int ms)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < ms) { Application.DoEvents(); Thread.Sleep(20); }
        }

        static MainForm StartLoopback()
        {
            MainForm f = new MainForm();
            // Reading Handle creates the window handle, which the form's timers and BeginInvoke
            // need even though the form is never shown.
            IntPtr handle = f.Handle;
            Field<TextBox>(f, "_txtTargets").Text = "127.0.0.1";
            Field<ComboBox>(f, "_cmbChannel").SelectedItem = "常规 Ping";
            // With 200 ms between pings, the 1500 ms pump leaves room for several replies; the
            // first test asks for at least 3.
            Field<NumericUpDown>(f, "_numInterval").Value = 200;
            Click(f, "OnStartClick");
            return f;
        }

        static string Summary(MainForm f) { return Field<Label>(f, "_lblSummary").Text; }

        [Fact]
        public void StartStopCopyExportClear()
        {
            using (MainForm f = StartLoopback())
            {
                Pump(1500);
                Click(f, "OnStopClick");
                Pump(200); // lets the engine's queued Completed callback run
                DataRow row = Field<DataTable>(f, "_table").Rows[0];
                Assert.Equal("正常", row["状态"]);
                Assert.True((int)row["接收"] >= 3);
                Assert.StartsWith("测试已结束：用时", Summary(f));

                Click(f, "OnCopyClick");
                Assert.Contains("127.0.0.1\t正常\t", Clipboard.GetText());

                // The save dialog opens on the desktop folder, here a fresh one, and is accepted
                // with the offered file name; the "open folder?" box is closed.
                string dir = Path.Combine(Path.GetTempPath(), "lanping-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
                Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", dir);
                int ticks = 0;
                var answer = new System.Windows.Forms.Timer { Interval = 200 };
                // Every 200 ms the timer answers the open dialog. After 25 ticks, about 5 s, it
                // closes even the save dialog, so a dialog that never accepts cannot hang the
                // test.
                answer.Tick += delegate { AnswerDialogs(f, ++ticks > 25); };
                answer.Start();
                // Returns only after the save dialog and the follow-up box are gone; the timer's
                // ticks run inside their modal loops.
                Click(f, "OnExportClick");
                answer.Stop();
                Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", null);
                string[] saved = Directory.GetFiles(dir, "*.csv");
                // Exactly one CSV file is expected. Otherwise text stays empty and the Contains
                // checks below fail.
                string text = saved.Length == 1 ? File.ReadAllText(saved[0]) : "";
                Directory.Delete(dir, true);
                Assert.Contains("总发送,", text);
                Assert.Contains("\n127.0.0.1,正常,", text);
                Assert.Equal("结果已保存到：" + saved[0], Summary(f));

                Click(f, "OnClearClick");
                Assert.Equal(0, Field<DataTable>(f, "_table").Rows.Count);
                Assert.Equal("", Field<TextBox>(f, "_txtTargets").Text);
            }
        }

        // Answers the topmost dialog: the save dialog is accepted, any other box is closed.
        static void AnswerDialogs(MainForm main, bool giveUp)
        {
            // The last open form other than the main window is taken as the topmost dialog.
            Form top = null;
            foreach (Form open in Application.OpenForms)
                if (open != main) top = open;
            if (top == null) return;
            if (top.GetType().Name == "DialogForm" && !giveUp)
                top.BeginInvoke((MethodInvoker)((Button)top.AcceptButton).PerformClick);
            else
                top.Close();
        }

        [Fact]
        public void RateComesFromOneSamplerAndStaysAfterStop()
        {
            using (MainForm f = StartLoopback())
            {
                Pump(1500);
                TargetStats t = Field<PingEngine>(f, "_engine").Targets[0];
                double rate = t.RateBps;
                Assert.True(rate > 0);
                // The window's own 1 s timer firing must not move the engine's rate.
                typeof(System.Windows.Forms.Timer).GetMethod("OnTick", Any)
                    .Invoke(Field<System.Windows.Forms.Timer>(f, "_sampleTimer"), new object[] { EventArgs.Empty });
                Assert.Equal(rate, t.RateBps);
                Click(f, "OnStopClick");
                // Right after stopping, the row still shows a rate rather than the zero string.
                Assert.NotEqual("0 B/s", Field<DataTable>(f, "_table").Rows[0]["通信速率"]);
            }
        }
    }
}
