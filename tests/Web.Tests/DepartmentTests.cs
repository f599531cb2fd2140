/*
 * Checks the department routes end to end: add, rename, refused delete, and delete with transfer
 * of members. Members are read straight from the work and Personnel tables, which tie a member to
 * a department only through its name in the Branch column. A random six-character suffix keeps
 * each run's names apart from rows earlier runs left in the shared database.
 */
using System.Linq;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;

namespace Web.Tests
{
    [Collection("Web")]
    public class DepartmentTests
    {
        private readonly WebFixture web;

        public DepartmentTests(WebFixture web)
        {
            this.web = web;
        }

        /// <summary>
        /// Finds the department by exact Name in the Query list and returns 0 when it is absent,
        /// which the test reads as deleted.
        /// </summary>
        private int IdOf(string name)
        {
            var list = (JArray)web.Post("apis/BranchManagement/Query").Body["Data"];
            var branch = list.FirstOrDefault(b => (string)b["Name"] == name);
            return branch == null ? 0 : (int)branch["Id"];
        }

        /// <summary>
        /// Inserts a row with only Name and Branch. The table name is spliced into the SQL, while
        /// the values go as parameters.
        /// </summary>
        private static void AddMember(string table, string name, string branch)
        {
            SQLHelper.ExecuteNonQuery(SystemConfig.Instance().DBCon, $"INSERT INTO `{table}`(`Name`, `Branch`) VALUES (@Name, @Branch);",
                new MySqlParameter("@Name", name), new MySqlParameter("@Branch", branch));
        }

        /// <summary>
        /// MySQL answers COUNT(*) as a 64-bit integer, hence the cast to long.
        /// </summary>
        private static long CountMembers(string table, string branch)
        {
            return (long)SQLHelper.ExecuteScalar(SystemConfig.Instance().DBCon, $"SELECT COUNT(*) FROM `{table}` WHERE `Branch` = @Branch;",
                new MySqlParameter("@Branch", branch));
        }

        [Fact]
        public void AddChangeQueryAndDeleteDepartment()
        {
            string run = System.Guid.NewGuid().ToString("N").Substring(0, 6);
            // Once the department is added, its Id is read back from Query by name.
            Assert.Equal(0, (int)web.Post("apis/BranchManagement/Add", new { RequestId = 3, Data = new { Name = "一工区" + run } }).Body["Code"]);
            int id = IdOf("一工区" + run);
            Assert.NotEqual(0, id);
            AddMember("work", "张三", "一工区" + run);
            AddMember("Personnel", "李四", "一工区" + run);

            // renaming carries the members along
            Assert.Equal(0, (int)web.Post("apis/BranchManagement/Change", new { Data = new { Id = id, Name = "二工区" + run } }).Body["Code"]);
            Assert.Equal(id, IdOf("二工区" + run));
            Assert.Equal(1, CountMembers("work", "二工区" + run));
            Assert.Equal(1, CountMembers("Personnel", "二工区" + run));

            // with members and no target department the delete is refused
            var refused = web.Post("apis/BranchManagement/Delete", new { RequestId = 4, Id = id, Input = "0" }).Body;
            // Any non-zero Code with a non-empty Message counts as refused, and the department
            // must still be listed under its new name.
            Assert.NotEqual(0, (int)refused["Code"]);
            Assert.False(string.IsNullOrEmpty((string)refused["Message"]));
            Assert.Equal(id, IdOf("二工区" + run));

            // with a target department the members move there and the department goes
            Assert.Equal(0, (int)web.Post("apis/BranchManagement/Delete", new { Id = id, Input = "0", Description = "综合队" + run }).Body["Code"]);
            // Once IdOf answers 0 the department is gone, and both members now have Description as
            // their Branch.
            Assert.Equal(0, IdOf("二工区" + run));
            Assert.Equal(0, CountMembers("work", "二工区" + run) + CountMembers("Personnel", "二工区" + run));
            Assert.Equal(1, CountMembers("work", "综合队" + run));
            Assert.Equal(1, CountMembers("Personnel", "综合队" + run));
        }
    }
}
