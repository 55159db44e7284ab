/*
 * Feedback dialog with four buttons whose click handlers all just call Close, so every choice
 * dismisses the window the same way.
 */
using System.Windows;
using System.Windows.Controls;

namespace Graphite.Windows {
    /// <summary>
    /// Логика взаимодействия для FeedbackWindow.xaml
    /// </summary>
    public partial class FeedbackWindow : AnimatedWindow {
        public FeedbackWindow() {
            // Loads the XAML layout and attaches the button click handlers to it.
            InitializeComponent();
        }

        private void btnLove_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void btnHate_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void btnNeedWorks_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e) {
            Close();
        }
    }
}
