/*
 * Reports the on-shift head count to the platform on a repeating timer. Callers of
 * PersonsPointDataCall queue OnlinePeopleInfo snapshots. Each tick builds one record from the head
 * of the queue, replaces the whole queue, and posts a signed JSON request. Exceptions raised while
 * building or sending are caught in the timer callback and logged.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using 隧道施工人员安全管理系统_WEB_.Config;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.Websocket.Event;


using static IoTClient.Clients.Modbus.ModbusRtuClient;
using Quartz.Job;
using log4net.Repository.Hierarchy;
using Log = 隧道施工人员安全管理系统_WEB_.MyClass.Log;
using log4net.Plugin;
using Newtonsoft.Json.Linq;
using Quartz.Listener;
using Quartz.Logging;
using Newtonsoft.Json;
using System.Timers;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.PlatformApi.ChongQingPlatform1
{
    public class CQPlatformPushOnlinePersons
    {
        private PlatformChongQing1 PlatformConfig;
        /// <summary>
        /// Created with the instance, so the first tick sees an empty queue rather than null.
        /// SendMessageAsync swaps in a fresh instance after each successful build.
        /// </summary>
        private ConcurrentQueue<OnlinePeopleInfo> OnlinePeopleInfoData = new ConcurrentQueue<OnlinePeopleInfo>();
        private System.Timers.Timer _timer;
        public CQPlatformPushOnlinePersons(PlatformChongQing1 config) {
            this.PlatformConfig = config;
        }
        public void Start() {
            // The period is configured in seconds and converted to milliseconds.
            this._timer = new System.Timers.Timer(this.PlatformConfig.CQ_Configuration.Device_people_count.DataTransferPeriod * 1000);
            this._timer.Elapsed += OnTimerCallback;
            this._timer.AutoReset = true; // Set to repeat each time the interval elapses
            this._timer.Enabled = true; // Start the timer
        }
        private async void OnTimerCallback(object sender, ElapsedEventArgs e)
        {
            try
            {
                await this.SendMessageAsync();
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the next tick still runs on schedule.
                LogHelper.Error($"上报当班人数给重庆市智慧工地监管平台发生错误 {ex.Message}");
            }
        }
        private void PersonsPointDataCall(OnlinePeopleInfo data)
        {
            this.OnlinePeopleInfoData.Enqueue(data);
        }
        private async Task<bool> SendMessageAsync()
        {
            // With nothing queued, nothing is sent and the queue is left as it is.
            if (this.CreateOnlinePeopleInfoData(out JObject json_object)==false) {
                return false;
            }
            // Replaces the queue after the payload is built, dropping every snapshot queued so
            // far, including any added during the build. With three snapshots queued, only the
            // oldest is sent and all three are discarded. If building throws, this line is never
            // reached and the snapshots stay queued for the next tick.
            this.OnlinePeopleInfoData =new ConcurrentQueue<OnlinePeopleInfo>();
            string post_data = JsonConvert.SerializeObject(json_object);

            string method = "POST";
            string requestURI = this.PlatformConfig.CQ_Configuration.Device_people_count.ProjectUploadUrl.Replace("{{ProjectGuid}}", this.PlatformConfig.ProjectUid);
            string datestring = DateTime.Now.ToString(@"yyyy-MM-dd\THH:mm:ssK", System.Globalization.CultureInfo.InvariantCulture);
            string nonce = CQPlatformPersonsInfo.GenerateRandomNumberString(16);
            string stringToSign = this.buildStringToSign(method, "/api" + requestURI, datestring, nonce);
            string signature = CQPlatformPersonsInfo.ComputeHmacSha256Hex(stringToSign, this.PlatformConfig.SK);
            var headers = new List<KeyValuePair<string, string>>()
            {
                new( "X-BDP-Timestamp", datestring),
                new("X-BDP-Nonce", nonce),
                new("X-BDP-AccessKey", this.PlatformConfig.AK),
                new("X-BDP-Sign", signature)
            };
            string url = this.PlatformConfig.UploadUrl + "/api" + requestURI;

            string retStr = await Socket9120WebSocketServer.SendHttpRequest(headers, "application/json", url, method, post_data);
            if (!string.IsNullOrEmpty(retStr))
            {
                return false;
            }

            return true;
        }
        private bool CreateOnlinePeopleInfoData(out JObject Ret) {
            Ret = null;
            if (this.OnlinePeopleInfoData == null || this.OnlinePeopleInfoData.IsEmpty)
            {
                return false;
            }

        // 当班在线人员  
        DateTime now = DateTime.Now;

        String XC_Code =null;
        // The null-forgiving operator only silences the compiler. If no subscription matches the
        // head item's FactorKN and FactorCode, reading PlatformUID throws and the callback logs
        // it.
        XC_Code =PlatformConfig.MQTT_Subs.FirstOrDefault(c => c.ServerKN == this.OnlinePeopleInfoData.First().FactorKN
                && c.PointCode == this.OnlinePeopleInfoData.First().FactorCode)!.PlatformUID;

        // First() on the concurrent queue reads the oldest entry without removing it.
        var item = this.OnlinePeopleInfoData.First();

            // absenPeopleNumber and absentValue both carry AbsentSize. ifabsent turns the boolean
            // into 1 or 0, and absentValueName is sent as JSON null.
            var dequeue = new JObject
            {
                ["code"] = XC_Code,
                ["recTime"] = item.RecTime.ToString("yyyy-MM-dd HH:mm:ss"),
                ["type"] = 1,
                ["absentValueName"] = null,
                ["number"] = item.OnlinePeople,
                ["absenPeopleNumber"] = item.AbsentSize,
                ["ifabsent"] = item.IfAbsent ? 1 : 0,
                ["absentValue"] = item.AbsentSize,
            };

            // data is a one-element array holding the single record.
            Ret= new JObject
            {
                ["completeDatetime"] = now.ToString("yyyy-MM-dd HH:mm:ss"),
                ["projectGuid"] = Socket9120WebSocketServer.ProjectConfig.ProjectUid,
                ["data"]=new JArray(dequeue)
            };

            return true;
        }
        /// <summary>
        /// Fields go in fixed order as key=value pairs joined by "&amp;", with the method
        /// upper-cased.
        /// </summary>
        private string buildStringToSign(string method, string requestURI, string timestamp, string nonce)
        {
            // 构造待签名字符串
            string stringToSign =
                $"method={method.ToUpper()}&" +
                $"requestURI={requestURI}&" +
                $"timestamp={timestamp}&" +
                $"nonce={nonce}";

            return stringToSign;
        }
        /// <summary>
        /// Each random byte becomes one digit by taking it modulo 10.
        /// </summary>
        public static string GenerateRandomNumberString(int length)
        {
            const string chars = "0123456789";
            byte[] randomBytes = new byte[length];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(randomBytes);
            }
            char[] stringChars = new char[length];

            for (int i = 0; i < length; i++)
            {
                stringChars[i] = chars[randomBytes[i] % chars.Length];
            }

            return new string(stringChars);
        }
        /// <summary>
        /// Returns the 64-character lowercase hex HMAC-SHA256 of the UTF-8 message.
        /// </summary>
        public static string ComputeHmacSha256Hex(string message, string secret)
        {
            // 将密钥和消息转换为字节数组
            byte[] keyBytes = Encoding.UTF8.GetBytes(secret);
            byte[] messageBytes = Encoding.UTF8.GetBytes(message);

            // 创建 HMAC-SHA256 实例
            using (HMACSHA256 hmac = new HMACSHA256(keyBytes))
            {
                // 计算 HMAC-SHA256 哈希
                byte[] hashBytes = hmac.ComputeHash(messageBytes);

                // 将哈希值转换为十六进制小写字符串
                StringBuilder hexString = new StringBuilder();
                foreach (byte b in hashBytes)
                {
                    hexString.Append(b.ToString("x2")); // 小写 hex 表示
                }

                return hexString.ToString();
            }
        }

    }
}
