/*
 * Toggles a window between maximized and normal on a mouse double-click. It can be attached to a
 * Window itself or to any element inside one.
 */
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Graphite.Behaviours
{
    public class MaximizeWindowBehaviour : Behavior<System.Windows.DependencyObject>
    {
        System.Windows.Window window;

        protected override void OnAttached()
        {
            base.OnAttached();
            // If the element is not a Window, this falls back to the window that hosts it.
            // GetWindow gives null when there is no host window yet, and then no handler is
            // hooked.
            window = this.AssociatedObject as System.Windows.Window ?? System.Windows.Window.GetWindow(this.AssociatedObject);
            if(window != null)
            {
                window.MouseDoubleClick += new MouseButtonEventHandler(OnMouseDoubleClick);
            }
        }

        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if(window != null)
            {
                window.WindowState = window.WindowState == System.Windows.WindowState.Maximized ?
                    System.Windows.WindowState.Normal : System.Windows.WindowState.Maximized;
            }
        }
    }
}
