/*
 * Checks and records the software licence for this machine. The licence is one
 * SystemActivetionData record serialized to JSON, DES-encrypted and stored as a hex string in
 * SystemActivetionFile\data.txt. GetActivetionState decrypts it and tests the machine code,
 * activation date, expiry and last run date. CDKActivetion validates a five-group code, derives a
 * day count from its last group, and writes a new or updated record. DesEncrypt and DesDecrypt
 * share one key field, which serves as both the DES key and the IV; strToToHexByte turns the
 * stored hex back into bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Text;

namespace 隧道施工人员安全管理系统_WEB_.UserApplication
{
    public static class SystemActivetion
    {
        static string key = "6666";

        /// <summary>
        /// 查询当前的激活状态
        /// </summary>
        /// <param name="ErrMessage"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetActivetionState(out string ErrMessage)
        {
            if (File.Exists(@"SystemActivetionFile\data.txt"))
            {
                byte[] readByte = File.ReadAllBytes(@"SystemActivetionFile\data.txt");
                // The file is read as UTF-8 text. When the content is not valid ciphertext,
                // DesDecrypt returns an exception message instead of JSON, and that text is what
                // DeserializeObject then receives.
                string readString = Encoding.UTF8.GetString(readByte);
                string readDeString = DesDecrypt(readString);

                SystemActivetionData systemActivetionData = Newtonsoft.Json.JsonConvert.DeserializeObject<SystemActivetionData>(readDeString);

                //判断机器码是否相同
                if (MachineCode.GetMachineCodeString() != systemActivetionData.MachineCode)
                {
                    ErrMessage = "该设备不在授权范围内";
                    return false;
                }

                //判断当前时间为激活时间还是过期时间
                DateTime dateTime_ActivetionTime = DateTime.Parse(systemActivetionData.ActivationTime);
                // Stays at DateTime's default for a "永久" licence, because it is only compared when
                // OverdueTime is not "永久".
                DateTime dateTime_OverdueTime = new();
                //判断过期状态
                if (systemActivetionData.OverdueTime != "永久")
                {
                    dateTime_OverdueTime = DateTime.Parse(systemActivetionData.OverdueTime);
                }

                //判断时间是否小于激活时间
                if (dateTime_ActivetionTime.Date > DateTime.Now.Date)
                {
                    ErrMessage = "激活时间不正确";
                    return false;
                }
                // Only dates are compared, so a licence whose OverdueTime is today still passes,
                // and it fails from the next day.
                if (systemActivetionData.OverdueTime != "永久" && dateTime_OverdueTime.Date < DateTime.Now.Date)
                {
                    ErrMessage = "已过授权时间";
                    return false;
                }

                //防止修改系统时间时间
                DateTime dateTime_LastRunTime = DateTime.Parse(systemActivetionData.LastRunTime);//上次运行时间
                // LastRunTime guards against clock changes: a current date earlier than the last
                // recorded run date is rejected.
                if (DateTime.Now.Date < dateTime_LastRunTime.Date)
                {
                    ErrMessage = $"激活时间不正确,上次激活时间为{systemActivetionData.LastRunTime},当前检测到时间为{DateTime.Now}";
                    return false;
                }
                // Permanent licences never rewrite the file, so their LastRunTime stays at its
                // stored value.
                if (systemActivetionData.OverdueTime != "永久")
                {
                    systemActivetionData.LastRunTime = DateTime.Now.ToString("yyyy-MM-dd");
                    string str = Newtonsoft.Json.JsonConvert.SerializeObject(systemActivetionData);
                    // Encoding.Default turns the hex text into bytes and back before writing,
                    // which leaves ASCII hex unchanged; WriteLine then adds a line break after it.
                    byte[] bytes = Encoding.Default.GetBytes(DesEncrypt(str));
                    // FileMode.Create truncates the existing file before writing.
                    FileStream fs1 = new(@"SystemActivetionFile\data.txt", FileMode.Create, FileAccess.Write);//创建写入文件 
                    StreamWriter sw = new(fs1);
                    sw.WriteLine(Encoding.Default.GetString(bytes).Trim());//开始写入值
                    sw.Close();
                    fs1.Close();
                }
                ErrMessage = string.Empty;
                return true;
            }
            ErrMessage = "无授权文件";
            return false;
        }


        /// <summary>
        /// CDK激活
        /// </summary>
        /// <param name="machine_code"></param>
        /// <param name="cdk"></param>
        /// <param name="ErrMessage"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CDKActivetion(string machine_code, string cdk, out string ErrMessage)
        {
            //判断授权码是否合法

            string[] passWord = cdk.Split('-');
            // Exactly five dash-separated groups are required, and only the fifth is interpreted
            // below.
            if (passWord.Length != 5)
            {
                ErrMessage = "授权码非法";
                return false;
            }

            //每1000内个为一年
            int day = 0;
            for (int i = 0; i < passWord.Length; i++)
            {
                if (i == 4)
                {
                    int num = 0;
                    foreach (char c in passWord[i].ToUpperInvariant())
                    {
                        // The fifth group is read as base 36 after upper-casing, with digits worth
                        // 0 to 9 and letters A to Z worth 10 to 35. Example: "RS" gives 27*36 + 28
                        // = 1000.
                        num = num * 36 + (char.IsDigit(c) ? c - '0' : c - 'A' + 10);
                    }
                    // Values below 1000 give 365 days; otherwise each whole thousand adds 365 days
                    // through integer division, so 2591 gives 2*365 = 730.
                    day = num < 1000 ? 365 : num / 1000 * 365;
                }
            }

            if (day == 0)
            {
                ErrMessage = "授权码非法";
                return false;
            }

            //判断机器码是否相同
            if (MachineCode.GetMachineCodeString() != machine_code)
            {
                ErrMessage = "该设备不在授权范围内";
                return false;
            }




            if (File.Exists(@"SystemActivetionFile\data.txt"))
            {
                byte[] readByte = File.ReadAllBytes(@"SystemActivetionFile\data.txt");
                string readString = Encoding.UTF8.GetString(readByte);
                string readDeString = DesDecrypt(readString);
                SystemActivetionData systemActivetionData = Newtonsoft.Json.JsonConvert.DeserializeObject<SystemActivetionData>(readDeString);

                //判断已授权是否为永久授权
                if (systemActivetionData.OverdueTime == "永久" && day != 99999)
                {
                    ErrMessage = "已是永久授权，无需续费";
                    return false;
                }

                if (day == 99999)
                {
                    systemActivetionData.OverdueTime = "永久";
                }
                else
                {
                    // The new expiry counts from today, not from the old OverdueTime, and
                    // OverdueTime is the only field of the stored record that changes.
                    systemActivetionData.OverdueTime = DateTime.Now.AddDays(day).ToString("yyyy-MM-dd");

                }
                string str = Newtonsoft.Json.JsonConvert.SerializeObject(systemActivetionData);
            

                // SetLocalTime is the Win32 call that sets the system clock. Here it receives the
                // current local date and time fields, each read from DateTime.Now, and fields not
                // set keep their default.
                WindowsInteger.kernel32.SetLocalTime(new WindowsInteger.kernel32.SystemTime()
                {
                    wYear = (short)(DateTime.Now.Year),
                    wMonth = (short)(DateTime.Now.Month),
                    wDay = (short)(DateTime.Now.Day),
                    wHour = (short)(DateTime.Now.Hour),
                    wMinute = (short)(DateTime.Now.Minute),
                    wSecond = (short)DateTime.Now.Second
                });
                byte[] s = Encoding.Default.GetBytes(DesEncrypt(str));
                FileStream fs1 = new(@"SystemActivetionFile\data.txt", FileMode.Create, FileAccess.Write);//创建写入文件 
                StreamWriter sw = new(fs1);
                sw.WriteLine(Encoding.Default.GetString(s).Trim());//开始写入值
                sw.Close();
                fs1.Close();
                ErrMessage = string.Empty;
                return true;
            }
            else
            {
                // File.Create needs the SystemActivetionFile folder to exist already; the
                // FileMode.Create stream below then replaces this empty file.
                FileStream fs1 = File.Create(@"SystemActivetionFile\data.txt");
                fs1.Close();
                // A first activation stores the supplied machine_code and cdk, today as
                // ActivationTime and LastRunTime, and today plus day as OverdueTime.
                SystemActivetionData systemActivetionData = new()
                {

                    MachineCode = machine_code,
                    ActivationCode = cdk,
                    ActivationTime = DateTime.Now.ToString("yyyy-MM-dd"),
                    LastRunTime = DateTime.Now.ToString("yyyy-MM-dd"),
                    OverdueTime = day == 99999 ? "永久" : DateTime.Now.AddDays(day).ToString("yyyy-MM-dd"),
                };
                WindowsInteger.kernel32.SetLocalTime(new WindowsInteger.kernel32.SystemTime()
                {
                    wYear = (short)(DateTime.Now.Year),
                    wMonth = (short)(DateTime.Now.Month),
                    wDay = (short)(DateTime.Now.Day),
                    wHour = (short)(DateTime.Now.Hour),
                    wMinute = (short)(DateTime.Now.Minute),
                    wSecond = (short)DateTime.Now.Second
                });
                string str = Newtonsoft.Json.JsonConvert.SerializeObject(systemActivetionData);
                fs1 = new FileStream(@"SystemActivetionFile\data.txt", FileMode.Create, FileAccess.Write);//创建写入文件 
                StreamWriter sw = new(fs1);
                // Here the hex text goes straight to WriteLine, without the Encoding.Default round
                // trip that the other two writers use.
                sw.WriteLine(DesEncrypt(str));//开始写入值
                sw.Close();
                fs1.Close();
                ErrMessage = string.Empty;
                return true;
            }

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] strToToHexByte(string hexString)
        {
            // Spaces are stripped, and an odd length gets a trailing space so that Length / 2
            // covers every character. Example: "0A1B" gives {0x0A, 0x1B}.
            hexString = hexString.Replace(" ", "");
            if ((hexString.Length % 2) != 0)
                hexString += " ";
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            return returnBytes;
        }

        /// <summary>
        /// DES加密
        /// </summary>
        /// <param name="encryptString"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DesEncrypt(string encryptString)
        {
            // DESCryptoServiceProvider defaults to CBC mode with PKCS7 padding, so the ciphertext
            // length is a multiple of 8 bytes.
            byte[] bKey = Encoding.UTF8.GetBytes(key);
            byte[] bIV = Encoding.UTF8.GetBytes(key);
            byte[] byEnc;
            byte[] byRet;
            try
            {
                // The plaintext is encoded with Encoding.Default, and DesDecrypt decodes its
                // output with the same encoding.
                byEnc = Encoding.Default.GetBytes(encryptString);
                DESCryptoServiceProvider cryptoProvider = new()
                {
                    Key = bKey,
                    IV = bIV
                };

                using (MemoryStream ms = new())
                {
                    using CryptoStream cst = new(ms, cryptoProvider.CreateEncryptor(), CryptoStreamMode.Write);
                    cst.Write(byEnc, 0, byEnc.Length);
                    cst.FlushFinalBlock();
                    cst.Close();
                    cst.Dispose();
                    byRet = ms.ToArray();
                    ms.Close();
                    ms.Dispose();
                }
            }
            catch (Exception e)
            {
                // On failure, the returned string is the exception message rather than hex.
                return e.Message;
            }
            // BitConverter produces text like "0A-1B"; removing the dashes leaves uppercase hex
            // with two characters per byte, so 8 bytes become 16 characters.
            return BitConverter.ToString(byRet).Replace("-", "");
        }

        /// <summary>
        /// DES解密
        /// </summary>
        /// <param name="decryptString"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DesDecrypt(string decryptString)
        {
            byte[] bKey = Encoding.UTF8.GetBytes(key);
            byte[] bIV = Encoding.UTF8.GetBytes(key);
            byte[] byEnc;
            try
            {
                byEnc = strToToHexByte(decryptString);
                DESCryptoServiceProvider cryptoProvider = new()
                {
                    Key = bKey,
                    IV = bIV
                };
                MemoryStream ms = new();
                using CryptoStream cst = new(ms, cryptoProvider.CreateDecryptor(), CryptoStreamMode.Write);
                cst.Write(byEnc, 0, byEnc.Length);
                cst.FlushFinalBlock();
                cst.Close();
                cst.Dispose();
                ms.Close();
                ms.Dispose();
                // ToArray is still allowed on a closed MemoryStream, so the decrypted bytes can be
                // read after Dispose.
                return Encoding.Default.GetString(ms.ToArray());
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }
    }


    /// <summary>
    /// Licence record serialized to JSON; its dates are stored as "yyyy-MM-dd" strings, and
    /// OverdueTime may also hold "永久".
    /// </summary>
    public class SystemActivetionData
    {
        /// <summary>
        /// 机器码
        /// </summary>
        public string MachineCode { get; set; }

        /// <summary>
        /// 激活码
        /// </summary>
        public string ActivationCode { get; set; }

        /// <summary>
        /// 激活时间
        /// 当再次验证时，激活当前时间比此时间早时认为是修改时间过
        /// </summary>
        public string ActivationTime { get; set; }

        /// <summary>
        /// 过期时间
        /// 当时间比此实际晚是则认为已过授权时间
        /// </summary>
        public string OverdueTime { get; set; }

        /// <summary>
        /// 上一次运行时间
        /// 当程序启动是此时间晚于当前时间时则认为修改了本地时间
        /// </summary>
        public string LastRunTime { get; set; }

        /// <summary>
        /// 查序验证
        /// </summary>
        public string Verify { get; set; }
    }
}
