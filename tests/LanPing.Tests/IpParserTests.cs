/*
 * Feeds IpParser.Parse mixed target text and checks the ParseResult it returns. Readable names and
 * addresses land in Hosts in input order, with dash ranges expanded. An unreadable token adds one
 * entry to Errors rather than vanishing.
 */
using Xunit;

namespace LanPing.Tests
{
    public class IpParserTests
    {
        [Fact]
        public void HostNamesWithDashAreKeptBesideRanges()
        {
            // Comma and newline both separate tokens here. The range 10-12 is inclusive, giving
            // .10, .11 and .12, and dashes inside names do not make them ranges.
            ParseResult r = IpParser.Parse("my-pc, www.my-site.com\n192.168.1.10-12");
            Assert.Empty(r.Errors);
            Assert.Equal(new[] { "my-pc", "www.my-site.com", "192.168.1.10", "192.168.1.11", "192.168.1.12" }, r.Hosts);
        }

        [Theory]
        [InlineData("abc.def")]         // two-part name
        [InlineData("1.2.3")]           // too few parts
        [InlineData("192.168.1.9-3")]   // range ends before it starts
        [InlineData("1.2.3.4-x")]       // range end unreadable
        [InlineData("10.0.0.0/40")]     // prefix out of range
        public void UnparseableTokenIsReportedNotDropped(string bad)
        {
            // One good address comes first, so the checks show it survives beside the bad token
            // and that exactly one error quotes that token.
            ParseResult r = IpParser.Parse("127.0.0.1 " + bad);
            Assert.Equal(new[] { "127.0.0.1" }, r.Hosts);
            Assert.Single(r.Errors);
            Assert.Contains(bad, r.Errors[0]);
        }
    }
}
