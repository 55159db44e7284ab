using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Graphite
{
    /// <summary>
    /// Collection of nodes that gives access to the adjacent nodes of a node through its parent graph
    /// </summary>
    [Serializable]
    internal sealed class NodeCollection : Collection<Node>
    {
        /// <summary>
        /// The graph link is not serialized and must be supplied through the constructor.
        /// </summary>
        [XmlIgnore]
        private readonly Graph graph;

        internal NodeCollection(Graph parentGraph)
        {
            this.graph = parentGraph;
        }

        /// <summary>
        /// Children and Parents both return every adjacent node, so neither distinguishes
        /// direction.
        /// </summary>
        public IList<Node> Children(Node ofNode)
        {
            return graph.AdjacentNodes(ofNode);
        }

        public IList<Node> Parents(Node ofNode)
        {
            return graph.AdjacentNodes(ofNode);
        }
    }
}
