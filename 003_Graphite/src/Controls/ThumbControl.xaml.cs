/*
 * Builds a small preview picture for a file in ImageContainer. The caller sets SourceType and
 * SourcePath and then calls CreateThumb. An image is decoded straight to a reduced size. A video
 * is loaded into a hidden VideoContainer, moved to the 3-second mark and captured as a bitmap when
 * the media opens. If an image fails to decode, the same path is retried as a video. ThumbLoaded
 * is raised only from the video capture. RenderToBitmap is a separate helper that snapshots any
 * element, and ClearThumb removes the current preview.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Graphite.Controls
{
    /// <summary>
    /// Interaction logic for ThumbControl.xaml
    /// </summary>
    public partial class ThumbControl : UserControl
    {
        public enum SourceTypes
        {
            Image,
            Video
        }
        #region Fields

        public event Action ThumbLoaded;
        private SourceTypes _SourceType;
        private string _SourcePath;
        private RoutedEventHandler _MediaOpened;

        #endregion

        #region Properties

        public SourceTypes SourceType
        {
            get { return _SourceType; }
            set { _SourceType = value; }
        }

        public string SourcePath
        {
            get { return _SourcePath; }
            set { _SourcePath = value; }
        }

        #endregion

        #region Methods

        public void CreateThumb()
        {
            // Only the empty string is skipped here; any other path goes to the generator for the
            // chosen type.
            if (SourcePath != "")
            {
                if (SourceType == SourceTypes.Image)
                {
                    GenerateImageThumb();
                }
                else if (SourceType == SourceTypes.Video)
                {
                    GenerateVideoThumb();
                }
            }
        }

        private void GenerateVideoThumb()
        {
            try
            {
                // The player stays hidden and muted while loading, so the user never sees or hears
                // the clip.
                VideoContainer.Visibility = Visibility.Hidden;
                VideoContainer.Volume = 0;
                VideoContainer.Source = new Uri(SourcePath);
                // The position is set before playback so that the captured frame comes from about
                // 3 seconds in, not the first frame.
                VideoContainer.Position = TimeSpan.FromSeconds(3);
                VideoContainer.Play();

                // Each call replaces the handler of the call before, so ThumbLoaded is raised once
                // per open.
                if (_MediaOpened != null)
                    VideoContainer.MediaOpened -= _MediaOpened;
                // When the media opens, the player is shown only long enough to render. It pauses
                // to hold the frame, copies that frame into ImageContainer, then stops and closes
                // to release the file before hiding again.
                VideoContainer.MediaOpened += _MediaOpened = (a,b) =>
                {
                    VideoContainer.Visibility = Visibility.Visible;
                    VideoContainer.Pause();
                    CovertVideoToBitmap();
                    VideoContainer.Stop();
                    VideoContainer.Close();
                    VideoContainer.Visibility = Visibility.Hidden;

                    if (ThumbLoaded != null)
                        ThumbLoaded();
                };
                      
                
            }
            catch (Exception)
            {
            }
        }

        private void CovertVideoToBitmap()
        {
            // The player is measured and arranged to 96x96 by hand so that it has a layout size of
            // its own to render at that moment.
            Size size = new Size(96,96);
            VideoContainer.Measure(size);
            VideoContainer.Arrange(new Rect(size));

            // 96 DPI matches device-independent units, so the 96x96 size gives a 96x96-pixel
            // bitmap.
            RenderTargetBitmap bmp = new RenderTargetBitmap((Int32)size.Width, (Int32)size.Height, 96, 96, PixelFormats.Pbgra32);
            bmp.Render(VideoContainer);

            PngBitmapEncoder encoder = new PngBitmapEncoder();

            ImageContainer.Source = BitmapFrame.Create(bmp);
        }

        private void GenerateImageThumb()
        {
            try
            {
                Uri imgUri = new Uri(SourcePath);
                var img = new BitmapImage();
                img.BeginInit();
                // Setting both decode dimensions scales the picture to exactly 64x64, whatever its
                // aspect ratio.
                img.DecodePixelWidth = 64;
                img.DecodePixelHeight = 64;
                img.UriSource = imgUri;
                // OnLoad reads the whole file during EndInit, so the bitmap does not keep the file
                // open afterwards.
                img.CacheOption = BitmapCacheOption.OnLoad;
                img.EndInit();

                ImageContainer.Source = img;
            }
            catch
            {
                // A path that cannot be decoded as an image is tried as a video instead; errors
                // from that path are caught inside GenerateVideoThumb.
                GenerateVideoThumb();
            }
        }

        public BitmapSource RenderToBitmap(FrameworkElement target)
        {
            Int32 Width = 32;
            Int32 Height = 32;

            // The target's own drawn extent sets the rectangle size. For example, a 64x64 target
            // drawn into this 32x32 bitmap keeps only its top-left quarter.
            Rect bounds = VisualTreeHelper.GetDescendantBounds(target);

            RenderTargetBitmap bmp = new RenderTargetBitmap(Width, Height, 96, 96, PixelFormats.Pbgra32);
            
            DrawingVisual dvSource = new DrawingVisual();
            using (DrawingContext dc = dvSource.RenderOpen())
            {
                VisualBrush vbTarget = new VisualBrush(target);                
                // A VisualBrush paints a live copy of the target onto a separate visual, so the
                // target does not have to be rearranged to be captured.
                dc.DrawRectangle(vbTarget, null, new Rect(new Point(), bounds.Size));
            }

            bmp.Render(dvSource);
            return bmp;
        }

        public void ClearThumb()
        {
            ImageContainer.Source = null;
        }

        #endregion

        public ThumbControl()
        {
            InitializeComponent();
        }
       
    }
}
