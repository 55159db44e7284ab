/*
 * A WPF node icon that shows a preview picture for a media node. The source type, together with
 * the node's PresentMedia and Resource, decides which path and kind the embedded thumb control
 * loads, and CreateThumb or DisplayNode then builds the preview. Refresh is the usual entry point,
 * and SourceType must be set before it or before the SourcePath setter, because setting the type
 * alone loads nothing. Size is only the base for the grow and shrink animations taken from
 * resources, whose completion calls OnIncrease or OnDecrease; Selected swaps the outer border
 * brush.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Graphite
{
    public partial class MediaNode : NodeIconBase
    {
        public enum SourceTypes { Audio, Image, Video, Text, Web, Idea, Unknown, Object3D };

        /// <summary>
        /// Raised after the thumb control reports a loaded picture and NodeState.IsThumbLoaded has
        /// been set.
        /// </summary>
        public event Action ThumbLoaded;
        SourceTypes sType;
        /// <summary>
        /// Only blocks video previews; every other thumb kind is built regardless of this flag.
        /// </summary>
        bool allowThumb = true;

        public bool AllowThumb
        {
            get { return allowThumb; }
            set { allowThumb = value; }
        }

        /// <summary>
        /// Only the NodeColor element's border takes the color; the icon itself is left as it is.
        /// </summary>
        public override Color Color
        {
            set
            {
                NodeColor.BorderBrush = new SolidColorBrush(value);
            }
        }
      
        public MediaNode ()
        {
            // InitializeComponent has to come first, because the remaining steps use elements and
            // resources defined in the XAML. Selected = false gives the light gray border, and
            // Size 64 is the base that the animations scale.
            InitializeComponent();

            Selected = false;
            Size = 64;
            thumb.ThumbLoaded += delegate { NodeState.IsThumbLoaded = true; if (ThumbLoaded != null) ThumbLoaded(); };
            AddCompletedHandlers();

        }

        /// <summary>
        /// Set once CreateThumb actually builds a preview, so DisplayNode keeps trying only until
        /// one is built.
        /// </summary>
        private bool thumbLoaded = false;

        /// <summary>
        /// An empty path does nothing and leaves the previous preview in place, and Node must be
        /// set because PresentMedia is read. Image always loads the given path; video does too, but
        /// as a still picture when PresentMedia is set. Text, web, idea, audio and unknown show
        /// PresentMedia when it is set and a bundled icon otherwise, ignoring the given path.
        /// Object3D matches no branch.
        /// </summary>
        private void UpdateSource(string Source)
        {
            if (Source != "")
            {
                if (SourceType == SourceTypes.Image&&String.IsNullOrEmpty(Node.PresentMedia))
                    {
                        thumb.SourceType = Graphite.Controls.ThumbControl.SourceTypes.Image;
                        thumb.SourcePath = Source;
                    }

                if (SourceType == SourceTypes.Image && !String.IsNullOrEmpty(Node.PresentMedia))
                {
                    thumb.SourceType = Graphite.Controls.ThumbControl.SourceTypes.Image;
                    thumb.SourcePath = Source;
                }
                else  if (SourceType == SourceTypes.Video && String.IsNullOrEmpty(Node.PresentMedia))
                {
                    thumb.SourceType = Graphite.Controls.ThumbControl.SourceTypes.Video;
                    thumb.SourcePath = Source;
                }
                else  if (SourceType == SourceTypes.Video && !String.IsNullOrEmpty(Node.PresentMedia))
                {
                    thumb.SourceType = Graphite.Controls.ThumbControl.SourceTypes.Image;
                    thumb.SourcePath = Source;
                }
                
                if (SourceType == SourceTypes.Text &&String.IsNullOrEmpty(Node.PresentMedia))
                    {
                        thumb.SourceType = Graphite.Controls.ThumbControl.SourceTypes.Image;
                        thumb.SourcePath = "pack://application:,,,/Composer;component/Images/NodeIcons/file.png";
                    }
                else if (SourceType == SourceTypes.Text && !String.IsNullOrEmpty(Node.PresentMedia))
                {
                    thumb.SourceType = Graphite.Controls.ThumbControl.SourceTypes.Image;
                    thumb.SourcePath = Node.PresentMedia;
                }
                if (SourceType == SourceTypes.Web && String.IsNullOrEmpty(Node.PresentMedia))
                    {
                        thumb.SourceType = Graphite.Controls.ThumbControl.SourceTypes.Image;
                        thumb.SourcePath = "pack://application:,,,/Composer;component/Images/NodeIcons/web.png";
                    }
                else if (SourceType == SourceTypes.Web && !String.IsNullOrEmpty(Node.PresentMedia))
                {
                    thumb.SourceType = Graphite.Controls.ThumbControl.SourceTypes.Image;
                    thumb.SourcePath = Node.PresentMedia;
                }
                
                if (SourceType == SourceTypes.Idea &&String.IsNullOrEmpty(Node.PresentMedia))
                    {
                        thumb.SourceType = Graphite.Controls.ThumbControl.SourceTypes.Image;
                        thumb.SourcePath = "pack://application:,,,/Composer;component/Images/NodeIcons/idea.png";
                    }
                else if (SourceType == SourceTypes.Idea && !String.IsNullOrEmpty(Node.PresentMedia))
                {
                    thumb.SourceType = Graphite.Controls.ThumbControl.SourceTypes.Image;
                    thumb.SourcePath = Node.PresentMedia;
                }
    
                if (SourceType == SourceTypes.Audio && String.IsNullOrEmpty(Node.PresentMedia))
                    {
                        thumb.SourceType = Graphite.Controls.ThumbControl.SourceTypes.Image;
                        thumb.SourcePath = "pack://application:,,,/Composer;component/Images/NodeIcons/speaker.png";
                     }
                else if (SourceType == SourceTypes.Audio && !String.IsNullOrEmpty(Node.PresentMedia))
                {
                    thumb.SourceType = Graphite.Controls.ThumbControl.SourceTypes.Image;
                    thumb.SourcePath = Node.PresentMedia;
                }
                if (SourceType == SourceTypes.Unknown && String.IsNullOrEmpty(Node.PresentMedia))
                {
                    thumb.SourceType = Graphite.Controls.ThumbControl.SourceTypes.Image;
                    thumb.SourcePath = "pack://application:,,,/Composer;component/Images/NodeIcons/Unknown.png";
                }
                else if (SourceType == SourceTypes.Unknown && !String.IsNullOrEmpty(Node.PresentMedia))
                {
                    thumb.SourceType = Graphite.Controls.ThumbControl.SourceTypes.Image;
                    thumb.SourcePath = Node.PresentMedia;
                }
            }
        }

        public override void Refresh()
        {
            base.Refresh();
            // PresentMedia takes priority over Resource, so an image node with PresentMedia shows
            // that file; the preview is rebuilt right after.
            UpdateSource(String.IsNullOrEmpty(Node.PresentMedia) ? Node.Resource : Node.PresentMedia);
            CreateThumb();
        }

        public string SourcePath
        {
            set { UpdateSource(value); }
        }

        public SourceTypes SourceType
        {
            get { return sType; }
            set { sType = value; }
        }

        /// <summary>
        /// Создает картинку для предпросмотра
        /// </summary>
        public void CreateThumb()
        {
            // Equivalent to: any non-video source, or a video while AllowThumb is true. A blocked
            // video shows noThumbIcon and leaves thumbLoaded false.
            if ((allowThumb && thumb.SourceType == Graphite.Controls.ThumbControl.SourceTypes.Video) || thumb.SourceType != Graphite.Controls.ThumbControl.SourceTypes.Video)
            {
                thumbLoaded = true;
                thumb.CreateThumb();
                noThumbIcon.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                noThumbIcon.Visibility = System.Windows.Visibility.Visible;
            }
        }

        public void RemoveReferences()
        {
            // Releases the image held by Dot's background when that background is an ImageBrush.
            if (Dot.Background as ImageBrush != null)
                (Dot.Background as ImageBrush).ImageSource = null;
        }

        public override void IncreaseNode()
        {
            // The same animation object is reused with a new target for each element. With Size
            // 64, Dot grows to 76.8 and the translucent halo to 89.6.
            DoubleAnimation animation = (DoubleAnimation)TryFindResource("increaseAnimation");
            if (animation != null)
            {
                animation.To = Size * 1.2;
                Dot.BeginAnimation(WidthProperty, animation);
                Dot.BeginAnimation(HeightProperty, animation);
                animation.To = Size * 1.4;
                DotTranscluent.BeginAnimation(HeightProperty, animation, HandoffBehavior.SnapshotAndReplace);
                DotTranscluent.BeginAnimation(WidthProperty, animation, HandoffBehavior.SnapshotAndReplace);
                OnAnimationStart(null);
            }
        }

        public override void DecreaseNode()
        {
            // Both elements animate back to Size, which is 64 by default.
            DoubleAnimation animation = (DoubleAnimation)TryFindResource("decreaseAnimation");
            if (animation != null)
            {
                animation.To = Size;
                Dot.BeginAnimation(WidthProperty, animation);
                Dot.BeginAnimation(HeightProperty, animation);
                animation.To = Size;
                DotTranscluent.BeginAnimation(HeightProperty, animation);
                DotTranscluent.BeginAnimation(WidthProperty, animation);
                OnAnimationStart(null);
            }
        }

        private double size;
        /// <summary>
        /// Setting Size does not resize anything by itself; the value is read when the next
        /// animation starts.
        /// </summary>
        public override double Size
        {
            get { return size; }
            set { size = value; }
        }

        public void AddCompletedHandlers()
        {
            // Both resources must be found here, because a missing one casts to null and the
            // subscription then throws. The Completed handlers stay attached to these objects, so
            // every later run reports back through OnIncrease or OnDecrease.
            DoubleAnimation animation = (DoubleAnimation)TryFindResource("increaseAnimation");
            animation.Completed += delegate { OnIncrease(null); };
            animation = (DoubleAnimation)TryFindResource("decreaseAnimation");
            animation.Completed += delegate { OnDecrease(null); };
        }


        bool selected = false;

        public override bool Selected
        {
            get
            {
                return selected;
            }
            set
            {
                selected = value;

                if (!value)
                {
                    DotTranscluent.BorderBrush = System.Windows.Media.Brushes.LightGray;
                }
                else
                {
                    // Uses the SelectedBorder resource; if it is not found, the cast gives null
                    // and the border has no brush.
                    DotTranscluent.BorderBrush = (LinearGradientBrush)TryFindResource("SelectedBorder");
                }

            }
        }

        public override void DisplayNode()
        {
            base.DisplayNode();
            // Builds the preview lazily on first display, and tries again on later displays while
            // a video preview is still blocked.
            if (!thumbLoaded)
            {
                CreateThumb();
            }
        }
    }
}
