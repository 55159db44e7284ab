/*
 * A progress panel with a caption and a bar: Caption and Progress pass straight through to the
 * text block and progress bar, and Show and Hide toggle its visibility.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Graphite.Controls
{
    /// <summary>
    /// Interaction logic for ProgressArea.xaml
    /// </summary>
    public partial class ProgressArea : UserControl
    {
        public string Caption
        {
            get { return tbCaption.Text; }
            set { tbCaption.Text = value; }
        }

        public double Progress
        {
            get { return pbProgress.Value; }
            set { pbProgress.Value = value; }
        }

        public void Show()
        {
            this.Visibility = System.Windows.Visibility.Visible;
        }

        public void Hide()
        {
            this.Visibility = System.Windows.Visibility.Collapsed;
        }

        public ProgressArea()
        {
            InitializeComponent();
            // Starts collapsed, so nothing is visible until Show is called.
            this.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
