/*
 * Draws one graph node on the canvas as a user control that wraps an icon chosen by the node's
 * type. The constructor builds the icon. Once the control is loaded, ReloadVisual pushes Node and
 * NodeState into it, and the icon's animation and visibility events are raised again as this
 * control's own events. NodeState is shared with the rest of the canvas, which sees the drag
 * overlap, pinning, activation and label edits stored there. Two System.Timers timers raise hide
 * and show events on the UI thread. The resize handlers write the scale the user picks back to the
 * node.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Graphite.Managers;
using Graphite.Utilities;
using Graphite.Windows;
using Image = System.Windows.Controls.Image;
using Timer = System.Timers.Timer;
using System.Windows.Input;

#endregion

namespace Graphite
{
    /// <summary>
    ///   Interaction logic for VisualNode.xaml
    /// </summary>
    public partial class VisualNode : UserControl
    {
        #region Events

        /// <summary>
        /// Raised on the UI thread once HideTimer (1.5 s) or ShowTimer (0.5 s) elapses after being
        /// started. The timers keep the default AutoReset, so they fire again each interval until
        /// they are stopped.
        /// </summary>
        public event EventHandler HideTimerElapsed;
        public event EventHandler ShowTimerElapsed;

        public event EventHandler Increased;
        public event EventHandler Decreased;
        public event EventHandler Showed;
        public event EventHandler Hided;
        public event EventHandler AnimationStart;

        /// <summary>
        /// Raised with no arguments by Button_Click.
        /// </summary>
        public event Action StartPresentationClick;

        #endregion

        #region Public Fields

        public Node Node
        {
            get { return node; }
        }
        public NodeState NodeState
        {
            get { return nodeState; }
        }

        private Node node;
        private NodeState nodeState;
        /// <summary>
        /// Intervals are in milliseconds. Elapsed runs on a thread-pool thread, which is why
        /// OnHideTimer and OnShowTimer go through the Dispatcher.
        /// </summary>
        private Timer HideTimer = new Timer(1500);
        private Timer ShowTimer = new Timer(500);
        /// <summary>
        /// True from EditLabel until SaveLabel or CancelEdit, while the label text box replaces the
        /// label.
        /// </summary>
        public bool IsEdit = false;
        private int thumbCount = 4;


        #endregion

        #region Public Properties

        private double deepScale = 1.0;
        /// <summary>
        /// The scale goes on graphicGrid's LayoutTransform, so layout uses the scaled size. For
        /// example, 0.5 halves the grid's measured width and height.
        /// </summary>
        public double DeepScale
        {
            get { return deepScale; }
            set
            {
                deepScale = value;
                ScaleTransform zoom = new ScaleTransform(deepScale, deepScale);
                graphicGrid.LayoutTransform = zoom;
            }
        }
        /// <summary>
        /// Write-only property. Only a MediaNode icon takes the value; for any other icon it is
        /// dropped.
        /// </summary>
        public bool AllowThumb { set {
            if (this.NodeIcon is MediaNode)
                (this.NodeIcon as MediaNode).AllowThumb = value;
            }}
        /// <summary>
        /// The getter returns null when Container is empty or holds something that is not a
        /// NodeIconBase.
        /// </summary>
        public NodeIconBase NodeIcon
        {
            get {
                if (Container.Child == null)
                    return null;
                else
                    return Container.Child as NodeIconBase;                   
            }
            set
            {
                // Each icon event is forwarded with this control as sender and null args, so
                // listeners see the VisualNode rather than the icon. The handlers are attached
                // before the icon is placed in Container.
                NodeIconBase nib = value;

                #region Delegates

                nib.AnimationStart += delegate
                {
                    if (AnimationStart != null)
                        AnimationStart(this, null);
                };
                nib.Increased += delegate
                {
                    if (Increased != null)
                        Increased(this, null);
                };
                nib.Decreased += delegate
                {
                    if (Decreased != null)
                        Decreased(this, null);
                };

                nib.Showed += delegate
                {
                    if (Showed != null)
                        Showed(this, null);
                };
                nib.Hided += delegate
                {
                    if (Hided != null)
                        Hided(this, null);
                };

                #endregion

                Container.Child = nib;
            }
        }

        /// <summary>
        /// Selected, Color and Size pass straight through to NodeIcon, so they need an icon to be
        /// set first.
        /// </summary>
        public bool Selected
        {
            get { return NodeIcon.Selected; }
            set { NodeIcon.Selected = value; }
        }
       
        public Color Color
        {
            set
            {
                NodeIcon.Color = value;
                // Setting a colour also cancels any pending hide countdown.
                StopHideTimer();
            }
        }

        public double Size
        {
            set { NodeIcon.Size = value; }
            get { return NodeIcon.Size; }
        }

        public string PresentationOrder
        {
            set
            {
                // Only the exact string "-" collapses the order badge. Any other value, including
                // an empty string, shows the badge with that text.
                if (value != "-") 
                {
                    PresentationOrderBorder.Visibility = Visibility.Visible;
                    presentOrder.Text = value;
                }
                else
                {
                    PresentationOrderBorder.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion

        /// <summary>
        /// Chains to the parameterless constructor first, so the XAML parts, timers and storyboard
        /// handlers exist before the icon is built.
        /// </summary>
        public VisualNode(Node n, NodeState ns)
            : this()
        {
            node = n;
            nodeState = ns;
            // The icon is created here, but Node and NodeState reach it only through ReloadVisual
            // when the control loads.
            NodeIcon = CreateNodeIcon(node.Type);
        
            // On load the tooltip and label first get placeholder text. ReloadVisual then replaces
            // it with the node's Description and Label, but only where those are non-empty.
            this.Loaded += (a, b) => {
                NodeIcon.ToolTip = "New Note/Group";
                lbNodeLabel.Text = NodeIcon.ToolTip.ToString();
                this.ReloadVisual();
            };
        }

        /// <summary>
        /// Media types take PresentMedia as their source when it is set and fall back to Resource
        /// otherwise; Folder gets a GroupNode and unlisted types a NodeUnknown dot.
        /// </summary>
        private NodeIconBase CreateNodeIcon(NodeType nodeType)
        {
            switch (nodeType)
            {
                case NodeType.Image:
                case NodeType.ImageURL:
                    return new MediaNode()
                    {
                        Node = this.node,
                        SourceType = MediaNode.SourceTypes.Image,
                        SourcePath = String.IsNullOrEmpty(node.PresentMedia) ? node.Resource : node.PresentMedia,
                        Color = node.Color
                    };
                case NodeType.Audio:
                    return new MediaNode()
                    {
                        Node = this.node,
                        SourceType = MediaNode.SourceTypes.Audio,
                        SourcePath = String.IsNullOrEmpty(node.PresentMedia) ? node.Resource : node.PresentMedia,
                        Color = node.Color
                    };
                case NodeType.Video:
                case NodeType.VideoURL:
                    return new MediaNode()
                    {
                        Node = this.node,
                        SourceType = MediaNode.SourceTypes.Video,
                        SourcePath = String.IsNullOrEmpty(node.PresentMedia) ? node.Resource : node.PresentMedia,
                        Color = node.Color
                    } ;
                case NodeType.Folder:
                    return new GroupNode() { Color = node.Color };
                case NodeType.Idea:
                    return new MediaNode()
                    {
                        Node = this.node,
                        SourceType = MediaNode.SourceTypes.Idea,
                        SourcePath = String.IsNullOrEmpty(node.PresentMedia) ? node.Resource : node.PresentMedia,
                        Color = node.Color
                    };
                case NodeType.Document:
                case NodeType.Text:
                    return new MediaNode()
                    {
                        Node = this.node,
                        SourceType = MediaNode.SourceTypes.Text,
                        SourcePath = String.IsNullOrEmpty(node.PresentMedia) ? node.Resource : node.PresentMedia,
                        Color = node.Color
                    };
                case NodeType.Web:
                    return new MediaNode()
                    {
                        Node = this.node,
                        SourceType = MediaNode.SourceTypes.Web,
                        SourcePath = String.IsNullOrEmpty(node.PresentMedia) ? node.Resource : node.PresentMedia,
                        Color = node.Color
                    };
                case NodeType.Unknown:
                    return new MediaNode()
                    {
                        Node = this.node,
                        SourceType = MediaNode.SourceTypes.Unknown, 
                        SourcePath = String.IsNullOrEmpty(node.PresentMedia) ? node.Resource : node.PresentMedia,
                        Color = node.Color
                    };
                default:
                    return CreateGenericNode();
            }
        }
        private NodeIconBase CreateGenericNode()
        {
            if (String.IsNullOrEmpty(node.PresentMedia))
                return new NodeUnknown()
                {
                    Color = node.Color
                };
            else
                return new NodeUnknown()
                {
                    Color = node.Color
                };
        }

        #region Constructors

        public VisualNode()
        {
            InitializeComponent();

            HideTimer.Elapsed += OnHideTimer;
            ShowTimer.Elapsed += OnShowTimer;

            AddCompletedHandlers();
        }
        #endregion

        #region Animations Completed Handler

        /// <summary>
        /// IsActive changes only when an activation or deactivation storyboard completes, not when
        /// it starts. ActivateNode and DeactivateNode read this flag to decide whether to begin
        /// their storyboard.
        /// </summary>
        private void AddCompletedHandlers()
        {
            Storyboard activateSB = (Storyboard) Resources["ActivateAnimation"];
            activateSB.Completed += delegate
            {
                nodeState.IsActive = true;
            };


            Storyboard deactivateSB = (Storyboard) Resources["DeactivateAnimation"];
            deactivateSB.Completed += delegate
            {
                nodeState.IsActive = false;
            };
        }

        #endregion

        #region Drag Overlap

        /// <summary>
        /// Метод используется для поднятия надсмыслового объекта группы
        /// </summary>
        /// <param name="n"></param>
        public void NodeDragEnter(Node n)
        {
            // Marks the node as lying under dragged nodes. A folder also gets a light salmon
            // background.
            this.NodeState.IsUnderNodes = true;
            if (this.Node.Type == NodeType.Folder)            
                NodeIcon.Background = System.Windows.Media.Colors.LightSalmon;

            // NodesAbove is kept free of duplicates, so repeated drag-enter events for the same
            // node leave a single entry.
            if (this.NodeState.NodesAbove.IndexOf(n) < 0)
                this.NodeState.NodesAbove.Add(n);
        }


        /// <summary>
        /// Метод используется для удаления надсмыслового объекта
        /// </summary>
        /// <param name="n"></param>
        public void NodeDragLeave(Node n)
        {
            if (this.NodeState.NodesAbove.IndexOf(n) >= 0)
                this.NodeState.NodesAbove.Remove(n);

            // The background and IsUnderNodes reset only after the last overlapping node leaves.
            // For example, with two nodes above, the first leave changes nothing visible.
            if (this.NodeState.NodesAbove.Count == 0)
            {
                if (this.Node.Type == NodeType.Folder)                
                    NodeIcon.Background = System.Windows.Media.Colors.White;
                this.NodeState.IsUnderNodes = false;
            }
        }


        /// <summary>
        /// Метод используется для очистки состояния перетаскиваемого объекта
        /// </summary>
        public void ClearDragData()
        {
            // Resets everything at once, and sets the white background for non-folder icons as
            // well.
            this.NodeState.IsUnderNodes = false;
            this.NodeState.NodesAbove.Clear();
            NodeIcon.Background = System.Windows.Media.Colors.White;
        }
        #endregion



        /// <summary>
        /// Call again after the Node changes to push it into the icon. Tooltip and label keep their
        /// previous text when Description or Label is empty.
        /// </summary>
        public void ReloadVisual()
        {
            NodeIcon.Node = this.Node;
            NodeIcon.NodeState = this.NodeState;
            NodeIcon.Refresh();
            if (!String.IsNullOrEmpty(this.Node.Description))
                NodeIcon.ToolTip = this.Node.Description;
            NodeIcon.Color = this.Node.Color;

            if (!String.IsNullOrEmpty(this.Node.Label)) lbNodeLabel.Text = Helper.RemoveExtension(this.Node.Label);

            // Only folders get a resizable frame, so only they can change RepulsionKoeff through
            // the resize handlers.
            if (this.Node.Type == NodeType.Folder)
                this.Resizer.IsResizable = true;
            else
                this.Resizer.IsResizable = false;
        }

        /// <summary>
        /// Метод проверяет пересечение внешних границ двух объектов
        /// </summary>
        /// <param name="visualNode"></param>
        /// <returns></returns>
        public bool Intersect(VisualNode visualNode)
        {
            // Each rectangle skips the leftmost (control width − icon width) units, which leaves a
            // box as wide as the icon. For example, a control 120 wide with an 80-wide icon at
            // left 10 gives x 50 and width 80.
            double z = this.NodeIcon.ActualWidth;
            double q = visualNode.NodeIcon.ActualWidth;

            double idx = this.ActualWidth - z;
            double idy = visualNode.ActualWidth - q;

            Rect rectA =new Rect(Canvas.GetLeft(this) + idx,Canvas.GetTop(this),this.ActualWidth - idx,this.ActualHeight);
            Rect rectB = new Rect(Canvas.GetLeft(visualNode) + idy, Canvas.GetTop(visualNode), visualNode.ActualWidth - idy, visualNode.ActualHeight);

            if (rectA.IntersectsWith(rectB))
            {
                rectA.Intersect(rectB);

                // The overlap must be more than 10 units in both directions. Touching edges or a
                // 10 by 50 overlap count as no intersection.
                if (rectA.Size.Width > 10 && rectA.Size.Height > 10)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }


        #region Timers

        public void StartHideTimer()
        {
            HideTimer.Start();
        }
        public void StopHideTimer()
        {
            HideTimer.Stop();
        }
        public void StartShowTimer()
        {
            ShowTimer.Start();
        }
        public void StopShowTimer()
        {
            ShowTimer.Stop();
        }
        private void OnHideTimer(object sender, EventArgs e)
        {
            // Dispatcher.Invoke runs the event on the UI thread and blocks the timer thread until
            // subscribers return.
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (HideTimerElapsed != null)
                    HideTimerElapsed(this, e);
            }));
        }
        #endregion

        /// <summary>
        /// Проверяет видимость иконок показа презентации и старта в слайдшоу
        /// </summary>
        public void CheckPresentationIconsVisibiliy()
        {
            // Each icon is visible only while its flag on the state's Node is set. Call this again
            // after changing StartSlide or PresentGroup.
            imgStartSlide.Visibility = nodeState.Node.StartSlide ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            imgPresentGroup.Visibility = nodeState.Node.PresentGroup ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        #region Label Handling

        /// <summary>
        /// Swaps the label for a text box filled with the current text and fully selected, so
        /// typing replaces it. UpdateLayout applies the swap immediately.
        /// </summary>
        public void EditLabel()
        {
            IsEdit = true;
            this.lbNodeLabel.Visibility = Visibility.Collapsed;
            this.tbEditNodeLabel.Text = this.lbNodeLabel.Text.ToString();
            this.tbEditNodeLabel.Visibility = Visibility.Visible;
            this.tbEditNodeLabel.SelectAll();
            this.tbEditNodeLabel.Focus();
            this.UpdateLayout();
        }


        public void SaveLabel()
        {
            IsEdit = false;
            this.lbNodeLabel.Visibility = Visibility.Visible;
            this.tbEditNodeLabel.Visibility = Visibility.Collapsed;
            this.lbNodeLabel.Text = this.tbEditNodeLabel.Text;
            // The edited text goes to the Node held by NodeState as well as to the visible label.
            this.nodeState.Node.Label = this.tbEditNodeLabel.Text;
        }


        /// <summary>
        /// The text box keeps its content, but the next EditLabel overwrites it from the label.
        /// </summary>
        public void CancelEdit()
        {
            IsEdit = false;
            this.lbNodeLabel.Visibility = Visibility.Visible;
            this.tbEditNodeLabel.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region Visual Dimensions

        public void SetVisualScale()
        {
            // Takes the fourth root of the user factor times the node's own factor, and never goes
            // below 1. For example, 2 × 8 = 16 gives a scale of 2, and any product under 1 gives
            // 1.
            double s = Math.Pow(ClusterManager.Instance.RepulsionUserKoeff * nodeState.Node.RepulsionKoeff, 0.25);
            if (s < 1) s = 1;
            Resizer.Scale = s;
        }
       
        private void OnShowTimer(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (ShowTimerElapsed != null)
                    ShowTimerElapsed(this, e);
            }));
        }
        #endregion

        #region NodeAnimations

        /// <summary>
        /// Активация
        /// </summary>
        public void ActivateNode()
        {
            // Skipped when already active. Compose layers the storyboard onto any animation still
            // running on the same properties instead of replacing it.
            if (!nodeState.IsActive)
            {
                Storyboard activateSB = (Storyboard) Resources["ActivateAnimation"];

                if (activateSB != null)
                {
                    activateSB.Begin(this, HandoffBehavior.Compose);
                }
            }
        }


        /// <summary>
        /// Деактивация
        /// </summary>
        public void DeactivateNode()
        {
            if (nodeState.IsActive)
            {               
                Storyboard deactivateSB = (Storyboard) Resources["DeactivateAnimation"];

                if (deactivateSB != null)
                {
                    deactivateSB.Begin(this, HandoffBehavior.Compose);
                }
            }
        }


        /// <summary>
        /// Увеличение родительской ноды
        /// </summary>
        public void IncreaseParentNode()
        {
            // Starts only while the node is not active.
            if (!nodeState.IsActive)
            {
                Storyboard enlargeSB = (Storyboard)Resources["EnlargeAnimation"];               

                if (enlargeSB != null)
                {
                    enlargeSB.Begin(this);
                }
            }
        }


        /// <summary>
        /// Уменьшение родительской ноды
        /// </summary>
        public void DecreaseParentNode()
        {
            if (!nodeState.IsActive)
            {
                // Begins ActivateAnimation, so when it completes, the handler from
                // AddCompletedHandlers sets IsActive to true.
                Storyboard deactivateSB = (Storyboard)Resources["ActivateAnimation"];

                if (deactivateSB != null)
                {
                    deactivateSB.Begin(this);
                }
            }
        }
        #endregion

        #region Visual Node Handling

        /// <summary>
        /// Увеличение видимого объекта ноды
        /// </summary>
        public void IncreaseNode()
        {
            // These four calls go to the icon. Its Increased, Decreased, Showed and Hided events
            // come back through the forwarders wired in the NodeIcon setter.
            NodeIcon.IncreaseNode();
        }


        /// <summary>
        /// Уменьшение видимого объекта ноды
        /// </summary>
        public void DecreaseNode()
        {
            NodeIcon.DecreaseNode();
        }


        /// <summary>
        /// Ставит в видимое состояние ноду
        /// </summary>
        public void DisplayNode()
        {
            NodeIcon.DisplayNode();
        }


        /// <summary>
        /// Метод используется для скрытия ноды
        /// </summary>
        public void HideNode()
        {
            NodeIcon.HideNode();
        }
        #endregion

        #region Pinning

        public void PinNode()
        {
            PinBorder.Visibility = Visibility.Visible;
            nodeState.IsPinned = true;
        }

        public void UnpinNode()
        {
            // Hidden rather than Collapsed, so the pin border keeps its layout space when
            // unpinned.
            PinBorder.Visibility = Visibility.Hidden;
            nodeState.IsPinned = false;
        }
        #endregion

        #region Media Node Handling

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (StartPresentationClick != null)
                StartPresentationClick();
        }
        #endregion

        #region Highlight Nodes Handling

        public void Highlight()
        {
            // A 20-unit opaque blue glow is applied to the icon only. DropHighlight removes
            // whatever effect the icon holds.
            OuterGlowBitmapEffect o = new OuterGlowBitmapEffect();

            o.GlowColor = Colors.Blue;
            o.GlowSize = 20;
            o.Opacity = 1;


            this.NodeIcon.BitmapEffect = o;
        }


        public void DropHighlight()
        {
            this.NodeIcon.BitmapEffect = null;    
        }
        #endregion

        #region Label Edit

        /// <summary>
        /// True only between the resizer's start and end events, which lets
        /// ResizableControl_Resized tell user drags from scale set in code.
        /// </summary>
        Boolean resizing = false; // Изменяется ли размер ноды?
        


        public bool Resizing
        {
            get { return resizing; }
            set { resizing = value; }
        }


        private void tbEditNodeLabel_KeyDown(object sender, KeyEventArgs e)
        {
            // Return commits the edit and Escape discards it. Other keys go to the text box
            // unchanged.
            if (e.Key == Key.Return)
            {              
                SaveLabel();
            }                
            else if (e.Key == Key.Escape)
            {  
                CancelEdit();
            }
        }
        #endregion

        private void btnIcon_Click_1(object sender, RoutedEventArgs e)
        {
            // Re-shows the node's popup only when one exists and is currently hidden; otherwise
            // the click does nothing.
            AnimatedWindow w = nodeState.PopupWindow;
            if (w != null && w.IsPopupHidden)
                w.AnimatedUnhide();
        }

        private void ResizableControl_Resized(double obj)
        {
            // Only the user's own resizing stores the resizer scale as the node's repulsion
            // factor; the scale SetVisualScale sets from that factor leaves it alone.
            if (this.Resizing)
                this.Node.RepulsionKoeff = this.Resizer.Scale;
        }

        private void ResizableControl_StartResize()
        {
            this.Resizing = true;
        }

        private void ResizableControl_EndResize()
        {
            this.Resizing = false;
        }                  
    }
}
