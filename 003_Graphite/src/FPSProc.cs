using System;
using System.Windows.Threading;

namespace Graphite
{
    /// <summary>
    /// Counts the frames drawn and, once a second, reports how many there were.
    /// </summary>
    public class FPSProc
    {
        private readonly DispatcherTimer timer = new DispatcherTimer();
        private int ticks;

        /// <summary>
        /// Raised on the thread that created this object, once a second after Start.
        /// </summary>
        public event Action FPSPeriodElapsed;

        public int FPS { get; private set; }

        public FPSProc()
        {
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += (sender, e) =>
            {
                FPS = ticks;
                ticks = 0;
                if (FPSPeriodElapsed != null)
                    FPSPeriodElapsed();
            };
        }

        public void Start()
        {
            ticks = 0;
            timer.Start();
        }

        public void AddTick()
        {
            ticks++;
        }
    }
}
