/*
 * Stores captured face images. Save decodes a base64 picture, writes it under a new GUID to
 * FacePictureCapture/{uuid}.jpg and keeps the original base64 in PhotoContainer.Photos under the
 * same id. StrangerSave takes the identical path. GetPath is the single place that maps an id to
 * its file.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using 隧道施工人员安全管理系统_WEB_.DataProcessing;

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
            byte[] bytes;
            try
            {
                // A null string is treated as empty, which decodes to zero bytes and ends in the
                // "图片为空" result rather than an exception.
                bytes = Convert.FromBase64String(base64Str ?? string.Empty);
            }
            catch (FormatException)
            {
                ErrMessage = "图片不是有效的base64";
                return false;
            }
            if (bytes.Length == 0)
            {
                ErrMessage = "图片为空";
                return false;
            }
            Directory.CreateDirectory(Folder);
            // Format "N" gives 32 hex digits with no dashes, so the id can be used directly as a
            // file name.
            uuid = Guid.NewGuid().ToString("N");
            // The bytes are written exactly as given, under a .jpg name, whatever their real
            // format.
            File.WriteAllBytes(GetPath(uuid), bytes);
            PhotoContainer.Photos[uuid] = new PhotoData { Base64 = base64Str };
            ErrMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// 抓拍图片文件夹
        /// </summary>
        public const string Folder = "FacePictureCapture";

        /// <summary>
        /// 图片标识对应的文件
        /// </summary>
        public static string GetPath(string uuid)
        {
            return $"{Folder}/{uuid}.jpg";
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
            return Save(base64Str, out uuid, out ErrMessage);
        }
    }
}
