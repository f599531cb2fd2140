/*
 * Queues environment-sensor readings and, on each timer tick, drains them into one signed POST to
 * the platform's environment endpoint. For each reading it resolves the platform point code and
 * gas type from PlatformConfig.MQTT_Subs and maps the gas type to the platform's gas code. When
 * the reading carries a start time, it also asks the database for the average over that range.
 * Timestamp, nonce, signature and URL are built as in the other upload classes, using
 * CQPlatformPersonsInfo's static helpers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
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
    public class CQPlatformPushGas
    {
        private PlatformChongQing1 PlatformConfig;

        /// <summary>
        /// EMSDataCall fills this queue and only CreateGasData empties it. Because it is
        /// concurrent, producers can keep enqueueing while a tick drains it.
        /// </summary>
        private ConcurrentQueue<EMFactorDataValue> GasData;
        private System.Timers.Timer _timer;
        public CQPlatformPushGas(PlatformChongQing1 config) {
            this.PlatformConfig = config;

            this.GasData = new System.Collections.Concurrent.ConcurrentQueue<EMFactorDataValue>();
        }
        public void Start() {
            Log.提示("Gas QC");
            // The period is configured in seconds and converted to milliseconds for the timer.
            this._timer = new System.Timers.Timer(this.PlatformConfig.CQ_Configuration.Device_env_information.DataTransferPeriod * 1000);
            this._timer.Elapsed += OnTimerCallback;
            this._timer.AutoReset = true; // Set to repeat each time the interval elapses
            this._timer.Enabled = true; // Start the timer
        }
        private async void OnTimerCallback(object sender, ElapsedEventArgs e)
        {
            await this.SendMessageAsync();
        }
        /// <summary>
        /// Only the reading is queued; the device-info argument is not kept.
        /// </summary>
        private void EMSDataCall(EMFactorDataValue data, EMDeviceDataInfo dev) {
            this.GasData.Enqueue(data);
        }
        private async Task<bool> SendMessageAsync()
        {
            // An empty queue makes this false, so a tick with no new readings sends nothing and
            // logs this message.
            if (this.CreateGasData(out JObject json_object) == false)
            {
                Log.提示("CreateGasData异常");
                return false;
            }
            string post_data = JsonConvert.SerializeObject(json_object);

            string method = "POST";
            string requestURI = this.PlatformConfig.CQ_Configuration.Device_env_information.ProjectUploadUrl.Replace("{{ProjectGuid}}", this.PlatformConfig.ProjectUid);
            string datestring = DateTime.Now.ToString(@"yyyy-MM-dd\THH:mm:ssK", System.Globalization.CultureInfo.InvariantCulture);
            // Calls CQPlatformPersonsInfo's copies of the nonce and HMAC helpers; this class's own
            // copies have the same bodies.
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

            return false;
        }
        private bool CreateGasData(out JObject Ret) {
            Ret = null;

            // This project id feeds both the body and the stored-procedure call, while the URL
            // uses PlatformConfig.ProjectUid.
            var ProjectGuid = Socket9120WebSocketServer.ProjectConfig.ProjectUid;
            // 2022-11-27 修改，只发GUID，现场变更不用重新部署
            var now = DateTime.Now; var EM_Time = now.ToString("yyyy-MM-dd HH:mm:ss");
            // 环境信息实时数据
            var EMdata = new List<JObject>();

            // Exits before any database work when nothing has been queued since the last tick.
            if (this.GasData.Count == 0)
            {
                return false;
            }
            // TryDequeue keeps returning items until the queue is empty, so readings enqueued
            // during the loop join this batch too.
            while (this.GasData.TryDequeue(out var item))
            {
                var objData = item.FactorDataValue;
                // Each queued reading needs a subscription with matching ServerKN and PointCode.
                // If none matches, FirstOrDefault returns null and reading PlatformUID throws.
                var XC_Code = PlatformConfig.MQTT_Subs.FirstOrDefault(c => c.ServerKN == item.FactorKN && c.PointCode == item.FactorCode).PlatformUID;

                // Repeats the same lookup to get the gas type, so both values come from one
                // subscription entry.
                int factortype = PlatformConfig.MQTT_Subs.FirstOrDefault(c => c.ServerKN == item.FactorKN && c.PointCode == item.FactorCode).GasType;

                // 1呼吸性粉尘、2总悬浮粉尘、3一氧化碳、4硫化氢、5氨气、6二氧化硫、7二氧化氮
                int gasCode = -1;
                var arr = Config.EMFacatorExtent.Default.MonitorFactor;
                // Readings whose type is not in MonitorFactor are dequeued but left out of the
                // payload.
                if (arr.Contains(factortype))
                {
                    // Maps the sensor enum to the platform codes 1 to 7. Noise, and any other
                    // monitored type not listed, keeps -1.
                    if (factortype == (int)EMSensor.呼吸性粉尘) { gasCode = 1; }
                    else if (factortype == (int)EMSensor.总粉尘) { gasCode = 2; }
                    else if (factortype == (int)EMSensor.一氧化碳) { gasCode = 3; }
                    else if (factortype == (int)EMSensor.硫化氢) { gasCode = 4; }
                    else if (factortype == (int)EMSensor.氨气) { gasCode = 5; }
                    else if (factortype == (int)EMSensor.二氧化硫) { gasCode = 6; }
                    else if (factortype == (int)EMSensor.二氧化氮) { gasCode = 7; }
                    else if (factortype == (int)EMSensor.噪声) { gasCode = -1; }

                    // 当年平均浓度列表
                    double yearVal = 0;

                    // The average is looked up only when Gb_Time has been set; otherwise
                    // purchaseQuantity is sent as 0.
                    if (objData.Gb_Time > DateTime.MinValue)
                    {
                        var param = new DynamicParameters();
                        param.Add("@XmGuid", ProjectGuid, DbType.String, ParameterDirection.Input, 120);
                        param.Add("@Cgqkn", item.FactorKN, DbType.String, ParameterDirection.Input, 50);
                        param.Add("@Cskh", 1, DbType.Int32, ParameterDirection.Input);
                        // The range runs from Gb_Time to the reading's RecTime, both passed as
                        // "yyyy-MM-dd HH:mm:ss" strings.
                        param.Add("@Qssj", objData.Gb_Time.ToString("yyyy-MM-dd HH:mm:ss"), DbType.String, ParameterDirection.Input, 21);
                        param.Add("@Jssj", objData.RecTime.ToString("yyyy-MM-dd HH:mm:ss"), DbType.String, ParameterDirection.Input, 21);
                        param.Add("@AveVal", dbType: DbType.Double, direction: ParameterDirection.Output);
                        // A connection is opened and disposed per qualifying reading, so 5
                        // readings with Gb_Time set make 5 stored-procedure calls.
                        using (var conn = My_MySqlConnection.AppInstance())
                        {
                            conn.Execute("pr_getCalcYearAveToRange", param, commandType: CommandType.StoredProcedure);
                            // A NULL output from the procedure is sent as 0.
                            yearVal = param.Get<double?>("@AveVal") ?? 0;
                        }
                    }
                    // Each record holds the point code, gas code, RecTime, the raw reading value
                    // and the looked-up average.
                    var dequeue = new JObject
                    {
                        ["code"] = XC_Code, //测点编码
                        ["gasCode"] = gasCode,//瓦斯编码
                        ["dataTime"] = objData.RecTime.ToString("yyyy-MM-dd HH:mm:ss"),//数据采集时间 yyyy-MM-dd HH:mm:ss
                        ["gasAmount"] = objData.data,//浓度值
                        ["purchaseQuantity"] = yearVal,//当年均值
                    };

                    EMdata.Add(dequeue);
                }
            }

            // deviceType is fixed at 1. If every reading was filtered out, data is an empty array
            // and true is still returned.
            Ret = new JObject
            {
                ["completeDatetime"] = EM_Time,
                ["projectGuid"] = ProjectGuid,
                ["deviceType"] = 1,
                ["data"] = JArray.FromObject(EMdata)
            };

            return true;
        }
        /// <summary>
        /// Maps a fixed set of device names to codes 1 to 7, four names per code, by exact
        /// case-sensitive match. Any other name, including null, falls to default and returns -1.
        /// </summary>
        public static int GasToCode(string name) {
            // 1呼吸性粉尘、2总悬浮粉尘、3一氧化碳、4硫化氢、5氨气、6二氧化硫、7二氧化氮
            switch (name)
            {
                case "冲撞罗盘10229":
                case "冲撞罗盘10255":
                case "冲撞罗盘10256":
                case "冲撞罗盘10257":
                    return 1;
                case "有毒气体CH4-测试5":
                case "有毒气体CH4-测试6":
                case "有毒气体CH4-测试7":
                case "有毒气体CH4-测试8":
                    return 2;
                case "有毒气体CO-测试9":
                case "有毒气体CO-测试10":
                case "有毒气体CO-测试11":
                case "有毒气体CO-测试12":
                    return 3;
                case "有毒气体CO2-测试13":
                case "有毒气体CO2-测试14":
                case "有毒气体CO2-测试15":
                case "有毒气体CO2-测试16":
                    return 4;
                case "有毒气体H2S-测试17":
                case "有毒气体H2S-测试18":
                case "有毒气体H2S-测试19":
                case "有毒气体H2S-测试20":
                    return 5;
                case "有毒气体测笑气试21":
                case "有毒气体测笑气试22":
                case "有毒气体测笑气试23":
                case "有毒气体测笑气试24":
                    return 6;
                case "有毒气体测氮气试25":
                case "有毒气体测氮气试26":
                case "有毒气体测氮气试27":
                case "有毒气体测氮气试28":
                    return 7;
                default: return -1;
            }
        }
        
        /// <summary>
        /// Fields go in fixed order with the method upper-cased, exactly as in
        /// CQPlatformPersonsInfo.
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
        /// Turns each random byte into one digit by taking it modulo 10.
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
        /// Returns the 64-character lowercase hex HMAC-SHA256 of the UTF-8 message, keyed by the
        /// UTF-8 secret.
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
