/*
 * Pairs a request identifier with a picture held as a string.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class FacePictureUploadData
    {
        public int RequestId { get; set; }
        public string Picture { get; set; }
    }
}
