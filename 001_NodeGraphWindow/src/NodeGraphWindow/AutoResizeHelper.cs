/*
 * Defines an attached bool property that resizes a Window once, when the property changes to true,
 * to the primary screen width minus 300 with a 16:9 height. Non-Window targets are ignored.
 */
using System.Windows;
using System.Windows.Controls;

namespace NodeGraphWindow
{
    public static class AutoResizeHelper
    {
        /// <summary>
        /// The callback runs only when the value changes, so setting true again on an already-true
        /// window does not resize it.
        /// </summary>
        public static readonly DependencyProperty AutoResizeProperty =
            DependencyProperty.RegisterAttached(
                "AutoResize",
                typeof(bool),
                typeof(AutoResizeHelper),
                new UIPropertyMetadata(OnAutoResizeChanged));

        public static bool GetAutoResize(DependencyObject obj)
        {
            return (bool)obj.GetValue(AutoResizeProperty);
        }

        public static void SetAutoResize(DependencyObject obj, bool value)
        {
            obj.SetValue(AutoResizeProperty, value);
        }

        private static void OnAutoResizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Changing to false leaves the current size in place.
            if ((bool)e.NewValue)
            {
                if (d is Window window)
                {
                    double screenWidth = SystemParameters.PrimaryScreenWidth;
                    double screenHeight = SystemParameters.PrimaryScreenHeight;

                    // For a 1920-pixel-wide screen this gives 1620 wide and 1620 * 9 / 16 = 911.25
                    // high.
                    double width = screenWidth - 300; // arbitrary desired width
                    double height = width * 9 / 16;   // 16:9 ratio

                    window.Width = width;
                    window.Height = height;
                }
            }
        }
    }
}
