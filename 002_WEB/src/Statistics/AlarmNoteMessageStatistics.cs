/*
 * Throttles alarm text messages and drives local alarm audio. Each Check method records an alarm
 * key in one of four concurrent dictionaries with TryAdd, and only a new key queues a message on
 * TencentCloudApi.GLOBAL.queue, and only while SendCount stays within MaxSendCount. A 60-second
 * timer removes keys older than their matching SendMinTime so the same alarm can notify again. A
 * 3-second timer counts WarningRunTime down to stop the voice file and switch to BackgroundAudio.
 * Init starts both timers and blocks its caller for one minute first.
 */
using System;
using System.IO;
using 隧道施工人员安全管理系统_WEB_.Data;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Collections.Generic;
using 隧道施工人员安全管理系统_WEB_.TencentCloudApi;

namespace 隧道施工人员安全管理系统_WEB_.Statistics
{
    public static class AlarmNoteMessageStatistics
    {

        /// <summary>
        /// SOS警告缓存
        /// int：uuid
        /// </summary>
        public static ConcurrentDictionary<int, DateTime> SOSWarnData = [];

        /// <summary>
        /// 气体告警短信统计
        /// 使用uuid的状态，如果有此value则认为状态不改变则不更新表里数据
        /// </summary>
        public static ConcurrentDictionary<int, DateTime> GasWarningData = [];

        /// <summary>
        /// 间距报警缓存
        /// </summary>
        public static ConcurrentDictionary<string, DateTime> StepAlarmData = [];

        /// <summary>
        /// 重点人员报警短信统计
        /// </summary>
        public static ConcurrentDictionary<string, DateTime> KeyAlarmData = [];

        /// <summary>
        /// SOS报警短信发送间隔
        /// </summary>
        public static int SOSWarnDataSendMinTime = 600;

        /// <summary>
        /// GasWarningData气体告警短信拍据
        /// </summary>
        public static int GasWarnDataSendMinTime = 600;

        /// <summary>
        /// 间距
        /// </summary>
        public static int StepAlarmDataSendMinTime = 600;

        /// <summary>
        /// 人员
        /// </summary>
        public static int KeyAlarmDataSendMinTime = 600;
        /// <summary>
        /// Fires every 60 000 ms, so with the 600-second intervals an entry is removed between 600
        /// and 660 seconds after it was added.
        /// </summary>
        private static System.Timers.Timer CheckTimer = new(60000);

        /// <summary>
        /// Ticks every 3000 ms, and each tick lowers WarningRunTime by one, so WarningRunTime
        /// counts 3-second ticks.
        /// </summary>
        private static System.Timers.Timer CheckWarningTimer = new(3000);

        /// <summary>
        /// 最大短信发送数
        /// </summary>
        public static int MaxSendCount = 5;

        /// <summary>
        /// 短信发送数统计
        /// </summary>
        public static int SendCount = 0;

        /// <summary>
        /// 警告运行时间
        /// 定时任务
        /// 每执行一次+1当值为0时不再执行
        /// </summary>
        private static int WarningRunTime = 0;

        /// <summary>
        /// 0为启用教育化模式
        /// 1为严肃模式
        /// </summary>
        public static int PlayMode = 0;

        /// <summary>
        /// Holds the last SoundPlayer built by PlayWarning and stays null until the first one is
        /// built, which is why StopPlayWarning calls Stop through ?. on it.
        /// </summary>
        private static System.Media.SoundPlayer VideoPlayer = null;
        /// <summary>
        /// Sleeps the calling thread for a minute, then attaches and starts both timers; calling it
        /// twice attaches each handler a second time, so cleanup and countdown would each run twice
        /// per tick.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Init()
        {
            //睡一分钟
            System.Threading.Thread.Sleep(1000 * 60);
            //每分钟检查一次
            CheckTimer.Elapsed += LimitSendMessageCount;
            CheckTimer.AutoReset = true;
            CheckTimer.Start();

            ///每3秒检查语音
            CheckWarningTimer.Elapsed += CheckWarningCall;
            CheckWarningTimer.AutoReset = true;
            CheckWarningTimer.Start();
        }

        /// <summary>
        /// 每分钟检查一次报警，用于限制报警发送条数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void LimitSendMessageCount(object? sender, System.Timers.ElapsedEventArgs e)
        {
            //十分钟检查一次是否有SOS警告
            foreach (var item in SOSWarnData.Keys.ToList())
            {
                // Keys are copied with ToList before the loop, so TryRemove does not change the
                // sequence being walked; TryGetValue skips a key that another thread removed after
                // the copy.
                if (SOSWarnData.TryGetValue(item, out var time))
                {
                    //大于消息自动发送时间
                    if (time.AddSeconds(SOSWarnDataSendMinTime) <= DateTime.Now)
                    {
                        // Example: an SOS recorded at 10:00:00 with the 600-second interval is
                        // removed at the first check at or after 10:10:00, after which
                        // CheckPersonWarning can queue a message again for that Uuid.
                        SOSWarnData.TryRemove(item, out _);
                    }
                }
            }
            //十分钟检查一次是否有气体告警
            foreach (var item in GasWarningData.Keys.ToList())
            {
                if (GasWarningData.TryGetValue(item, out var time))
                {
                    //大于消息自动发送时间
                    if (time.AddSeconds(GasWarnDataSendMinTime) <= DateTime.Now)
                    {
                        GasWarningData.TryRemove(item, out _);
                    }
                }
            }

            //十分钟检查一次是否有间距告警
            foreach (var item in StepAlarmData.Keys.ToList())
            {
                if (StepAlarmData.TryGetValue(item, out var time))
                {
                    //大于消息自动发送时间
                    if (time.AddSeconds(StepAlarmDataSendMinTime) <= DateTime.Now)
                    {
                        // Step keys carry a suffix digit, so each of the four width and height
                        // cases for one UwbLoRaAddr expires on its own.
                        StepAlarmData.TryRemove(item, out _);
                    }
                }
            }

            //十分钟检查一次是否有重点人员告警
            foreach (var item in KeyAlarmData.Keys.ToList())
            {
                if (KeyAlarmData.TryGetValue(item, out var time))
                {
                    //大于消息自动发送时间
                    if (time.AddSeconds(KeyAlarmDataSendMinTime) <= DateTime.Now)
                    {
                        KeyAlarmData.TryRemove(item, out _);
                    }
                }
            }
        }

        /// <summary>
        /// 检查告警语音播放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CheckWarningCall(object? sender, System.Timers.ElapsedEventArgs e)
        {
            // PlayWarning sets WarningRunTime and StopPlayWarning clears it; at zero or below this
            // tick does nothing.
            if (WarningRunTime > 0)
            {
                // Example: PlayWarning(10) sets 10. Ticks 1 to 8 lower it to 2, tick 9 (about 27
                // s) stops the wav and starts BackgroundAudio, and tick 10 reaches 0, after which
                // PlayWarning may start the wav again.
                if (WarningRunTime == 2)
                {
                    WarningRunTime--;
                    VideoPlayer.Stop();
                    //播放滋滋声
                    BackgroundAudio.Default.PlayWarning();
                }
                else
                {
                    WarningRunTime--;
                }
            }
        }

        /// <summary>
        /// 停止播放告警
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool StopPlayWarning()
        {
            // Zeroing the counter makes later ticks idle and lets the next PlayWarning in mode 0
            // start the wav again.
            WarningRunTime = 0;
            VideoPlayer?.Stop();
            return true;
        }

        /// <summary>
        /// 语音报警，或者通过本地声音播放
        /// </summary>
        /// <param name="t">教育播报运行时长（秒）</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool PlayWarning(int t)
        {
            // PlayMode 0 plays the wav once per countdown; any other value triggers
            // BackgroundAudio on every call, with no countdown.
            if (PlayMode == 0)
            {
                // While a countdown is running, repeated calls neither restart the wav nor extend
                // t.
                if (WarningRunTime <= 0)
                {
                    try
                    {
                        // The path is relative, so it resolves against the process's current
                        // directory.
                        VideoPlayer = new(@"视频/人员报警.wav");
                    }
                    catch (Exception ex)
                    {
                        File.AppendAllText(@"AlarmLog\PlayWarningError.txt", ex.ToString());
                    }
                    //重新播放
                    VideoPlayer.Play();
                    // t is counted in 3-second CheckWarningCall ticks, not in seconds; the wav is
                    // stopped when two ticks remain.
                    WarningRunTime = t;
                }
            }

            else
            {
                //播放滋滋声
                BackgroundAudio.Default.PlayWarning();
            }
            return true;
        }

        /// <summary>
        /// 检查个人报警
        /// </summary>
        /// <param name="op"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckPersonWarning(OnlinePeopleInfo op)
        {
            //检查Sos报警
            if ((op.alarm & 2) == 2)
            {
                // Bit value 2 of alarm marks SOS. TryAdd succeeds only for a Uuid not already
                // cached, so each person passes at most one SOS per cleanup interval on to the
                // send-limit check.
                if (SOSWarnData.TryAdd(op.Uuid, DateTime.Now))
                    if (SendCount + 1 <= MaxSendCount)
                    {//发送腾讯云短信
                        // SendCount only rises here and in the other Check methods. With
                        // MaxSendCount 5, the sixth new alarm still gets its cache key but queues
                        // nothing, so it is not retried until that key expires.
                        SendCount++;
                        // The lambda runs later on the queue's consumer and reads op's fields at
                        // that time, not at enqueue time.
                        TencentCloudApi.GLOBAL.queue.Enqueue(() =>
                        {
                            SendMessageNote.SendSosMessage(op.PersonName, op.SubdomainName);
                        });
                    }

            }
            return true;
        }


        /// <summary>
        /// 检查气体传感器报警
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckGasWarning(EMDeviceDataInfo EMDeviceDataInfo, EMFactorDataInfo EMFactorDataInfo, float Value)
        {
            //判断是否需要发送告警
            bool IsSendMessage = false;
            // Both branches test the same colour, so the condition is device Type 1 or 2 together
            // with factor Color "红色"; any other type or colour never sends.
            if ((EMDeviceDataInfo.Type == 1 && EMFactorDataInfo.Color == "红色") || (EMDeviceDataInfo.Type == 2 && EMFactorDataInfo.Color == "红色"))
            {
                IsSendMessage = true;

            }
            //是否达到发送告警条件
            if (IsSendMessage)
            {
                // The key is the factor's uuid, so separate factors on one device are throttled
                // independently.
                if (GasWarningData.TryAdd(EMFactorDataInfo.uuid, DateTime.Now))
                {
                    if (SendCount + 1 <= MaxSendCount)
                    {//发送腾讯云短信
                        SendCount++;
                        TencentCloudApi.GLOBAL.queue.Enqueue(() =>
                        {
                            string type = "有害气体";
                            string unit = "";
                            // Type 1 is reported with the %LEL unit; Type 2 keeps the default
                            // label and an empty unit.
                            if (EMDeviceDataInfo.Type == 1)
                            {
                                type = "可燃气体";
                                unit = "%LEL";
                            }
                            // Value is the float captured at call time, turned into text with the
                            // current culture by ToString.
                            SendMessageNote.GasAlarmMessage(EMDeviceDataInfo.Subdomain, type, Value.ToString(), unit);
                        });
                    }
                }

            }

            return true;
        }

        /// <summary>
        /// 重点人员区间预警报警
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckKeyAlarm(KeyAlarmLedDisplayData data)
        {
            // The key is the plain concatenation of group_name and group_number; for example, "A"
            // and "12" give "A12".
            if (KeyAlarmData.TryAdd(data.group_name + data.group_number, DateTime.Now))
            {
                if (SendCount + 1 <= MaxSendCount)
                {
                    SendCount++;
                    TencentCloudApi.GLOBAL.queue.Enqueue(() =>
                    {
                        string message = "";
                        // Each copywriting content is followed by one space and Trim removes the
                        // last one, so "x" and "y" give "x y".
                        foreach (var item in data.copywriting)
                        {
                            message += item.content + " ";
                        }
                        SendMessageNote.KeyAlarmMessage(data.group_name, data.group_number, message.Trim());
                    });
                }
            }
            return true;

        }
        /// <summary>
        /// 间距报警
        /// </summary>
        /// <param name="StepDistanceData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckStepWarning(StepDistanceData StepDistanceData)
        {
            // Width is checked only when both Absolutewidthlimit and RelativeWidthAlarm are
            // positive. The height block below is independent, so one call can queue up to two
            // messages.
            if (StepDistanceData.Absolutewidthlimit > 0 && StepDistanceData.RelativeWidthAlarm > 0)
            {
                // Cases by |Distance|: below RelativeWidthMin nothing is sent, below
                // RelativeWidthMax the suffix is "0", otherwise "1". Example: with Min 1 and Max
                // 3, Distance -2.5 gives 2.5 and suffix "0", while Distance 4 gives suffix "1".
                if (Math.Abs(StepDistanceData.Distance) < StepDistanceData.RelativeWidthMin)
                {
                } //Error
                else if (Math.Abs(StepDistanceData.Distance) < StepDistanceData.RelativeWidthMax)
                {
                    //检查是否发生过此告警
                    if (StepAlarmData.TryAdd(StepDistanceData.UwbLoRaAddr + "0", DateTime.Now))
                    {
                        {
                            //发送告警
                            if (SendCount + 1 <= MaxSendCount)
                            {
                                SendCount++;
                                TencentCloudApi.GLOBAL.queue.Enqueue(() =>
                                {
                                    // ToString("F") uses the culture's default number of decimal
                                    // digits.
                                    SendMessageNote.StepAlarmMessage(StepDistanceData.Area, StepDistanceData.Loca, StepDistanceData.Distance.ToString("F"));
                                });
                            }
                        }
                    }
                }
                else
                {
                    //检查是否发生过此告警
                    if (StepAlarmData.TryAdd(StepDistanceData.UwbLoRaAddr + "1", DateTime.Now))
                    {
                        {
                            //发送告警
                            if (SendCount + 1 <= MaxSendCount)
                            {
                                SendCount++;
                                TencentCloudApi.GLOBAL.queue.Enqueue(() =>
                                {
                                    SendMessageNote.StepAlarmMessage(StepDistanceData.Area, StepDistanceData.Loca, StepDistanceData.Distance.ToString("F"));
                                });
                            }
                        }
                    }
                }
            }
            if (StepDistanceData.Heightlimitabsolute > 0 && StepDistanceData.RelativeHeightAlarm > 0)
            {
                // The same three cases apply to |Height| with RelativeHeightMin and
                // RelativeHeightMax, using suffixes "2" and "3" so that height alarms are cached
                // apart from width alarms.
                if (Math.Abs(StepDistanceData.Height) < StepDistanceData.RelativeHeightMin)
                {
                } //Error
                else if (Math.Abs(StepDistanceData.Height) < StepDistanceData.RelativeHeightMax)
                {
                    //检查是否发生过此告警
                    if (StepAlarmData.TryAdd(StepDistanceData.UwbLoRaAddr + "2", DateTime.Now))
                    {
                        {
                            //发送告警
                            if (SendCount + 1 <= MaxSendCount)
                            {
                                SendCount++;
                                TencentCloudApi.GLOBAL.queue.Enqueue(() =>
                                {
                                    SendMessageNote.StepAlarmMessage(StepDistanceData.Area, StepDistanceData.Loca, StepDistanceData.Distance.ToString("F"));
                                });
                            }
                        }
                    }
                }
                else
                {
                    //检查是否发生过此告警
                    if (StepAlarmData.TryAdd(StepDistanceData.UwbLoRaAddr + "3", DateTime.Now))
                    {
                        {
                            if (SendCount + 1 <= MaxSendCount)
                            {
                                SendCount++;
                                TencentCloudApi.GLOBAL.queue.Enqueue(() =>
                                {
                                    SendMessageNote.StepAlarmMessage(StepDistanceData.Area, StepDistanceData.Loca, StepDistanceData.Distance.ToString("F"));
                                });
                            }
                        }
                    }

                }
            }

            return true;
        }
    }
}
