// Small working replacement of the Windows 7 Multitouch .NET interop library (GestureEventArgs),
// written for the members this program calls.

using System;

namespace Windows7.Multitouch
{
    /// <summary>
    /// The data of a gesture step.
    /// </summary>
    public class GestureEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the data of a zoom step.
        /// </summary>
        public GestureEventArgs(double zoomFactor)
        {
            ZoomFactor = zoomFactor;
        }

        /// <summary>
        /// For a zoom: how much the distance between the fingers changed since the previous step,
        /// as a ratio; above 1 the fingers moved apart, below 1 they closed.
        /// </summary>
        public double ZoomFactor { get; private set; }
    }
}
