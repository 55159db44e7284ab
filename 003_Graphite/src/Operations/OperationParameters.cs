/*
 * Carries node data for an operation; assigning NodeStates rebuilds Nodes from each state's Node
 * in the same order.
 */
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;

using Graphite;

namespace Graphite.Operations
{
    public class OperationParameters
    {
        #region Properties

        public Node Node{get;set;}
        public NodeState NodeState{get;set;}

        private List<NodeState> nodeStates;
        public List<NodeState> NodeStates
        {
            get { return nodeStates; }
            set
            {
                // Nodes is replaced before the loop, so a null value leaves Nodes empty and then
                // throws.
                Nodes = new List<Node>();
                foreach (NodeState ns in value)
                {
                    Nodes.Add(ns.Node);
                }
                nodeStates = value;
            }
        }
        public List<Node> Nodes{get;set;}

        #endregion Properties
    }
}
