/*
 * Hosts a help button that opens a non-modal sample popup owned by the containing window, and
 * allows only one popup to be open at a time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Graphite.Windows;

namespace Graphite.Controls
{
    /// <summary>
    /// Interaction logic for PictureController.xaml
    /// </summary>
    public partial class PictureController : UserControl
    {
        private const double HELP_POPUP_WIDTH = 200;
        private const double HELP_POPUP_HEIGHT = 150;

        #region Constructors

        public PictureController()
        {
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// Holds the open popup, or null when none is open; the Closed handler resets it so the
        /// next click creates a fresh window.
        /// </summary>
        PopupWindow popup;
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            if (popup == null)
            {
                popup = new PopupWindow();
                popup.Closed += (object a, EventArgs b) => { popup = null; };
                popup.Owner = Window.GetWindow(this);
                popup.Message = "Sample popup window";
                popup.Width = HELP_POPUP_WIDTH;
                popup.Height = HELP_POPUP_HEIGHT;
                popup.Show();
            }
        }
    }
}
