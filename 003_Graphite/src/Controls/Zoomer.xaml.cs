/*
 * Code-behind for a zoom control: a button click toggles a popup border between hidden and
 * visible, and moving the mouse off the slider hides it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Effects;

namespace Graphite.Controls
{
    /// <summary>
    /// Interaction logic for Zoomer.xaml
    /// </summary>
    public partial class Zoomer : UserControl
    {
        public Zoomer()
        {
            InitializeComponent();
        }

        private void btnShowZoom_Click(object sender, RoutedEventArgs e)
        {
            // Only Hidden switches to Visible; any other state, including Collapsed, becomes
            // Hidden.
            PopupBorder.Visibility = PopupBorder.Visibility == Visibility.Hidden
                ? Visibility.Visible
                : Visibility.Hidden;
        }

        private void zoomSlider_MouseLeave(object sender, MouseEventArgs e)
        {
            // Sets Hidden whatever the current state, so the next button click shows the popup
            // again.
            PopupBorder.Visibility = Visibility.Hidden;
        }
    }
}
