/*
 * Plain property classes describing device push messages: face-recognition reports, card and
 * person matches, plate pushes and entrance-person records. They have no methods or shared state
 * and are linked only by nesting. RuiYingFaceLoadPicture holds a list of events, and each event
 * carries access info, a card and recognition results that lead to person info.
 * QuareLioFaceLoadPicture is a separate flat shape with snake_case members and two nested picture
 * objects.
 */
using System.Collections.Generic;

namespace 隧道施工人员安全管理系统_WEB_.Data
{
    /// <summary>
    /// One report may hold several events in Events; PicID, SendTimes and Transfer describe the
    /// report as a whole, not each event.
    /// </summary>
    public class RuiYingFaceLoadPicture
    {
        public List<RuiYingFaceLoadPictureEvents> Events { get; set; }
        public string PicID { get; set; }
        public int SendTimes { get; set; }
        public string Transfer { get; set; }
    }

    public class RuiYingFaceLoadPictureEvents
    {
        public RuiYingFaceLoadPictureAccessInfo AccessInfo { get; set; }
        public string Code { get; set; }
        public string Image { get; set; }
        public int Pass { get; set; }
        /// <summary>
        /// A list, because one event may carry several recognition results, each wrapping a single
        /// PersonInfo.
        /// </summary>
        public List<RuiYingFaceLoadPictureRecognizeResults> RecognizeResults { get; set; }
        public RuiYingFaceLoadCard Card { get; set; }
    }
    public class RuiYingFaceLoadCard
    {
        /// <summary>
        /// Starts as true, so a card whose AccessResult is never assigned reads as true rather than
        /// false.
        /// </summary>
        public bool AccessResult { get; set; } = true;
        public string CardNo { get; set; }
        public string CardType { get; set; }
        public string Code { get; set; }
    }
    public class RuiYingFaceLoadPictureAccessInfo
    {
        public int PassResult { get; set; }
       
    }

    public class RuiYingFaceLoadPictureRecognizeResults
    {
        public QuareLioPersonInfo PersonInfo { get; set; }
    }

    public class QuareLioPersonInfo
    {
        public string Name { get; set; }
        public string ID { get; set; }
        public int PersonID { get; set; }
    }

    /// <summary>
    /// Has the same four members and the same true default as RuiYingFaceLoadCard; the event's Card
    /// property uses RuiYingFaceLoadCard.
    /// </summary>
    public class RuiYingFaceLoadPictureCard
    {
        public bool AccessResult { get; set; } = true;
        public string CardNo { get; set; }
        public string CardType { get; set; }
        public string Code { get; set; }

    }



    //以下为华安IC卡的上报的消息结构
    public class QuareLioFaceLoadPicture
    {
        public int sequence_no { get; set; }
        public string cmd { get; set; }
        public string device_sn { get; set; }
        public bool closeup_pic_flag { get; set; }
        public string cap_time { get; set; }
        public int match_result { get; set; }
        public int match_failed_reson { get; set; }
        /// <summary>
        /// Match details sit apart from match_result and match_failed_reson.
        /// </summary>
        public QuareLioFaceLoadPictureMatch match { get; set; }
        public QuareLioFaceLoadPicture_closeup_pic closeup_pic { get; set; }
        public bool overall_pic_flag { get; set; }
        /// <summary>
        /// 整体图片
        /// </summary>
        public QuareLioFaceLoadPicture_overall_pic overall_pic { get; set; }
    }

    public class QuareLioFaceLoadPictureMatch
    {
        /// <summary>
        /// person_id is a string here, whereas QuareLioPersonInfo.PersonID is an int.
        /// </summary>
        public string person_id { get; set; }
        public string person_name { get; set; }
        public string wg_card_id { get; set; }
    }
    /// <summary>
    /// The overall and close-up picture classes have the same single data string but remain
    /// separate types.
    /// </summary>
    public class QuareLioFaceLoadPicture_overall_pic
    {
        public string data { get; set; }
    }
    public class QuareLioFaceLoadPicture_closeup_pic
    {
        public string data { get; set; }
    }

    public class PlatePushData
    {
        public string license { get; set; }
    }
    /// <summary>
    /// 入口人员数据
    /// </summary>
    public class EntrancePerson
    {
        /// <summary>
        /// 卡id
        /// </summary>
        public int CardId { get; set; }
        public string Name { get; set; }
        public int Branch { get; set; }
        public string Area { get; set; }
        public int Subdomain { get; set; }
        /// <summary>
        /// 区域位置
        /// </summary>
        public int Position { get; set; }
        /// <summary>
        /// Distance is a float, unlike the other numeric members, which are ints.
        /// </summary>
        public float Distance { get; set; }
    }
}
