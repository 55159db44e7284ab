/*
 * A node shape whose outer and inner sizes scale from DotRadius, whose border marks selection, and
 * whose inner Container grows or shrinks through animations defined in resources. The constructor
 * sets the defaults and a random colour. It then hooks the Completed events of those shared
 * animation resources, so the base-class OnIncrease or OnDecrease runs after each IncreaseNode or
 * DecreaseNode finishes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Graphite
{
    /// <summary>
    /// Interaction logic for NodeUnknown.xaml
    /// </summary>
    public partial class NodeUnknown : NodeBase
    {
        private double _dotRadius;
        private bool _IsSelected;

        public override bool IsSelected
        {
            get { return _IsSelected; }

            set
            {
                _IsSelected = value;

                // if not selected
                if (!value)
                {
                    // White is the unselected border; selection swaps in the "SelectedBorder"
                    // gradient from resources.
                    Brush defBrush = Brushes.White;

                    // turn off highlight
                    Container.BorderBrush = defBrush;
                }
                else
                {
                    // get selected brush
                    Brush SelectedBrush = (LinearGradientBrush)this.TryFindResource("SelectedBorder");

                    // highlight
                    Container.BorderBrush = SelectedBrush;
                }
            }
        }

        public override double DotRadius
        {
            get
            {
                return _dotRadius;
            }

            set
            {
                _dotRadius = value;
                double nr;

                // The outer control is 5.5 times the radius and Container is 2.5 times. At the
                // default radius of 15, that is 82.5 and 37.5.
                this.Height = nr = 5.5 * value;
                this.Width = nr;

                Container.Height = nr = 2.5 * value;
                Container.Width = nr;
            }
        }

        public override Color Color
        {
            set
            {
                // Only the NodeColor border takes the colour; this property has no getter here.
                NodeColor.BorderBrush = new SolidColorBrush(value);
            }
        }

        public NodeUnknown()
        {
            InitializeComponent();
            IsSelected = false;
            DotRadius = 15;

            // Seeding from clock ticks gives each node a different colour. Next(255) gives values
            // from 0 to 254 per channel.
            Random rnd = new Random((int)DateTime.Now.Ticks);
            DotColor = Color.FromRgb((byte)rnd.Next(255), (byte)rnd.Next(255), (byte)rnd.Next(255));

            AddCompletedHandlers();
        }

        public override void IncreaseNode()
        {
            DoubleAnimation sizeAnimation = (DoubleAnimation)TryFindResource("increaseAnimation");

            if (sizeAnimation != null)
            {
                // At a radius of 15 this animates Container to 75; the decrease targets 4 × 15 =
                // 60.
                sizeAnimation.To = DotRadius * 5;

                Container.BeginAnimation(Grid.WidthProperty, sizeAnimation);
                Container.BeginAnimation(Grid.HeightProperty, sizeAnimation);

                // Both dimensions share one animation, so Container stays square while it resizes.
                OnAnimationStart(null);
            }
        }

        public override void DecreaseNode()
        {
            DoubleAnimation sizeAnimation = (DoubleAnimation)TryFindResource("decreaseAnimation");

            if (sizeAnimation != null)
            {
                sizeAnimation.To = DotRadius * 4;

                Container.BeginAnimation(Grid.WidthProperty, sizeAnimation);
                Container.BeginAnimation(Grid.HeightProperty, sizeAnimation);

                OnAnimationStart(null);
            }
        }

        /// <summary>
        /// The handlers are attached to the resource animation objects that IncreaseNode and
        /// DecreaseNode start. Each further call adds another handler, and the callbacks then run
        /// once per attached handler.
        /// </summary>
        public void AddCompletedHandlers()
        {
            DoubleAnimation sizeAnimation = (DoubleAnimation)TryFindResource("increaseAnimation");
            sizeAnimation.Completed += (sender, e) => { OnIncrease(null); };

            sizeAnimation = (DoubleAnimation)TryFindResource("decreaseAnimation");
            sizeAnimation.Completed += (sender, e) => { OnDecrease(null); };
        }
    }
    
}
