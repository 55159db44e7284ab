using System;
using Graphite;
using Graphite.Utilities;
using Xunit;

namespace Composer.Tests
{
    public class NodeTypeTests
    {
        // The expected types are named, not given as NodeType values: theory data of a type from
        // Composer.exe is not discovered here.
        [Theory]
        [InlineData(".JPG", "Image")]
        [InlineData(".mp4", "Video")]
        [InlineData(".wav", "Audio")]
        [InlineData(".txt", "Text")]
        [InlineData(".docx", "Document")]
        [InlineData(".wrl", "Web")]
        [InlineData(".xyz", "Unknown")]
        public void ADroppedFileTakesItsNodeTypeFromItsExtension(string extension, string expected)
        {
            Assert.Equal((NodeType)Enum.Parse(typeof(NodeType), expected), Helper.GetNodeTypeByExtension(extension));
        }
    }
}
