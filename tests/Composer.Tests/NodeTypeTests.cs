using Graphite;
using Graphite.Utilities;
using Xunit;

namespace Composer.Tests
{
    public class NodeTypeTests
    {
        [Theory]
        [InlineData(".JPG", NodeType.Image)]
        [InlineData(".png", NodeType.Image)]
        [InlineData(".mp4", NodeType.Video)]
        [InlineData(".wav", NodeType.Audio)]
        [InlineData(".txt", NodeType.Text)]
        [InlineData(".docx", NodeType.Document)]
        [InlineData(".wrl", NodeType.Web)]
        [InlineData(".xyz", NodeType.Unknown)]
        [InlineData("", NodeType.Unknown)]
        public void ADroppedFileTakesItsNodeTypeFromItsExtension(string extension, NodeType expected)
        {
            Assert.Equal(expected, Helper.GetNodeTypeByExtension(extension));
        }
    }
}
