/*
 * Duplicates a node together with everything grouped under it. Perform starts from the parameter
 * node and its current parent, so the top copy joins the same group as the source. CloneNodeTree
 * copies the node and each of its properties, adds the copy to the graph, and places it beside the
 * source. It then links the copy to its parent and recurses into the source's children, with the
 * new copy as their parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Graphite.Utilities;

namespace Graphite.Operations
{
    // Основная задача копировать существующую запись
    // напрямую это делать нельзя, только с помощью создания 
    // новой ноды, изменения необходимых полей, добавления
    // в графит и затем отображения

    public class CloneOperation : AbstractOperation
    {
        public CloneOperation(OperationParameters parameters, GraphCanvas graphite)
        {
            this.Graphite = graphite;
            this.parameters = parameters;
            CreateConditions();
        }

        protected override double AddedNodesCount()
        {
            return 1;
        }


        protected override bool Perform()
        {
            CloneNodeTree(parameters.Node, parameters.Node.ParentNode);
            return true;
        }

        private void CloneNodeTree(Node node, Node parentNode)
        {
            Node newNode = (node.Clone() as Node);

            // Each property is cloned one at a time, and the resulting array replaces the
            // Properties that node.Clone produced.
            List<NodeProperty> properties = new List<NodeProperty>();
            NodeProperty newProperty;
            foreach (NodeProperty oldProperty in node.Properties)
            {
                newProperty = oldProperty.Clone() as NodeProperty;
                properties.Add(newProperty);
            }
            newNode.Properties = properties.ToArray();


            newNode.PresentContent = false;

            // The copy is added to the graph before NodeStates is indexed with it in the lines
            // below.
            this.Graphite.Graph.AddNode(newNode);

            newNode.ParentNode = parentNode;
            // The copy sits 30 units to the right of its own source at the same height. For
            // example, a source at (100, 40) gives a copy at (130, 40). Children are offset from
            // their own sources, not from the new parent.
            this.Graphite.NodeStates[newNode].Position = new Point(
                this.Graphite.NodeStates[node].Position.X + 30, this.Graphite.NodeStates[node].Position.Y);
            // A copy with a parent (the original's, or the copied group in the recursion) is
            // joined to it.
            if (parentNode != null)
            {
                newNode.ParentID = parentNode.ID;
                this.Graphite.NodeStates[newNode].IsVisible = node.IsVisible;
                newNode.IsVisible = node.IsVisible;
                newNode.PresentContent = false;
                this.Graphite.Graph.AddEdge(newNode, parentNode);
            }
            else
            {
                // A top-level copy gets an empty ParentID and no edge.
                newNode.ParentID = "";
                this.Graphite.NodeStates[newNode].IsVisible = node.IsVisible;
                newNode.IsVisible = node.IsVisible;
                newNode.PresentContent = false;
            }

            if (newNode.Type == NodeType.Folder)
                this.Graphite.ReloadVisualNode(newNode);

            // Each child of the source is cloned under newNode, so the copied subtree has the same
            // shape as the original.
            foreach (Node child in Utility.ParentNodes(node))
            {
                CloneNodeTree(child, newNode);
            }
        }
        
    } 
}
