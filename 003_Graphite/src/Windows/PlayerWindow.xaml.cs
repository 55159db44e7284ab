/*
 * A WPF window that shows one local file, either as a zoomable still image or as audio or video
 * with play, pause and seek controls. Setting Source calls OnSourceChaned, which picks the mode by
 * finding the file's lower-case extension inside the filter strings, then loads the file and
 * switches panel visibility. A one-second DispatcherTimer copies the playback position into the
 * position slider, and the slider handlers seek the other way; two flags keep those two directions
 * from feeding each other. For audio, a looping help animation plays next to the main media and
 * follows play and pause.
 */
namespace Graphite.Windows
{
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Threading;

    using Graphite.Behaviours;

    using Ionic.Zip;
    using Ionic.Zlib;
    using System.IO;
    using System.Windows.Media.Imaging;
    using System.Windows.Input;


    /// <summary>
    /// Interaction logic for PlayerWindow.xaml
    /// </summary>
    public partial class PlayerWindow : AnimatedWindow, IDetachableWindow
    {

        #region Private consts
        /// <summary>
        /// Milliseconds the UI thread sleeps in ShowVideoFirstFrame between Play and Stop.
        /// </summary>
        private const int DEF_VIDEO_OFFSET = 100;
        /// <summary>
        /// The filter strings serve as lookup text: code calls Contains on the whole string with an
        /// extension such as ".png", so the description part counts as much as the pattern list.
        /// </summary>
        private const string DEF_IMAGE_FILTER = "Images (*.bmp;*.jpg;*.jpeg;*.gif;*.png;*.tiff)|*.bmp;*.jpg;*.jpeg;*.gif;*.png;*.tiff;";
        private const string DEF_AUDIO_FILTER = "Audio Files (*.m3u;*.mid;*.midi;*.mp3;*.m4a;*.wav;*.wma;)|*.m3u;*.mid;*.midi;*.mp3;*.m4a;*.wav;*.wma;*.mp2;*.mpa;";
        private const string DEF_VIDEO_FILTER = "Video Files (*.avi;*.wmv;*.mpg;*mpeg;*.mp4;*.m4v;*.m1v;*.mp2;*.mpa;*.3gp;*.asf;*.flv;*.mov;)|*.avi;*.wmv;*.mpg;*.mpeg;*.mp4;*.m4v;*.m1v;*.3gp;*.asf;*.flv;*.mov;";
        #endregion


        #region Private members
        #region Popup managment
        /// <summary>
        /// Holds the help popup while it is open; the Closed handler sets it back to null.
        /// </summary>
        PopupWindow popup;
        #endregion
        #endregion

        /// <summary>
        /// WindowAttach and WindowDetach are declared here but not raised by the code shown.
        /// </summary>
        public event EventHandler WindowAttach;
        public event EventHandler WindowDetach;
        public event EventHandler CloseButtonPressed;
        /// <summary>
        /// Raised by TakeScreenshot after SnapShotFilePath has been set, with null event args.
        /// </summary>
        public event EventHandler NotifySnapShotPath;

        /// <summary>
        /// Path of the last saved snapshot, or null until TakeScreenshot has run.
        /// </summary>
        public string SnapShotFilePath = null;

        #region Public properties

        #region Media Source property


        /// <summary>
        /// Registered with a default of 30.0; MinZoom below defaults to .01.
        /// </summary>
        public static readonly DependencyProperty MaxZoomProperty =
            DependencyProperty.Register("MaxZoom", typeof(double), typeof(PlayerWindow), new UIPropertyMetadata(30.0));

        public static readonly DependencyProperty MinZoomProperty =
            DependencyProperty.Register("MinZoom", typeof(double), typeof(PlayerWindow), new UIPropertyMetadata(.01));


        /// <summary>
        /// MediaPath dependency property definition
        /// </summary>
        public static readonly DependencyProperty SourceProperty = 
           DependencyProperty.Register("Source", typeof(Uri), typeof(PlayerWindow), new PropertyMetadata(OnSourceChanged));

        /// <summary>
        /// IsImage dependency property definition
        /// </summary>
        public static readonly DependencyProperty IsImageProperty = 
            DependencyProperty.Register("IsImage", typeof(bool), typeof(PlayerWindow));
        #endregion
    

        #endregion

        #region Private fields
        /// <summary>
        /// Created in Window_Loaded, so any handler that calls Start or Stop relies on the window
        /// having loaded first.
        /// </summary>
        private DispatcherTimer m_timer;
        /// <summary>
        /// True only while m_timer_Tick sets the slider, so SliderValueChanged does not seek back
        /// to the position it just read.
        /// </summary>
        private bool m_bChangesFromTimer = false;
        /// <summary>
        /// True between thumb drag start and drag end; while set, value changes do not seek, and
        /// ThumbDragCompleted does one seek at the end.
        /// </summary>
        private bool isDragging = false;
        #endregion
        #region .ctor and initialization
        /// <summary>
        /// Initializes a new instance of the <see cref="PlayerWindow"/> class.
        /// </summary>
        /// <param name="resource">The res.</param>
        public PlayerWindow(string resource)
        {
            InitializeComponent();
            // Source is set after InitializeComponent because its change callback uses named
            // elements. new Uri(string) throws UriFormatException for a relative path, so resource
            // must be an absolute path or URI.
            Source = new Uri(resource);
            xHelpMedia.Source = new Uri(@"Resources/default.avi", UriKind.RelativeOrAbsolute);
            // Makes the help animation loop; see xHelpMedia_MediaEnded.
            xHelpMedia.MediaEnded += new RoutedEventHandler(xHelpMedia_MediaEnded);
        }

        #endregion

        /// <summary>
        /// Saves a JPEG of the visible content under ApplicationData\Composer. The GUID in the name
        /// gives each snapshot its own file.
        /// </summary>
        protected override void TakeScreenshot()
        {
            string myFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            Guid random = Guid.NewGuid();

            string fullpath = myFolder + @"\Composer\ImageVideoSnapshot" + random.ToString() + @".jpg";

            if (IsImage)
            {
                // An image is captured from the zoom panel, audio or video from the main media
                // element.
                Screenshot.TakeAndSaveScreenshot(xImageMediaPanel, fullpath);
            }
            else
            {
                Screenshot.TakeAndSaveScreenshot(xMainMedia, fullpath);
            }
            // The path is stored before the event is raised so handlers can read it from
            // SnapShotFilePath.
            SnapShotFilePath = fullpath;            
            if (NotifySnapShotPath != null)
                NotifySnapShotPath(this, null);           
        }

        /// <summary>
        /// Restarts the help animation from its start when it ends, so it plays in a loop until
        /// something stops it.
        /// </summary>
        void xHelpMedia_MediaEnded(object sender, RoutedEventArgs e)
        {
            xHelpMedia.Stop();
            xHelpMedia.Source = new Uri(@"Resources/default.avi", UriKind.RelativeOrAbsolute);
            xHelpMedia.Play();
        }

        public void FireCloseButtonPressedEvent(object sender)
        {
            if (CloseButtonPressed != null)
                CloseButtonPressed(sender, null);
        }

        #region Public members
        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>The source.</value>
        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public bool IsImage
        {
            get { return (bool)GetValue(IsImageProperty); }
            set { SetValue(IsImageProperty, value); }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Called when [source changed].
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="args">The args.</param>
        private static void OnSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Static property callback; it forwards to the instance method on the window whose
            // Source changed.
            PlayerWindow wnd = (PlayerWindow)obj;
            wnd.OnSourceChaned(args);
        }

        /// <summary>
        /// Called when [source chaned].
        /// </summary>
        /// <param name="args">The args.</param>
        private void OnSourceChaned(DependencyPropertyChangedEventArgs args)
        {
            // With a null Source, filePath stays empty and File.Exists returns false, so control
            // goes to the else branch without a message.
            string filePath = "";

            if (Source != null)
            {
                filePath = Source.IsAbsoluteUri ? Source.LocalPath : Source.OriginalString;
            }

            if (File.Exists(filePath))
            {
                string extension = Path.GetExtension(filePath).ToLower();
                // The extension is matched, in lower case, as a substring of the filter text.
                bool isImage = DEF_IMAGE_FILTER.Contains(extension);
                // IsImage is set before the panels switch; TakeScreenshot and the mouse handler
                // read it later.
                IsImage = isImage;
                if (!isImage)
                {
                    
                    // Any media already loaded is stopped and closed before the new source is
                    // assigned.
                    if (xMainMedia.Source != null)
                    {
                        xMainMedia.Stop();
                        xMainMedia.Close();
                    }
                    // Going through null means the Source property changes even when the new Uri
                    // equals the old one, so the media reloads.
                    xMainMedia.Source = null;
                    xMainMedia.Source = Source;
                }
                
                    // For media, the extension is read back from xMainMedia.Source, which was just
                    // set to Source.
                    string sourceExtension = isImage ? extension : MainMediaExtension();

                    if (isImage)
                    {
                        xImageMediaPanel.Visibility = Visibility.Visible;
                        xMainMedia.Visibility = Visibility.Hidden;
                        xHelpMedia.Visibility = Visibility.Hidden;
                        xHelpMediaVideo.Visibility = Visibility.Hidden;

                        BitmapImage bitmapimage_ = new BitmapImage();
                        bitmapimage_.BeginInit();
                        bitmapimage_.UriSource = new Uri(filePath);
                        // OnLoad reads the whole image at EndInit, so the bitmap does not keep
                        // reading from the file afterwards.
                        bitmapimage_.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapimage_.EndInit();

                        xImageMedia.Source = bitmapimage_;
                        xImagePnl.Visibility = Visibility.Visible;
                        xMediaPnl.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        // The play button is shown, so new media waits for a click before it
                        // plays.
                        playButton.Visibility = Visibility.Visible;
                        pauseButton.Content = FindResource("pauseContent");
                        // The extension is checked first; HasVideo is the fallback for extensions
                        // not in the filter.
                        if (DEF_VIDEO_FILTER.Contains(sourceExtension) || xMainMedia.HasVideo)
                        {
                            xImageMediaPanel.Visibility = Visibility.Hidden;
                            xMainMedia.Visibility = Visibility.Visible;
                            xHelpMedia.Visibility = Visibility.Hidden;
                            xHelpMediaVideo.Visibility = Visibility.Hidden;
                            // Scrubbing is on only while ShowVideoFirstFrame runs and is turned
                            // off right after it.
                            xMainMedia.ScrubbingEnabled = true;

                            ShowVideoFirstFrame();

                            xMainMedia.ScrubbingEnabled = false;
                            xImagePnl.Visibility = Visibility.Hidden;
                            xMediaPnl.Visibility = Visibility.Visible;
                        }
                        else if (DEF_AUDIO_FILTER.Contains(sourceExtension) || xMainMedia.HasAudio)
                        {
                            xMainMedia.ScrubbingEnabled = false;
                            xImageMediaPanel.Visibility = Visibility.Hidden;
                            xMainMedia.Visibility = Visibility.Visible;
                            // Audio keeps xMainMedia visible and also shows the help animation and
                            // the xHelpMediaVideo element.
                            xHelpMedia.Visibility = Visibility.Visible;
                            xHelpMediaVideo.Visibility = Visibility.Visible;
                            xImagePnl.Visibility = Visibility.Hidden;
                            xMediaPnl.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            // The media source stays assigned here, but no panel is switched.
                            MessageBox.Show("This type of media file is not supported");
                        }
                    }
                }
                else
                {
                    // The message appears only for a non-empty path that is not on disk. Either
                    // way the help animation plays and both content panels are hidden.
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        MessageBox.Show(string.Format("Check if file {0} exists", filePath));
                    }
                    xHelpMedia.Visibility = Visibility.Visible;
                    xHelpMedia.Play();
                    xImagePnl.Visibility = Visibility.Hidden;
                    xMediaPnl.Visibility = Visibility.Hidden;
                }
            }


        #endregion

            private void btnHelp_Click(object sender, RoutedEventArgs e)
            {
                // At most one popup at a time: a click while it is open does nothing. Once it
                // closes, the next click builds a new one.
                if (popup == null)
                {
                    popup = new PopupWindow();

                    popup.Closed += delegate(object s, EventArgs x)
                    {
                        popup = null;
                    };

                    popup.Owner = Window.GetWindow(this);
                    popup.Message = "Sample popup window";
                    popup.Width = 200;
                    popup.Height = 150;
                    popup.Show();
                }
            }


            private void SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
            {
                // Seeks only on user changes: ticks from the timer and moves during a thumb drag
                // are skipped.
                if (!m_bChangesFromTimer && !isDragging)
                {
                    try
                    {
                        xMainMedia.Position = TimeSpan.FromMilliseconds(xPositionSlider.Value);
                        // The slider's value is in milliseconds. If it reaches Maximum it is moved
                        // 1 ms back, for example 60000 to 59999. That assignment fires this
                        // handler again, which seeks to 59999.
                        if (xPositionSlider.Value == xPositionSlider.Maximum)
                        {
                            xPositionSlider.Value -= 1;
                        }
                    }
                    catch
                    {
                        // Any exception from the seek is caught and shown as a message.
                        MessageBox.Show("Cannot change media position");
                    }
                }
            }

            private void ThumbDragCompleted(object sender, DragCompletedEventArgs e)
            {
                // isDragging is still true here, so lowering the value does not seek through
                // SliderValueChanged; the explicit seek below does it, and the flag is cleared
                // last.
                if (xPositionSlider.Value == xPositionSlider.Maximum)
                {
                    xPositionSlider.Value -= 1;
                }
                xMainMedia.Position = TimeSpan.FromMilliseconds(xPositionSlider.Value);
                isDragging = false;
            }

            private void ThumDragStarted(object sender, DragStartedEventArgs e)
            {
                isDragging = true;
            }



            /// <summary>
            /// For audio, the help animation starts with the main media. The timer starts too, so
            /// the slider follows playback.
            /// </summary>
            private void PlayButtonClick(object sender, RoutedEventArgs e)
            {
                if (xMainMedia.Source != null)
                {
                    if (DEF_AUDIO_FILTER.Contains(MainMediaExtension()))
                    {
                        xHelpMedia.Play();
                    }
                }
                xMainMedia.Play();
                m_timer.Start();
                playButton.Visibility = Visibility.Hidden;
                xMediaPnl.IsEnabled = true;
                pauseButton.Content = FindResource("pauseContent");
            }

            private void xMainMedia_Loaded(object sender, RoutedEventArgs e)
            {
            }



            private void Window_Loaded(object sender, RoutedEventArgs e)
            {
                // Ticks once a second. The timer is only created here; it starts in
                // xMainMedia_MediaOpened or when playback starts.
                m_timer = new DispatcherTimer();
                m_timer.Interval = new TimeSpan(0, 0, 1);
                m_timer.Tick += new EventHandler(m_timer_Tick);
                xImageMediaPanel.AnimationLength = TimeSpan.FromMilliseconds(50);
            }

            void m_timer_Tick(object sender, EventArgs e)
            {
                // The flag brackets only the assignment, so SliderValueChanged sees it set only
                // for this timer update.
                m_bChangesFromTimer = true;
                xPositionSlider.Value = xMainMedia.Position.TotalMilliseconds;
                m_bChangesFromTimer = false;
            }

            /// <summary>
            /// The checked state of the play/pause toggle means paused: the media pauses, the timer
            /// stops and the button shows the play content. Unchecked below does the reverse.
            /// </summary>
            private void btnPlayPause_Checked(object sender, RoutedEventArgs e)
            {
                xMainMedia.Pause();
                m_timer.Stop();
                pauseButton.Content = FindResource("playContent");
                if (xMainMedia.Source != null)
                {
                    if (DEF_AUDIO_FILTER.Contains(MainMediaExtension()))
                    {
                        xHelpMedia.Pause();
                        // While audio is paused, xHelpMediaVideo is shown in place of the moving
                        // animation.
                        xHelpMediaVideo.Visibility = Visibility.Visible;
                    }
                }
            }

            private void btnPlayPause_Unchecked(object sender, RoutedEventArgs e)
            {
                xMainMedia.Play();
                m_timer.Start();
                pauseButton.Content = FindResource("pauseContent");
                if (xMainMedia.Source != null)
                {
                    if (DEF_AUDIO_FILTER.Contains(MainMediaExtension()))
                    {
                        xHelpMedia.Visibility = Visibility.Visible;
                        xHelpMedia.Play();                        
                        xHelpMediaVideo.Visibility = Visibility.Hidden;
                    }
                }
            }
            /// <summary>
            /// Blocks the UI thread for DEF_VIDEO_OFFSET milliseconds between Play and Stop. Only
            /// extensions listed in the video filter are handled here, not media found only through
            /// HasVideo.
            /// </summary>
            private void ShowVideoFirstFrame()
            {
                if (xMainMedia.Source != null)
                {
                    if (DEF_VIDEO_FILTER.Contains(MainMediaExtension()))
                    {
                        xMainMedia.Play();
                        System.Threading.Thread.Sleep(DEF_VIDEO_OFFSET);
                        xMainMedia.Stop();
                    }
                }
            }
            /// <summary>
            /// Shows and plays the help animation for audio sources and hides xHelpMediaVideo; it
            /// does nothing for other media.
            /// </summary>
            private void ShowHelpMedia()
            {
                if (xMainMedia.Source != null)
                {
                    if (DEF_AUDIO_FILTER.Contains(MainMediaExtension()))
                    {
                        xHelpMedia.Visibility = Visibility.Visible;
                        xHelpMedia.Play();
                        xHelpMediaVideo.Visibility = Visibility.Hidden;
                    }
                }
            }

            /// <summary>
            /// The extension of the main media's file, in lower case as the filters have it.
            /// </summary>
            private string MainMediaExtension()
            {
                Uri source = xMainMedia.Source;
                return Path.GetExtension(source.IsAbsoluteUri ? source.LocalPath : source.OriginalString).ToLower();
            }

            protected override void OnClosing(CancelEventArgs e)
            {
                // Once the base handler has run, both media elements are stopped and their sources
                // cleared so the files are let go.
                base.OnClosing(e);
                xMainMedia.Stop();
                xMainMedia.Close();
                xMainMedia.Source = null;
                xHelpMedia.Stop();
                xHelpMedia.Source = null;
            }

            private void xMainMedia_MediaOpened(object sender, RoutedEventArgs e)
            {
                // The slider range is set only when the media reports a duration. For a 90 second
                // clip, Maximum is 90000 and the slider starts at 0.
                if (xMainMedia.NaturalDuration.HasTimeSpan)
                {
                    xPositionSlider.Maximum = xMainMedia.NaturalDuration.TimeSpan.TotalMilliseconds;
                    xPositionSlider.IsEnabled = xMainMedia.IsLoaded;
                    xVolumeSlider.IsEnabled = xMainMedia.IsLoaded;
                    xPositionSlider.Value = 0;
                    m_timer.Start();
                }
            }

            /// <summary>
            /// At the end, playback resets: the timer stops, the play button returns, controls are
            /// disabled and the slider goes back to 0. For audio, ShowHelpMedia starts the help
            /// animation and the Stop call below halts it again.
            /// </summary>
            private void xMainMedia_MediaEnded(object sender, RoutedEventArgs e)
            {
                xMainMedia.Stop();
                m_timer.Stop();
                playButton.Visibility = Visibility.Visible;
                xMediaPnl.IsEnabled = false;
                ShowVideoFirstFrame();
                ShowHelpMedia();
                xPositionSlider.Value = 0;
                xHelpMedia.Stop();
            }

            private void xMainMedia_MediaFailed(object sender, ExceptionRoutedEventArgs e)
            {
                // The play button returns only for audio or video, so the user can try again; the
                // error text is shown in every case.
                if (!IsImage)
                {
                    playButton.Visibility = Visibility.Visible;
                }
                MessageBox.Show(e.ErrorException.Message);
            }

            private void btnShowZoom_Click(object sender, RoutedEventArgs e)
            {
                // Each click toggles the zoom popup border between hidden and visible. Leaving the
                // zoom slider with the mouse hides it.
                PopupBorder.Visibility = PopupBorder.Visibility == Visibility.Hidden ? Visibility.Visible : Visibility.Hidden;
            }

            private void zoomSlider_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
            {
                PopupBorder.Visibility = Visibility.Hidden;
            }

            private void btnCapture_Click(object sender, RoutedEventArgs e)
            {
                // Puts the zoom panel into the CustomZoomFit mode.
                xImageMediaPanel.Mode = ZoomControl.ZoomControlModes.CustomZoomFit;
            }

            /// <summary>
            /// In image mode, a press on the zoomed content (an Image, or a Border holding the zoom
            /// presenter) turns window dragging off, and a press anywhere else turns it on. Media
            /// mode always allows dragging.
            /// </summary>
            private void xWnd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
            {
                if (IsImage)
                {
                    var b = e.OriginalSource as Border;

                    if ((b != null && b.Child is ZoomControl.ZoomContentPresenter) || e.OriginalSource is Image)
                    {
                        dragBehaviour.IsEnabled = false;
                    }
                    else
                    {
                        dragBehaviour.IsEnabled = true;
                    }
                }
                else
                {
                    dragBehaviour.IsEnabled = true;
                }
            }

            // checks if the CloseButtonPressed event is null
            public bool IsCloseButtonEventNull()
            {
                // True when no handler is attached to CloseButtonPressed, which means
                // FireCloseButtonPressedEvent would do nothing.
                return (CloseButtonPressed == null);
            }
    }
}
