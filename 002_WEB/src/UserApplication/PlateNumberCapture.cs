/*
 * Save copies a fixed-size buffer from a native image pointer, makes a per-day folder under
 * PlateNumberCapture, and returns through its out parameter a new .jpg path built from a GUID; the
 * error path returns an empty id and a message.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace 隧道施工人员安全管理系统_WEB_.UserApplication
{
    public class PlateNumberCapture
    {
        /// <summary>
        /// 车牌抓拍
        /// </summary>
        /// <param name="pImgFull">urls</param>
        /// <param name="plate">车牌1</param>
        /// <param name="PictureUuid">返回图片urls</param>
        /// <param name="ErrMessage">错误信息</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Save(nint pImgFull ,string plate, out string PictureUuid,out string ErrMessage)
        {
            try
            {
                // 1920 * 1080 * 3 = 6 220 800 bytes are copied, so pImgFull must point to at least
                // that much readable memory.
                byte[] bytes = new byte[1920 * 1080 * 3];
                System.Runtime.InteropServices.Marshal.Copy(pImgFull, bytes, 0, bytes.Length);
            }
            catch(Exception ex)
            {
                ErrMessage = "保存文件出错：" + ex.Message;
                PictureUuid = string.Empty;
                return false;
            }



            PictureUuid = Guid.NewGuid().ToString("N");

            // Formatting with yy-MM-dd gives one folder per local day.
            string path = @$"PlateNumberCapture/{DateTime.Now:yy-MM-dd}";
            string filePath = @$"{path}/{PictureUuid}.jpg";
            if (!Directory.Exists(path))
            {
                DirectoryInfo d = Directory.CreateDirectory(path);
                if (!d.Exists)
                {
                    ErrMessage = "未能创建文件夹。";
                    return false;
                }
            }

            ErrMessage = string.Empty;
            // PictureUuid ends up holding the relative file path, not the bare GUID:
            // PlateNumberCapture/<yy-MM-dd>/<32 hex digits>.jpg.
            PictureUuid = filePath;
            return true;
        }


    }
}
