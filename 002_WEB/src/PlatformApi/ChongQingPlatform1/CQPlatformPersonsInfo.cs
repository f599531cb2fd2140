/*
 * Posts a snapshot of every current person-location entry to the platform on a repeating timer.
 * Start creates the timer from the configured period. Each tick runs SendMessageAsync, which
 * builds the JSON body from Socket9120WebSocketServer.technologyData.personData, signs the request
 * with HMAC-SHA256 over method, path, timestamp and nonce, and posts it through
 * Socket9120WebSocketServer.SendHttpRequest. The static digit and HMAC helpers are public and are
 * also called by the other upload classes in this namespace.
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

namespace 隧道施工人员安全管理系统_WEB_.PlatformApi.ChongQingPlatform1
{
    public class CQPlatformPersonsInfo
    {
        /// <summary>
        /// Supplies the period, URL template, project id and AK/SK pair; CQ_Configuration must be
        /// populated before Start reads it.
        /// </summary>
        private PlatformChongQing1 PlatformConfig;
        private ConcurrentQueue<PersonsInfo> PersonsInfoData;
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        private System.Timers.Timer _timer;
        public CQPlatformPersonsInfo(PlatformChongQing1 config) {
            this.PlatformConfig = config;
        }
        public void Start() {
            // The period is configured in seconds and converted to milliseconds, so 30 gives a
            // 30000 ms interval. With AutoReset on, each tick fires on schedule even while an
            // earlier send is still awaiting.
            this._timer = new System.Timers.Timer(this.PlatformConfig.CQ_Configuration.Device_person_location.DataTransferPeriod * 1000);
            this._timer.Elapsed += OnTimerCallback;
            this._timer.AutoReset = true; // Set to repeat each time the interval elapses
            this._timer.Enabled = true; // Start the timer
        }
        private async void OnTimerCallback(object sender, ElapsedEventArgs e)
        {
            await  this.SendMessageAsync();
        }
        private void PersonsInfoChangeCall(PersonsInfo data)
        {
            this.PersonsInfoData.Enqueue(data);
        }
        private async Task<bool> SendMessageAsync()
         {
            this.PersonsInfoData = new ConcurrentQueue<PersonsInfo>();

            if (this.CreatePersonsInfoData(out JObject json_object)==false) {
                return false;
            }
            string post_data = JsonConvert.SerializeObject(json_object);

            string method = "POST";
            // Fills the ProjectUploadUrl template: "/x/{{ProjectGuid}}/y" with ProjectUid "p1"
            // becomes "/x/p1/y".
            string requestURI = this.PlatformConfig.CQ_Configuration.Device_person_location.ProjectUploadUrl.Replace("{{ProjectGuid}}", this.PlatformConfig.ProjectUid);
            // The K specifier appends the local offset, such as "+08:00", and invariant culture
            // keeps digits and separators fixed. This one string is both signed and sent in
            // X-BDP-Timestamp, so the two always agree.
            string datestring = DateTime.Now.ToString(@"yyyy-MM-dd\THH:mm:ssK", System.Globalization.CultureInfo.InvariantCulture);
            string nonce = CQPlatformPersonsInfo.GenerateRandomNumberString(16);
            // The signed path carries the "/api" prefix but not the host, so it must equal the
            // path part of the url built below.
            string stringToSign = this.buildStringToSign(method, "/api" + requestURI, datestring, nonce);
            // SK is used only as the HMAC key and never sent; AK travels in clear in its own
            // header.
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
        /// <summary>
        /// Takes every value currently in personData, so an empty collection still returns true
        /// with an empty "data" array. Here projectGuid comes from
        /// Socket9120WebSocketServer.ProjectConfig, while the URL uses PlatformConfig.ProjectUid.
        /// </summary>
        private bool CreatePersonsInfoData(out JObject Ret) {
            Ret = null;

         // 人员位置实时数据
            var dataarr =Socket9120WebSocketServer.technologyData.personData.Select(x=>x.Value).ToList();

          
            Ret = new JObject
            {
                ["completeDatetime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                ["projectGuid"] = Socket9120WebSocketServer.ProjectConfig.ProjectUid,
                ["data"] = JArray.FromObject(dataarr)
            };

            return true;
        }
        /// <summary>
        /// Joins the four fields in fixed order as key=value pairs separated by "&amp;", for
        /// example "method=POST&amp;requestURI=/api/x&amp;timestamp=...&amp;nonce=...". The method
        /// is upper-cased, so "post" signs the same as "POST".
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
        /// Each random byte is reduced modulo 10 to one digit, so byte 237 gives '7'. A length of 0
        /// yields an empty string.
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
        /// Key and message are both UTF-8 encoded. The 32-byte digest becomes 64 lowercase hex
        /// characters, two per byte, so byte 10 becomes "0a".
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
