/*
 * Shows a color picker in a window the user can drag by pressing the left mouse button; Color
 * reads and writes the picker's selection directly.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Graphite.Windows
{
    /// <summary>
    /// Window for picking a color
    /// </summary>
    public partial class ColorWindow : AnimatedWindow
    {
        public Color Color { get { return colorPicker.SelectedColor; } set { colorPicker.SelectedColor = value; } }

        public ColorWindow()
        {
            InitializeComponent();
        }

        protected override void TakeScreenshot() { }

        private void MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // WPF's DragMove needs the left button to be down, so it is called only from this
            // left-button handler.
            DragMove();
        }
    }
}
