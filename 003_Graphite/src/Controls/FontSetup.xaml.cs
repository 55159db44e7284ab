/*
 * Hosts the markup-defined font setup panel; its only code loads the markup components.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Graphite.Controls
{
    /// <summary>
    /// Interaction logic for FontSetup.xaml
    /// </summary>
    public partial class FontSetup : UserControl
    {
        public FontSetup()
        {
            InitializeComponent();
        }        
    }
}
