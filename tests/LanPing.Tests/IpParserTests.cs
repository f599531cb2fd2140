using LanPing;
using Xunit;

namespace LanPing.Tests
{
    public class IpParserTests
    {
        [Fact]
        public void Placeholder()
        {
            Assert.True(true);
        }
    }
}
