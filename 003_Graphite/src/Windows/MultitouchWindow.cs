using System.Windows;

namespace Graphite.Windows
{
    /// <summary>
    /// The window that the popups derive from.
    /// </summary>
    public class MultitouchWindow : Window
    {
    }
}
