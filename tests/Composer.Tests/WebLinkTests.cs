using Graphite.Utilities;
using Xunit;

namespace Composer.Tests
{
    public class WebLinkTests
    {
        [Fact]
        public void ADroppedLinkIsAWebNodeNamedByItsPageTitle()
        {
            Assert.True(Helper.IsWebNode("https://example.org/page"));
            Assert.False(Helper.IsWebNode(@"C:\Media\photo.jpg"));

            // Title tags with attributes and line breaks still match, and the text is trimmed. A
            // page without a title gives an empty string, not null.
            Assert.Equal("A Page", Helper.FetchTitleFromHTML("<html><head><title lang=\"en\">\n  A Page </title></head><body/></html>"));
            Assert.Equal("", Helper.FetchTitleFromHTML("<html><body>no title</body></html>"));
        }
    }
}
