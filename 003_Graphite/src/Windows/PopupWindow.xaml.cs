/*
 * A draggable message popup: Message reads and writes the text block directly, and the button
 * closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Graphite.Windows
{
    /// <summary>
    /// Interaction logic for PopupWindow.xaml
    /// </summary>
    public partial class PopupWindow : AnimatedWindow
    {
        public string Message
        {
            get { return tbMessage.Text; }
            set { tbMessage.Text = value; }
        }

        public PopupWindow()
        {
            InitializeComponent();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left button is down, which this handler guarantees.
            this.DragMove();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
