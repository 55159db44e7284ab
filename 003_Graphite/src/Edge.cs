namespace Graphite
{
    /// <summary>
    /// Joins a member (From) to its group (To).
    /// </summary>
    public sealed class Edge
    {
        public Node From { get; private set; }
        public Node To { get; private set; }

        public Edge(Node from, Node to)
        {
            From = from;
            To = to;
        }
    }
}
