/*
 * Cuts each node in the operation's parameters loose from its parent and its children. Edges to
 * children are removed from the graph, the parent found by ParentID is unlinked in both
 * directions, and the node's parent fields and start-slide flag are cleared. A node left with no
 * parent nodes also loses its custom colour.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows;

namespace Graphite.Operations
{
    public class DetachOperation : AbstractOperation
    {
        public DetachOperation(OperationParameters parameters, GraphCanvas graphite)
            : base()
        {
            Graphite = graphite;
            this.parameters = parameters;
            CreateConditions();
        }

        protected override bool Perform()
        {
            Node nn;
            foreach (Node nodeToDetach in parameters.Nodes)
            {
                foreach (Node n in Utility.ChildrenNodes(nodeToDetach))
                {
                    Graphite.Graph.RemoveEdge(nodeToDetach, n);
                }
                // The parent is looked up by ID among the canvas nodes; when nothing matches, such
                // as with an empty ParentID, only the fields below are cleared.
                nn = Graphite.Nodes.FirstOrDefault(n => n.ID == nodeToDetach.ParentID);
                if (nn != null)
                {
                    Utility.ChildrenNodes(nodeToDetach).Remove(nn);
                    Utility.ParentNodes(nn).Remove(nodeToDetach);
                    
                }
                nodeToDetach.ParentID = "";
                nodeToDetach.ParentNode = null;
                nodeToDetach.StartSlide = false;
                Graphite.NodeStates[nodeToDetach].Visual.CheckPresentationIconsVisibiliy();
                // The colour is reset to the node's own colour only when its ParentNodes list is
                // empty after the unlinking above.
                if (Utility.ParentNodes(nodeToDetach).Count == 0)
                {
                    nodeToDetach.CustomColor = false;
                    Graphite.FillNodesColor(nodeToDetach,nodeToDetach.Color);
                }
                
                }

            return true;
        }
    }
}
