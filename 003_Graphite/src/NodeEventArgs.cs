/*
 * Event data naming one node, with a Handled flag that handlers can set.
 */
using System;

namespace Graphite
{
    public sealed class NodeEventArgs : EventArgs
    {
        public bool Handled;
        public Node Node { get; internal set; }

        public NodeEventArgs(Node node)
        {
            Node = node;
        }
    }
}
