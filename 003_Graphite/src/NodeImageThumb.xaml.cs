/*
 * Node visual that shows an image or video thumbnail inside a bordered dot and animates the dot's
 * size when it grows and shrinks. The SourcePath setter copies the current SourceType onto the
 * inner thumb control, so SourceType must be set before SourcePath. Thumbnail creation is deferred
 * to DisplayNode or an explicit CreateThumb call, and DisplayNode retries it only until one call
 * has actually started creation. The constructor attaches Completed handlers to the increase and
 * decrease animation resources, and those handlers raise OnIncrease and OnDecrease.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Graphite.Managers;
using Graphite.Operations;

namespace Graphite
{
	/// <summary>
	/// Interaction logic for NodeImageThumb.xaml
	/// </summary>
	public partial class NodeImageThumb:NodeBase
	{
        /// <summary>
        /// Raised each time the inner thumb control reports a load, provided something is
        /// subscribed.
        /// </summary>
        public event Action ThumbLoaded;

        // the source can be either an image or a video.
        public enum SourceTypes { Image = 0, Video };
        private SourceTypes sourceType = SourceTypes.Image;

        /// <summary>
        /// Set only when CreateThumb actually starts thumbnail creation, and checked by
        /// DisplayNode.
        /// </summary>
        private bool thumbLoaded;

        #region Properties

        /// <summary>
        /// Only affects video sources, since image thumbnails are created regardless of this flag.
        /// </summary>
        private bool allowThumb = true;
        public bool AllowThumb { get { return allowThumb; } 
            set { allowThumb = value; } }

        /// <summary>
        /// Only the setter is overridden, so the getter is inherited from NodeBase; the color goes
        /// to the border of NodeColor.
        /// </summary>
        public override Color Color
        {
            set
            {
                NodeColor.BorderBrush = new SolidColorBrush(value);
            }
        }

     
        private bool _IsSelected;
        public override bool IsSelected
        {
            get { return _IsSelected; }

            set
            {
                _IsSelected = value;

                if (!value)
                {
                    DotTranscluent.BorderBrush = System.Windows.Media.Brushes.LightGray;
                }
                else
                {
                    // If the resource is missing the border becomes null, but a resource of
                    // another brush type would make the cast throw.
                    DotTranscluent.BorderBrush = (LinearGradientBrush)TryFindResource("SelectedBorder");
                }
            }
        }


        private Color _dotColor;
        public override Color DotColor
        {
            get { return _dotColor; }

            set
            {
                _dotColor = value;
                Dot.Background = new SolidColorBrush(value);
            }
        }

        private double _dotRadius;
        public override double DotRadius
        {
            get { return _dotRadius; }

            set
            {
                // Only stored here; the dot is resized only when the increase or decrease
                // animations use this value as their base.
                _dotRadius = value;
            }
        }

        /// <summary>
        /// Passes the source path to the thumb, as image or video depending on the source type
        /// </summary>
        public string SourcePath
        {
            set
            {
                // An empty path is ignored, but null is not equal to "" and is passed on to the
                // thumb control.
                if (value != "")
                {
                    if (sourceType == SourceTypes.Image)
                    {
                        thumb.SourceType = Controls.ThumbControl.SourceTypes.Image;
                        thumb.SourcePath = value;
                    }
                    else if (sourceType == SourceTypes.Video) // set thumb path
                    {
                        thumb.SourceType = Controls.ThumbControl.SourceTypes.Video;
                        thumb.SourcePath = value;   
                    }

                }
               
            }
        }

        // complies with SourcePath
        public SourceTypes SourceType
        {
            get { return sourceType; }
            set { sourceType = value; }
        }

        #endregion Properties

        public NodeImageThumb()
		{
            InitializeComponent();
            IsSelected = false;
            // With 64 as the base, IncreaseNode targets 76.8 for the dot and 89.6 for the
            // translucent ring.
            DotRadius = 64;
            thumb.ThumbLoaded += () => { if (ThumbLoaded != null) ThumbLoaded(); };
            // Both animation resources must be found, because AddCompletedHandlers uses them
            // without a null check.
            AddCompletedHandlers();
        }

        /// <summary>
        /// will be called after the node has has a location 
        /// to not block it while other visible objects are loaded first
        /// </summary>
        public void CreateThumb()
        {        
            // && binds tighter than ||, so image thumbnails are always created and video
            // thumbnails only when AllowThumb is true.
            if (allowThumb && thumb.SourceType == Controls.ThumbControl.SourceTypes.Video
                || thumb.SourceType != Controls.ThumbControl.SourceTypes.Video)
            {
                thumbLoaded = true;
                thumb.CreateThumb();
                noThumbIcon.Visibility = Visibility.Hidden;
            }
            else
            {
                // A video with thumbnails disallowed shows the placeholder icon and leaves
                // thumbLoaded false.
                noThumbIcon.Visibility = Visibility.Visible;
            }
        }

        public void RemoveReferences()
        {
            // Clears the image of an ImageBrush background, and does nothing for any other
            // background.
            if (Dot.Background as ImageBrush != null)
                (Dot.Background as ImageBrush).ImageSource = null;
        }

        /// <summary>
        /// Set the node to appear bigger
        /// </summary>
        public override void IncreaseNode()
        {
            DoubleAnimation dodo = (DoubleAnimation)TryFindResource("increaseAnimation");  
            if (dodo != null)
            {
                // One animation object is reused: its To is set for the dot, then changed for the
                // ring before the second pair of BeginAnimation calls.
                dodo.To = DotRadius * 1.2;
                Dot.BeginAnimation(Border.WidthProperty, dodo);
                Dot.BeginAnimation(Border.HeightProperty, dodo);

                dodo.To = DotRadius * 1.4;
                DotTranscluent.BeginAnimation(Border.HeightProperty, dodo, HandoffBehavior.SnapshotAndReplace);
                DotTranscluent.BeginAnimation(Border.WidthProperty, dodo, HandoffBehavior.SnapshotAndReplace);

                // The start notification is raised only when the animation resource was found.
                OnAnimationStart(null);
            }
        }

        /// <summary>
        /// Set the node back to its normal size
        /// </summary>
        public override void DecreaseNode()
        {
            DoubleAnimation dodo = (DoubleAnimation)TryFindResource("decreaseAnimation");  
            if (dodo != null)
            {
                // The dot and the ring both return to DotRadius, so the ring loses its extra 1.4
                // margin.
                dodo.To = DotRadius;
                Dot.BeginAnimation(Border.WidthProperty, dodo);
                Dot.BeginAnimation(Border.HeightProperty, dodo);

                dodo.To = DotRadius;
                DotTranscluent.BeginAnimation(Border.HeightProperty, dodo);
                DotTranscluent.BeginAnimation(Border.WidthProperty, dodo);

                OnAnimationStart(null);
            }
        }

        /// <summary>
        /// Adding the Animation complete handler
        /// </summary>
        public void AddCompletedHandlers()
        {
            DoubleAnimation dodo = (DoubleAnimation)TryFindResource("increaseAnimation");
            dodo.Completed += new EventHandler(
                (object sender, EventArgs e) =>
                {
                    OnIncrease(null);
                }
           );

            dodo = (DoubleAnimation)TryFindResource("decreaseAnimation");
            dodo.Completed += new EventHandler(
                (object sender, EventArgs e) =>
                {
                    OnDecrease(null);
                }
       );
        }

        public override void DisplayNode()
        {
            base.DisplayNode();

            // Thumbnail creation is retried on each display until it has started once.
            if (!thumbLoaded)
            {
                CreateThumb();
            }
        }
	}
}
