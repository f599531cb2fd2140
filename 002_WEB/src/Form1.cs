/*
 * Main window of the server: on load it starts a background loop that mirrors LogHelper.LogText
 * into the text box. It then initialises statistics, settings timers, devices and the SIP server,
 * and finally the HTTP service on the port set in HttpPort. Its buttons open configured web pages,
 * show the activation state and machine code, restart the HTTP service or minimise the window. On
 * closing it ends the log loop, closes the HTTP service and closes the devices.
 */
using System;
using System.Windows.Forms;
using 隧道施工人员安全管理系统_WEB_.Services;
using System.Net.Sockets;
using 隧道施工人员安全管理系统_WEB_.Device.VideoMonitorDevice;
using System.Configuration;
using System.Threading;
using 隧道施工人员安全管理系统_WEB_.AuthAttributes;
using 隧道施工人员安全管理系统_WEB_.Statistics;
using 隧道施工人员安全管理系统_WEB_.Device.EMDevice;
using 隧道施工人员安全管理系统_WEB_.PointingDevice;
using 隧道施工人员安全管理系统_WEB_.Device.FaceDevice;
using 隧道施工人员安全管理系统_WEB_.FaceDevice;
using 隧道施工人员安全管理系统_WEB_.UserApplication;


namespace 隧道施工人员安全管理系统_WEB_
{
    public partial class Form1 : Form
    {
        #region Fields
        private HttpService _http;
        private SIPSorceryGb28181 SIP;
        #endregion

        /// <summary>
        /// ReadLogText polls this every 500 ms, so clearing it in Form1_FormClosing ends the loop
        /// within about half a second.
        /// </summary>
        public bool LogReadThread;
        public static int RequestCount;



        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            Init();
        }

        private void Init()
        {
            // Set before the thread starts so its loop runs at least once.
            LogReadThread = true;
            // A background thread does not keep the process alive after the form closes.
            new Thread(ReadLogText) { IsBackground = true }.Start();
            UserAuth.Init();
            SafeDistanceStatistics.Init();
            PersonsStatistics.Init(out string PersonsInitMessage);
            LogHelper.Info(PersonsInitMessage);
            CarStatistics.Init(out _);
            // Reads the settings and starts the periodic save timers.
            new SysInit().ConfigInit();
            LocationQuery.Init();
            AreaSubdomainStatistics.Init();
            EMDeviceInit.Init();
            PointingDeviceInit.Init();
            FaceDeviceInit.Init();
            RuiYingGeneralFace.StartClientConnect();
            DevicesStatus.Bft.SDSBfts.Init();
            SoftwareDataSource.SDBeaconAnchorDevice.Init();
            DevicesStatus.FreeSWITCH.SDSGB28181VideosState.Init();
            Device.VideoMonitorDevice.SIPSorcery.ZlmediaKitGb28181.StartSipServer();
            Device.KeyAlarm.LC_KeyAlarm.Init();
            Device.AccessDevice.AccessDeviceInit.Init();
            // The HTTP service is started last, after all the modules above.
            InitHttpService();
        }


        private async void WebApiInit()
        {
            // Throws if HttpPort is missing or not an integer.
            int port = int.Parse(ConfigurationManager.AppSettings["HttpPort"]);
            _http = new HttpService(port);
            await _http.StartHttpServer();
            // Logged only once StartHttpServer has completed.
            LogHelper.Info($"HTTP服务已启动, 端口 {port}");
        }

        private async void WebApiClose()
        {
            if (_http != null)
            {
                await _http.CloseHttpServer();
            }
        }

        /// <summary>
        /// 重启HTTP服务
        /// </summary>
        private async void button4_Click(object sender, EventArgs e)
        {
            if (_http != null)
            {
                // Closing is awaited first so the old server releases the port before a new
                // HttpService binds to the same port.
                await _http.CloseHttpServer();
            }
            WebApiInit();
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            LogReadThread = false;
            // WebApiClose returns at its first await, so the device closes below run without
            // waiting for the HTTP server to finish closing.
            WebApiClose();
            EMDeviceInit.Close();
            PointingDeviceInit.Close();
            FaceDeviceInit.Close();
            RuiYingGeneralFace.Close();
            // Instance may be null, and then there is nothing to close.
            Device.KeyAlarm.LC_KeyAlarm.Instance?.Close();
            Device.AccessDevice.AccessDeviceInit.Close();
        }


        public void ReadLogText()
        {
            string shown = null;
            while (LogReadThread)
            {
                string text = string.Join(Environment.NewLine, LogHelper.LogText);
                // The box is updated only when the joined log text changes.
                if (text != shown)
                {
                    DebugDisplayStr(text);
                    shown = text;
                }
                Thread.Sleep(500);
            }
        }

        public void DebugDisplayStr(string strData)
        {
            // Text produced before the handle exists is skipped, and is not shown until the log
            // changes again.
            if (LogTextBox.IsHandleCreated)
            {
                // BeginInvoke runs the assignment on the UI thread and returns without waiting.
                LogTextBox.BeginInvoke(new Action(() => LogTextBox.Text = strData));
            }
        }
        /// <summary>
        /// 登录页面按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoginBtn_Click(object sender, EventArgs e)
        {
            OpenPage(ConfigurationManager.AppSettings["LoginPageUrl"]);
        }
        /// <summary>
        /// 激活相关按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ActivetionBtn_Click(object sender, EventArgs e)
        {
            // Shows "已激活" when active; otherwise it shows the error message returned by
            // GetActivetionState.
            string state = SystemActivetion.GetActivetionState(out string ErrMessage) ? "已激活" : ErrMessage;
            MessageBox.Show($"激活状态: {state}\r\n机器码: {MachineCode.GetMachineCodeString()}", "激活");
        }

        private void UserManagementBtn_Click(object sender, EventArgs e)
        {
            OpenPage(ConfigurationManager.AppSettings["UserManagementPageUrl"]);
        }

        /// <summary>
        /// Opens a page of the web client in the default browser.
        /// </summary>
        private void OpenPage(string url)
        {
            try
            {
                // A URL passed to Process.Start opens in the default browser. Failures are logged,
                // including a null URL when the setting is absent.
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception ex)
            {
                LogHelper.Error($"打开页面失败: {url}", ex);
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {

        }

        private void button3_Click(object sender, EventArgs e)
        {

        }




        private void button1_Click(object sender, EventArgs e)
        {

        }

        private void MinimizedBtn_Click(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
        }

        private void button1_Click_1(object sender, EventArgs e)
        {

        }

        private void InitHttpService()
        {
            WebApiInit();
        }

        private void TranPendingPlay()
        {
        }
    }
}
