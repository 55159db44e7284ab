using System.Collections.Generic;
using System.Windows;
using Graphite.Windows;

namespace Graphite
{
    /// <summary>
    /// What the canvas knows of a node while it is shown: its visual, its place and motion, its
    /// popup window and its display flags.
    /// </summary>
    public class NodeState
    {
        private readonly List<Node> nodesAbove = new List<Node>();

        public Node Node { get; set; }
        public VisualNode Visual { get; set; }

        /// <summary>
        /// The centre of the visual on the canvas.
        /// </summary>
        public Point Position { get; set; }
        public Vector Velocity { get; set; }
        public AnimatedWindow PopupWindow { get; set; }

        /// <summary>
        /// The nodes being dragged over this one.
        /// </summary>
        public List<Node> NodesAbove
        {
            get { return nodesAbove; }
        }

        public bool IsVisible { get; set; }
        public bool IsPinned { get; set; }
        public bool IsActive { get; set; }
        public bool IsUnderNodes { get; set; }
        public bool Selected { get; set; }
        public bool IsIncreased { get; set; }
        public bool IsThumbLoaded { get; set; }
        public bool IsHideTimerStarted { get; set; }
        public bool IsElapsed { get; set; }
    }
}
