using System.Runtime.CompilerServices;

namespace 隧道施工人员安全管理系统_WEB_.UserApplication
{
    public class FacePictureCapture
    {
        /// <summary>
        /// 人脸抓拍
        /// </summary>
        /// <param name="base64Str">图片base64</param>
        /// <param name="uuid">图片标识</param>
        /// <param name="ErrMessage">错误信息</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Save(string base64Str, out string uuid, out string ErrMessage)
        {
            uuid = string.Empty;
            ErrMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// 陌生人抓拍
        /// </summary>
        /// <param name="base64Str">图片base64</param>
        /// <param name="uuid">图片标识</param>
        /// <param name="ErrMessage">错误信息</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool StrangerSave(string base64Str, out string uuid, out string ErrMessage)
        {
            uuid = string.Empty;
            ErrMessage = string.Empty;
            return true;
        }
    }
}
