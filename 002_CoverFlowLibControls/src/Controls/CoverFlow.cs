using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace CoverFlowLib.Controls
{
    /// <summary>
    /// Shows a row of images, one per item of ItemsSource (each item is the path of an image file,
    /// relative to the working folder or absolute). The selected image stands in front and larger,
    /// the others recede to its sides. A click on an image selects it, and the Left and Right arrow
    /// keys move the selection; SelectedIndexChanged is raised whenever it moves. An item whose
    /// file is missing or unreadable shows an empty frame. Written for the members the program
    /// uses: ItemsSource, SelectedIndex, SelectedIndexChanged and the inherited MouseDoubleClick.
    /// </summary>
    public class CoverFlow : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(CoverFlow),
            new FrameworkPropertyMetadata(null, OnItemsSourceChanged));

        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register(
            "SelectedIndex", typeof(int), typeof(CoverFlow),
            new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnSelectedIndexChanged, CoerceSelectedIndex));

        /// <summary>
        /// The height of the front image, as a part of the control's height.
        /// </summary>
        private const double FrontHeightRatio = 0.7;

        /// <summary>
        /// The scale of the images beside the front one.
        /// </summary>
        private const double SideScale = 0.7;

        /// <summary>
        /// How far the images beside the front one lean, in degrees.
        /// </summary>
        private const double SideSkew = 12;

        /// <summary>
        /// How long the images take to move to their new places.
        /// </summary>
        private static readonly Duration MoveTime = new Duration(TimeSpan.FromMilliseconds(300));

        private readonly Canvas host = new Canvas();
        private Dictionary<string, ImageSource> imageCache = new Dictionary<string, ImageSource>();
        private Size laidOutSize;

        static CoverFlow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CoverFlow), new FrameworkPropertyMetadata(typeof(CoverFlow)));
            FocusableProperty.OverrideMetadata(typeof(CoverFlow), new FrameworkPropertyMetadata(true));
            BackgroundProperty.OverrideMetadata(typeof(CoverFlow), new FrameworkPropertyMetadata(Brushes.Transparent));
            ClipToBoundsProperty.OverrideMetadata(typeof(CoverFlow), new FrameworkPropertyMetadata(true));
        }

        public CoverFlow()
        {
            host.SetBinding(Panel.BackgroundProperty, new System.Windows.Data.Binding("Background") { Source = this });
            AddVisualChild(host);
        }

        /// <summary>
        /// Raised whenever SelectedIndex changes.
        /// </summary>
        public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// The image paths to show. A collection that reports its changes
        /// (INotifyCollectionChanged) is followed as it changes.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// The index of the image in front: -1 when there are no items, otherwise kept within the
        /// items (a value set beyond them takes effect once there are enough items).
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Gets the number of visual children: the panel holding the images.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Gets the panel holding the images.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (index != 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            return host;
        }

        /// <summary>
        /// Takes whatever size it is given; alone it asks for none.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            host.Measure(constraint);
            return new Size();
        }

        /// <summary>
        /// Fills the given size and places the images for it.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            host.Arrange(new Rect(arrangeBounds));
            if (arrangeBounds != laidOutSize)
            {
                laidOutSize = arrangeBounds;
                LayOut(false);
            }
            return arrangeBounds;
        }

        /// <summary>
        /// Takes the keyboard focus on a press, so that the arrow keys reach the control.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Focus();
        }

        /// <summary>
        /// Moves the selection with the Left and Right arrow keys.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled)
            {
                return;
            }
            if (e.Key == Key.Left)
            {
                Move(NavigationDirection.Left);
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                Move(NavigationDirection.Right);
                e.Handled = true;
            }
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var flow = (CoverFlow)d;
            var oldCollection = e.OldValue as INotifyCollectionChanged;
            if (oldCollection != null)
            {
                CollectionChangedEventManager.RemoveHandler(oldCollection, flow.OnCollectionChanged);
            }
            var newCollection = e.NewValue as INotifyCollectionChanged;
            if (newCollection != null)
            {
                CollectionChangedEventManager.AddHandler(newCollection, flow.OnCollectionChanged);
            }
            flow.Rebuild();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Rebuild();
        }

        private static object CoerceSelectedIndex(DependencyObject d, object value)
        {
            int count = ((CoverFlow)d).host.Children.Count;
            if (count == 0)
            {
                return -1;
            }
            return Math.Max(0, Math.Min(count - 1, (int)value));
        }

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var flow = (CoverFlow)d;
            flow.LayOut(true);
            EventHandler handler = flow.SelectedIndexChanged;
            if (handler != null)
            {
                handler(flow, EventArgs.Empty);
            }
        }

        private void Move(NavigationDirection direction)
        {
            int index = SelectedIndex;
            if (direction == NavigationDirection.Left && index > 0)
            {
                SelectedIndex = index - 1;
            }
            else if (direction == NavigationDirection.Right && index < host.Children.Count - 1)
            {
                SelectedIndex = index + 1;
            }
        }

        /// <summary>
        /// Makes one frame per item again. Images already loaded are reused.
        /// </summary>
        private void Rebuild()
        {
            host.Children.Clear();

            var usedImages = new Dictionary<string, ImageSource>();
            IEnumerable items = ItemsSource;
            if (items != null)
            {
                foreach (object item in items)
                {
                    string path = item == null ? null : item.ToString();
                    ImageSource image = null;
                    if (!string.IsNullOrEmpty(path) && !usedImages.TryGetValue(path, out image))
                    {
                        if (!imageCache.TryGetValue(path, out image))
                        {
                            image = LoadImage(path);
                        }
                        // A missing file is looked for again next time, in case it has come.
                        if (image != null)
                        {
                            usedImages[path] = image;
                        }
                    }
                    Border frame = CreateFrame(image);
                    host.Children.Add(frame);
                }
            }

            imageCache = usedImages;

            int before = SelectedIndex;
            CoerceValue(SelectedIndexProperty);
            if (SelectedIndex == before)
            {
                // No change notification came, so the new frames are placed here.
                LayOut(false);
            }
        }

        private Border CreateFrame(ImageSource image)
        {
            var frame = new Border();
            frame.BorderBrush = Brushes.Gray;
            frame.BorderThickness = new Thickness(1);
            frame.Background = Brushes.Black;
            frame.RenderTransformOrigin = new Point(0.5, 0.5);

            var transforms = new TransformGroup();
            transforms.Children.Add(new ScaleTransform());
            transforms.Children.Add(new SkewTransform());
            transforms.Children.Add(new TranslateTransform());
            frame.RenderTransform = transforms;

            if (image != null)
            {
                var picture = new Image();
                picture.Source = image;
                picture.Stretch = Stretch.Uniform;
                frame.Child = picture;
            }

            frame.MouseLeftButtonDown += (sender, e) =>
            {
                int index = host.Children.IndexOf(frame);
                if (index >= 0)
                {
                    SelectedIndex = index;
                }
            };
            return frame;
        }

        /// <summary>
        /// Loads the image at path; null when the file is missing or is not an
        /// image.
        /// </summary>
        private static ImageSource LoadImage(string path)
        {
            try
            {
                string fullPath = Path.GetFullPath(path);
                if (!File.Exists(fullPath))
                {
                    return null;
                }
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(fullPath);
                // Read whole now, at a height the control can use, so the file is not held open.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.DecodePixelHeight = 400;
                bitmap.EndInit();
                bitmap.Freeze();
                return bitmap;
            }
            catch (Exception ex)
            {
                // Only a file that cannot be found, read or decoded gives an empty frame.
                if (ex is IOException || ex is NotSupportedException || ex is UnauthorizedAccessException
                    || ex is ArgumentException || ex is FormatException)
                {
                    return null;
                }
                throw;
            }
        }

        /// <summary>
        /// Puts every frame in its place for the current selection and size: the selected one in
        /// the middle at full size, the others shrunk, leaning and overlapping to its sides.
        /// </summary>
        private void LayOut(bool animate)
        {
            Size size = laidOutSize;
            if (size.Width <= 0 || size.Height <= 0)
            {
                return;
            }

            double height = size.Height * FrontHeightRatio;
            double width = Math.Min(height * 4 / 3, size.Width * 0.6);
            double left = (size.Width - width) / 2;
            double top = (size.Height - height) / 2;
            double firstStep = width * (0.5 + SideScale / 2) * 0.8;
            double nextStep = width * SideScale * 0.35;
            int selected = SelectedIndex;

            for (int i = 0; i < host.Children.Count; i++)
            {
                Border frame = (Border)host.Children[i];
                frame.Width = width;
                frame.Height = height;
                Canvas.SetLeft(frame, left);
                Canvas.SetTop(frame, top);

                int distance = i - selected;
                int away = Math.Abs(distance);
                double offset = away == 0 ? 0 : Math.Sign(distance) * (firstStep + (away - 1) * nextStep);
                double scale = away == 0 ? 1 : SideScale;
                double skew = away == 0 ? 0 : -Math.Sign(distance) * SideSkew;

                Panel.SetZIndex(frame, host.Children.Count - away);
                frame.Opacity = away == 0 ? 1 : Math.Max(0.3, 1 - 0.12 * away);

                var transforms = (TransformGroup)frame.RenderTransform;
                var scaling = (ScaleTransform)transforms.Children[0];
                var leaning = (SkewTransform)transforms.Children[1];
                var moving = (TranslateTransform)transforms.Children[2];
                MoveTo(scaling, ScaleTransform.ScaleXProperty, scale, animate);
                MoveTo(scaling, ScaleTransform.ScaleYProperty, scale, animate);
                MoveTo(leaning, SkewTransform.AngleYProperty, skew, animate);
                MoveTo(moving, TranslateTransform.XProperty, offset, animate);
            }
        }

        private static void MoveTo(Animatable target, DependencyProperty property, double value, bool animate)
        {
            if (animate)
            {
                var animation = new DoubleAnimation(value, MoveTime);
                animation.EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut };
                target.BeginAnimation(property, animation);
            }
            else
            {
                target.BeginAnimation(property, null);
                target.SetValue(property, value);
            }
        }
    }
}
