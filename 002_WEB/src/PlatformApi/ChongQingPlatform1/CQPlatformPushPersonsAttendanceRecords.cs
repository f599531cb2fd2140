/*
 * Uploads one personnel entry/exit record per timer tick. Each tick dequeues a single
 * PersonsRecordData and builds the JSON record with a fresh dataId and the Base64 picture. It then
 * uploads the picture file at picPath as multipart form data under that dataId, and only after
 * that posts the signed JSON record. Exceptions from building, file access or either HTTP call are
 * caught in the timer callback and logged, so later ticks keep running.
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
using System.IO;
using Newtonsoft.Json.Converters;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.PlatformApi.ChongQingPlatform1
{
    public class CQPlatformPushPersonsAttendanceRecords
    {
        private PlatformChongQing1 PlatformConfig;
        /// <summary>
        /// PersonsAccessRecordCall fills this queue. Each tick takes at most one record, so a
        /// backlog drains one record per period.
        /// </summary>
        private ConcurrentQueue<PersonsRecordData> PersonsAccessAttendanceData = new ConcurrentQueue<PersonsRecordData>();
        private System.Timers.Timer _timer;
        public CQPlatformPushPersonsAttendanceRecords(PlatformChongQing1 config) {
            this.PlatformConfig = config;
        }
        public void Start() {
            // The period is configured in seconds and converted to milliseconds.
            this._timer = new System.Timers.Timer(this.PlatformConfig.CQ_Configuration.Device_people_entry_exit_record.DataTransferPeriod * 1000);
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
                LogHelper.Error($"上报出入井记录给重庆市智慧工地监管平台发生错误 {ex.Message}");
            }
        }
        private void PersonsAccessRecordCall(PersonsRecordData data)
        {
            this.PersonsAccessAttendanceData.Enqueue(data);
        }
        private async Task<bool> SendMessageAsync()
        {
            // Returns the payload and the picture path together; both are needed before anything
            // is sent.
            bool created = this.CreatePersonsAccessRecordData(out JObject json_object,out string file_name);

            if (created==false) {
                return false;
            }
            if (string.IsNullOrEmpty(file_name)) { 
                return false;
            }
            // The picture upload runs first and must succeed. A failed status makes
            // EnsureSuccessStatusCode throw, so the JSON record is not posted. The dataId is read
            // back from the payload so both requests share it.
            await this.UploadStreamAsync(file_name, json_object["data"]["dataId"].ToString());
            string post_data = JsonConvert.SerializeObject(json_object);

            string method = "POST";
            string requestURI = this.PlatformConfig.CQ_Configuration.Device_people_entry_exit_record.ProjectUploadUrl.Replace("{{ProjectGuid}}", this.PlatformConfig.ProjectUid);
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

            // Signed like the other upload classes; the picture upload above carries no signing
            // headers.
            string retStr = await Socket9120WebSocketServer.SendHttpRequest(headers, "application/json", url, method, post_data);
            if (!string.IsNullOrEmpty(retStr))
            {
                return false;
            }

            return true;
        }
        private bool CreatePersonsAccessRecordData(out JObject Ret,out String file_name)
        {
            file_name = null;
            Ret = null;
            // An empty queue means nothing is sent this tick.
            if (this.PersonsAccessAttendanceData == null || this.PersonsAccessAttendanceData.IsEmpty)
            {
                return false;
            }
            // 出入井检测记录
            if (!this.PersonsAccessAttendanceData.TryDequeue(out var item)) return false;
            if (string.IsNullOrEmpty(item.picPath))
            {
                return false;
            }

            // The picData bytes go into the JSON as Base64, in addition to the separate upload of
            // the file at picPath.
            var picData = Convert.ToBase64String(item.picData);

            // The "N" format gives 32 hex digits with no hyphens; the same value names the picture
            // upload.
            var dataId = Guid.NewGuid().ToString("N");

            // dataTypeFlag is passed through unchanged as AccessType.
            int AccessType = item.dataTypeFlag;
            // The point code needs a subscription whose ServerKN equals sensorName and whose
            // PointCode equals dataPos. With no match, reading PlatformUID throws after the record
            // has already been dequeued.
            var personStatusRealtimeData = new JObject
            {
                ["code"] = PlatformConfig.MQTT_Subs.FirstOrDefault(c => c.ServerKN == item.sensorName && c.PointCode == item.dataPos)!.PlatformUID,//"测点编码",
                ["dataTime"] = item.dataTime.ToString("yyyy-MM-dd HH:mm:ss"),//"数据采集时间",
                ["name"] = item.dataExtName,
                ["AccessType"] = AccessType,
                ["PicData"] = picData,
                ["dataId"] = dataId
            };
            // Unlike the other uploads, data is a single object, not an array; deviceType is fixed
            // at 1.
            Ret = new JObject
            {
                ["completeDatetime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                ["projectGuid"] = Socket9120WebSocketServer.ProjectConfig.ProjectUid,
                ["deviceType"] = 1,
                ["data"] = personStatusRealtimeData
            };

            // file_name is set only on the success path, so it stays null whenever false is
            // returned.
            file_name = item.picPath;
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

        /// <summary>
        /// Posts the file as a multipart part named "file" to UploadUrl + "/" + ImageUploadUrl +
        /// dataId, with no "/api" prefix. ImageUploadUrl "img/" and dataId "ab12" give UploadUrl +
        /// "/img/ab12".
        /// </summary>
        public async Task UploadStreamAsync(string FileName, string dataId)
        {
            using (var httpClient = new HttpClient())
            using (var fileStream = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var formData = new MultipartFormDataContent();

                // 添加文件（关键：指定正确的文件名和Content-Type）
                var fileContent = new StreamContent(fileStream);
                // The extension is lower-cased, so ".JPG" and ".jpg" both map to image/jpeg.
                // Unknown extensions fall back to application/octet-stream.
                string extension = Path.GetExtension(FileName).ToLower();
                string mediaType = extension == ".jpg" || extension == ".jpeg" ? "image/jpeg"
                    : extension == ".png" ? "image/png"
                    : extension == ".gif" ? "image/gif"
                    : "application/octet-stream";
                fileContent.Headers.ContentType = new MediaTypeHeaderValue(mediaType);

                // The filename sent is only the final segment of the path.
                formData.Add(fileContent, "file", Path.GetFileName(FileName));

                var url = this.PlatformConfig.UploadUrl + "/" + this.PlatformConfig.CQ_Configuration.Device_people_entry_exit_record.ImageUploadUrl + dataId;

                var response = await httpClient.PostAsync(url, formData);
                response.EnsureSuccessStatusCode();
                // The response body must parse as JSON or this throws; the parsed value is not
                // used.
                JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
            }
        }

    }
}
