/*
 * Base window that fades itself in, out and back with storyboards. Each window clones four
 * storyboards from resources, plays the show storyboard when loaded, and turns Close into two
 * steps. The first Closing is cancelled while the close storyboard runs, and its Completed handler
 * sets a flag and calls Close again, which is then let through. AnimatedHide and AnimatedUnhide
 * play storyboards that update IsPopupHidden only once they finish.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel;

namespace Graphite.Windows
{
    public class FadedWindow : Window
    {
        Storyboard ShowAnimation = null;
        Storyboard CloseAnimation = null;
        Storyboard HideAnimation = null;
        Storyboard UnhideAnimation = null;

        public virtual string ResourcePath { get; set; }
        public bool IsPopupHidden = false;
        public bool IsPresenetationMode = false;

        private bool closeAnimationEnd = false;

        public FadedWindow()
        {
            // Cloned so the Completed handlers below attach to this window's own copies, not to
            // the shared resources.
            ShowAnimation = ((Storyboard)TryFindResource("PresentUnhideAnimation")).Clone();
            CloseAnimation = ((Storyboard)TryFindResource("PresentHideAnimation")).Clone();
            
            HideAnimation = ((Storyboard)TryFindResource("PresentHideAnimation")).Clone();
            UnhideAnimation = ((Storyboard)TryFindResource("PresentUnhideAnimation")).Clone();

            CloseAnimation.Completed += CloseAnimation_Completed;

            // A centred ScaleTransform, so storyboards that animate the render transform scale
            // about the middle of the window.
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform = new ScaleTransform();

            HideAnimation.Completed += (a, b) => { IsPopupHidden = true; };
            UnhideAnimation.Completed += (a, b) => { IsPopupHidden = false; };

            Loaded += AnimatedWindow_Loaded;
            Closing += AnimatedWindow_Closing;
        }

        public void AnimatedWindow_Loaded(object sender, EventArgs e)
        {
            ShowAnimation.Begin(this);
        }

        public void AnimatedWindow_Closing(object sender, CancelEventArgs e)
        {
            if (!closeAnimationEnd)
            {
                CloseAnimation.Begin(this);
                // Keeps the window open until CloseAnimation_Completed sets closeAnimationEnd and
                // closes it again.
                e.Cancel = true;
            }
        }

        public void CloseAnimation_Completed(object sender, EventArgs e)
        {
            closeAnimationEnd = true;
                        
            // This second Close passes through AnimatedWindow_Closing because the flag is now set.
            Close();
        }

        public void AnimatedHide()
        {
            HideAnimation.Begin(this);
        }

        public void AnimatedUnhide()
        {
            UnhideAnimation.Begin(this);
        }

        /// <summary>
        /// The base returns an empty string; subclasses may override it.
        /// </summary>
        public virtual string SavePresentMedia()
        {
            return String.Empty;
        }
    }
}
