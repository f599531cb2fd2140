/*
 * Pushes personnel access records to a remote platform's push-personnel-access-records endpoint.
 * The constructor registers PersonsAccessRecordCall in SoftwareDataSource.PersonsAccessRecord;
 * that callback queues each incoming record, making one copy per organisation when the worker has
 * any. A repeating timer then drains the queue one record per tick. Each send builds a JSON body,
 * signs the method, path, timestamp and nonce with HMAC-SHA256 using the configured app secret,
 * posts through HttpRetryPostHelper and logs the platform's answer.
 */
using log4net;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using 隧道施工人员安全管理系统_WEB_.Data;
using Newtonsoft.Json.Linq;
using 隧道施工人员安全管理系统_WEB_.Config;
using System.Timers;
using Quartz;
using System.Net.Http;
using System.Globalization;
using System.Security.Cryptography;
using Newtonsoft.Json;
using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.PlatformApi.ChongQingPlatform1
{
    public class CQPlatformPushPersonsAccessRecords
    {
        PlatformChongQing1 PlatformConfig;
        /// <summary>
        /// The record callback enqueues and the timer callback dequeues on a thread-pool thread;
        /// ConcurrentQueue lets the two run at the same time.
        /// </summary>
        ConcurrentQueue<PersonsRecordData> PersonsAccessRecordData = new ConcurrentQueue<PersonsRecordData>();
        System.Timers.Timer _timer;

        public CQPlatformPushPersonsAccessRecords(PlatformChongQing1 config)
        {
            PlatformConfig = config;

            //开启上传几种类型
            foreach (string UploadType in PlatformConfig.monitoring)
            {
                // Only the first monitoring entry among these five codes registers the callback,
                // under the key CQPlatform1-<code>, and the break stops any further registration.
                // Example: monitoring ["1203","1205"] registers only CQPlatform1-1203.
                if (new List<string>() { "1202", "1203", "1204", "1205", "1015" }.Contains(UploadType))
                {
                    try
                    {
                        SoftwareDataSource.SoftwareDataSource.PersonsAccessRecord[$"CQPlatform1-{UploadType}"] = this.PersonsAccessRecordCall;
                        break;
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error($"上报身份识别数据给重庆市智慧工地监管平台发生错误 {ex.Message}");
                    }
                }
            }
        }
        public void Start()
        {
            // interval is multiplied by 6000 ms, so an interval of 10 gives a 60000 ms tick.
            _timer = new System.Timers.Timer(6000 * PlatformConfig.interval); // 单位为毫秒
            _timer.Elapsed += OnTimerCallback;
            _timer.AutoReset = true; // 设置为重复执行
            _timer.Enabled = true; // 启动定时器
            LogHelper.Info("重庆市智慧工地监管平台-推送身份数据 - 已启动");
        }
        /// <summary>
        /// A send happens only while SystemConfig's CQPlatform1_shutdown is true, and the flag is
        /// read on every tick. AutoReset is on and the handler does not stop the timer, so a send
        /// that runs longer than the interval can overlap the next tick.
        /// </summary>
        private async void OnTimerCallback(object sender, ElapsedEventArgs e)
        {
            if (SystemConfig.Instance().CQPlatform1_shutdown)
            {
                await SendMessageAsync();
            }
        }
        private void PersonsAccessRecordCall(PersonsRecordData data)
        {
            // The camera id comes from the worker's beacon anchor and is null if either is
            // missing. cameraType is the fixed key "BeaconAnchorDeviceData", which
            // CreatePersonsAccessRecordData looks up in CameraTypeModel.CameraType.
            data.camera = new CameraData();
            data.camera.id = data.WorkerALLInfo?.BeaconAnchorDeviceData?.Id;
            data.camera.cameraType = "BeaconAnchorDeviceData";
            // Without organisation info, the record is queued as received. Otherwise one copy per
            // organisation is queued, with departmentCode set to that organisation's Id and gateNo
            // blank. Example: entries with Ids 7 and 9 queue two records that differ only in
            // departmentCode.
            if (data.WorkerALLInfo.OrgDataInfo == null || data.WorkerALLInfo.OrgDataInfo.Count == 0)
            {
                PersonsAccessRecordData.Enqueue(data);
                return;
            }
            foreach (var item in data.WorkerALLInfo.OrgDataInfo)
                lock (PersonsAccessRecordData)
                {
                    // 创建当前数据的副本
                    PersonsRecordData copy = new PersonsRecordData()
                    {
                        gateNo="",
                        camera=new CameraData() {
                            cameraType=data.camera.cameraType,
                            id=data.camera.id,
                        },
                        cardCode = data.cardCode,
                        cardType = data.cardType,
                        departmentCode = item.Id,
                        finality = data.finality,
                        gatewayType = data.gatewayType,
                        operateTime = data.operateTime,
                        passDirection = data.passDirection,
                        passWay = data.passWay
                    };
                    PersonsAccessRecordData.Enqueue(copy);
                }

        }
        /// <summary>
        /// Sends at most one record per call. Returns false when the queue is empty, when the post
        /// yields no response, or when the platform's code is not APICodes.Success.
        /// </summary>
        private async Task<bool> SendMessageAsync()
        {
            JObject Ret;
            if (CreatePersonsAccessRecordData(out Ret))
            {
                bool SendSucc = false;
                try
                {
                    string Username = PlatformConfig.username;
                    string orgCode = PlatformConfig.orgcode;
                    string appSecret = PlatformConfig.appsecret;
                    // A fresh 8-digit nonce and a millisecond timestamp go both into the signed
                    // string and into the X-CIE-Nonce and X-CIE-Timestamp headers, so the receiver
                    // can rebuild the same string.
                    string nonce = GenerateRandomNumberString(8);
                    long timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    string requestPath = $"/api/ns/perimeter-security/{Username}/push-personnel-access-records";
                    string hmacString = buildStringToSign("POST", requestPath, timestamp.ToString(), nonce);
                    string signature = ComputeHmacSha256Hex(hmacString, appSecret);

                    //构建请求头
                    Dictionary<string, string> headers = new()
                    {
                        { "X-CIE-Timestamp", timestamp.ToString(CultureInfo.InvariantCulture) },
                        { "X-CIE-Nonce", nonce },
                        { "X-CIE-Authorization", $"Joint {orgCode}:{signature}" }
                    };
                    //发送请求
                    string response = await HttpRetryPostHelper.PostWithRetryAsync($"{PlatformConfig.host}{requestPath}", headers, Ret.ToString());
                    // HttpRetryPostHelper returns null for an open breaker, a timeout or a
                    // non-success HTTP status, so all of these land in the else branch.
                    if (!string.IsNullOrWhiteSpace(response))
                    {
                        PushResponse<PushPersonFaceAccessAndMonReadModel> ret = JsonConvert.DeserializeObject<PushResponse<PushPersonFaceAccessAndMonReadModel>>(response);
                        if (ret.code == APICodes.Success)
                        {
                            //推送成功
                            LogHelper.Info($"上报身份识别数据给重庆市智慧工地监管平台 成功，类型:{Ret["finality"]}");
                            SendSucc = true;
                        }
                        else
                        {
                            //推送成功，但平台返回错误
                            LogHelper.Error($"上报身份识别数据给重庆市智慧工地监管平台 错误，类型:{Ret["finality"]}，{response}");
                        }
                    }
                    else
                    {
                        LogHelper.Error($"上报身份识别数据给重庆市智慧工地监管平台 错误，类型:{Ret["finality"]}，平台无法访问或者没有平台权限");
                    }
                }
                catch (HttpRequestException ex)
                {
                    LogHelper.Error($"上报身份识别数据给重庆市智慧工地监管平台 错误，类型:{Ret["finality"]}，网络请求发生错误：{ex.Message}");
                }
                catch (Exception ex)
                {
                    LogHelper.Error($"上报身份识别数据给重庆市智慧工地监管平台 错误，类型:{Ret["finality"]}，{ex.Message}");
                }
                
                return SendSucc;
            }
            return false;
        }

        private bool CreatePersonsAccessRecordData(out JObject Ret)
        {
            PersonsRecordData data;
            Ret = new JObject();
            // Returns false only when the queue is empty. If building the JSON fails, the error is
            // logged and true is still returned with the fields added so far.
            if (!PersonsAccessRecordData.TryDequeue(out data)) return false;

            try
            {
                Ret.Add("gateNo", data.gateNo);
                JObject camera = new JObject();
                camera.Add("id", data.camera.id);
                // The camera type name is mapped through CameraTypeModel.CameraType before it goes
                // into the body.
                camera.Add("type", CameraTypeModel.CameraType[data.camera.cameraType]);
                Ret.Add("camera",camera);
                Ret.Add("cardCode", data.cardCode);
                Ret.Add("cardType", data.cardType);
                Ret.Add("departmentCode", data.departmentCode);
                Ret.Add("finality", data.finality);
                Ret.Add("gatewayType", data.gatewayType);
                Ret.Add("operateTime", data.operateTime);
                Ret.Add("passDirection", data.passDirection);
                Ret.Add("passWay", data.passWay);
            }
            catch (Exception ex)
            {
                LogHelper.Error($"上报身份识别数据给重庆市智慧工地监管平台，创建数据发生错误：{ex.StackTrace}");
            }
            return true;

        }

        string buildStringToSign(string method, string requestURI, string timestamp, string nonce)
        {
            // Example: POST, /api/ns/perimeter-security/u1/push-personnel-access-records,
            // timestamp 1000 and nonce 01234567 give four lines joined by \n, with no trailing
            // newline.
            return $"{method}\n{requestURI}\n{timestamp}\n{nonce}";
        }
        public static string GenerateRandomNumberString(int length)
        {
            StringBuilder stringBuilder = new StringBuilder(length);

            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[1];
                for (int i = 0; i < length; i++)
                {
                    // Bytes 250 to 255 are redrawn so that the 250 kept values split evenly into
                    // 25 per digit; keeping them would make 0 to 5 slightly more likely. Example:
                    // byte 137 gives digit 7. Leading zeros are kept because the result is a
                    // string.
                    do
                    {
                        random.GetBytes(buffer);
                    } while (buffer[0] >= 250);
                    int randomDigit = buffer[0] % 10; // 生成 0 到 9 之间的随机整数
                    stringBuilder.Append(randomDigit);
                }
            }

            return stringBuilder.ToString();
        }
        public static string ComputeHmacSha256Hex(string message, string secret)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret)))
            {
                byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(message));
                // BitConverter gives dash-separated upper-case pairs such as "A1-0F"; removing the
                // dashes and lowering the case yields 64 lowercase hex characters for the 32-byte
                // hash.
                return BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
        }

    }
}
