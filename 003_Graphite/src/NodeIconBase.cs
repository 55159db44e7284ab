/*
 * A base control for node icons that fades in and out by animating its own opacity, and reports
 * these and other changes through events. The constructor clones two opacity animations from
 * resources. DisplayNode and HideNode start these animations and raise AnimationStart at once. The
 * animations' completion handlers set the final opacity and raise Showed or Hided. The size, grow,
 * shrink and refresh members are empty virtual hooks, and the On methods let other code raise the
 * events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Graphite
{
    public class NodeIconBase : UserControl
    {
        /// <summary>
        /// Increased and Decreased are raised only through OnIncrease and OnDecrease.
        /// </summary>
        public virtual event EventHandler Increased;
        public virtual event EventHandler Decreased;
        public virtual event EventHandler Showed;
        public virtual event EventHandler Hided;
        public virtual event EventHandler AnimationStart;

        // shirink & appear animations
        DoubleAnimation showAnimation;
        DoubleAnimation hideAnimation;

        Node node;
        public Node Node { get { return node; } set { node = value; } }

        NodeState nodeState;
        public NodeState NodeState { get { return nodeState; } set { nodeState = value; } }


        // Selected
        bool selected;
        public virtual bool Selected { get { return selected; } set { selected = value; } }

        // Background color
        Color background;
        public virtual Color Background { get { return background; } set { background = value; } }

        /// <summary>
        /// The position comes from the Canvas attached properties, so Left and Top are NaN unless
        /// the icon was placed with Canvas.SetLeft and Canvas.SetTop.
        /// </summary>
        public Rect Bounds
        {
            get
            {
                return new Rect(Canvas.GetLeft(this), Canvas.GetTop(this),
                    this.ActualWidth, this.ActualHeight);
            }
        }

        // Size (diameter)
        double size;
        public virtual double Size { get { return size; } set { size = value; } }

        /// <summary>
        /// The setter only, with an empty body; it does nothing unless a subclass overrides it.
        /// </summary>
        public virtual Color Color { set { } }


        public NodeIconBase()
        {
            AddCompletedHandlers();
        }

        /// <summary>
        /// The shared resources are cloned so that this icon's changes to BeginTime and To don't
        /// affect other icons.
        /// </summary>
        private void AddCompletedHandlers()
        {
            // show the appear animation
            showAnimation = ((DoubleAnimation)TryFindResource("childrenAppearAnimation")).Clone();
            showAnimation.Completed += delegate(object sender, EventArgs e)
            {
                // Pins the local opacity to the end value, then raises Showed with null event
                // args.
                Opacity = 1;
                if (Showed != null) Showed(this, null);
            };
            hideAnimation = ((DoubleAnimation)TryFindResource("childrenDisappearAnimation")).Clone();
            hideAnimation.Completed += delegate(object sender, EventArgs e)
            {
                Opacity = 0;
                if (Hided != null) Hided(this, null);
            };
        }

        public virtual void Refresh() { }

        public void OnAnimationStart(EventArgs e)
        {
            if (AnimationStart != null)
                AnimationStart(this, e);
        }

        public void OnShow(EventArgs e)
        {
            if (Showed != null)
                Showed(this, e);
        }

        public void OnHide(EventArgs e)
        {
            if (Hided != null)
                Hided(this, e);
        }

        public void OnIncrease(EventArgs e)
        {
            if (Increased != null)
                Increased(this, e);
        }

        public void OnDecrease(EventArgs e)
        {
            if (Decreased != null)
                Decreased(this, e);
        }

        public virtual void IncreaseNode()
        {
        }

        public virtual void DecreaseNode()
        {
        }

        public virtual void SetAdjustScale()
        {
        }

        public virtual void DisplayNode()
        {
            // create a new Random object
            Random rd = new System.Random();
            // the children will appear in turn
            if (showAnimation != null)
            {
                // set the begin time to a random delay
                showAnimation.BeginTime = TimeSpan.FromSeconds(rd.NextDouble() / 3);
                showAnimation.To = 1;
                BeginAnimation(UIElement.OpacityProperty, showAnimation);

                // Fires when the animation is scheduled, before the random delay ends.
                if (AnimationStart != null)
                    AnimationStart(this, null);
            }
        }

        public virtual void HideNode()
        {
            if (hideAnimation != null)
            {
                // Unlike the show animation, no start delay is set here.
                hideAnimation.To = 0;
                BeginAnimation(UIElement.OpacityProperty, hideAnimation);

                if (AnimationStart != null)
                    AnimationStart(this, null);
            }
        }
    }
}
