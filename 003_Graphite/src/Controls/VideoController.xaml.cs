/*
 * Removes the Mode list's first entry on its second mouse capture and re-selects index 0 whenever
 * the selection clears.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Graphite.Controls
{
    /// <summary>
    /// Interaction logic for VideoController.xaml
    /// </summary>
    public partial class VideoController : UserControl
    {
        private bool Selected;
        private bool Removed;

        public VideoController()
        {
            InitializeComponent();
        }

        private void Mode_GotMouseCapture(object sender, MouseEventArgs e)
        {
            // The first capture only sets Selected; Removed limits the removal to once.
            if (Selected & !Removed)
            {
                Removed = true;
                Mode.Items.RemoveAt(0);
            }
            Selected = true;
        }

        private void Mode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Covers a cleared selection, such as one caused by removing the selected first item.
            if (Mode.SelectedIndex == -1)
                Mode.SelectedIndex = 0;
        }
    }
}
