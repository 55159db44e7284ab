namespace HostOption
{
    internal enum Status
    {
        Active,
        Expired
    }
}

namespace HostMode
{
    internal enum Kind
    {
        Application,
        Plugin
    }
}

namespace HostEnvironment
{
    /// <summary>
    /// What the licence trackers report about the running program. It only records, and never
    /// throws, so that an expiry path always reaches its message and its end.
    /// </summary>
    internal class Session
    {
        private static readonly Session current = new Session();

        internal HostOption.Status Status { get; private set; }
        internal int ElapsedDays { get; private set; }
        internal int LaunchCount { get; private set; }
        internal bool Detached { get; private set; }

        internal static Session GetCurrent()
        {
            return current;
        }

        internal void SetStatus(HostOption.Status status)
        {
            Status = status;
        }

        /// <summary>
        /// This program runs as an application.
        /// </summary>
        internal HostMode.Kind GetMode()
        {
            return HostMode.Kind.Application;
        }

        internal object GetHandle()
        {
            return this;
        }

        internal void DetachPlugin(object handle)
        {
            Detached = true;
        }

        internal void DetachApplication(object handle)
        {
            Detached = true;
        }

        internal void SetElapsedDays(int days)
        {
            ElapsedDays = days;
        }

        internal void SetLaunchCount(int count)
        {
            LaunchCount = count;
        }
    }
}
