/*
 * Reads an ID card through the native sdtapi.dll reader library on port 1001 and returns its
 * fields with the holder's photo. ReadIdCard finds and selects the card, reads the fixed-layout
 * text and the WLT photo, has unpack from DLL_File.dll write the decoded picture to a BMP file,
 * re-encodes that file as Base64 JPEG through ConvertBmpToBase64Jpg, and derives the age from the
 * ID number with GetAgeByIdCard. A failing reader or unpack result stops the read with false and
 * an error message, while text that does not parse throws instead.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Runtime.InteropServices;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using System.Security.Cryptography;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Device.IdReader
{
    public class HuaXuReader
    {

        //接口库函数
        //端口 设备操作端口。目前，USB端口的值为1001，COM口端口值为1~16
        //1:成功 
        [DllImport("sdtapi.dll")]
        static extern int SDT_GetSAMIDToStr(int iPort, StringBuilder pcSAMID, int iIfOpen);
        /*
        建立与安全模块（此接口函数在标签读写器中的安全模块中均有实现）的连接，
        并获取安全模块的物理ID号，返回为ASCII码的字符串；SDT_GetSAMIDToStr接口的
        功能与SDT_GetSAMID接口相同，只是获取到的SAMID以字符串返回而已。
        */

        [DllImport("sdtapi.dll")]
        static extern int SDT_StartFindIDCard(int iPort, byte[] pucManaInfo, int iIfOpen);

        /*
        建立与读卡模块的连接，获取身份证卡的验证信息（验证信息长度为2个字节，即为0x90，0x1，
        为身份证严格的识别信息），最大识别距离为10厘米。通常是此接口与
        SDT_SelectIDCard（获取身份证卡序列号）接口配合使用，使读卡器询到卡。
        */

        [DllImport("sdtapi.dll")]
        static extern int SDT_SelectIDCard(int iPort, byte[] pucManaMsg, int iIfOpen);
        /*
        建立与读卡模块的连接，获取身份证身份证卡物理ID号。
        */

        [DllImport("sdtapi.dll")]
        //基本信息只包含大拇指信息
        static extern int SDT_ReadBaseFPMsg(int iPort, byte[] pucCHMsg, ref uint puiCHMsgLen, byte[] pucPHMsg, ref uint puiPHMsgLen, byte[] pucFPMsg, ref uint puiFPMsgLen, int iIfOpen);
        /*
        此过程用于从身份证阅读器读取一组基本的信息和指纹信息。 端口：设备端口
        pucCHMsg：文本信息，指向缓冲区保存的文本信息（以Unicode编码、Big-Endian顺序存放
        的信息，从低地址开始依次为姓名、性别、民族、出生日期、住址、身份证号、发证机关、
        有效期开始日期、有效期截止日期、保留信息）
        puiCHMsgLen：文本信息长度（输出参数）
        pucPHMsg：照片信息数据，指向缓冲区保存的照片信息，为WLT格式。
        puiPHMsgLen：照片信息数据长度（输出参数）
        pucFPMsg：指, 指向缓冲区保存的指纹信息
        puiFPMsgLen：指纹信息长度（输出参数）
        iIfOpen：设备是否已经打开
        */

        [DllImport("sdtapi.dll")]
        //基本信息不包含大拇指信息
        static extern int SDT_ReadBaseMsg(int iPort, byte[] pucCHMsg, ref uint puiCHMsgLen, byte[] pucPHMsg, ref uint puiPHMsgLen, int iIfOpen);

        /*
        此过程用于从身份证阅读器读取一组基本的信息。
        iPort：设备端口
        pucCHMsg：文本信息，指向缓冲区保存的文本信息（以Unicode编码、Big-Endian顺序存放 的信息，
        从低地址开始依次为姓名、性别、民族、出生日期、住址、身份证号、发证机关、 有效期开始
        日期、有效期截止日期、保留信息）
        puiCHMsgLen：文本信息长度（输出参数）
        pucPHMsg：照片信息数据，指向缓冲区保存的照片信息，为WLT格式。
        puiPHMsgLen：照片信息数据长度（输出参数）
        iIfOpen：1表示只能读取身份证上存储的数据，可以提高读卡速度。
        */

        [DllImport("DLL_File.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int unpack(byte[] szSrcWltData, byte[] szDstPicData, int iIsSaveToBmp);
        /*
        将照片信息数据解码成BMP或JPG图片的二进制数据，由照片信息数据得到（本方法通常在获取文本
        信息与照片信息数据后调用）。
        szSrcWltData：Wlt照片信息地址(输入参数 )FileData.Wlt
        szDstPicData：成功照片二进制数据传出地址( 输出参数) Data.
        iIsSaveToBmp：是否保存weic照片,0NO|1YES(输入参数)
        */

        //导出接口库函数

        //读卡 标识符0读卡成功,其他失败
        public bool ReadIdCard(out IdCardReaderData IdCardReaderData, out string ErrMessage)
        {
            ErrMessage = null;
            IdCardReaderData = null;
            // The reader calls are checked against 0 for success, and each is made with iIfOpen
            // set to 1.
            int CardResult = SDT_StartFindIDCard(1001, null, 1);
            if (CardResult != 0)
            {
                ErrMessage = "设置卡查找模式失败";
                return false;
            }

            int SelectResult = SDT_SelectIDCard(1001, null, 1);
            if (SelectResult != 0)
            {
                ErrMessage = "设置卡查找模式失败";
                return false;
            }

            //接收文本信息缓冲区
            byte[] pucCHMsg = new byte[500];
            //接收照片二进制信息字节数组缓冲区  
            byte[] pucPHMsg = new byte[1024 * 10];
            int ReadResult;
            //文本缓冲区长度
            uint puiCHMsgLen = 0;
            //照片信息长度
            uint puiPHMsgLen = 0;
            //根据读卡器类型进行适配
            ReadResult = SDT_ReadBaseMsg(1001, pucCHMsg, ref puiCHMsgLen, pucPHMsg, ref puiPHMsgLen, 1);
            if (ReadResult != 0)
            { 
                ErrMessage = "读取基本信息失败";
                return false;
            }

            //转换照片为jpg字符串
            var bmpPath = "example_photo.bmp";
            var DeCodePhotoPath = "example_photo.wlt";
            // With null as the output buffer and 1 for iIsSaveToBmp, the decoded picture reaches
            // this code only as the BMP file read below; unpack signals success with 1, unlike the
            // reader calls.
            var ConvertResult = unpack(pucPHMsg, null, 1);
            if (ConvertResult != 1)
            {
                ErrMessage = "转换照片失败";
                return false;
            }

            //删除照片
            File.Delete(DeCodePhotoPath);
            // Both work files are removed, the BMP only after its bytes have been read and
            // converted.
            var Base64Str = ConvertBmpToBase64Jpg(File.ReadAllBytes(bmpPath));
            File.Delete(bmpPath);


            //解析信息
            //接收文本信息字节数组缓冲区 
            var Result = System.Text.Encoding.Unicode.GetString(pucCHMsg);
            // Encoding.Unicode reads the 500-byte buffer as 250 little-endian UTF-16 characters,
            // so character n starts at byte 2n; the fields used below end at character 109.
            IdCardReaderData = new IdCardReaderData();
            // Characters of the text, in the order above: name 0-14, sex 15, nation 16-17, birth
            // date 18-25, address 26-60, ID number 61-78, issuing authority 79-93, valid from
            // 94-101, valid to 102-109.
            IdCardReaderData.Name = Result.Substring(0, 15).Trim();
            // The sex code "1" maps to 男 and any other value to 女.
            IdCardReaderData.Sex = Result.Substring(15, 1).Trim() == "1" ? "男" : "女";
            IdCardReaderData.Nation = Result.Substring(16, 2).Trim();
            // Inserting at index 6 before index 4 keeps the second index valid: "19900102" becomes
            // "199001-02", then "1990-01-02".
            var BirthdayText = Result.Substring(18, 8).Trim().Insert(6, "-").Insert(4, "-").Replace("年", "-");
            BirthdayText = BirthdayText.Replace("月", "-");
            BirthdayText = BirthdayText.Replace("日", "");
            // Gives the yyyyMMdd birth date the dashes of yyyy-MM-dd, as "1990年1月2日" would become
            // "1990-1-2", before parsing. Convert.ToDateTime throws on anything it cannot read.
            IdCardReaderData.Birthday = Convert.ToDateTime(BirthdayText);
            IdCardReaderData.IDCard = Result.Substring(61, 18).Trim();
            IdCardReaderData.Address = Result.Substring(26, 35).Trim();
            // Builds yyyy-MM-dd from the 8-character field; a value shorter than 8 characters
            // after Trim makes Substring throw instead of returning false.
            IdCardReaderData.ValidStartTime = Convert.ToDateTime(Result.Substring(94, 8).Trim().Substring(0, 4) + "-" + Result.Substring(94, 8).Trim().Substring(4, 2) + "-" + Result.Substring(94, 8).Trim().Substring(6, 2));
            IdCardReaderData.ValidEndTime = Convert.ToDateTime(Result.Substring(102, 8).Trim().Substring(0, 4) + "-" + Result.Substring(102, 8).Trim().Substring(4, 2) + "-" + Result.Substring(102, 8).Trim().Substring(6, 2));
            IdCardReaderData.Base64Str = Base64Str;
            // The age is taken from the ID number, not from the Birthday parsed above.
            IdCardReaderData.Age = GetAgeByIdCard(IdCardReaderData.IDCard);
            return true;
        }

        private static string ConvertBmpToBase64Jpg(byte[] bmpBytes)
        {
            // GDI+ decodes the BMP bytes and re-encodes them as JPEG; all three objects are
            // disposed before the string is returned.
            using (var inputStream = new MemoryStream(bmpBytes))
            using (var image = Image.FromStream(inputStream))
            using (var outputStream = new MemoryStream())
            {
                image.Save(outputStream, ImageFormat.Jpeg);
                return Convert.ToBase64String(outputStream.ToArray());
            }
        }

        /// <summary>
        /// 根据身份证号返回年龄
        /// </summary>
        /// <param name="idCard">身份证号</param>
        /// <returns>当前年龄</returns>
        public static int GetAgeByIdCard(string idCard)
        {
            // Only 15- and 18-character numbers are parsed, and any other length gives 0;
            // non-digit characters in the date positions make Convert.ToInt32 throw.
            if (idCard.Length == 15 || idCard.Length == 18)
            {
                int birthYearLength = (idCard.Length == 15) ? 2 : 4;
                int birthMonthLength = 2;
                int birthDayLength = 2;

                // The birth date starts at index 6; a 15-character number carries a two-digit year
                // with "19" put in front, so "85" there gives 1985, and month and day follow at
                // indexes 8 and 10.
                int birthYear = Convert.ToInt32(((idCard.Length == 15) ? "19" : "") + idCard.Substring(6, birthYearLength));
                int birthMonth = Convert.ToInt32(idCard.Substring(6 + birthYearLength, birthMonthLength));
                int birthDay = Convert.ToInt32(idCard.Substring(6 + birthYearLength + birthMonthLength, birthDayLength));

                DateTime now = DateTime.Now;
                // Compares MMdd integers. Example: born 20000615, today 20240610, so age is 24 - 1
                // = 23.
                int nowDateValue = now.Month * 100 + now.Day;
                int birthDateValue = birthMonth * 100 + birthDay;

                int age = now.Year - birthYear;
                if (nowDateValue < birthDateValue)
                {
                    age--;
                }

                return age;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Copies a bottom-up BGR image, rows of width*3 bytes with no padding, into a top-down RGB
        /// buffer: destination row i comes from source row height-1-i and bytes 0 and 2 of each
        /// pixel swap. With height 2, output row 0 is input row 1. It returns -1 without copying
        /// when the destination is smaller than the source, else 0.
        /// </summary>
        public static int bgr2rgb(byte[] _i_bySrc, int _i_iSrcSize, byte[] _o_byDst, int _i_iDstSize, int _i_iWidth, int _i_iHeight)
        {
            if (_i_iDstSize < (_i_iSrcSize))
                return -1;
            for (int i = 0; i < _i_iHeight; ++i)
            {
                for (int j = 0; j < _i_iWidth; ++j)
                {
                    var y = _i_iHeight - (i + 1);
                    _o_byDst[3 * j + i * _i_iWidth * 3 + 0] = _i_bySrc[3 * j + 2 + y * _i_iWidth * 3];
                    _o_byDst[3 * j + i * _i_iWidth * 3 + 1] = _i_bySrc[3 * j + 1 + y * _i_iWidth * 3];
                    _o_byDst[3 * j + i * _i_iWidth * 3 + 2] = _i_bySrc[3 * j + 0 + y * _i_iWidth * 3];
                }
            }
            return 0;
        }
    }
}
