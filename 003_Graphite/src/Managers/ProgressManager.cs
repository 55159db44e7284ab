using System.Windows.Threading;
using Graphite.Controls;

namespace Graphite.Managers
{
    /// <summary>
    /// Drives the progress area of the canvas while a composition is imported or exported.
    /// </summary>
    public class ProgressManager : Singleton<ProgressManager>
    {
        private ProgressArea progressBar;

        public ProgressArea ProgressBar
        {
            set { progressBar = value; }
        }

        public string Caption
        {
            set { progressBar.Caption = value; }
        }

        public double Progress
        {
            get { return progressBar.Progress; }
            set { progressBar.Progress = value; }
        }

        public void Reset()
        {
            progressBar.Caption = "";
            progressBar.Progress = 0;
        }

        public void ShowBar()
        {
            progressBar.Show();
        }

        public void HideBar()
        {
            progressBar.Hide();
        }

        /// <summary>
        /// Lets the bar repaint between two steps: a nested dispatcher frame runs until everything
        /// queued above Background priority, rendering included, is done.
        /// </summary>
        public void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new DispatcherOperationCallback(ExitFrame), frame);
            Dispatcher.PushFrame(frame);
        }

        private static object ExitFrame(object frame)
        {
            ((DispatcherFrame)frame).Continue = false;
            return null;
        }
    }
}
