using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using 基站配置工具;

namespace TouchSocket.Tests
{
    // Ports 6099 and 60000 are fixed: every test here runs in one collection, one after another.
    [CollectionDefinition("fixed ports", DisableParallelization = true)]
    public class FixedPorts { }

    [Collection("fixed ports")]
    public class FirmwareUpdateTests
    {
        [Fact]
        public void UpdateSendsImageInPaddedBlocksWithLengthAndSum()
        {
            // Image(2500) gives 2500 seeded random bytes: two full 1024-byte blocks plus 452
            // bytes, so three blocks are sent.
            var image = Image(2500);
            using (var peer = new Peer())
            using (var dialog = new Dialog())
            {
                Assert.True(dialog.WaitFor("设备进入更新模式！"), dialog.Text);
                dialog.ClickUpdate(image);
                Assert.True(dialog.WaitFor("设备更新成功！"), dialog.Text);

                // The checksum is the plain byte sum kept to 16 bits, the value the dialog prints
                // after its checksum label.
                int sum = File.ReadAllBytes(image).Sum(b => b) & 0xFFFF;
                Assert.Contains("固件大小：2500Bytes\r\nCRC校验：" + sum, dialog.Text);
                // The start frame body is the length as four big-endian bytes, 2500 = 0x000009C4,
                // followed by the sum with its high byte first.
                Assert.Equal(new byte[] { 0x00, 0x00, 0x09, 0xC4, (byte)(sum >> 8), (byte)sum }, peer.Start);
                // Each block's first byte is its index, so 0, 1, 2 means three blocks in order.
                Assert.Equal(new byte[] { 0, 1, 2 }, peer.Blocks.Select(b => b[0]));
                // 3 * 1024 - 2500 = 572 zero bytes pad the last block. Skip(2) drops each block's
                // two leading bytes before the bodies are joined.
                var expected = File.ReadAllBytes(image).Concat(new byte[3 * 1024 - 2500]);
                Assert.Equal(expected, peer.Blocks.SelectMany(b => b.Skip(2)));
                Assert.True(peer.End);
            }
        }

        [Theory]
        [InlineData(0, -1, "设备更新错误！")]   // device reports 7A A4 for block 0
        [InlineData(-1, 0, "设备更新失败！1")]  // device stops answering at block 0
        public void UpdateStopsOnDeviceErrorOrSilence(int errorAt, int silentAt, string line)
        {
            var image = Image(2500);
            using (var peer = new Peer(errorAt, silentAt))
            using (var dialog = new Dialog())
            {
                Assert.True(dialog.WaitFor("设备进入更新模式！"), dialog.Text);
                dialog.ClickUpdate(image);
                Assert.True(dialog.WaitFor(line), dialog.Text);
                Assert.DoesNotContain("设备更新成功！", dialog.Text);
                // Either case stops after block 0: one block received and no end frame.
                Assert.Single(peer.Blocks);
                Assert.False(peer.End);
            }
        }

        [Theory]
        [InlineData(true)]   // closed once connected: the connection ends
        [InlineData(false)]  // closed before the station listens: no later attempt reaches it
        public void ClosingTheDialogEndsConnectingAndTheConnection(bool connected)
        {
            // When connected is true, Peer listens before the dialog starts; otherwise it is
            // created only after the dialog has closed.
            var peer = connected ? new Peer() : null;
            using (var dialog = new Dialog())
            {
                if (connected) Assert.True(dialog.WaitFor("设备进入更新模式！"), dialog.Text);
                dialog.Close();
                if (!connected) peer = new Peer();
                using (peer)
                    Assert.Equal(connected, peer.Ended.Wait(5000));
                Assert.Equal(connected, peer.Accepted);
            }
        }

        [Fact]
        public void UdpListenerRetriesWhilePortIsHeldAndCloseReleasesIt()
        {
            var holder = BindUdp60000();
            // InitUdp keeps trying to bind port 60000 while holder has it. Connected stays false
            // for the first second and must turn true within 5 s of the port being freed.
            ch9120_udp.InitUdp();
            Thread.Sleep(1000);
            Assert.False(ch9120_udp.Connected);
            holder.Close();
            Assert.True(SpinWait.SpinUntil(() => ch9120_udp.Connected, 5000));
            // While ch9120_udp holds the port, a socket without reuse cannot bind. After Close,
            // binding succeeds.
            Assert.Throws<SocketException>(() => BindUdp60000());
            ch9120_udp.Close();
            BindUdp60000().Close();
        }

        // Mono sets SO_REUSEADDR on its sockets; a socket without it shares the port with no one.
        static Socket BindUdp60000()
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
            socket.Bind(new IPEndPoint(IPAddress.Any, 60000));
            return socket;
        }

        static string Image(int length)
        {
            var bytes = new byte[length];
            // Seeding Random with the length gives the same bytes for the same length on every
            // run.
            new Random(length).NextBytes(bytes);
            var path = Path.Combine(Path.GetTempPath(), "fw_" + Guid.NewGuid().ToString("N") + ".bin");
            File.WriteAllBytes(path, bytes);
            return path;
        }

        // The fw_update dialog for 127.0.0.1, run on its own UI thread.
        sealed class Dialog : IDisposable
        {
            readonly fw_update form;
            readonly Thread ui;

            public Dialog()
            {
                fw_update created = null;
                var shown = new ManualResetEventSlim();
                // WinForms needs an STA thread with its own message loop. Application.Run returns
                // when the form closes, and that ends the thread.
                ui = new Thread(() =>
                {
                    created = new fw_update("127.0.0.1");
                    created.Shown += (s, e) => shown.Set();
                    Application.Run(created);
                });
                ui.SetApartmentState(ApartmentState.STA);
                // As a background thread, it cannot keep the test process alive if the form never
                // closes.
                ui.IsBackground = true;
                ui.Start();
                // Waits up to 10 s for Shown before the form is used from the test thread.
                shown.Wait(10000);
                form = created;
            }

            /// <summary>
            /// The TextBox belongs to the UI thread, so its text is read through Invoke.
            /// </summary>
            public string Text => (string)form.Invoke(new Func<string>(() => Field<TextBox>(form, "textBox1").Text));

            /// <summary>
            /// Polls the text until it contains line, returning false after 15 s.
            /// </summary>
            public bool WaitFor(string line) => SpinWait.SpinUntil(() => Text.Contains(line), 15000);

            // Clicks 开始更新固件 once the dialog is connected and picks the file in the dialog it opens, as a user would.
            public void ClickUpdate(string path)
            {
                // The Connected handler writes its line before it sets ConnectFlag; a user clicks once connected.
                Assert.True(SpinWait.SpinUntil(() => Field<bool>(form, "ConnectFlag"), 15000), Text);
                // The timer is started on the UI thread before button1 is clicked, because the
                // click opens a modal file dialog; the timer's ticks still run inside that
                // dialog's loop.
                form.BeginInvoke(new Action(() =>
                {
                    var timer = new System.Windows.Forms.Timer { Interval = 100 };
                    timer.Tick += (s, e) =>
                    {
                        // The file dialog shows as a form whose type is named DialogForm. Its
                        // owner field holds the FileDialog, whose private combo box and open
                        // button are driven directly.
                        var dialogForm = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm");
                        if (dialogForm == null) return;
                        timer.Stop();
                        var fileDialog = Field<FileDialog>(dialogForm, "owner");
                        Field<ComboBox>(fileDialog, "fileNameComboBox").Text = path;
                        Field<Button>(fileDialog, "openSaveButton").PerformClick();
                    };
                    timer.Start();
                    Field<Button>(form, "button1").PerformClick();
                }));
            }

            // Closes the dialog as its close box does.
            public void Close()
            {
                // Close runs on the UI thread. Join then waits up to 5 s for Application.Run to
                // return.
                form.Invoke(new Action(form.Close));
                ui.Join(5000);
            }

            public void Dispose()
            {
                // A test that already closed the dialog leaves the form disposed, so it is not
                // closed twice.
                if (!form.IsDisposed) Close();
            }
        }

        static T Field<T>(object target, string name)
        {
            // GetField with NonPublic does not return private fields declared on base classes, so
            // each type up the hierarchy is searched in turn.
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null) return (T)field.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        // A base station on 127.0.0.1:6099 that records what it receives; it can report an
        // error frame for one block or stop answering from one block on.
        sealed class Peer : IDisposable
        {
            readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 6099);
            public byte[] Start;
            public readonly List<byte[]> Blocks = new List<byte[]>();
            public bool End;
            public bool Accepted;
            public readonly ManualResetEventSlim Ended = new ManualResetEventSlim();

            public Peer(int errorAt = -1, int silentAt = -1)
            {
                // Listening starts in the constructor, before any dialog connects. Only one client
                // is ever accepted.
                listener.Start();
                new Thread(() => Serve(errorAt, silentAt)) { IsBackground = true }.Start();
            }

            void Serve(int errorAt, int silentAt)
            {
                try
                {
                    using (var client = listener.AcceptTcpClient())
                    {
                        Accepted = true;
                        client.NoDelay = true;
                        var s = client.GetStream();
                        var head = new byte[2];
                        // Each frame starts with two bytes, and the second picks the kind. The
                        // loop ends when the dialog closes the connection.
                        while (Read(s, head))
                        {
                            // Start frame: 6 more bytes, kept in Start, then a four-byte reply.
                            if (head[1] == 0xA1)
                            {
                                var start = new byte[6];
                                Read(s, start);
                                Start = start;
                                s.Write(new byte[] { 0x7A, 0xA1, 0x00, 0x01 }, 0, 4);
                            }
                            else if (head[1] == 0xA2)
                            {
                                // Data frame: two bytes with the block index first, then 1024
                                // bytes of data.
                                var block = new byte[2 + 1024];
                                Read(s, block);
                                Blocks.Add(block);
                                // For the errorAt block, an error frame carrying the block index
                                // goes out first. The normal reply may follow 300 ms later.
                                if (Blocks.Count - 1 == errorAt)
                                {
                                    s.Write(new byte[] { 0x7A, 0xA4, block[0], 0x00 }, 0, 4);
                                    Thread.Sleep(300);
                                }
                                // From the silentAt block on, no reply is sent, and silentAt -1
                                // answers every block. With silentAt 0, block 0 already gets no
                                // reply.
                                if (silentAt < 0 || Blocks.Count - 1 < silentAt)
                                    s.Write(new byte[] { 0x7A, 0xA2, block[0], 0x01 }, 0, 4);
                            }
                            else if (head[1] == 0xA3)
                            {
                                // End frame: 2 more bytes are read and dropped.
                                Read(s, new byte[2]);
                                End = true;
                                s.Write(new byte[] { 0x7A, 0xA3, 0x00, 0x01 }, 0, 4);
                            }
                        }
                    }
                }
                catch (Exception) { } // connection or listener closed
                // Set however Serve ends: the dialog closed the connection, a read failed, or the
                // listener was stopped before anyone connected.
                Ended.Set();
            }

            /// <summary>
            /// Fills the whole buffer from possibly partial reads, and returns false if the stream
            /// ends first.
            /// </summary>
            static bool Read(Stream s, byte[] buffer)
            {
                for (int read = 0, n; read < buffer.Length; read += n)
                    if ((n = s.Read(buffer, read, buffer.Length - read)) == 0) return false;
                return true;
            }

            /// <summary>
            /// Stopping the listener makes a pending AcceptTcpClient throw, which ends Serve.
            /// </summary>
            public void Dispose() => listener.Stop();
        }
    }
}
