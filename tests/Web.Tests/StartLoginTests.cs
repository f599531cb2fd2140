using System.Net;
using Xunit;

namespace Web.Tests
{
    [Collection("Web")]
    public class StartLoginTests
    {
        private readonly WebFixture web;

        public StartLoginTests(WebFixture web)
        {
            this.web = web;
        }

        [Fact]
        public void ServiceAnswersAttributeRoutesWithCorsHeaders()
        {
            // The OPTIONS preflight must answer 200 with an Access-Control-Allow-Origin of "*"
            // before the same route is tried by POST, which must return Code 0.
            var response = web.Client.SendAsync(new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Options, "apis/BranchManagement/Query")).Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("*", response.Headers.GetValues("Access-Control-Allow-Origin"));
            var (status, body) = web.Post("apis/BranchManagement/Query");
            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal(0, (int)body["Code"]);
        }

        [Fact]
        public void LoginIssuesTokenAndRefusesWrongPasswordOrUnknownUser()
        {
            var ok = web.Login("admin", "admin123");
            Assert.Equal(0, (int)ok["Ret"]);
            Assert.False(string.IsNullOrEmpty((string)ok["Token"]));

            // A wrong password gives a nonzero Ret, no Token and a non-empty Message explaining
            // the refusal.
            var wrong = web.Login("admin", "nope");
            Assert.NotEqual(0, (int)wrong["Ret"]);
            Assert.Null((string)wrong["Token"]);
            Assert.False(string.IsNullOrEmpty((string)wrong["Message"]));

            Assert.NotEqual(0, (int)web.Login("nobody", "admin123")["Ret"]);
        }

        [Fact]
        public void CallsWithoutValidTokenGet401()
        {
            // An empty token and a malformed token are both refused with 401.
            Assert.Equal(HttpStatusCode.Unauthorized, web.Post("apis/BranchManagement/Query", token: "").Status);
            Assert.Equal(HttpStatusCode.Unauthorized, web.Post("apis/BranchManagement/Query", token: "not-a-token").Status);
        }
    }
}
