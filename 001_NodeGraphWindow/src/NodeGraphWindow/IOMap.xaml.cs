/*
 * Loads its XAML layout and handles only an OK click, which hides the window rather than closing
 * it.
 */
using System.Windows;

namespace NodeGraphWindow
{
    /// <summary>
    /// Interaction logic for IOMap.xaml
    /// </summary>
    public partial class IOMap : Window
    {
        public IOMap()
        {
            this.InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }
    }
}
