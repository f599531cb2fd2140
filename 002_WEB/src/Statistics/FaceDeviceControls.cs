/*
 * Builds the replies sent back to two kinds of face-recognition terminals, RuiYing and QuareLio,
 * after a capture. The DoorNoOpen methods build a plain acknowledgement that echoes the request's
 * identifiers and carries no door command. The DoorOpen methods look up the card id in
 * PersonsStatistics.PersonsList. For an unknown card they fall back to the matching DoorNoOpen
 * reply and return false. For a known card they add the person's name and the device's Direction
 * as on-screen text, plus a door or gateway control, and return true. StrangerTimeList is a
 * private map from serial number to lists of times.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Statistics
{
    /// <summary>
    /// 人脸识别控制方法
    /// </summary>
    public static class FaceDeviceControls
    {
        #region Record
        /// <summary>
        ///  对于陌生人的脸部识别仅做一次记录。对于超出识别阈值（超过百分之10并不足够）的人脸不向后台传送数据。
        /// 
        ///  之前会传送数据，其后端有两个针对性策略。第一，经脸部识别 采集的照片，并不进入白名单照片库，不提供相关存储单元。
        /// 二: 经脸部识别但未达到阈值，验证结果直接为陌生人，不会存储相关记录。
        /// 
        /// </summary>
        private static ConcurrentDictionary<string, List<DateTime>> StrangerTimeList = new();

        /// <summary>
        /// 检测该SerialNo的陌生人可否属于record，并处理相关值
        /// </summary>
        /// <param name="SerialNo"></param>
        /// <returns></returns>
        public static bool GetStrangerFaceWarning(string SerialNo)
        {
            return true;
        }
        #endregion

        #region 瑞英配置不开门
        /// <summary>
        /// 瑞英配置不开门
        /// </summary>
        /// <param name="PicId"></param>
        /// <returns></returns>
        public static RuiYingFaceControls? RuiYingControlsDoorNoOpen(string PicId)
        {
            // Result is true and PicID is echoed, but DoorOpenAndShowTips is left unset, so this
            // reply carries no door command.
            return new RuiYingFaceControls { PictureAck = new RuiYingFaceControlsPictureAck { Result = true, PicID = PicId } };
        }
        #endregion

        #region 华安配置不开门
        /// <summary>
        /// 华安配置不开门
        /// </summary>
        /// <param name="sequence_no"></param>
        /// <param name="cap_time"></param>
        /// <returns></returns>
        public static QuareLioFaceControls? QuareLioControlsDoorNoOpen(int sequence_no, string cap_time)
        {
            // An "ACK" for cmd "face" with code 0 that echoes sequence_no and cap_time; with no
            // gateway_ctrl set, no output is switched.
            return new QuareLioFaceControls { reply = "ACK", cmd = "face", code = 0, sequence_no = sequence_no, cap_time = cap_time };
        }
        #endregion

        #region 瑞英配置开门
        /// <summary>
        /// 瑞英配置开门
        /// </summary>
        /// <param name="PicId"></param>
        /// <param name="CardId"></param>
        /// <param name="FaceDeviceDataInfo"></param>
        /// <param name="RuiYingFaceControls"></param>
        /// <returns></returns>
        public static bool RuiYingControlsDoorOpen(string PicId, int CardId, FaceDeviceDataInfo FaceDeviceDataInfo, out RuiYingFaceControls? RuiYingFaceControls)
        {
            // For an unknown card the caller still gets a valid acknowledgement to send, and the
            // false result tells it that this reply opens nothing.
            if (!PersonsStatistics.PersonsList.TryGetValue(CardId, out PersonsInfo PersonsInfo))
            {
                RuiYingFaceControls = RuiYingControlsDoorNoOpen(PicId);
                return false;
            }
            // The tip text is the name and Direction joined by one space; for example, Name "A"
            // and Direction "IN" give "A IN". DoorIndex 0 and Opendelay 0 are passed to the
            // terminal as they stand.
            RuiYingFaceControls = new RuiYingFaceControls
            {
                PictureAck = new RuiYingFaceControlsPictureAck { Result = true, PicID = PicId },
                DoorOpenAndShowTips = new RuiYingFaceControlsDoorOpenAndShowTips
                {
                    Type = "Custom",
                    Customtip = PersonsInfo.Name + " " + FaceDeviceDataInfo.Direction,
                    Tipstime = 3,
                    BorderColor = new byte[] { 0, 255, 0 },
                    BackgroundColor = new byte[] { 0, 0, 0 },
                    DoorIndex = 0,
                    Opendelay = 0
                }
            };
            return true;
        }
        #endregion

        #region 华安配置开门
        /// <summary>
        /// 华安配置开门
        /// </summary>
        /// <param name="sequence_no"></param>
        /// <param name="cap_time"></param>
        /// <param name="CardId"></param>
        /// <param name="FaceDeviceDataInfo"></param>
        /// <param name="QuareLioFaceControls"></param>
        /// <returns></returns>
        public static bool QuareLioControlsDoorOpen(int sequence_no, string cap_time, int CardId, FaceDeviceDataInfo FaceDeviceDataInfo, out QuareLioFaceControls? QuareLioFaceControls)
        {
            // Uses the same card lookup and fallback as RuiYingControlsDoorOpen, but with the
            // QuareLio acknowledgement.
            if (!PersonsStatistics.PersonsList.TryGetValue(CardId, out PersonsInfo PersonsInfo))
            {
                QuareLioFaceControls = QuareLioControlsDoorNoOpen(sequence_no, cap_time);
                return false;
            }
            QuareLioFaceControls = new QuareLioFaceControls
            {
                reply = "ACK",
                cmd = "face",
                code = 0,
                sequence_no = sequence_no,
                cap_time = cap_time,
                tts = new QuareLioFaceControlsTTS { text = PersonsInfo.Name },
                gateway_ctrl = new QuareLioFaceControlsGatewayCtrl { device_type = "gpio", device_no = 1, ctrl_mode = "1" },
                text_displays = new List<QuareLioFaceControlsTextDisplays>
                {
                    new QuareLioFaceControlsTextDisplays
                    {
                        // A single text block at position 0,0 shows the same name-and-Direction
                        // text as the RuiYing tip, while tts speaks only the name.
                        position = new QuareLioFaceControlsTextDisplaysPosition { x = 0, y = 0 },
                        alive_time = 3000,
                        font_size = 40,
                        font_spacing = 1,
                        font_color = "0x00ff00",
                        text = PersonsInfo.Name + " " + FaceDeviceDataInfo.Direction
                    }
                }
            };
            // Returns true only for a known card, after the spoken name, gateway_ctrl on device_no
            // 1 and the text display have all been filled in.
            return true;
        }
        #endregion

        
    }
}
