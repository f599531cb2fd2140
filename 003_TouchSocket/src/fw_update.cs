/*
 * Runs a firmware download to a device over TCP port 6099 from a small dialog. The constructor
 * starts a timer that retries the connection every three seconds, and a successful connect sets
 * ConnectFlag. The button checks that flag, reads a .bin file, sums its bytes and starts
 * StartUpdate on a worker thread. StartUpdate sends an erase command, then 1024-byte data frames
 * one at a time, then a finish command, and after each send it waits on a flag that the Received
 * handler sets from the device's reply. The worker and the receive callback share these flags and
 * counters, and all text reaches the textbox through Invoke.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using TouchSocket.Core;
using TouchSocket.Sockets;
using System.IO;
using System.Timers;

namespace 基站配置工具
{
    public partial class fw_update : Form
    {
        /// <summary>
        /// Set by the Connected handler and cleared by Closed; the button only starts an update
        /// while it is true.
        /// </summary>
        bool ConnectFlag = false;
        TcpClient tcpClient = new TcpClient();
        string IpAddress = "";

        /// <summary>
        /// Reply flags set by the Received handler; StartUpdate polls each one and clears it again
        /// once it has consumed that reply.
        /// </summary>
        bool FlashEraseSuccess = false;
        bool FlashWriteSuccess = false;
        bool FlashWriteComplete = false;
        byte FlashWriteCnt = 0;
        /// <summary>
        /// Sequence byte echoed in the device's last write reply, compared against FlashWriteCnt.
        /// </summary>
        byte FlashWriteRetCnt = 0;
        bool FlashWriteError = false;
        /// <summary>
        /// Plain sum of every file byte, built in button1_Click; the erase frame carries only its
        /// low 16 bits.
        /// </summary>
        int file_crc = 0;
        /// <summary>
        /// Bytes already acknowledged, advanced by 1024 per block, while FlashCnt is the index of
        /// the next 1024-byte block.
        /// </summary>
        int UpdateBytesCnt = 0;
        byte[] fw_update_file;
        int FlashCnt = 0;
        public fw_update(string ip)
        {
            InitializeComponent();
            StartPosition = FormStartPosition.CenterScreen;
            IpAddress = ip;
            ConnectDevice();

            textBox1.AppendText("等待设备进入固件升级模式！\r\n");
        }
        /// <summary>
        /// Connect stops this timer before each attempt and disposes it once connected.
        /// </summary>
        System.Timers.Timer ConnectTimer = new System.Timers.Timer(3000);
        /// <summary>
        /// Returns an empty array when the dialog is cancelled, which the caller treats as no
        /// firmware chosen; otherwise the whole file is read into memory at once.
        /// </summary>
        public static byte[] OpenBinFile()
        {
            byte[] sendData = new byte[0];
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;//设置文件开始位置
            openFile.Filter = "bin文件(*.bin)|*.bin";//设置文件后缀
            openFile.Multiselect = false;//不可同时选中多个文件
            if (openFile.ShowDialog() == DialogResult.OK)//判断是否获取到文件
            {
                System.IO.FileStream fs = new FileStream(openFile.FileName, FileMode.Open);
                System.IO.BinaryReader binaryR = new BinaryReader(fs, Encoding.UTF8);
                int length = (int)fs.Length;//整数长度
                sendData = binaryR.ReadBytes(length);
                binaryR.Close();
            }
            return sendData;
        }
        private void button1_Click(object sender, EventArgs e)
        {
            if(ConnectFlag == true)
            {
                fw_update_file = OpenBinFile();
                if (fw_update_file.Length == 0)
                {
                    textBox1.AppendText("请选择固件！\r\n");
                    return;
                }
                
                // Example: bytes 0x10 and 0xFF give 0x10F, shown as 271 after masking to 16 bits.
                for (int i = 0; i < fw_update_file.Length; i++)
                {
                    file_crc += fw_update_file[i];
                }
                textBox1.AppendText("固件大小：" + fw_update_file.Length.ToString() + "Bytes\r\n");
                textBox1.AppendText("CRC校验：" + (file_crc & 0xffff).ToString() + "\r\n");

                // The update blocks in wait loops, so it runs off the UI thread; disabling the
                // button prevents a second run in parallel.
                Thread myth = new Thread(new ThreadStart(StartUpdate));
                myth.Start();
                button1.Enabled = false;
            }
            else
            {
                textBox1.AppendText("请等待设备进入更新模式！\r\n");
            }
        }
        public void ConnectDevice()
        {
            // Connection events fire off the UI thread, hence Invoke for the textbox.
            tcpClient.Connected = (client, e) => { this.Invoke(new Action(() => { textBox1.AppendText("设备进入更新模式！\r\n"); })); ConnectFlag = true; return EasyTask.CompletedTask; };
            tcpClient.Closed += (client, e) => { ConnectFlag = false; return EasyTask.CompletedTask; };
            tcpClient.Received += (client, e) =>
            {
                //终端上报数据
                var data = e.ByteBlock.Span;
                
                // Replies start with 0x7A, byte 1 echoes the command (A1 erase, A2 write, A3
                // finish), byte 3 equal to 0x01 marks success and byte 2 of a write reply holds
                // the block sequence; an A4 frame sets the error flag whatever its status.
                if(data[0] == 0x7a && data[1] == 0xA1 && data[3]==0x01)
                {
                    FlashEraseSuccess = true;
                }
                else if(data[0] == 0x7a && data[1] == 0xA2 && data[3] == 0x01)
                {
                    FlashWriteRetCnt = data[2];
                    FlashWriteSuccess = true;
                }
                else if (data[0] == 0x7a && data[1] == 0xA3 && data[3] == 0x01)
                {
                    FlashWriteComplete = true;
                }
                else if (data[0] == 0x7a && data[1] == 0xA4 )
                {
                    FlashWriteError = true;
                }
                return EasyTask.CompletedTask;
            };
            tcpClient.Setup(new TouchSocketConfig()
                .SetRemoteIPHost(new IPHost(IpAddress + ":6099"))
                .ConfigurePlugins(a => {
                    a.UseTcpReconnection();
                }));
            ConnectTimer.Elapsed += new System.Timers.ElapsedEventHandler(Connect);
            ConnectTimer.AutoReset = true;
            ConnectTimer.Start();
            // Closing the dialog ends the connect retries and the connection with it.
            FormClosed += (s, e) => { ConnectTimer.Dispose(); tcpClient.Close(); };
        }
        /// <summary>
        /// The timer is stopped first so the next tick cannot overlap a slow attempt; on failure it
        /// is restarted, and the inner catch absorbs the exception Start throws once the timer has
        /// been disposed, as on form close.
        /// </summary>
        private void Connect(object source, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                ConnectTimer.Stop();
                tcpClient.Connect();
                ConnectTimer.Dispose();
            }
            catch (Exception)
            {
                try { ConnectTimer.Start(); } catch { };
            }
        }

        public void StartUpdate()
        {
            // Cleared so replies left over from an earlier run are not taken as answers to this
            // one.
            FlashEraseSuccess = false;
            FlashWriteSuccess = false;
            FlashWriteComplete = false;
            FlashWriteCnt = 0;
            FlashWriteRetCnt = 0;
            FlashWriteError = false;
            UpdateBytesCnt = 0;

            int len = fw_update_file.Length;
            // Erase frame: 0x7A, 0xA1, length as four bytes high first, then the checksum as two
            // bytes high first; a 5000-byte file sends length bytes 00 00 13 88.
            tcpClient.SendAsync(new byte[] { 0x7a, 0xA1, (byte)((len >> 24) & 0xff),(byte)((len >> 16) & 0xff),(byte)((len >> 8) & 0xff),(byte)(len & 0xff),(byte)((file_crc >> 8) & 0xff),(byte)((file_crc & 0xff)) });
            // Spins on the flag until the receive handler sets it or ten seconds pass.
            CancellationTokenSource ts = new CancellationTokenSource(10000);
            while (FlashEraseSuccess == false)
            {
                if (ts.IsCancellationRequested == true)
                {
                    this.Invoke(new Action(() => { textBox1.AppendText("设备擦除失败！\r\n"); }));
                    return;
                }
            }
            FlashEraseSuccess = false;
            this.Invoke(new Action(() => { textBox1.AppendText("设备擦除成功！\r\n"); }));

            // Blocks between progress lines, about five lines per file; a 20480-byte file has 20
            // blocks, so progress is printed at blocks 0, 4, 8 and so on. Max keeps it at least 1
            // for files under 5 KB so the modulo below never divides by zero.
            int progressStep = Math.Max(1, (fw_update_file.Length / 1024) / 5);
            while (true)
            {
                Thread.Sleep(50);
                // Four header bytes (0x7A, 0xA2, sequence, 0) plus 1024 payload bytes; past the
                // end of the file the payload is padded with zeros.
                byte[] fw_data = new byte[1024 + 4];
                fw_data[0] = 0x7A;
                fw_data[1] = 0xA2;
                fw_data[2] = FlashWriteCnt;
                fw_data[3] = 0;
                int i = 0;
                for (i = 0; i < 1024; i++)
                {

                    if (((FlashCnt * 1024) + i) >= fw_update_file.Length)
                    {
                        fw_data[i + 4] = 0;
                    }
                    else
                    {
                        fw_data[i + 4] = fw_update_file[(FlashCnt * 1024) + i];
                    }

                }
                tcpClient.Send(fw_data);
                // Each block must be acknowledged within one second.
                CancellationTokenSource ts1 = new CancellationTokenSource(1000);
                while (FlashWriteSuccess == false)
                {
                    if (ts1.IsCancellationRequested == true)
                    {
                        this.Invoke(new Action(() => { textBox1.AppendText("设备更新失败！1\r\n"); }));
                        return;
                    }
                }
                FlashWriteSuccess = false;
                // FlashWriteCnt is a byte, so the sequence wraps from 255 to 0, as does the single
                // byte the device echoes.
                if (FlashWriteCnt != FlashWriteRetCnt)
                {
                    this.Invoke(new Action(() => { textBox1.AppendText("设备更新失败！2\r\n"); }));
                    return;
                }
                if ((UpdateBytesCnt / 1024) % progressStep == 0)
                {
                    this.Invoke(new Action(() => { textBox1.AppendText("更新进度：" + (((double)UpdateBytesCnt / fw_update_file.Length) * 100).ToString("f1") + "%" + "\r\n"); }));
                }
                
                // Detects the last block: for a 2500-byte file, blocks go out at offsets 0, 1024
                // and 2048, and at 2048 the sum 3072 reaches 2500, so the finish command follows.
                if (UpdateBytesCnt + 1024 >= fw_update_file.Length)
                {
                    // Fixed finish frame; the device gets five seconds to confirm.
                    tcpClient.SendAsync(new byte[] { 0x7A, 0xA3, 0x00,0x79 });
                    CancellationTokenSource ts2 = new CancellationTokenSource(5000);
                    while (FlashWriteComplete == false)
                    {
                        if (ts2.IsCancellationRequested == true)
                        {
                            this.Invoke(new Action(() => { textBox1.AppendText("设备更新失败！3\r\n"); }));
                            return;
                        } 
                    }
                    FlashWriteComplete = false;
                    this.Invoke(new Action(() => { textBox1.AppendText("设备更新成功！\r\n"); tcpClient.Close(); }));
                    return;
                }
                // The error flag is only checked after a non-final block has been acknowledged.
                if(FlashWriteError)
                {
                    this.Invoke(new Action(() => { textBox1.AppendText("设备更新错误！\r\n"); }));
                    return;
                }
                // Sequence, block index and byte count advance together, only after a matching
                // acknowledgement.
                FlashWriteCnt++;
                FlashCnt++;
                UpdateBytesCnt += 1024;
            }
        }
    }
}
