using System.Collections.Generic;

namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// Reply to a QuareLio face camera. Property names are lower-case to match the JSON keys the
    /// device expects, so renaming them changes the wire format.
    /// </summary>
    public class QuareLioFaceControls
    {
        /// <summary>
        /// 注意这里是 reply 不是 result
        /// </summary>
        public string reply { get; set; }
        /// <summary>
        /// 具体指示 ：指示播音/语音大屏/显示屏/设备动作
        /// </summary>
        public string cmd { get; set; }
        /// <summary>
        /// 应答码
        /// </summary>
        public int code { get; set; }
        /// <summary>
        /// 相机序号- 用来区分是否在 GPU 服务器重启时重复下发 cmd
        /// </summary>
        public int sequence_no { get; set; }
        /// <summary>
        /// 抓拍时间  ： 授权：0x01 未授权：0x02
        /// </summary>
        public string cap_time { get; set; }
        /// <summary>
        /// Any of these three blocks may be left null when that action is not wanted.
        /// </summary>
        public QuareLioFaceControlsTTS tts { get; set; }  
        public QuareLioFaceControlsGatewayCtrl gateway_ctrl { get; set; }
        public List<QuareLioFaceControlsTextDisplays> text_displays { get; set; }
    }
}
