using System.Collections.Concurrent;

namespace 隧道施工人员安全管理系统_WEB_.DataProcessing
{
    /// <summary>
    /// 抓拍图片容器：图片 UUID → 图片
    /// </summary>
    public static class PhotoContainer
    {
        public static ConcurrentDictionary<string, PhotoData> Photos = new ConcurrentDictionary<string, PhotoData>();

        /// <summary>
        /// 按 UUID 取图片，没有返回 null
        /// </summary>
        public static PhotoData GetPhotoByUuid(string uuid)
        {
            return uuid != null && Photos.TryGetValue(uuid, out PhotoData photo) ? photo : null;
        }
    }

    /// <summary>
    /// 抓拍图片
    /// </summary>
    public class PhotoData
    {
        public string Base64 { get; set; }
    }
}
