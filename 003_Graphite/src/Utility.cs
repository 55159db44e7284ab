/*
 * Graph-navigation extension methods on Node. Children, parents and edge checks are each forwarded
 * to the Graph the node refers to, with the node passed as the first argument, so that property
 * must be set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Graphite
{
    public static class Utility
    {
        private static readonly Random rnd = new Random();

        public static List<Node> ChildrenNodes( this Node from )
        {
            return from.Graph.ChildrenOf( from );
        }

        public static List<Node> ParentNodes( this Node to )
        {
            return to.Graph.ParentsOf( to );
        }

        public static bool HasEdgeWith( this Node node, Node otherNode )
        {
            return node.Graph.HasEdge( node, otherNode );
        }
    }
}
