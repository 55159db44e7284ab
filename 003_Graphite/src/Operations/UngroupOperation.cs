/*
 * Dissolves each selected node that has entries in its ParentNodes list. Every node in that list
 * gets its parent reset, is shown again, and loses its start-slide and present-content flags. The
 * selected node's visual is then taken off the canvas and the node is deleted. Selected nodes with
 * an empty list are left in place, but the whole selection is cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows;

namespace Graphite.Operations
{
    public class UngroupOperation : AbstractOperation
    {
        public UngroupOperation( OperationParameters parameters, GraphCanvas graphite)
            : base()
        {
            Graphite = graphite;
            this.parameters = parameters;
            CreateConditions();
        }



        /// <summary>
        /// Counts the hidden nodes that Perform will show: with two selected nodes holding 3 and 2
        /// hidden entries in their lists, the result is 5.0.
        /// </summary>
        protected override double AddedNodesCount()
        {
            int nodeCount=0;
            foreach (Node node in Graphite.SelectedNodes)
            {
                nodeCount += Utility.ParentNodes(node).Where(n => Graphite.NodeStates[n].IsVisible == false).Count();
               
                
            }
            double operatedNodesCount = (double) nodeCount;
            return operatedNodesCount;
        }

        protected override bool Perform()
        {

            foreach (Node nodeToRemove in Graphite.SelectedNodes)
            {
                if (Utility.ParentNodes(nodeToRemove).Count != 0)
                {


                    foreach (Node n in Utility.ParentNodes(nodeToRemove))
                    {
                        n.ResetParent();
                        Graphite.NodeStates[n].IsVisible = true;
                        Graphite.NodeStates[n].Visual.DisplayNode();
                        n.StartSlide = false;
                        n.PresentContent = false;
                        Graphite.NodeStates[n].Visual.CheckPresentationIconsVisibiliy();
                        
                    }
                    // Single throws if the node has no entry in NodeStates.
                    VisualNode va = Graphite.NodeStates.Single(s => s.Key == nodeToRemove).Value.Visual;
                    va.NodeState.IsHideTimerStarted = false;
                    // The hide timer is stopped and its flag cleared before the visual is removed
                    // from the canvas and the node is deleted.
                    va.StopHideTimer();
                    Graphite.Children.Remove(va);
                    Graphite.DeleteNode(nodeToRemove);
                }
            }

            Graphite.SelectedNodes.Clear();

                return true;
        }
    }
}
