/*
 * Code-behind for a UserControl that loads its markup in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace NodeGraphWindow.Controls
{
    public partial class Icons : UserControl
    {
        public Icons()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
