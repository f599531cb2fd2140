/*
 * Exercises the persons endpoints through the shared web fixture and checks each result in up to
 * three places: the HTTP reply, the in-memory PersonsStatistics.PersonsList, and the Personnel
 * table read directly over a MySQL connection. Every test uses card numbers from a reserved range,
 * and the constructor deletes that range from the table before each test so rows left by an
 * earlier run cannot trip the duplicate-card check. The sync tests switch the sync configuration
 * on and off through the config endpoint. One of them starts a second MariaDB server with
 * SecondMariaDb and compares rows and counts between the two databases. The static Scalar helper
 * opens a fresh connection for each query.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using NPOI.XSSF.UserModel;
using Xunit;
using 隧道施工人员安全管理系统_WEB_.Device.IdReader;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;
using 隧道施工人员安全管理系统_WEB_.Statistics;

namespace Web.Tests
{
    /// <summary>
    /// apis/PersonsManagement: the registry, disable/enable/check, template, ID-card reader, sync.
    /// </summary>
    [Collection("Web")]
    public class PersonsTests
    {
        /// <summary>
        /// Fixture shared by the "Web" collection; it supplies Post, which returns the reply with
        /// its parsed Body, and the raw HttpClient used for the template download.
        /// </summary>
        private readonly WebFixture web;

        public PersonsTests(WebFixture web)
        {
            this.web = web;
            // xUnit builds a new instance for each test, so this cleanup runs before every test.
            // The range 910000–939999 covers every card used below (91xxxx registry and sign-in,
            // 92xxxx disable/check, 93xxxx sync). Only the table is cleared; PersonsList is not
            // touched here.
            Scalar(SystemConfig.Instance().DBCon, "DELETE FROM `Personnel` WHERE `CardId` BETWEEN 910000 AND 939999");
        }

        /// <summary>
        /// Builds the Data payload for Add and Change. Id stays 0 for Add, and Change passes the
        /// stored id. Wno follows the card, so card 910001 gives "W910001". Optional text fields
        /// are left empty.
        /// </summary>
        private JObject Person(int CardId, string Name, string Branch, string Position = "", int Id = 0)
        {
            return JObject.FromObject(new { Id, Name, Sex = "男", Age = 30, CardId, Wno = "W" + CardId, Branch, Position, IdCard = "", ContactWay = "", Picture = "", Message = "" });
        }

        private JArray Query(string query)
        {
            // The query string is appended to the URL, for example "CardId=910001&Exists=false".
            var (_, body) = web.Post("apis/PersonsManagement/Query?" + query);
            // Asserting Code 0 here stops a test at the failing query rather than at a later cast
            // of a missing Data.
            Assert.Equal(0, (int)body["Code"]);
            return (JArray)body["Data"];
        }

        [Fact]
        public void AddQueryChangeDeleteAndDuplicateCardRefused()
        {
            Assert.Equal(0, (int)web.Post("apis/PersonsManagement/Add", new { RequestId = 1, Data = Person(910001, "张三", "隧道一队") }).Body["Code"]);
            Assert.Equal(0, (int)web.Post("apis/PersonsManagement/Add", new { RequestId = 2, Data = Person(910002, "李四", "隧道一队") }).Body["Code"]);
            // The third Add reuses card 910001 under another name. The endpoint must refuse it
            // with Code 1 and the existing-card message, whatever the name.
            var dup = web.Post("apis/PersonsManagement/Add", new { RequestId = 3, Data = Person(910001, "王五", "隧道一队") }).Body;
            Assert.Equal(1, (int)dup["Code"]);
            Assert.Equal("卡号已存在", (string)dup["Message"]);

            // A successful Add also registers the person in PersonsList, keyed by card number.
            Assert.True(PersonsStatistics.PersonsList.ContainsKey(910002));
            var byCard = Query("CardId=910001");
            Assert.Equal("张三", (string)byCard.Single()["Name"]);
            Assert.True((bool)byCard[0]["Exists"]);
            // Other tests may leave persons in the same branch, so the branch query result is
            // narrowed to this test's two cards before counting.
            Assert.Equal(2, Query("Branch=隧道一队").Count(e => (int)e["CardId"] >= 910001 && (int)e["CardId"] <= 910002));
            int id = (int)byCard[0]["Id"];

            // Change keeps the row's Id but moves it to card 910003. The old card must then vanish
            // from both the query and PersonsList, which shows the list is re-keyed by the current
            // card.
            Assert.Equal(0, (int)web.Post("apis/PersonsManagement/Change", new { RequestId = 4, Data = Person(910003, "张三丰", "隧道二队", Id: id) }).Body["Code"]);
            Assert.Empty(Query("CardId=910001"));
            Assert.False(PersonsStatistics.PersonsList.ContainsKey(910001));
            Assert.Equal("张三丰", (string)Query("CardId=910003").Single()["Name"]);
            // Changing the same person to 910002, the other person's card, is refused with Code 1.
            Assert.Equal(1, (int)web.Post("apis/PersonsManagement/Change", new { RequestId = 5, Data = Person(910002, "张三丰", "隧道二队", Id: id) }).Body["Code"]);

            // Delete answers with the removed row in Data, which carries its card number.
            var removed = web.Post("apis/PersonsManagement/Delete", new { RequestId = 6, Id = id }).Body;
            Assert.Equal(0, (int)removed["Code"]);
            Assert.Equal(910003, (int)removed["Data"][0]["CardId"]);
            Assert.Empty(Query("CardId=910003"));
            Assert.False(PersonsStatistics.PersonsList.ContainsKey(910003));
            // A second Delete of the same id finds no row and fails with Code 1.
            Assert.Equal(1, (int)web.Post("apis/PersonsManagement/Delete", new { RequestId = 7, Id = id }).Body["Code"]);
        }

        [Fact]
        public void DisableEnableAndCheckUnusualPersons()
        {
            // The branch and position are added so that 920001 refers to registered ones. Replies
            // are not checked because a previous run may already have added them. 920002's branch
            // is never added, which makes it the unusual person CheckPersons must report.
            web.Post("apis/BranchManagement/Add", new { RequestId = 1, Data = new { Name = "盘点班" } });
            web.Post("apis/PositionManagement/Add", new { RequestId = 1, Data = new { Name = "盘点工" } });
            web.Post("apis/PersonsManagement/Add", new { RequestId = 1, Data = Person(920001, "赵六", "盘点班", "盘点工") });
            web.Post("apis/PersonsManagement/Add", new { RequestId = 1, Data = Person(920002, "钱七", "已撤销班", "盘点工") });
            int id = (int)Query("CardId=920001").Single()["Id"];

            // Disabling hides the person from the default query. A query with Exists=false still
            // returns the row, with Exists false.
            Assert.Equal(0, (int)web.Post("apis/PersonsManagement/Disable", new { RequestId = 1, Id = id }).Body["Code"]);
            Assert.Empty(Query("CardId=920001"));
            Assert.False((bool)Query("CardId=920001&Exists=false").Single()["Exists"]);
            // a disabled person is an unknown card on site
            Assert.Equal("人员不存在", (string)web.Post("apis/HomeData/ManualEntrancePerson?CardId=920001&Area=A&DeviceName=d&Distance=1").Body["Msg"]);
            // Enable restores the row to the default query and puts the card back in PersonsList.
            Assert.Equal(0, (int)web.Post("apis/PersonsManagement/Enable", new { RequestId = 1, Id = id }).Body["Code"]);
            Assert.Single(Query("CardId=920001"));
            Assert.True(PersonsStatistics.PersonsList.ContainsKey(920001));
            // Id -1 is never assigned, so Enable answers Code 1 with the not-found message.
            var unknown = web.Post("apis/PersonsManagement/Enable", new { RequestId = 1, Id = -1 }).Body;
            Assert.Equal(1, (int)unknown["Code"]);
            Assert.Equal("人员不存在", (string)unknown["Message"]);

            // CheckPersons must list 920002, whose branch is unregistered. It must not list the
            // enabled 920001, whose branch and position both exist.
            var cards = ((JArray)web.Post("apis/PersonsManagement/CheckPersons", new { RequestId = 1 }).Body["Data"]).Select(e => (int)e["CardId"]).ToList();
            Assert.Contains(920002, cards);
            Assert.DoesNotContain(920001, cards);
        }

        [Fact]
        public void TemplateIsSpreadsheetWithPersonColumns()
        {
            // A plain GET on the client, blocking on Result, since the template is a file download
            // rather than a JSON reply.
            var response = web.Client.GetAsync("apis/PersonsManagement/DownloadPersonTemplateFile").Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // NPOI opens the stream as an xlsx workbook. Row 0 of the first sheet holds the column
            // headers, checked at columns 0 and 3.
            var sheet = new XSSFWorkbook(response.Content.ReadAsStreamAsync().Result).GetSheetAt(0);
            Assert.Equal("姓名", sheet.GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal("卡号", sheet.GetRow(0).GetCell(3).StringCellValue);
        }

        [Fact]
        public void IdCardReaderAnswersTheReadersError()
        {
            // With no reader attached to the test machine, the call fails. The message carries
            // text from the reader's native library, named sdtapi.
            var body = web.Post("apis/PersonsManagement/IdCardReaderGet", new { RequestId = 8 }).Body;
            Assert.Equal(1, (int)body["Code"]);
            Assert.Contains("sdtapi", (string)body["Message"]);
        }

        [Fact]
        public void IdCardAgeCountsThisYearsBirthdayOnlyOnceItHasCome()
        {
            // The ID number is a 6-digit prefix, an 8-digit yyyyMMdd birth date and 4 more digits.
            // A birth date of tomorrow, thirty years back, means this year's birthday has not come
            // yet, so the age is 29; a birth date of today gives 30.
            Assert.Equal(29, HuaXuReader.GetAgeByIdCard("110101" + DateTime.Today.AddDays(1).AddYears(-30).ToString("yyyyMMdd") + "0011"));
            Assert.Equal(30, HuaXuReader.GetAgeByIdCard("110101" + DateTime.Today.AddYears(-30).ToString("yyyyMMdd") + "0011"));
        }

        [Fact]
        public void ResetSignInSignsInEveryoneOnDutyPastThoseWhoAreNot()
        {
            web.Post("apis/PersonsManagement/Add", new { RequestId = 1, Data = Person(910011, "周九", "签到班") });
            web.Post("apis/PersonsManagement/Add", new { RequestId = 2, Data = Person(910012, "吴十", "签到班") });
            // Only the in-memory state is set, so ResetPersonSignIn must take the on-duty flag
            // from PersonsList. The result is read back from the SignIn column: 1 for 910011,
            // which is on duty, and 0 for 910012, which is not.
            PersonsStatistics.PersonsList[910011].State = "在岗";
            Assert.True(PersonsStatistics.ResetPersonSignIn());
            Assert.Equal(1, Convert.ToInt32(Scalar(SystemConfig.Instance().DBCon, "SELECT `SignIn` FROM `Personnel` WHERE `CardId` = 910011")));
            Assert.Equal(0, Convert.ToInt32(Scalar(SystemConfig.Instance().DBCon, "SELECT `SignIn` FROM `Personnel` WHERE `CardId` = 910012")));
        }

        [Fact]
        public void SyncIsRefusedWhenOffOrWithoutValidAddress()
        {
            // Sync is switched on with an address that is not an IP, and the reply is not checked.
            // StartsWith allows further text after the invalid-address message.
            web.Post("apis/ConfigSetting/ConfigData", new { RequestId = 1, Data = new { PersonsSyncDb = new { Switch = true, Ip = "no-address" } } });
            var bad = web.Post("apis/PersonsManagement/PersonsSyncDb", new { RequestId = 9 }).Body;
            Assert.Equal(1, (int)bad["Code"]);
            Assert.StartsWith("同步数据库地址无效", (string)bad["Message"]);

            // A valid address with the switch off is refused with a different message, so the
            // switch is checked on its own, apart from the address.
            Assert.Equal(0, (int)web.Post("apis/ConfigSetting/ConfigData", new { RequestId = 1, Data = new { PersonsSyncDb = new { Switch = false, Ip = "127.0.0.2" } } }).Body["Code"]);
            var off = web.Post("apis/PersonsManagement/PersonsSyncDb", new { RequestId = 9 }).Body;
            Assert.Equal(1, (int)off["Code"]);
            Assert.Equal("人员数据同步未启用", (string)off["Message"]);
        }

        [Fact]
        public void SyncCopiesPersonsTablesToSecondDatabase()
        {
            // Adds a person so the second database has a known row to look up by card.
            web.Post("apis/PersonsManagement/Add", new { RequestId = 1, Data = Person(930001, "孙八", "同步班") });
            // The using disposes the second server, killing it and deleting its files, even when
            // an assertion fails.
            using (var second = new SecondMariaDb("127.0.0.2"))
            {
                web.Post("apis/ConfigSetting/ConfigData", new { RequestId = 1, Data = new { PersonsSyncDb = new { Switch = true, Ip = "127.0.0.2" } } });
                var body = web.Post("apis/PersonsManagement/PersonsSyncDb", new { RequestId = 10 }).Body;
                // Sync is switched off again before the asserts, so a failing assert cannot leave
                // it on for other tests.
                web.Post("apis/ConfigSetting/ConfigData", new { RequestId = 1, Data = new { PersonsSyncDb = new { Switch = false } } });
                Assert.Equal(0, (int)body["Code"]);
                Assert.Equal("孙八", second.Scalar("SELECT Name FROM Personnel WHERE CardId = 930001"));
                // The mariadb client prints text, so the local count, a boxed number from
                // ExecuteScalar, is compared through ToString.
                Assert.Equal(Scalar(SystemConfig.Instance().DBCon, "SELECT COUNT(*) FROM `Personnel`").ToString(), second.Scalar("SELECT COUNT(*) FROM Personnel"));
                Assert.Equal(Scalar(SystemConfig.Instance().DBCon, "SELECT COUNT(*) FROM `branch`").ToString(), second.Scalar("SELECT COUNT(*) FROM branch"));
            }
        }

        /// <summary>
        /// Opens a new connection for each statement and disposes it afterwards. It returns the
        /// first column of the first row.
        /// </summary>
        private static object Scalar(string con, string sql)
        {
            using (var connection = new MySqlConnection(con))
            {
                connection.Open();
                return new MySqlCommand(sql, connection).ExecuteScalar();
            }
        }

        /// <summary>
        /// A second MariaDB server on another loopback address with the port, database and user of
        /// DBCon, made from the schema file; reached through the mariadb client.
        /// </summary>
        internal sealed class SecondMariaDb : IDisposable
        {
            /// <summary>
            /// Per-process temp directory holding the data dir, socket, pid file and error log, so
            /// separate test processes do not share a server's files.
            /// </summary>
            private readonly string dir = Path.Combine(Path.GetTempPath(), "web-syncdb-" + Process.GetCurrentProcess().Id);
            /// <summary>
            /// DBCon with only Server replaced. The second server therefore has the same port,
            /// user, password and database as the main one, as the sync expects.
            /// </summary>
            private readonly MySqlConnectionStringBuilder db;
            private readonly Process server;

            public SecondMariaDb(string ip)
            {
                db = new MySqlConnectionStringBuilder(SystemConfig.Instance().DBCon) { Server = ip };
                // Creates a fresh system data directory. The server below is started without
                // waiting, because it keeps running until Dispose.
                Run("mariadb-install-db", $"--no-defaults --datadir={dir}/data --user=root --skip-test-db");
                // lower-case-table-names=1 lets `branch` and `Personnel` match whatever case the
                // schema and the queries use. The server listens on ip at DBCon's port, plus a
                // local socket used by the mariadb client.
                server = Process.Start(new ProcessStartInfo("mariadbd", $"--no-defaults --datadir={dir}/data --user=root --bind-address={ip} --port={db.Port} --socket={dir}/s.sock --pid-file={dir}/p.pid --lower-case-table-names=1 --skip-log-bin --log-error={dir}/err.log") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
                // The schema file is found relative to the test binary's output directory, five
                // levels up.
                string schema = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../002_WEB/tunnel_safety.sql");
                // Retries the setup script until the server accepts socket connections. Run
                // returns null on a nonzero exit, and each failure waits 500 ms, so about 30 s
                // pass before the test gives up.
                for (int i = 0; Run("mariadb", $"-S {dir}/s.sock -uroot -e \"CREATE USER '{db.UserID}'@'localhost' IDENTIFIED BY '{db.Password}'; GRANT ALL ON *.* TO '{db.UserID}'@'localhost'; CREATE DATABASE {db.Database} CHARACTER SET utf8mb4; USE {db.Database}; SOURCE {schema};\"") == null; i++)
                {
                    if (i == 60)
                    {
                        // Cleans up before throwing, because the caller's using never receives an
                        // object to dispose.
                        Dispose();
                        throw new Exception("second MariaDB did not start");
                    }
                    Thread.Sleep(500);
                }
            }

            /// <summary>
            /// -N drops the column header, so the output is only the value; Trim removes the
            /// trailing newline. Queries run against DBCon's database through the socket.
            /// </summary>
            public string Scalar(string sql) => Run("mariadb", $"-S {dir}/s.sock -uroot -N -e \"{sql}\" {db.Database}").Trim();

            /// <summary>
            /// Runs a command to completion and returns its standard output when the exit code is
            /// 0, or null otherwise. Standard error is redirected away from the test output and not
            /// read.
            /// </summary>
            private static string Run(string file, string args)
            {
                using (var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
                {
                    string output = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    return p.ExitCode == 0 ? output : null;
                }
            }

            /// <summary>
            /// Waits for the killed server to exit so its files are released before the directory
            /// is deleted.
            /// </summary>
            public void Dispose()
            {
                server.Kill();
                server.WaitForExit();
                Directory.Delete(dir, true);
            }
        }
    }
}
