using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;

namespace 隧道施工人员安全管理系统_WEB_.Controllers.HomeDataController
{
    /// <summary>
    /// Reply of the apis/HomeData actions: ErrCode, and in Msg the result as a JSON string or the error text.
    /// </summary>
    public class ApiErrorClass
    {
        public ParameterErrEnum ErrCode { get; set; }
        public string Msg { get; set; }
    }

    public enum ParameterErrEnum
    {
        /// <summary>成功</summary>
        ERRNONE = 0,
        /// <summary>异常</summary>
        CATCHEXEPT = 1,
        /// <summary>其他错误</summary>
        ERROTHER = 2
    }

    /// <summary>
    /// Helpers of the apis/HomeData actions.
    /// </summary>
    public static class HomeDataExtralClass
    {
        public static string Mysqlconnectionstr => SystemConfig.Instance().DBCon;

        public static string SqldataToJsonString(DataTable data)
        {
            return JsonConvert.SerializeObject(data);
        }

        public static Task DeleteFileAsync(string path)
        {
            return Task.Run(() => File.Delete(path));
        }

        /// <summary>
        /// A query-string argument of the request ("" when absent): the actions bind no body.
        /// </summary>
        public static string QueryValue(this HttpRequestMessage request, string name)
        {
            return request.GetQueryNameValuePairs().FirstOrDefault(p => p.Key == name).Value ?? "";
        }

        public static int QueryInt(this HttpRequestMessage request, string name)
        {
            int.TryParse(request.QueryValue(name), out int value);
            return value;
        }

        /// <summary>
        /// Reply of a record query: the list, or the model's message. A query that finds no rows
        /// returns false with an empty message, which is no error.
        /// </summary>
        public static ApiErrorClass QueryReply(bool ok, object list, string ErrMessage)
        {
            if (ok || string.IsNullOrEmpty(ErrMessage))
            {
                return new ApiErrorClass { ErrCode = ParameterErrEnum.ERRNONE, Msg = JsonConvert.SerializeObject(list) };
            }
            return new ApiErrorClass { ErrCode = ParameterErrEnum.ERROTHER, Msg = ErrMessage };
        }

        /// <summary>
        /// The export file as a download named fileName (as the record exports answer); the file is deleted.
        /// </summary>
        public static HttpResponseMessage FileResponse(string path, string fileName)
        {
            string encoded = WebUtility.UrlEncode(fileName).Replace("+", "%20");
            var result = new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new ByteArrayContent(File.ReadAllBytes(path))
            };
            result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
            {
                FileName = encoded
            };
            result.Content.Headers.ContentDisposition.FileNameStar = fileName;
            result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            _ = DeleteFileAsync(path);
            return result;
        }

        /// <summary>
        /// The failed export's reply (as the record exports answer).
        /// </summary>
        public static HttpResponseMessage ErrorResponse(string message)
        {
            return new HttpResponseMessage
            {
                Content = new StringContent(JObject.FromObject(new ApiErrorClass
                {
                    ErrCode = ParameterErrEnum.ERROTHER,
                    Msg = message
                }).ToString(), Encoding.UTF8, "text/plain")
            };
        }
    }

    /// <summary>
    /// One connection to the database of the settings and the command being built on it.
    /// Data holds the rows of the last command run.
    /// </summary>
    public class Mysql : IDisposable
    {
        private readonly MySqlConnection connection;
        private MySqlCommand command;

        public DataTable Data { get; private set; }

        public Mysql()
        {
            connection = new MySqlConnection(HomeDataExtralClass.Mysqlconnectionstr);
            connection.Open();
        }

        public void CreateCommandWhitSqlstring(string sql)
        {
            command = new MySqlCommand(sql, connection);
        }

        public void AddParameterWithValue(string name, object value)
        {
            command.Parameters.AddWithValue(name, value);
        }

        /// <summary>
        /// Runs the command before it returns (callers do not await it and read Data next);
        /// the task holds the number of rows changed.
        /// </summary>
        public Task<int> ExecuteNonQueryAsync()
        {
            Data = new DataTable();
            using (MySqlDataReader reader = command.ExecuteReader())
            {
                Data.Load(reader);
                return Task.FromResult(reader.RecordsAffected);
            }
        }

        public void Dispose()
        {
            connection.Dispose();
        }
    }

    /// <summary>
    /// Dump of one table (rows chosen by Option, e.g. -w "Id = 1") into BasePath/FileName by
    /// mysqldump; the connection string gives server, user and database.
    /// </summary>
    public class MySqlBackup
    {
        private readonly string dumpExe;
        private readonly string connectionString;

        public string BasePath { get; set; }
        public string FileName { get; set; }
        public string Option { get; set; }
        public string Table { get; set; }

        public MySqlBackup(string dumpExe, string connectionString)
        {
            this.dumpExe = dumpExe;
            this.connectionString = connectionString;
        }

        public void Backup()
        {
            var con = new MySqlConnectionStringBuilder(connectionString);
            // the settings name the Windows program (bin\mysqldump.exe); elsewhere it has no suffix
            string exe = dumpExe.Replace('\\', Path.DirectorySeparatorChar);
            if (!File.Exists(exe) && exe.EndsWith(".exe"))
            {
                exe = exe.Substring(0, exe.Length - 4);
            }
            var info = new ProcessStartInfo(exe,
                $"--host={con.Server} --port={con.Port} --user=\"{con.UserID}\" --password=\"{con.Password}\" {Option} " +
                $"--result-file=\"{Path.Combine(BasePath, FileName)}\" \"{con.Database}\" \"{Table}\"")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                CreateNoWindow = true
            };
            using (Process process = Process.Start(info))
            {
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new Exception($"mysqldump: {error}");
                }
            }
        }
    }

    public static class StreamExtension
    {
        public static byte[] ConvertToBytes(this Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
