/*
 * Routes editing commands on the nodes of a GraphCanvas, held in the Graphite property, either to
 * operation objects or to direct edits of the canvas. Clone, join, detach, group and ungroup act
 * only while the canvas Mode is Manual; DeleteSelectedNodes does not check the mode.
 * JoinSelectedNodes and DeleteSelectedNodes call UndoRedoManager.SaveState before anything else.
 * Clone, detach, group and ungroup wrap a Node or NodeState entries in an OperationParameters and
 * call TryExecute on the matching operation. Join and delete change nodes and edges themselves,
 * then call RecalculateTagClustering and ReloadFolders on the canvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Graphite.Operations;

namespace Graphite.Managers
{
    public class OperationsManager : Singleton<OperationsManager>
    {
        /// <summary>
        /// Canvas that every command reads and edits; it must be set through Graphite before any
        /// command runs, since each one dereferences it.
        /// </summary>
        GraphCanvas jc;
        public GraphCanvas Graphite { get =>  jc ; set => jc = value; }
        public void CloneSelectedNodes()
        {
            if (this.Graphite.Mode == Modes.Manual)
            {
                foreach (Node n in this.Graphite.SelectedNodes)
                {
                    CloneNode(n);
                }
            }
        }
        /// <summary>
        /// Idea nodes are refused with a message box, and any other type is passed to a
        /// CloneOperation.
        /// </summary>
        public void CloneNode(Node node)
        {
            if (this.Graphite.Mode == Modes.Manual)
            {
                if (node.Type == NodeType.Idea)
                {
                    MessageBox.Show("Sorry you are not allowed to clone MediaPad notes now.");
                }
                else
                {
                    OperationParameters param = new OperationParameters();
                    param.Node = node;

                    CloneOperation op = new CloneOperation(param, Graphite);
                    op.TryExecute();
                }
            }
        }
        public void JoinSelectedNodes()
        {
            Singleton<UndoRedoManager>.Instance.SaveState();
            List<Node> nodesToJoin = new List<Node>();
            List<Node> parents = new List<Node>();
            foreach (Node n in this.Graphite.SelectedNodes)
            {
                List<Node> p = Utility.ParentNodes(n);
                // A selected node goes to nodesToJoin only when Utility.ParentNodes returns no
                // nodes for it and its ParentID is empty. Every other selected node goes to the
                // parents list, and JoinNodes chooses its branch from how many nodes land on each
                // side.
                if(p.Count == 0 && n.ParentID == "")
                    nodesToJoin.Add(n);
                else
                    parents.Add(n);
            }
            JoinNodes(nodesToJoin, parents);
        }

        /// <summary>
        /// Wraps the single target node in a list so the list overload treats it as the only
        /// parent.
        /// </summary>
        public void JoinNodes(List<Node> nodesToJoin, Node node)
        {
            List<Node> parentNodes = new List<Node>();
            parentNodes.Add(node);
            JoinNodes(nodesToJoin, parentNodes);
        }

        /// <summary>
        /// Two cases are handled: one or more nodes joined under exactly one parent, or, with
        /// nothing to join, the last of several parent nodes taking the others as children. Any
        /// other mix of counts changes no node, yet clustering and folders are still recalculated.
        /// </summary>
        public void JoinNodes(List<Node> nodesToJoin, List<Node> parentNodes)
        {
            if (this.Graphite.Mode == Modes.Manual)
            {
                if (nodesToJoin.Count() > 0 && parentNodes.Count() == 1)
                {
                    Node parent = parentNodes[0];
                    // Orders continue after the count that Utility.ParentNodes returns for the
                    // parent: if it returns 3 nodes, three joined nodes get Order 3, 4 and 5.
                    int order = Utility.ParentNodes(parent).Count;
                    foreach (Node n in nodesToJoin)
                    {
                        // A pinned node is unpinned and its flag cleared, and an increased node is
                        // decreased and deselected, before the edge is made.
                        if (this.Graphite.NodeStates[n].IsPinned)
                        {
                            this.Graphite.NodeStates[n].Visual.UnpinNode();
                            this.Graphite.NodeStates[n].IsPinned = false;
                        }

                        if (this.Graphite.NodeStates[n].IsIncreased)
                        {
                            this.Graphite.NodeStates[n].Visual.DecreaseNode();
                            this.Graphite.NodeStates[n].Visual.Selected = false;
                        }
                        n.ParentID = parent.ID;
                        n.Order = order++;
                        this.Graphite.AddEdge(n, parent);
                        // in ui create edge connectors
                        this.Graphite.CreateVisualForEdge(n, parent);
                        // if parent has custom colors, apply to all childern
                        if (parent.CustomColor)
                        {
                            // ignore notebook and mediapad when setting color
                            if (!n.CustomColor && n.Type != NodeType.Folder && n.Type != NodeType.Idea)
                            {
                                // The parent's color goes only to nodes without their own custom
                                // color that are neither Folder nor Idea.
                                n.CustomColor = true;
                                n.Color = parent.Color;
                                this.Graphite.FillNodesColor(n, n.Color);
                            }
                        }
                    }
                }

                if (nodesToJoin.Count() == 0 && parentNodes.Count() > 1)
                {
                    // The last node in the list becomes the parent, and nodes that already have a
                    // ParentID are skipped, so no node is given a second parent here.
                    Node parent = parentNodes.Last();
                    foreach (Node n in parentNodes)
                    {
                        if (n == parent)
                            continue;
                        if (n.ParentID != "")//Node already have a paranet
                            continue;
                        // Unlike the first case, this one sets no Order and applies the parent's
                        // color to every attached node, whatever its own CustomColor or type.
                        this.Graphite.NodeStates[n].Visual.Selected = true;
                        n.ParentID = parent.ID;
                        this.Graphite.AddEdge(n, parent);
                        this.Graphite.CreateVisualForEdge(n, parent);
                        // if parent has custom colors, apply to all childern
                        if (parent.CustomColor)
                        {
                            n.CustomColor = true;
                            n.Color = parent.Color;
                            this.Graphite.FillNodesColor(n, n.Color);
                        }

                    }
                }

                // Both branches, and the case where neither applies, end here to refresh
                // clustering and folders after the edges change.
                this.Graphite.RecalculateTagClustering();

                this.Graphite.ReloadFolders();
            }
        }

        public void DetachSelectedNodes()
        {
            this.DetachNodes(this.Graphite.SelectedNodes);
        }

        public void DetachNode(Node node)
        {
            List<Node> nodes = new List<Node>();
            nodes.Add(node);
            this.DetachNodes(nodes);
        }

        public void DetachNodes(List<Node> nodes)
        {
            if (this.Graphite.Mode == Modes.Manual)
            {
                List<NodeState> nodeStates = new List<NodeState>();
                foreach (Node node in nodes)
                {
                    nodeStates.Add(this.Graphite.NodeStates[node]);
                }
                OperationParameters param = new OperationParameters();
                param.NodeStates = nodeStates;
                DetachOperation op = new DetachOperation(param, Graphite);
                op.TryExecute();
            }
        }

        public void GroupSelectedNodes()
        {
            this.GroupNodes(this.Graphite.SelectedNodes);
        }

        public void GroupNodes(List<Node> inputNodes)
        {
            if (this.Graphite.Mode == Modes.Manual)
            {
                List<NodeState> inputNodeStates = new List<NodeState>();
                foreach (Node node in inputNodes)
                {
                    inputNodeStates.Add(this.Graphite.NodeStates[node]);
                }

                OperationParameters param = new OperationParameters();
                param.NodeStates = inputNodeStates;
                GroupOperation op = new GroupOperation(param, Graphite);
                op.TryExecute();
            }
        }

        public void UngroupSelectedNodes()
        {
            if (this.Graphite.Mode == Modes.Manual)
            {
                OperationParameters param = new OperationParameters();
                // Every NodeState on the canvas is passed to the UngroupOperation, not only the
                // selected ones.
                param.NodeStates = this.Graphite.NodeStates.Values.ToList();
                UngroupOperation op = new UngroupOperation(param, Graphite);
                op.TryExecute();
            }
        }

        public void DeleteSelectedNodes()
        {
            Singleton<UndoRedoManager>.Instance.SaveState();
            // Walking from the last index down keeps the remaining indexes valid if DeleteNodeTree
            // removes entries from SelectedNodes.
            for (int i = this.Graphite.SelectedNodes.Count - 1; i >= 0; i--)
                this.Graphite.DeleteNodeTree(this.Graphite.SelectedNodes[i]);

            this.Graphite.RecalculateTagClustering();

            this.Graphite.ReloadFolders();
        }
    }
}
