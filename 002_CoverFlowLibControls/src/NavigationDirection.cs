using System.Windows;

namespace CoverFlowLib.Controls
{
    /// <summary>
    /// Denotes, in which direction we navigated
    /// </summary>
    public enum NavigationDirection
    {
        /// <summary>
        /// Left
        /// </summary>
        Left,
        /// <summary>
        /// Right
        /// </summary>
        Right,
        /// <summary>
        /// Up
        /// </summary>
        Up,
        /// <summary>
        /// Down
        /// </summary>
        Down
    }
}
