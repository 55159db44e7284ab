/*
 * Hosts the markup-defined paint tools panel; its only code loads the markup components.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Graphite.Controls
{
    /// <summary>
    /// Interaction logic for PaintTools.xaml
    /// </summary>
    public partial class PaintTools : UserControl
    {
        public PaintTools()
        {
            InitializeComponent();
        }
    }
}
