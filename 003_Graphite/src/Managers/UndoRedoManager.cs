using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;

using Graphite;
using System.Collections.ObjectModel;

namespace Graphite.Managers
{
    /// <summary>
    /// Each save pushes a graph clone and a per-node state map together, so the paired stacks are
    /// kept at the same depth. The stacks have no depth limit.
    /// </summary>
    public class UndoRedoManager : Singleton<UndoRedoManager>
    {
        public GraphCanvas Graphite;
       
        /// <summary>
        ///use to detect if we are calling the RestoreState from the Undo/Redo (the 0.75 scale of the nodes will not be called)
        /// </summary>
        private bool isUndoRedo = false;

        #region undo/redo stacks

        private Stack<Graph> graphStatesUndo = new Stack<Graph>();
        private Stack<Dictionary<Node, NodeState>> nodeStatesHistoryUndo = new Stack<Dictionary<Node, NodeState>>();

        private Stack<Graph> graphStatesRedo = new Stack<Graph>();
        private Stack<Dictionary<Node, NodeState>> nodeStatesHistoryRedo = new Stack<Dictionary<Node, NodeState>>();

        #endregion undo/redo stacks

        #region properties
        public ReadOnlyCollection<Node> Nodes
        {
            get { return new ReadOnlyCollection<Node>(Graphite.Graph.Nodes); }
        }

        public bool IsUndoRedo
        {
            get { return isUndoRedo; }
            set { isUndoRedo = value; }
        }

        #endregion properties

        /// <summary>
        /// Do Undo
        /// </summary>
        public void Undo()
        {
            if (graphStatesUndo.Count > 0 && nodeStatesHistoryUndo.Count > 0)
            {
                // The current state must be pushed onto the opposite stacks before RestoreState
                // overwrites it.
                RelocateState(graphStatesRedo, nodeStatesHistoryRedo);
                RestoreState(graphStatesUndo, nodeStatesHistoryUndo);

                ClusterManager.Instance.CalculateAttractions(Graphite.Nodes.ToList());

                // Selected nodes may no longer be in the rebuilt graph.
                Graphite.SelectedNodes.Clear();
            }

        }

        /// <summary>
        /// Do Redo
        /// </summary>
        public void Redo()
        {
            if (graphStatesRedo.Count > 0 && nodeStatesHistoryRedo.Count > 0)
            {
                RelocateState(graphStatesUndo, nodeStatesHistoryUndo);
                RestoreState(graphStatesRedo, nodeStatesHistoryRedo);

                ClusterManager.Instance.CalculateAttractions(Nodes.ToList());

                Graphite.SelectedNodes.Clear();
            }

        }

        /// <summary>
        /// Save the state to the stack
        /// </summary>
        /// <param name="graphStack"></param>
        /// <param name="nodeStatesStack"></param>
        private void RelocateState(Stack<Graph> graphStack, Stack<Dictionary<Node, NodeState>> nodeStatesStack)
        {
            graphStack.Push(Graphite.Graph.Clone());

            Dictionary<Node, NodeState> newStates = new Dictionary<Node, NodeState>();

            foreach (Node n in Nodes)
            {
                // Throws KeyNotFoundException if a graph node has no entry in NodeStates.
                NodeState ns = Graphite.NodeStates[n];

                NodeState newState = new NodeState();
                CopyNodeStates(ns, newState);

                newStates.Add(n, newState);
             }
            nodeStatesStack.Push(newStates);     
        }

        /// <summary>
        /// Restore the State from the stack
        /// </summary>
        /// <param name="graphStack"></param>
        /// <param name="nodeStatesStack"></param>
        private void RestoreState(Stack<Graph> graphStack, Stack<Dictionary<Node, NodeState>> nodeStatesStack)
        {
            // Lets other code see, through IsUndoRedo, that a restore is running. It is reset at
            // the end.
            isUndoRedo = true;
            //get the saved graph and node states
            Graph savedGraph = graphStack.Pop().Clone();
            if (savedGraph != null)
            {
                ClearGraph();
                //restore GraphStruct
                Graphite.NodeStates.Clear();
               
                //same as in loadGraph
                Dictionary<Node, NodeState> nodeStates = nodeStatesStack.Pop();

                // read the restored graph and create the node in Graphite
                // 1. create the new nodes based on the data of in Graph
                foreach (Node node in savedGraph.Nodes)
                {
                    Graphite.Graph.AddNode(node);

                    //using the state of the restored nodes (from the history stack) for create new node states
                    NodeState restoredState = nodeStates.FirstOrDefault(s => s.Key.ID == node.ID).Value;
                    if (restoredState != null)
                    {
                        //if there is as restored state based on node
                        NodeState currentState = Graphite.NodeStates.FirstOrDefault(n => n.Key.ID == node.ID).Value;
                        // Needs a state to exist after AddNode. Without one, that node keeps no
                        // restored position, color or visibility.
                        if (currentState != null)
                        {
                            // Forces a layout pass so the ActualWidth and ActualHeight used below
                            // hold real sizes.
                            Graphite.UpdateLayout();

                            currentState.Position = restoredState.Position;
                            // The restored node holds the colour saved with the state; the state's
                            // Node is the live one.
                            currentState.Visual.Color = node.Color;
                            if (currentState.Visual.NodeIcon is MediaNode)
                            {
                                MediaNode mn = currentState.Visual.NodeIcon as MediaNode;
                                if (mn != null)
                                {
                                    mn.SourcePath = string.IsNullOrEmpty(node.PresentMedia) ? node.Resource : node.PresentMedia;
                                }
                            }

                            // Canvas.Left and Canvas.Top place the top-left corner, so half the
                            // size is subtracted to center the node. For example, Position
                            // (300,200) with a 64x64 visual gives Left 268 and Top 168.
                            currentState.Visual.SetValue(Canvas.LeftProperty, restoredState.Position.X - currentState.Visual.ActualWidth / 2);
                            currentState.Visual.SetValue(Canvas.TopProperty, restoredState.Position.Y - currentState.Visual.ActualHeight / 2);

                            currentState.IsVisible = restoredState.IsVisible;
                        }
                    }
                }

                // 2. create the edges from the restored data
                foreach (Edge edge in savedGraph.Edges)
                {
                    Graphite.Graph.AddEdge(edge.From, edge.To);
                }

                // 3. get the parent nodes based on NodeState.ParentWindow and relink the visuals 
                foreach (Node n in Nodes)
                {
                    NodeState ns = Graphite.NodeStates[n];
                    // Edge visuals are only recreated for visible nodes whose parent is in the
                    // restored graph.
                    if (ns.IsVisible && ns.Node.ParentID != "")
                    {
                        Node parent = Nodes.FirstOrDefault(p => p.ID == ns.Node.ParentID);
                        if (parent != null)
                        {
                            Graphite.CreateVisualForEdge(ns.Node, parent);
                        }
                    }
                }
            }
            isUndoRedo = false;
        }

        /// <summary>
        /// used by the RestoreState to remove all nodes and the edges belonging to them
        /// </summary>
        private void ClearGraph()
        {
            //remove the VisualNodes and VisualEdges from the children
            for (int i = Graphite.Children.Count - 1; i >= 0; i--)
            {
                if (Graphite.Children[i] is VisualNode || Graphite.Children[i] is VisualEdge)
                    Graphite.Children.Remove(Graphite.Children[i]);
            }

            Graphite.Graph.Edges.Clear();
            Graphite.Graph.Nodes.Clear();
        }

        /// <summary>
        /// Saving the State based ont the current Graph and on NodeStates
        /// </summary>
        public void SaveState()
        {
            // A new save starts a new branch of history, so everything redoable is dropped.
            graphStatesRedo.Clear();
            nodeStatesHistoryRedo.Clear();

            Graph g = Graphite.Graph.Clone();
            Dictionary<Node, NodeState> states = new Dictionary<Node, NodeState>();

            foreach (Node n in Nodes)
            {
                //make node a copy of the current one
                NodeState ns = Graphite.NodeStates[n];

                NodeState newState = new NodeState();
                CopyNodeStates(ns, newState);

                states.Add(n, newState);
            }
            graphStatesUndo.Push(g);
            nodeStatesHistoryUndo.Push(states);
        }

        /// <summary>
        /// Copying the node states by value and not by reference
        /// </summary>
        /// <param name="ns"></param>
        /// <param name="newState"></param>
        private void CopyNodeStates(NodeState ns, NodeState newState)
        {
            // Node and PopupWindow are shared with the live state. Only Visual is a new object, so
            // later changes to the live visual don't reach the snapshot.
            newState.Node = ns.Node;
            newState.PopupWindow = ns.PopupWindow;
            newState.Position = ns.Position;
            newState.Velocity = ns.Velocity;

            //create a VisualNode for the visual information
            VisualNode visualNodeValue = new VisualNode(ns.Node, ns);
            visualNodeValue.Color = ns.Node.Color;
            newState.Visual = visualNodeValue;
            newState.IsVisible = ns.IsVisible;

            newState.Selected = ns.Selected;

            newState.Visual.Color = ns.Node.Color;
        }

    }
}
