/*
 * A small tag-editing window around the tbTags control: Tags reads and writes its text, and
 * Suggestions sets its TagsString. When editing in the control ends, Done is raised and the window
 * closes. The Done button raises Done but leaves the window open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Graphite.Controls;

namespace Graphite.Windows
{
    public partial class EditTagsWindow : AnimatedWindow
    {

        public event EventHandler Done;

        public string Tags
        {
            get { return tbTags.Text; }
            set { tbTags.Text = value; }
        }

        public string Suggestions
        {
            set { tbTags.TagsString = value; }
        }

        public EditTagsWindow()
        {
          
            InitializeComponent();
            

            Loaded += (a, b) =>
                {
                    // Focus is set on Loaded because the control cannot take keyboard focus before
                    // the window is shown.
                    tbTags.SetTextFocus();
                };

            tbTags.EndEditEvent += () =>
                {
                    // Handlers get null event args and read Tags from the sender.
                    if (Done != null)
                        Done(this, null);

                    Close();
                };
        }

       

        /// <summary>
        /// Empty override: this window takes no screenshot.
        /// </summary>
        protected override void TakeScreenshot()
        {
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            tbTags.Text = "";
        }

        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            if(Done != null)
                Done(this, null);
        }
        private void MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user move the borderless window by pressing anywhere this handler is wired.
            DragMove();
        }

       
    }

   
}
