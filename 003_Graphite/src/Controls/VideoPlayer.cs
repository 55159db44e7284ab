using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Graphite.Controls
{
    public class VideoPlayer : IDisposable
    {
        #region Events

        public event EventHandler<EventArgs> Playing;
        public event Action Ended;

        #endregion

        #region Properties

        MediaElement VideoControl { get; set; }
        Storyboard Storyboard { get; set; }
        MediaTimeline Timeline { get; set; }

        #endregion

        #region Ctors

        private VideoPlayer()
        {
        }

        /// <summary>
        /// inits VideoPlayer with given videoControl
        /// </summary>
        /// <param name="videoControl"></param>
        public VideoPlayer(MediaElement videoControl)
            : this()
        {
            VideoControl = videoControl;
            VideoControl.MediaOpened += VideoControl_MediaOpened;
            VideoControl.MediaEnded += VideoControl_MediaEnded;
            VideoControl.MediaFailed += VideoControl_MediaFailed;

            Storyboard = new Storyboard();

            Timeline = new MediaTimeline();
            Storyboard.SetTarget(Timeline, VideoControl);
            Timeline.CurrentTimeInvalidated += Timeline_CurrentTimeInvalidated;

            Storyboard.Children.Add(Timeline);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Video source uri of video control
        /// </summary>
        public Uri VideoSource
        {
            get { return Timeline.Source; }
            set { Timeline.Source = value; }
        }

        public bool IsTotalTimeVisible { get; set; }
        /// <summary>
        /// starts or resumes animation of storyboard
        /// </summary>
        public void Play()
        {
            // Resume only applies to a paused clock; otherwise Begin restarts from the beginning.
            if (VideoControl.Clock != null && VideoControl.Clock.IsPaused)
            {
                Storyboard.Resume();
            }
            else
            {
                Storyboard.Begin();
            }
        }

        public void HardPlay()
        {
            Storyboard.Begin();
        }

        /// <summary>
        /// Pauses current animation of storyboard
        /// </summary>
        public void Pause()
        {
            Storyboard.Pause();
        }

        /// <summary>
        ///  Stops animation of storyboard
        /// </summary>
        public void Stop()
        {
            Storyboard.Stop();
        }

        /// <summary>
        /// Starts animation of storyboard and pauses it.
        /// This shows first frame of video without any sound
        /// </summary>
        public void ShowFirstFrame()
        {
            // Pausing straight after Begin leaves the first frame visible without letting playback
            // or sound advance.
            Storyboard.Begin();
            Storyboard.Pause();
        }

        /// <summary>
        /// seeks on given value which will be input duration sent in milliseconds
        /// start storyboard will be played if previous clock is not paused
        /// </summary>
        /// <param name="val"></param>
        public void SeekOn(double val)
        {
            // store it
            bool curPauseStatus = this.Storyboard.GetIsPaused();

            // Suppresses the time-invalidated handler during the seek, so a seek is not taken for
            // playback reaching the end and no spurious Playing or Ended fires.
            timeChangedByPlay = false;

            if (VideoControl.NaturalDuration != Duration.Automatic)
            {
                // Out-of-range targets wrap to the start, e.g. with a 60000 ms video,
                // SeekOn(60000) or SeekOn(-5) both seek to 0. Until the duration is known, any
                // value passes through unchecked.
                if (val < 0 || val >= VideoControl.NaturalDuration.TimeSpan.TotalMilliseconds)
                    val = 0;
            }

            // Convert.ToInt32 rounds to the nearest whole millisecond and throws OverflowException
            // beyond the Int32 range.
            Storyboard.SeekAlignedToLastTick(new TimeSpan(0, 0, 0, 0, Convert.ToInt32(val)));

            // Seeking resumes the clock, so a storyboard that was paused before the seek is paused
            // again to keep it still.
            if (curPauseStatus)// Then we are not Playing
                Pause();

            // Restored only on normal return; if the seek throws, the flag stays false and time
            // changes are ignored from then on.
            timeChangedByPlay = true;
        }

        public void SeekBy(double val)
        {
            // Relative seek from the current position, e.g. at 10000 ms, SeekBy(-3000) goes to
            // 7000 ms; results past either end wrap to 0 via SeekOn.
            this.SeekOn(this.VideoControl.Position.TotalMilliseconds + val);
        }

        #endregion

        #region Private methods

        bool timeChangedByPlay = true;

        void InvokePlaying(EventArgs e)
        {
            EventHandler<EventArgs> handler = Playing;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// if video finished, shows first frame and fires ended event.
        /// if video is playing, fires playing event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Timeline_CurrentTimeInvalidated(object sender, EventArgs e)
        {
            // if this call was made by sending timeline by playing
            if (!timeChangedByPlay)
                return;

            // if video finished:
            if (VideoControl.Clock.NaturalDuration.HasTimeSpan
                && VideoControl.Position.CompareTo(VideoControl.Clock.NaturalDuration.TimeSpan) >= 0)
            {
                // Rewinds to a paused first frame before notifying, so Ended handlers see the
                // player already reset.
                ShowFirstFrame();
                FireEndedEvent();
            }

            // if video is playing:
            if (!VideoControl.Clock.IsPaused && VideoControl.Clock.NaturalDuration.HasTimeSpan
                && VideoControl.Clock.NaturalDuration.TimeSpan.TotalMilliseconds > 0)
            {
                // Fires on every time invalidation while the clock runs, so handlers are called
                // often and should be cheap.
                InvokePlaying(EventArgs.Empty);
            }
        }

        string GetTotalTimeFormattedString()
        {
            if (VideoControl.NaturalDuration.HasTimeSpan)
            {
                // Hours is the hours component, so durations of a day or more lose the days part.
                return string.Format("{0}:{1}:{2}",
                                     VideoControl.NaturalDuration.TimeSpan.Hours.ToString("00"),
                                     VideoControl.NaturalDuration.TimeSpan.Minutes.ToString("00"),
                                     VideoControl.NaturalDuration.TimeSpan.Seconds.ToString("00"));
            }

            return "00:00:00";
        }

        string GetCurrentTimeFormattedString()
        {
            return string.Format("{0}:{1}:{2}",
                                 VideoControl.Position.Hours.ToString("00"),
                                 VideoControl.Position.Minutes.ToString("00"),
                                 VideoControl.Position.Seconds.ToString("00"));
        }

        void VideoControl_MediaEnded(object sender, RoutedEventArgs e)
        {
            ShowFirstFrame();
            FireEndedEvent();
        }

        void FireEndedEvent()
        {
            if (Ended != null)
            {
                Ended();
            }
        }

        void VideoControl_MediaOpened(object sender, RoutedEventArgs e)
        {
        }

        void VideoControl_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // Failure is reported through Ended, and marking the event handled stops it from
            // routing further.
            FireEndedEvent();
            e.Handled = true;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // The MediaElement handlers are removed too, so the control no longer reaches this
            // instance.
            Timeline.CurrentTimeInvalidated -= Timeline_CurrentTimeInvalidated;
            VideoControl.MediaOpened -= VideoControl_MediaOpened;
            VideoControl.MediaEnded -= VideoControl_MediaEnded;
            VideoControl.MediaFailed -= VideoControl_MediaFailed;
        }

        #endregion
    }
}
