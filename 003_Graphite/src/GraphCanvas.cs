using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Graphite.Controls;
using Graphite.Managers;
using Graphite.Windows;

namespace Graphite
{
    /// <summary>
    /// The canvas that shows the composition: one VisualNode per node, centred on its
    /// NodeState.Position, and a VisualEdge from each shown member to its group. The nodes are laid
    /// out continuously on the UI thread, once a frame, unless the layout is frozen.
    /// </summary>
    public class GraphCanvas : Canvas
    {
        public delegate void MoveDelegate(Vector to, Window popup);
        public delegate void MoveToPointHandler(Point point);

        /// <summary>
        /// Whether a node is being dragged.
        /// </summary>
        public class NodeDragState
        {
            public bool IsDragging { get; internal set; }
            internal NodeState State;
            internal Vector Offset;
        }

        #region Layout constants

        // Two nodes closer than this (times the square root of their repulsion factors) push apart.
        private const double RepulsionRadius = 160;
        private const double RepulsionStrength = 4;
        // The largest pull of clustering and of the attraction point, per frame.
        private const double ClusterStrength = 0.6;
        private const double AttractionPointStrength = 0.8;
        // Members are held this far from their group by a spring.
        private const double MemberDistance = 140;
        private const double MemberSpring = 0.02;
        private const double Damping = 0.8;
        private const double MaxSpeed = 30;

        #endregion

        private readonly Graph graph = new Graph();
        private readonly Dictionary<Node, NodeState> nodeStates = new Dictionary<Node, NodeState>();
        private readonly List<Node> selectedNodes = new List<Node>();
        private readonly Dictionary<Tuple<Node, Node>, VisualEdge> edgeVisuals = new Dictionary<Tuple<Node, Node>, VisualEdge>();
        private readonly List<VisualEdge> tagLinks = new List<VisualEdge>();
        private readonly NodeDragState dragState = new NodeDragState();
        private readonly Random random = new Random();
        private bool frozen;
        private bool attractionsStale;
        private bool tagLinksVisible;

        public event MoveDelegate MoveCamera;
        public event MoveToPointHandler MoveCameraToPoint;
        public event Action Redrawing;
        public event Action StartPresentationClick;

        /// <summary>
        /// Raised with the right-clicked VisualNode as sender.
        /// </summary>
        public event EventHandler VisualNodeRightClick;

        public Graph Graph
        {
            get { return graph; }
        }

        public Dictionary<Node, NodeState> NodeStates
        {
            get { return nodeStates; }
        }

        public IEnumerable<Node> Nodes
        {
            get { return graph.Nodes; }
        }

        public List<Node> SelectedNodes
        {
            get { return selectedNodes; }
        }

        public Modes Mode { get; set; }

        public NodeDragState DragState
        {
            get { return dragState; }
        }

        public GraphCanvas()
        {
            // A background makes the empty canvas take clicks, for panning and the canvas menu.
            Background = Brushes.Transparent;
            Mode = Modes.Manual;
            graph.NodeAdded += (sender, e) => ShowNode(e.Node);
            graph.EdgeRemoved += (sender, e) => RemoveEdgeVisual(e.From, e.To);
            CompositionTarget.Rendering += OnRendering;
        }

        #region Nodes and edges

        public void AddNode(Node node)
        {
            graph.AddNode(node);
        }

        /// <summary>
        /// Makes the state and the visual of a node the graph has taken.
        /// </summary>
        private void ShowNode(Node node)
        {
            NodeState state = new NodeState();
            state.Node = node;
            state.Position = new Point(node.X, node.Y);
            state.IsVisible = node.IsVisible;
            state.IsPinned = node.IsPinned;
            state.IsElapsed = node.IsExpanded;

            VisualNode visual = new VisualNode(node, state);
            state.Visual = visual;
            visual.MouseLeftButtonDown += (sender, e) => OnNodeMouseLeftButtonDown(state, e);
            visual.MouseRightButtonUp += (sender, e) =>
            {
                e.Handled = true;
                // The node menu acts on the selection, which takes the clicked node in.
                if (!selectedNodes.Contains(node))
                {
                    ClearSelection();
                    Select(node);
                }
                if (VisualNodeRightClick != null)
                    VisualNodeRightClick(visual, EventArgs.Empty);
            };
            visual.StartPresentationClick += () =>
            {
                if (StartPresentationClick != null)
                    StartPresentationClick();
            };
            Panel.SetZIndex(visual, 1);
            visual.Visibility = state.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            if (state.IsPinned)
                visual.PinNode();
            ShowPresentationMarks(state);

            nodeStates[node] = state;
            Children.Add(visual);
            PlaceVisual(state);
            attractionsStale = true;
            UnfreezeLayout();
        }

        public void SetNodePosition(Node node, Point point)
        {
            NodeState state = nodeStates[node];
            state.Position = point;
            node.X = point.X;
            node.Y = point.Y;
            PlaceVisual(state);
        }

        public void AddEdge(Node from, Node to)
        {
            graph.AddEdge(from, to);
        }

        /// <summary>
        /// Draws the line between a member and its group, once.
        /// </summary>
        public void CreateVisualForEdge(Node from, Node to)
        {
            Tuple<Node, Node> key = Tuple.Create(from, to);
            if (edgeVisuals.ContainsKey(key))
                return;
            VisualEdge edge = new VisualEdge();
            edge.Stroke = Brushes.Gray;
            edge.StrokeThickness = 1.5;
            edge.IsHitTestVisible = false;
            edgeVisuals[key] = edge;
            Children.Add(edge);
            PlaceEdge(from, to, edge);
        }

        private void RemoveEdgeVisual(Node from, Node to)
        {
            Tuple<Node, Node> key = Tuple.Create(from, to);
            VisualEdge edge;
            if (edgeVisuals.TryGetValue(key, out edge))
            {
                Children.Remove(edge);
                edgeVisuals.Remove(key);
            }
        }

        /// <summary>
        /// Deletes a group with all its members. Only the node itself leaves the selection, so a
        /// caller walking the selection from its end keeps valid indices; a member met later is
        /// already gone and only leaves the selection.
        /// </summary>
        public void DeleteNodeTree(Node node)
        {
            RemoveMembers(node);
            DeleteNode(node);
            selectedNodes.Remove(node);
        }

        private void RemoveMembers(Node node)
        {
            foreach (Node member in Utility.ParentNodes(node))
            {
                RemoveMembers(member);
                DeleteNode(member);
            }
        }

        /// <summary>
        /// Removes a node; the selection is left to the caller, which may be walking it.
        /// </summary>
        public void DeleteNode(Node node)
        {
            NodeState state;
            if (!nodeStates.TryGetValue(node, out state))
                return;
            if (state.PopupWindow != null)
                state.PopupWindow.Close();
            foreach (Edge edge in graph.Edges.Where(e => e.From == node || e.To == node).ToList())
                graph.RemoveEdge(edge.From, edge.To);
            Children.Remove(state.Visual);
            nodeStates.Remove(node);
            graph.Nodes.Remove(node);
            UnfreezeLayout();
        }

        /// <summary>
        /// Removes every visual and state; the graph itself is cleaned by its own Clean.
        /// </summary>
        public void Clean()
        {
            CloseAllPopups();
            foreach (NodeState state in nodeStates.Values)
                Children.Remove(state.Visual);
            foreach (VisualEdge edge in edgeVisuals.Values.Concat(tagLinks))
                Children.Remove(edge);
            edgeVisuals.Clear();
            tagLinks.Clear();
            nodeStates.Clear();
            selectedNodes.Clear();
        }

        /// <summary>
        /// Redraws every node from its data.
        /// </summary>
        public void Refresh()
        {
            foreach (NodeState state in nodeStates.Values)
                state.Visual.ReloadVisual();
            UnfreezeLayout();
        }

        public void ReloadVisualNode(Node node)
        {
            NodeState state;
            if (nodeStates.TryGetValue(node, out state))
                state.Visual.ReloadVisual();
        }

        /// <summary>
        /// Redraws the group icons, whose thumbnails come from their members.
        /// </summary>
        public void ReloadFolders()
        {
            foreach (NodeState state in nodeStates.Values.Where(s => s.Node.Type == NodeType.Folder))
                state.Visual.ReloadVisual();
        }

        /// <summary>
        /// Shows a loaded graph as its nodes' flags say. Each node took its visibility, pin and
        /// group state as it was shown, and each edge gets its line on the next frame; what is
        /// left is to number the slides as loaded.
        /// </summary>
        public void CheckNodesVisibility()
        {
            RenumberPresentation();
            UnfreezeLayout();
        }

        #endregion

        #region Layout

        private void OnRendering(object sender, EventArgs e)
        {
            if (attractionsStale)
                RecalculateTagClustering();
            if (!frozen)
                LayoutStep();
            foreach (NodeState state in nodeStates.Values)
            {
                // The node keeps what it shows, so a save or an undo state holds it.
                state.Node.X = state.Position.X;
                state.Node.Y = state.Position.Y;
                state.Node.IsVisible = state.IsVisible;
                state.Node.IsPinned = state.IsPinned;
                if (state.Node.Type == NodeType.Folder)
                    state.Node.IsExpanded = state.IsElapsed;
                state.Visual.Visibility = state.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                PlaceVisual(state);
            }
            // Every edge has its line; it shows while both its nodes do.
            foreach (Edge edge in graph.Edges)
                if (nodeStates.ContainsKey(edge.From) && nodeStates.ContainsKey(edge.To))
                    CreateVisualForEdge(edge.From, edge.To);
            foreach (KeyValuePair<Tuple<Node, Node>, VisualEdge> pair in edgeVisuals.ToList())
            {
                // Lines of nodes no longer shown here (an undo rebuilds the nodes) are dropped.
                if (!nodeStates.ContainsKey(pair.Key.Item1) || !nodeStates.ContainsKey(pair.Key.Item2))
                {
                    Children.Remove(pair.Value);
                    edgeVisuals.Remove(pair.Key);
                }
                else
                    PlaceEdge(pair.Key.Item1, pair.Key.Item2, pair.Value);
            }
            foreach (VisualEdge link in tagLinks)
            {
                Tuple<Node, Node> ends = (Tuple<Node, Node>)link.Tag;
                if (nodeStates.ContainsKey(ends.Item1) && nodeStates.ContainsKey(ends.Item2))
                    PlaceEdge(ends.Item1, ends.Item2, link);
            }
            if (Redrawing != null)
                Redrawing();
        }

        /// <summary>
        /// One step of the force layout: shown nodes push apart, clustered nodes and the
        /// attraction point pull, members are held near their group; pinned and dragged nodes stay
        /// put, and hidden members wait at their group.
        /// </summary>
        private void LayoutStep()
        {
            List<NodeState> shown = nodeStates.Values.Where(s => s.IsVisible).ToList();
            Dictionary<NodeState, Vector> forces = shown.ToDictionary(s => s, s => new Vector());
            ClusterManager clusters = ClusterManager.Instance;

            for (int i = 0; i < shown.Count; i++)
            {
                NodeState a = shown[i];
                for (int j = i + 1; j < shown.Count; j++)
                {
                    NodeState b = shown[j];
                    Vector d = b.Position - a.Position;
                    double distance = d.Length;
                    if (distance < 0.01)
                    {
                        // Nodes on the same spot are parted in a random direction.
                        d = new Vector(random.NextDouble() - 0.5, random.NextDouble() - 0.5);
                        distance = d.Length;
                    }
                    Vector direction = d / distance;
                    double radius = RepulsionRadius * Math.Sqrt(Math.Max(0.01, clusters.RepulsionUserKoeff * Math.Max(a.Node.RepulsionKoeff, b.Node.RepulsionKoeff)));
                    if (distance < radius)
                    {
                        Vector push = direction * RepulsionStrength * (radius - distance) / radius;
                        forces[a] -= push;
                        forces[b] += push;
                    }
                    else if (clusters.IsEnabled && a.Node.ParentID == "" && b.Node.ParentID == "")
                    {
                        forces[a] += direction * ClusterPull(a.Node, b.Node);
                        forces[b] -= direction * ClusterPull(b.Node, a.Node);
                    }
                }
            }

            foreach (Edge edge in graph.Edges)
            {
                NodeState member, group;
                if (nodeStates.TryGetValue(edge.From, out member) && nodeStates.TryGetValue(edge.To, out group) && member.IsVisible && group.IsVisible)
                {
                    Vector d = group.Position - member.Position;
                    if (d.Length > MemberDistance)
                        forces[member] += d / d.Length * (d.Length - MemberDistance) * MemberSpring;
                }
            }

            if (clusters.AttractionPointEnabled)
            {
                foreach (NodeState state in shown.Where(s => s.Node.ParentID == ""))
                {
                    Vector d = clusters.AttractionPoint - state.Position;
                    if (d.Length > RepulsionRadius)
                        forces[state] += d / d.Length * AttractionPointStrength;
                }
            }

            foreach (NodeState state in shown)
            {
                if (state.IsPinned || (dragState.IsDragging && dragState.State == state))
                {
                    state.Velocity = new Vector();
                    continue;
                }
                Vector velocity = (state.Velocity + forces[state]) * Damping;
                if (velocity.Length > MaxSpeed)
                    velocity = velocity / velocity.Length * MaxSpeed;
                state.Velocity = velocity;
                state.Position = KeepInside(state.Position + velocity);
            }

            // A hidden member waits at the first group of its edges that is shown here.
            Dictionary<Node, NodeState> groupOf = new Dictionary<Node, NodeState>();
            foreach (Edge edge in graph.Edges)
            {
                NodeState group;
                if (!groupOf.ContainsKey(edge.From) && nodeStates.TryGetValue(edge.To, out group))
                    groupOf[edge.From] = group;
            }
            foreach (NodeState state in nodeStates.Values.Where(s => !s.IsVisible))
            {
                NodeState group;
                if (groupOf.TryGetValue(state.Node, out group))
                    state.Position = group.Position;
            }
        }

        /// <summary>
        /// The pull of node towards other from clustering: at most ClusterStrength, for the
        /// strongest attraction ClusterManager gives (equal values).
        /// </summary>
        private double ClusterPull(Node node, Node other)
        {
            return ClusterStrength * Math.Min(ClusterManager.Instance.GetNodesAttraction(node, other), 30) / 30;
        }

        /// <summary>
        /// Keeps a point on the canvas, once the canvas has a size.
        /// </summary>
        private Point KeepInside(Point point)
        {
            if (ActualWidth <= 0 || ActualHeight <= 0)
                return point;
            return new Point(Math.Max(0, Math.Min(ActualWidth, point.X)), Math.Max(0, Math.Min(ActualHeight, point.Y)));
        }

        private void PlaceVisual(NodeState state)
        {
            SetLeft(state.Visual, state.Position.X - state.Visual.ActualWidth / 2);
            SetTop(state.Visual, state.Position.Y - state.Visual.ActualHeight / 2);
        }

        private void PlaceEdge(Node from, Node to, VisualEdge edge)
        {
            NodeState a = nodeStates[from];
            NodeState b = nodeStates[to];
            edge.X1 = a.Position.X;
            edge.Y1 = a.Position.Y;
            edge.X2 = b.Position.X;
            edge.Y2 = b.Position.Y;
            edge.Visibility = a.IsVisible && b.IsVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Applies a changed repulsion factor to the node sizes.
        /// </summary>
        public void SetNodesAdjustScale()
        {
            foreach (NodeState state in nodeStates.Values)
                state.Visual.SetVisualScale();
            UnfreezeLayout();
        }

        /// <summary>
        /// Starts the nodes towards the attraction point at once.
        /// </summary>
        public void ForceAttraction()
        {
            Point point = ClusterManager.Instance.AttractionPoint;
            foreach (NodeState state in nodeStates.Values.Where(s => s.IsVisible && !s.IsPinned && s.Node.ParentID == ""))
            {
                Vector d = point - state.Position;
                if (d.Length > 0)
                    state.Velocity += d / d.Length * MaxSpeed / 2;
            }
            UnfreezeLayout();
        }

        /// <summary>
        /// Pushes the nodes away from a canvas point, the nearer ones harder.
        /// </summary>
        public void Blow(Point point)
        {
            foreach (NodeState state in nodeStates.Values.Where(s => s.IsVisible && !s.IsPinned))
            {
                Vector d = state.Position - point;
                double distance = Math.Max(d.Length, 1);
                state.Velocity += d / distance * MaxSpeed * Math.Max(0.1, 1 - distance / 1000);
            }
            UnfreezeLayout();
        }

        public void SwitchFreeze()
        {
            frozen = !frozen;
        }

        public void UnfreezeLayout()
        {
            frozen = false;
        }

        #endregion

        #region Mouse

        private void OnNodeMouseLeftButtonDown(NodeState state, MouseButtonEventArgs e)
        {
            if (state.Visual.IsEdit)
                return;
            if (e.ClickCount == 2)
            {
                OpenPopup(state);
                e.Handled = true;
                return;
            }

            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                if (selectedNodes.Contains(state.Node))
                    Deselect(state.Node);
                else
                    Select(state.Node);
            }
            else if (!selectedNodes.Contains(state.Node))
            {
                ClearSelection();
                Select(state.Node);
            }

            dragState.State = state;
            dragState.Offset = e.GetPosition(this) - state.Position;
            dragState.IsDragging = true;
            CaptureMouse();
            UnfreezeLayout();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // A click on the empty canvas clears the selection.
            if (e.OriginalSource == this && (Keyboard.Modifiers & ModifierKeys.Control) == 0)
                ClearSelection();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!dragState.IsDragging)
                return;
            NodeState dragged = dragState.State;
            SetNodePosition(dragged.Node, KeepInside(e.GetPosition(this) - dragState.Offset));
            foreach (NodeState group in nodeStates.Values.Where(s => s.Node.Type == NodeType.Folder && s != dragged && s.IsVisible))
            {
                if (dragged.Visual.Intersect(group.Visual))
                    group.Visual.NodeDragEnter(dragged.Node);
                else if (group.NodesAbove.Contains(dragged.Node))
                    group.Visual.NodeDragLeave(dragged.Node);
            }
        }

        /// <summary>
        /// Dropping a loose node onto a group joins it to the group.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!dragState.IsDragging)
                return;
            dragState.IsDragging = false;
            ReleaseMouseCapture();
            Node dragged = dragState.State.Node;
            NodeState target = nodeStates.Values.FirstOrDefault(s => s.Node.Type == NodeType.Folder && s.NodesAbove.Contains(dragged));
            foreach (NodeState group in nodeStates.Values.Where(s => s.Node.Type == NodeType.Folder))
                group.Visual.ClearDragData();
            if (target != null && dragged.ParentID == "" && Utility.ParentNodes(dragged).Count == 0)
            {
                Singleton<UndoRedoManager>.Instance.SaveState();
                Singleton<OperationsManager>.Instance.JoinNodes(new List<Node> { dragged }, target.Node);
                // A joined node is shown unselected, so it leaves the selection as well.
                if (dragged.ParentID == target.Node.ID)
                    Deselect(dragged);
            }
            UnfreezeLayout();
        }

        private void Select(Node node)
        {
            NodeState state = nodeStates[node];
            selectedNodes.Add(node);
            state.Selected = true;
            state.Visual.Selected = true;
            if (node.Type != NodeType.Folder)
            {
                state.Visual.IncreaseNode();
                state.IsIncreased = true;
            }
        }

        private void Deselect(Node node)
        {
            selectedNodes.Remove(node);
            NodeState state;
            if (!nodeStates.TryGetValue(node, out state))
                return;
            state.Selected = false;
            state.Visual.Selected = false;
            if (state.IsIncreased)
            {
                state.Visual.DecreaseNode();
                state.IsIncreased = false;
            }
        }

        private void ClearSelection()
        {
            foreach (Node node in selectedNodes.ToList())
                Deselect(node);
        }

        #endregion

        #region Popups

        /// <summary>
        /// Opens the node's popup by its type, or brings back the one it has, and moves the view
        /// to the node.
        /// </summary>
        private void OpenPopup(NodeState state)
        {
            if (state.PopupWindow != null)
            {
                if (state.PopupWindow.IsPopupHidden)
                    state.PopupWindow.AnimatedUnhide();
                state.PopupWindow.Activate();
                return;
            }

            Node node = state.Node;
            AnimatedWindow window;
            try
            {
                switch (node.Type)
                {
                    case NodeType.Image:
                    case NodeType.ImageURL:
                    case NodeType.Video:
                    case NodeType.VideoURL:
                    case NodeType.Audio:
                        PlayerWindow player = new PlayerWindow(node.Resource);
                        // A still of a sound player shows nothing, so audio keeps its icon.
                        if (node.Type != NodeType.Audio)
                            player.NotifySnapShotPath += (sender, e) => SetPresentMedia(node, player.SnapShotFilePath);
                        window = player;
                        break;
                    case NodeType.Idea:
                        PaintWindow paint = new PaintWindow(node.Resource);
                        paint.NotifySnapShotPath += (sender, e) => SetPresentMedia(node, paint.SnapShotFilePath);
                        // The board is saved anew as the window closes.
                        paint.Closed += (sender, e) =>
                        {
                            NodeState current = CurrentState(node);
                            if (current != null)
                                current.Node.Resource = paint.filepath;
                        };
                        window = paint;
                        break;
                    case NodeType.Document:
                    case NodeType.Text:
                    case NodeType.Web:
                        window = OpenOverlayHost(node);
                        break;
                    default:
                        return;
                }
            }
            catch (Exception)
            {
                MessageBox.Show(string.Format("{0} cannot be opened.", node.Resource));
                return;
            }

            window.Title = node.Label;
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.Closed += (sender, e) =>
            {
                if (state.PopupWindow == window)
                    state.PopupWindow = null;
            };
            state.PopupWindow = window;
            window.Show();

            FrameworkElement view = Parent as FrameworkElement;
            if (MoveCamera != null && view != null)
            {
                Point viewCentre = view.TranslatePoint(new Point(view.ActualWidth / 2, view.ActualHeight / 2), this);
                MoveCamera(state.Position - viewCentre, window);
            }
        }

        /// <summary>
        /// A popup window that carries a document viewer or a web browser over its content.
        /// </summary>
        private AnimatedWindow OpenOverlayHost(Node node)
        {
            PopupWindow host = new PopupWindow();
            host.Width = 800;
            host.Height = 600;
            host.Loaded += (sender, e) =>
            {
                FrameworkElement target = (FrameworkElement)host.Content;
                Window overlay;
                if (node.Type == NodeType.Web)
                {
                    WebBrowserOverlay browser = new WebBrowserOverlay(target);
                    Uri address;
                    if (Uri.TryCreate(node.Resource, UriKind.Absolute, out address))
                        browser.WebBrowser.Navigate(address);
                    overlay = browser;
                }
                else
                    overlay = new DocumentOverlay(target, node.Resource);
                // An owned window stays up when its owner hides, so the overlay follows the host.
                host.IsVisibleChanged += (a, b) => overlay.Visibility = host.IsVisible ? Visibility.Visible : Visibility.Hidden;
            };
            return host;
        }

        /// <summary>
        /// What a popup hands back as it closes becomes the node's presentation media.
        /// </summary>
        private void SetPresentMedia(Node node, string path)
        {
            NodeState state = CurrentState(node);
            if (string.IsNullOrEmpty(path) || state == null)
                return;
            state.Node.PresentMedia = path;
            state.Visual.ReloadVisual();
            ReloadFolders();
        }

        /// <summary>
        /// The state of the node of that ID in the graph now, or null: an undo or redo puts
        /// copies in place of the nodes while a popup is open.
        /// </summary>
        private NodeState CurrentState(Node node)
        {
            return nodeStates.Values.FirstOrDefault(s => s.Node.ID == node.ID);
        }

        public void ShowAllPopups()
        {
            foreach (AnimatedWindow window in OpenPopups())
                if (window.IsPopupHidden)
                    window.AnimatedUnhide();
        }

        public void HideAllPopups()
        {
            foreach (AnimatedWindow window in OpenPopups())
                if (!window.IsPopupHidden)
                    window.AnimatedHide();
        }

        public void CloseAllPopups()
        {
            foreach (AnimatedWindow window in OpenPopups())
                window.Close();
        }

        private List<AnimatedWindow> OpenPopups()
        {
            return nodeStates.Values.Where(s => s.PopupWindow != null).Select(s => s.PopupWindow).ToList();
        }

        #endregion

        #region Groups

        public void CollapseAllGroups()
        {
            foreach (NodeState state in nodeStates.Values.Where(s => s.Node.Type == NodeType.Folder && s.Node.ParentID == "").ToList())
                Collapse(state);
        }

        public void ExpandSelected()
        {
            foreach (NodeState state in SelectedGroups())
            {
                Expand(state);
                if (MoveCameraToPoint != null)
                    MoveCameraToPoint(state.Position);
            }
        }

        public void CollapseSelected()
        {
            foreach (NodeState state in SelectedGroups())
                Collapse(state);
        }

        private List<NodeState> SelectedGroups()
        {
            return selectedNodes.Where(n => n.Type == NodeType.Folder && nodeStates.ContainsKey(n)).Select(n => nodeStates[n]).ToList();
        }

        /// <summary>
        /// Shows a group's members, and the members of those of them that are expanded.
        /// </summary>
        private void Expand(NodeState group)
        {
            group.IsElapsed = true;
            group.Visual.IncreaseNode();
            foreach (Node member in Utility.ParentNodes(group.Node))
            {
                NodeState state = nodeStates[member];
                state.IsVisible = true;
                state.Visual.Visibility = Visibility.Visible;
                state.Visual.DisplayNode();
                if (member.Type == NodeType.Folder && state.IsElapsed)
                    Expand(state);
            }
            UnfreezeLayout();
        }

        /// <summary>
        /// Hides all that is in a group, nested groups included.
        /// </summary>
        private void Collapse(NodeState group)
        {
            group.IsElapsed = false;
            group.Visual.DecreaseNode();
            HideMembers(group.Node);
            UnfreezeLayout();
        }

        private void HideMembers(Node group)
        {
            foreach (Node member in Utility.ParentNodes(group))
            {
                NodeState state = nodeStates[member];
                state.IsVisible = false;
                state.Visual.HideNode();
                if (selectedNodes.Contains(member))
                    Deselect(member);
                HideMembers(member);
            }
        }

        /// <summary>
        /// Unpins a group's members with it.
        /// </summary>
        public void UnpinGroup(Node group)
        {
            foreach (Node member in Utility.ParentNodes(group))
            {
                nodeStates[member].Visual.UnpinNode();
                UnpinGroup(member);
            }
            UnfreezeLayout();
        }

        /// <summary>
        /// Colours a node and everything in it: a custom colour passes to the members, and clearing
        /// it gives the members their own colouring back.
        /// </summary>
        public void FillNodesColor(Node node, Color color)
        {
            FillNodeColor(node, color);
            foreach (Node member in Utility.ParentNodes(node))
            {
                if (node.CustomColor)
                    member.Color = color;
                else
                    member.CustomColor = false;
                FillNodesColor(member, member.Color);
            }
        }

        public void FillNodeColor(Node node, Color color)
        {
            NodeState state;
            if (nodeStates.TryGetValue(node, out state))
                state.Visual.Color = color;
        }

        /// <summary>
        /// A group's properties from its members': each name once, with the members' mean value,
        /// and a basis where any member has it as one.
        /// </summary>
        public List<NodeProperty> CalculateParentProperties(List<Node> members)
        {
            return members.SelectMany(n => n.Properties)
                .GroupBy(p => p.PropertyName)
                .Select(g => new NodeProperty(g.Key, g.Average(p => p.PropertyValue), g.Any(p => p.IsBasis)))
                .ToList();
        }

        /// <summary>
        /// The area of the selected nodes with their shown members, or of all shown nodes when
        /// nothing is selected; null when there is nothing to show.
        /// </summary>
        public Rect? CalculateActiveGroupBounds()
        {
            IEnumerable<NodeState> states = selectedNodes.Count != 0
                ? selectedNodes.Where(n => nodeStates.ContainsKey(n)).SelectMany(n => Utility.ParentNodes(n).Concat(new[] { n })).Select(n => nodeStates[n])
                : nodeStates.Values;
            Rect? bounds = null;
            foreach (NodeState state in states.Where(s => s.IsVisible))
            {
                Rect rect = new Rect(state.Position.X - state.Visual.ActualWidth / 2, state.Position.Y - state.Visual.ActualHeight / 2,
                    state.Visual.ActualWidth, state.Visual.ActualHeight);
                bounds = bounds.HasValue ? Rect.Union(bounds.Value, rect) : rect;
            }
            return bounds;
        }

        #endregion

        #region Node commands

        /// <summary>
        /// The number of node labels being edited.
        /// </summary>
        public int EditedNodes()
        {
            return nodeStates.Values.Count(s => s.Visual.IsEdit);
        }

        public void RenameNode()
        {
            Node node = selectedNodes.FirstOrDefault(n => nodeStates.ContainsKey(n));
            if (node != null)
                nodeStates[node].Visual.EditLabel();
        }

        /// <summary>
        /// Shows the properties of the selected node for editing.
        /// </summary>
        public void ShowNodeInfo()
        {
            Node node = selectedNodes.FirstOrDefault(n => nodeStates.ContainsKey(n));
            if (node == null)
                return;
            PropertiesListbox window = new PropertiesListbox();
            window.Title = node.Label;
            window.Owner = Application.Current.MainWindow;
            window.Properties = node.Properties.ToList();
            window.Closed += (sender, e) =>
            {
                node.Properties = window.Properties.ToArray();
                RecalculateTagClustering();
            };
            window.Show();
        }

        /// <summary>
        /// Edits the tags that all selected nodes share.
        /// </summary>
        public void EditTags()
        {
            List<Node> nodes = selectedNodes.Where(n => nodeStates.ContainsKey(n)).ToList();
            if (nodes.Count == 0)
                return;
            List<string> shared = Tags(nodes[0]);
            foreach (Node node in nodes)
                shared = shared.Intersect(Tags(node)).ToList();
            ShowTagsWindow(nodes, shared);
        }

        public void VisualNode_EditTags(object sender, EventArgs e)
        {
            Node node = ((VisualNode)sender).Node;
            ShowTagsWindow(new List<Node> { node }, Tags(node));
        }

        /// <summary>
        /// Tags are the space-separated words of a node's Description.
        /// </summary>
        private static List<string> Tags(Node node)
        {
            return Tags(node.Description);
        }

        private static List<string> Tags(string text)
        {
            return text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        private void ShowTagsWindow(List<Node> nodes, List<string> shared)
        {
            EditTagsWindow window = new EditTagsWindow();
            window.Owner = Application.Current.MainWindow;
            window.Suggestions = ClusterManager.Instance.GetAllTags(Nodes.ToList());
            window.Tags = string.Join(" ", shared);
            window.Done += (sender, e) =>
            {
                List<string> edited = Tags(window.Tags);
                foreach (Node node in nodes)
                {
                    node.Description = string.Join(" ", Tags(node).Except(shared).Concat(edited).Distinct());
                    ReloadVisualNode(node);
                }
                RecalculateTagClustering();
                window.Close();
            };
            window.Show();
        }

        #endregion

        #region Presentation

        /// <summary>
        /// Puts the selected nodes into the presentation, or takes them out.
        /// </summary>
        public void ToggleNodePresentationStatus()
        {
            foreach (Node node in selectedNodes.Where(n => n.Type != NodeType.Folder))
            {
                node.PresentContent = !node.PresentContent;
                if (!node.PresentContent)
                    node.StartSlide = false;
            }
            RenumberPresentation();
        }

        /// <summary>
        /// Makes the sender's group the one presented: its members become the slides.
        /// </summary>
        public void VisualNode_SetAsPresentGroup(object sender, EventArgs e)
        {
            Node group = ((VisualNode)sender).Node;
            foreach (Node other in graph.Nodes.Where(n => n.PresentGroup && n != group).ToList())
                RemovePresentContent(other);
            foreach (Node node in graph.Nodes)
                node.PresentGroup = node == group;
            foreach (Node member in Utility.ParentNodes(group).Where(n => n.Type != NodeType.Folder))
                member.PresentContent = true;
            RenumberPresentation();
        }

        public void VisualNode_SetAsStartSlide(object sender, EventArgs e)
        {
            Node start = ((VisualNode)sender).Node;
            foreach (Node node in graph.Nodes)
                node.StartSlide = node == start;
            start.PresentContent = true;
            RenumberPresentation();
        }

        /// <summary>
        /// Takes a group's members out of the presentation.
        /// </summary>
        public void RemovePresentContent(Node group)
        {
            foreach (Node member in Utility.ParentNodes(group))
            {
                member.PresentContent = false;
                member.StartSlide = false;
            }
            RenumberPresentation();
        }

        /// <summary>
        /// The slides in their order, the start slide first.
        /// </summary>
        public List<NodeState> GetPresentNodeStates()
        {
            RenumberPresentation();
            return graph.Nodes.Where(n => n.PresentContent && nodeStates.ContainsKey(n))
                .OrderBy(n => n.PresentationOrder).Select(n => nodeStates[n]).ToList();
        }

        /// <summary>
        /// Numbers the slides from 1, the start slide first and the rest in their earlier order,
        /// and shows each number on its node.
        /// </summary>
        public void RenumberPresentation()
        {
            List<Node> slides = graph.Nodes.Where(n => n.PresentContent)
                .OrderBy(n => n.StartSlide ? 0 : 1)
                .ThenBy(n => n.PresentationOrder == 0 ? int.MaxValue : n.PresentationOrder)
                .ToList();
            foreach (Node node in graph.Nodes)
                node.PresentationOrder = slides.IndexOf(node) + 1;
            foreach (NodeState state in nodeStates.Values)
                ShowPresentationMarks(state);
        }

        /// <summary>
        /// Shows a node's slide number, and its start slide and present group icons.
        /// </summary>
        private static void ShowPresentationMarks(NodeState state)
        {
            state.Visual.PresentationOrder = state.Node.PresentContent ? state.Node.PresentationOrder.ToString() : "-";
            state.Visual.CheckPresentationIconsVisibiliy();
        }

        #endregion

        #region Clustering and background

        /// <summary>
        /// Recalculates the attractions, by tags as well while tag clustering is on, and redraws the
        /// tag links.
        /// </summary>
        public void RecalculateTagClustering()
        {
            attractionsStale = false;
            List<Node> nodes = Nodes.ToList();
            ClusterManager.Instance.CalculateAttractions(nodes);
            if (ClusterManager.Instance.IsTagClustering)
                ClusterManager.Instance.CalculateNodeTagsAttractions(nodes);
            if (tagLinksVisible)
                DrawTagLinks();
            UnfreezeLayout();
        }

        /// <summary>
        /// Shows or hides the links between top-level nodes that share a tag. Links are drawn anew
        /// each time they are shown, so hidden ones are dropped.
        /// </summary>
        public void SetTagsClusteringVisibility(bool isVisible)
        {
            tagLinksVisible = isVisible;
            if (isVisible)
                DrawTagLinks();
            else
                RemoveTagLinks();
            UnfreezeLayout();
        }

        private void DrawTagLinks()
        {
            RemoveTagLinks();
            List<Node> topLevel = Nodes.Where(n => n.ParentID == "").ToList();
            List<List<string>> tags = topLevel.Select(Tags).ToList();
            for (int i = 0; i < topLevel.Count; i++)
                for (int j = i + 1; j < topLevel.Count; j++)
                    if (tags[i].Intersect(tags[j], StringComparer.OrdinalIgnoreCase).Any())
                    {
                        VisualEdge link = new VisualEdge();
                        link.Stroke = Brushes.SteelBlue;
                        link.StrokeThickness = 1;
                        link.StrokeDashArray = new DoubleCollection(new double[] { 4, 4 });
                        link.IsHitTestVisible = false;
                        link.Tag = Tuple.Create(topLevel[i], topLevel[j]);
                        tagLinks.Add(link);
                        Children.Add(link);
                    }
        }

        private void RemoveTagLinks()
        {
            foreach (VisualEdge link in tagLinks)
                Children.Remove(link);
            tagLinks.Clear();
        }

        public int GetBackgroundImageIndex()
        {
            return graph.BackgroundImage;
        }

        public void SetBackgroundImage(int index)
        {
            graph.BackgroundImage = index;
        }

        #endregion
    }
}
