// Small working replacement of the Windows 7 Multitouch .NET interop library (Factory of the WPF
// part), written for the members this program calls.

using System.Windows;

namespace Windows7.Multitouch.WPF
{
    /// <summary>
    /// Creates gesture handlers for WPF windows.
    /// </summary>
    public static class Factory
    {
        /// <summary>
        /// Returns a handler that raises gestures from the touch input of <paramref name="window"/>.
        /// </summary>
        public static GestureHandler CreateGestureHandler(Window window)
        {
            return new GestureHandler(window);
        }
    }
}
