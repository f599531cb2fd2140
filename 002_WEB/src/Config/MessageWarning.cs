/*
 * Holds alarm notification settings in two groups: message switches with three phone-number
 * strings, and audio switches. Every switch starts true, so each alert type is on unless turned
 * off. The phone numbers start null.
 */
namespace 隧道施工人员安全管理系统_WEB_.Config
{
    public class MessageWarning
    {
        public bool NoteMessage { get; set; }=true;
        public bool PersonSOSMessage { get; set; } = true;
        public bool GasAlarmMessage { get; set; } = true;
        public bool StepAlarmMessage { get; set; } = true;
        public bool KeyAlarmMessage { get; set; } = true;
        public string NotePhoneNumber1 { get; set; }
        public string NotePhoneNumber2 { get; set; }
        public string NotePhoneNumber3 { get; set; }
        public bool AudioWarning { get; set; } = true;
        public bool PersonSOSAudio { get; set; } = true;
        public bool GasAlarmAudio { get; set; } = true;
        public bool KeyAlarmAudio { get; set; } = true;
        public bool StrangerPersonAlarmAudio { get; set; } = true;
        public bool OtherAlarmAudio { get; set; } = true;
        /// <summary>
        /// Stays 0 unless it is assigned.
        /// </summary>
        public int AlarmTime { get; set; }
    }
}
