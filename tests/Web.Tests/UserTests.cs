using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Web.Tests
{
    [Collection("Web")]
    public class UserTests
    {
        private readonly WebFixture web;

        public UserTests(WebFixture web)
        {
            this.web = web;
        }

        /// <summary>
        /// RequestId 7 must come back in the response; only AdminRole and ReadRole vary between
        /// calls.
        /// </summary>
        private static object UserBody(string name, string password, bool admin, bool read) => new
        {
            RequestId = 7,
            Data = new { UserName = name, PassWord = password, AdminRole = admin, DeviceRole = false, PersonsRole = false, HistoryRole = false, NoticeDisposeRole = false, ReadRole = read }
        };

        [Fact]
        public void AdminAddsChangesAndDeletesUsersAndTheirRolesApply()
        {
            string reader1 = "reader" + System.Guid.NewGuid().ToString("N").Substring(0, 6);
            var add = web.Post("apis/UserManagement/Add", UserBody(reader1, "pw1", false, true)).Body;
            Assert.Equal(0, (int)add["Code"]);
            Assert.Equal(7, (int)add["RequestId"]);
            // Adding an existing user name is refused with a nonzero Code.
            Assert.NotEqual(0, (int)web.Post("apis/UserManagement/Add", UserBody(reader1, "other", false, true)).Body["Code"]);

            var users = (JArray)web.Post("apis/UserManagement/Query").Body["Data"];
            var reader = users.Single(u => (string)u["UserName"] == reader1);
            Assert.False((bool)reader["AdminRole"]);
            Assert.True((bool)reader["ReadRole"]);

            // a token whose user lacks the action's roles gets 401; ReadRole opens the department query
            // but removes no records
            string token = (string)web.Login(reader1, "pw1")["Token"];
            // A reader's token is refused on admin-only actions and on every record removal, yet
            // it may query departments.
            Assert.Equal(HttpStatusCode.Unauthorized, web.Post("apis/UserManagement/Query", token: token).Status);
            Assert.Equal(HttpStatusCode.Unauthorized, web.Post("apis/BranchManagement/Add", new { Data = new { Name = "x" } }, token).Status);
            Assert.Equal(HttpStatusCode.OK, web.Post("apis/BranchManagement/Query", token: token).Status);
            foreach (string remove in new[] { "RemovePersonsAccessRecord", "RemovePersonsPointRecord", "RemoveCarAccessRecord", "RemoveEMFactorValueRecord" })
                Assert.Equal(HttpStatusCode.Unauthorized, web.Post("apis/HomeData/" + remove, new { Id = -1 }, token).Status);

            // Change rewrites password and roles, and the token follows the new roles
            Assert.Equal(0, (int)web.Post("apis/UserManagement/Change", UserBody(reader1, "pw2", true, false)).Body["Code"]);
            // The same token passes after Change, so roles are not frozen into the token.
            Assert.Equal(HttpStatusCode.OK, web.Post("apis/UserManagement/Query", token: token).Status);
            // The old password stops working once Change has run.
            Assert.NotEqual(0, (int)web.Login(reader1, "pw1")["Ret"]);
            Assert.Equal(0, (int)web.Login(reader1, "pw2")["Ret"]);

            // Delete takes UserName from the query string; the deleted user's token and login are refused
            Assert.Equal(0, (int)web.Post("apis/UserManagement/Delete?UserName=" + reader1).Body["Code"]);
            // Deleting the same name a second time is refused.
            Assert.NotEqual(0, (int)web.Post("apis/UserManagement/Delete?UserName=" + reader1).Body["Code"]);
            // The deleted user's existing token is refused from then on.
            Assert.Equal(HttpStatusCode.Unauthorized, web.Post("apis/BranchManagement/Query", token: token).Status);
            Assert.NotEqual(0, (int)web.Login(reader1, "pw2")["Ret"]);
        }
    }
}
