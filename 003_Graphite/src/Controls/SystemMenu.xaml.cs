/*
 * Turns clicks on the menu's XAML buttons into CloseWindow and MaximizeWindow events, leaving the
 * hosting window to act on them.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Graphite.Controls
{
    /// <summary>
    /// Interaction logic for SystemMenu.xaml
    /// </summary>
    public partial class SystemMenu : UserControl
    {
        public event EventHandler CloseWindow;
        public event EventHandler MaximizeWindow;

        public SystemMenu()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The null check skips raising when nothing has subscribed; subscribers receive this
            // control as sender and null rather than EventArgs.Empty.
            if (CloseWindow != null)
                CloseWindow(this, null);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (MaximizeWindow != null)
                MaximizeWindow(this, null);
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {

        }
    }
}
