/*
 * Carries the two end nodes of an edge as event data, taken either from the nodes directly or from
 * an Edge.
 */
using System;

namespace Graphite
{
    public sealed class EdgeEventArgs : EventArgs
    {
        public Node From { get; set; }
        public Node To { get; set; }

        public EdgeEventArgs(Node from, Node to)
        {
            this.From = from;
            this.To = to;
        }

        public EdgeEventArgs(Edge edge)
        {
            this.From = edge.From;
            this.To = edge.To;
        }
    }
}
