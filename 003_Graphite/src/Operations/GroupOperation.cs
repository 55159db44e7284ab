/*
 * Groups the selected top-level nodes on the graph canvas under a new folder node. Perform counts
 * the selected nodes with an empty ParentID and does nothing unless there are at least two.
 * Otherwise it adds a folder node and takes as members only the nodes that also have no
 * ParentNode. It places the folder at their average position, offset by its own size, and links
 * each member to it with a model edge and a visual edge. It then refreshes tag clustering and
 * folders and paints the folder a random colour. The constructor stores the canvas and parameters
 * before it calls CreateConditions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Xml.Linq;

namespace Graphite.Operations
{
    public class GroupOperation : AbstractOperation
    {
        public GroupOperation(OperationParameters parameters, GraphCanvas graphite)
        {
            Graphite = graphite;
            this.parameters = parameters;

            CreateConditions();
        }

       

        protected override bool Perform()
        {
            Node group = new Node();

           
            // Nodes that will be moved into the new group.
            List<Node> subNodes = new List<Node>();


            // Detect ungrouped nodes
            int ungroupedNodeCount = 0;
            // This count only checks ParentID; with zero or one such node the whole body is
            // skipped and Perform still returns true.
            foreach (Node node in parameters.Nodes)
                if (node.ParentID == string.Empty)
                    ungroupedNodeCount++;

            if(ungroupedNodeCount > 1)
            {
                
                int currMemberCount = 0;

                // Create new parent node
                group.ParentID = string.Empty;
                group.IsVisible = true;
                group.Type = NodeType.Folder;

                group.PresentContent = false;

                // Properties come from every selected node, including any that later fail the
                // membership test.
                group.Properties = Graphite.CalculateParentProperties(this.parameters.Nodes).ToArray();

                // The node must be on the canvas before the loop below, because NodeStates[group]
                // is read for its visual once members are found.
                Graphite.AddNode(group);


                // Calculate new group position
                double totalX = 0;
                double totalY = 0;

                foreach (Node node in parameters.Nodes)
                {
                    // Stricter than the count above: a node also needs a null ParentNode, so the
                    // count can pass while no member qualifies.
                    if (node.ParentID == string.Empty && node.ParentNode == null)
                    {

                        totalX += Graphite.NodeStates[node].Position.X;
                        totalY += Graphite.NodeStates[node].Position.Y;

                        currMemberCount++;
                        subNodes.Add(node);
                    }
                }

                if(currMemberCount == 0) // New group only has FOLDERS/CLUSTERS in it
                    Graphite.DeleteNode(group);  // delete this group which was insignificant.
                else
                {

                    // update layout so the visual's actual size is known
                    Graphite.UpdateLayout();
                    // Example: members at (100,50) and (300,150) average to (200,100); with an
                    // 80x40 visual the folder's top-left goes to (120,60).
                    Canvas.SetLeft(Graphite.NodeStates[group].Visual, totalX / (currMemberCount) - Graphite.NodeStates[group].Visual.ActualWidth);
                    Canvas.SetTop(Graphite.NodeStates[group].Visual, totalY / (currMemberCount) - Graphite.NodeStates[group].Visual.ActualHeight);
                    // The state Position and the node's X/Y take the same value as the Canvas
                    // attached properties, so all three stay in step.
                    Graphite.NodeStates[group].Position = new Point(totalX / (currMemberCount) - Graphite.NodeStates[group].Visual.ActualWidth,
                        totalY / (currMemberCount) - Graphite.NodeStates[group].Visual.ActualHeight);

                    // store position
                    group.X = Graphite.NodeStates[group].Position.X;
                    group.Y = Graphite.NodeStates[group].Position.Y;
                    // update position again (for line to stop lagging)
                    Graphite.UpdateLayout();
                    

                    // Update newly found sub nodes
                    foreach (Node node in subNodes)
                    {
                        // Sets both the parent ID and the object reference, then adds the edge in
                        // the model before creating its visual.
                        node.ParentID = group.ID;
                        node.ParentNode = group;
                        Graphite.AddEdge(node, group);
                        Graphite.CreateVisualForEdge(node, group);
                    }

                    // Update Visual state
                    Graphite.NodeStates[group].Visual.IncreaseNode();
                    Graphite.NodeStates[group].IsElapsed = true;

                }

                Graphite.ReloadVisualNode(group);
                // Clustering and folders are recomputed after membership changes, so they see the
                // new parent links.
                Graphite.RecalculateTagClustering();

                Graphite.ReloadFolders();


                // Seeded from the low bits of the current ticks; Next(255) excludes 255, so each
                // channel lies in 0 to 254.
                Random rand = new Random((int)DateTime.Now.Ticks);
                Color randomFolderColor = Color.FromRgb((byte)rand.Next(255), (byte)rand.Next(255), (byte)rand.Next(255));
                // The colour is stored on the node as well as painted on its visual.
                group.Color = randomFolderColor;
                Graphite.FillNodeColor(group, randomFolderColor);



                
            }

            return true;
        }

        
    }
}
