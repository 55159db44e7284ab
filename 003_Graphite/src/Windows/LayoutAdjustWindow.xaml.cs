using System;
using System.Windows;
using Graphite.Managers;

namespace Graphite.Windows
{
    /// <summary>
    /// A slider for how strongly nodes push each other apart: for the whole canvas
    /// (ClusterManager.RepulsionUserKoeff), or for one group (its node's RepulsionKoeff).
    /// </summary>
    public partial class LayoutAdjustWindow : Window
    {
        private readonly NodeState nodeState;
        private bool isLoading;

        public event EventHandler ValueChanged;

        public double Koeff
        {
            get { return koeffSlider.Value; }
            set
            {
                // Showing the current value changes nothing.
                isLoading = true;
                koeffSlider.Value = value;
                isLoading = false;
            }
        }

        public LayoutAdjustWindow()
        {
            InitializeComponent();
        }

        public LayoutAdjustWindow(NodeState nodeState)
            : this()
        {
            this.nodeState = nodeState;
        }

        private void koeffSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (isLoading || !IsInitialized)
                return;
            if (nodeState == null)
                ClusterManager.Instance.RepulsionUserKoeff = e.NewValue;
            else
                nodeState.Node.RepulsionKoeff = e.NewValue;
            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
        }
    }
}
