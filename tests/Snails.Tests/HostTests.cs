using Xunit;

namespace Snails.Tests
{
    public class HostTests
    {
        [Fact]
        public void Placeholder() { Assert.True(true); }
    }
}
