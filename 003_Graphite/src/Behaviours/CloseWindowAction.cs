/*
 * Closes a window when a trigger fires. A bound TargetWindow takes priority; otherwise the action
 * uses the window that holds the element which raised the routed event. An IDetachableWindow is
 * closed directly only when no close-button handler is attached. If a handler is attached, the
 * close is passed to it through FireCloseButtonPressedEvent instead.
 */
using Graphite.Windows;
using System.Windows;
using System.Windows.Interactivity;

namespace Graphite.Behaviours
{
    public class CloseWindowAction : TriggerAction<DependencyObject>
    {
        public Window TargetWindow
        {
            get { return (Window)GetValue(TargetWindowProperty); }
            set { SetValue(TargetWindowProperty, value); }
        }

        public static readonly DependencyProperty TargetWindowProperty =
            DependencyProperty.Register("TargetWindow", typeof(Window), typeof(CloseWindowAction));

        protected override void Invoke(object parameter)
        {
            // If TargetWindow is unset and the parameter is not a RoutedEventArgs whose
            // OriginalSource is a DependencyObject, window is null and the trigger does nothing.
            var window = TargetWindow ?? GetWindow(parameter);
            if (window != null)
            {
                if(window is IDetachableWindow)
                {
                    IDetachableWindow detable = (IDetachableWindow)window;
                    if(detable.IsCloseButtonEventNull())
                    {
                        window.Close();
                    }
                    else
                    {
                        detable.FireCloseButtonPressedEvent(detable);
                    }
                }
                else
                {
                    window.Close();
                }           
            }
        }

        /// <summary>
        /// Takes the window from the visual tree of the element that started the event, so no
        /// window has to be bound in XAML.
        /// </summary>
        private static Window GetWindow(object parameter)
        {
            var args = parameter as RoutedEventArgs;
            if (args != null)
            {
                var depObj = args.OriginalSource as DependencyObject;
                if (depObj != null)
                {
                    return Window.GetWindow(depObj);
                }
            }
            return null;
        }
    }
}
