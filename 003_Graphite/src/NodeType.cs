namespace Graphite
{
    /// <summary>
    /// The kind of a node. Node saves it as an attribute, so these names are the file format.
    /// </summary>
    public enum NodeType
    {
        Unknown,
        Idea,
        Folder,
        Image,
        ImageURL,
        Audio,
        Video,
        VideoURL,
        Document,
        Text,
        Web
    }
}
