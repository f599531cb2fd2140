/*
 * Sends signed JSON POST requests to a platform API and defines the payload shapes pushed to it.
 * Each Send call makes a new random nonce and a seconds timestamp, then hashes them with the key
 * pair into an MD5 signature. The app key, nonce, timestamp and signature travel as headers
 * alongside the JSON body. The response body is read as text and then discarded.
 */
using Flurl.Http;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace 隧道施工人员安全管理系统_WEB_.PlatformApi
{
    public class z1_HttpClient
    {
        string AppKey;
        string SecretKey;


        public z1_HttpClient(string appKey,string secretKey)
        {
            AppKey = appKey;
            SecretKey = secretKey;

        }
        static Random random = new Random();
        /// <summary>
        /// Each of the length positions is picked on its own from a 56-character set that leaves
        /// out I, O, i, l, o and 0, so GetRandomStr(32) gives 32 such characters. One shared static
        /// Random backs every call.
        /// </summary>
        public string GetRandomStr(int length)
        {
            var chars = "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghjkmnpqrstuvwxyz123456789";
            return string.Concat(Enumerable.Repeat(chars, length).Select(s => s[random.Next(s.Length)]));


        }
        public long CreateTimeStamp()
        {
            // A tick is 100 nanoseconds, so dividing the offset-adjusted UTC tick count by
            // 10,000,000 gives whole seconds, with the fraction cut off.
            return (DateTime.Now.ToUniversalTime().Ticks - 621355968000000000) / 10000000;
        }
        /// <summary>
        /// Returns the MD5 of the UTF-8 bytes as lowercase hex, two digits per byte, so the result
        /// is always 32 characters.
        /// </summary>
        private string CreateMd5(string data)
        {
            StringBuilder temp = new StringBuilder();
            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] retVal = md5.ComputeHash(UTF8Encoding.UTF8.GetBytes(data));
            for (int i = 0; i < retVal.Length; i++)
            {
                temp.Append(retVal[i].ToString("x2"));
            }
            return temp.ToString();
        }


        public async Task Send(object paramData,string url)
        {
            var NonceStr = GetRandomStr(32);
            var Timestamp = CreateTimeStamp();
            // The four values are joined with no separator before hashing. The secret key goes
            // into the hash but is never sent itself.
            var sign = CreateMd5($"{AppKey}{SecretKey}{NonceStr}{Timestamp}");

            // Awaiting GetStringAsync waits for the whole response body, so Send finishes only
            // after the reply has been read.
            await (await url.WithHeader("appKey", AppKey).WithHeader("nonceStr", NonceStr).WithHeader("timestamp",Timestamp)
                .WithHeader("signature", sign).WithHeader("Accept", "application/json").PostJsonAsync(paramData)).GetStringAsync();
        }


    }

    public class PushReturnData {
        public string code { get; set; }
        public string msg { get; set; }
    }

    /// <summary>
    /// data is typed as object, so any payload, such as the record classes below, can be placed in
    /// it beside a type label and an integer version.
    /// </summary>
    public class PushData {
        public string type { get; set; }
        public int version { get; set; }
        public object data { get; set; }      
    }

    /// <summary>
    /// All fields, times and durations included, are strings, so callers must format the values
    /// before filling them in.
    /// </summary>
    public class z1_personnel_location
        {

        public string uuid { get; set; }

        public string idcardNo { get; set; }

        public string location { get; set; }
        public string area { get; set; }
        public string subdomain { get; set; }
        public string warning { get; set; }

        public string enterTime { get; set; }

        public string stayTime { get; set; }


    }
    public class z1_gate_record
    {
        
        public string uuid { get; set; }


        public string idcardNo { get; set; }

        public string deviceNo { get; set; }
        public string direction { get; set; }
        public string recordTime { get; set; }
    }

    public class z1_environment_monitor
    {

        public string uuid { get; set; }


        public string deviceIp { get; set; }

        public string varName { get; set; }
        public string varValue { get; set; }
        public string varUnit { get; set; }
        public string varState { get; set; }
        public string varUpperLimit { get; set; }
        public string varLowerLimit { get; set; }
    }
    /// <summary>
    /// The distance fields are strings as well, and this class sets no units for them.
    /// </summary>
    public class z1_safe_distance
    {

        public string uuid { get; set; }

        public string secondLining { get; set; }
        public string invertedArch { get; set; }
        public string tunnelFace { get; set; }
        public string ecygMaxDistance { get; set; }
        public string eczzmMaxDistance { get; set; }
        public string ygzzmMaxDistance { get; set; }
    }

}
