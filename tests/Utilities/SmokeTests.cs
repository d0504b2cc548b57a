using Xunit;

namespace TalteLin.Tests.Utilities
{
    public class SmokeTests
    {
        [Fact]
        public void Runs() { Assert.True(true); }
    }
}
