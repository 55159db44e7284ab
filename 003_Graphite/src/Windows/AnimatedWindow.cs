/*
 * Gives a window animated show, close, hide and unhide transitions from storyboards found in its
 * resources, each cloned so this instance has its own copy. The close request is cancelled once so
 * a screenshot can be taken and the close animation played. When that animation completes, the
 * window closes for real. IsPopupHidden changes only when the hide or unhide animation completes.
 */
using Microsoft.Windows;
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Windows.Threading;
using Graphite;

namespace Graphite.Windows
{
    public class AnimatedWindow : MultitouchWindow
    {
        private Storyboard ShowAnimation, CloseAnimation, HideAnimation, UnhideAnimation;
        private string resourcePath;
        public virtual string ResourcePath { get => resourcePath; set => resourcePath = value; }

        public bool IsPopupHidden = false, IsPresenetationMode = false;
        private bool closeAnimationEnd = false;

        public AnimatedWindow()
        {
            ShowAnimation = (Storyboard)TryFindResource("ShowAnimation");
            ShowAnimation = ShowAnimation.Clone();

            CloseAnimation = (Storyboard)TryFindResource("CloseAnimation");
            CloseAnimation = CloseAnimation.Clone();
            CloseAnimation.Completed += CloseAnimation_Completed;

            HideAnimation = (Storyboard)TryFindResource("HideAnimation");
            HideAnimation = HideAnimation.Clone();

            UnhideAnimation = (Storyboard)TryFindResource("UnhideAnimation");
            UnhideAnimation = UnhideAnimation.Clone();

            // With a centred origin, any scaling of this ScaleTransform grows or shrinks the
            // window around its middle.
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform = new System.Windows.Media.ScaleTransform();

            HideAnimation.Completed += (sender, args) => IsPopupHidden = true;
            UnhideAnimation.Completed += (sender, args) => IsPopupHidden = false;
            UnhideAnimation.Completed += UnhideAnimationCompleted;

            Loaded += AnimatedWindow_Loaded;
        }

        public void AnimatedWindow_Loaded(object sender, EventArgs e)
        {
            ShowAnimation.Begin(this);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // On the first request the flag is false, so the close is cancelled and the animation
            // runs. The completion handler then sets the flag and closes again, and this time the
            // request passes through.
            if (!closeAnimationEnd)
            {
                TakeScreenshot();
                CloseAnimation.Begin(this);
                e.Cancel = true;
            }
        }

        virtual protected void TakeScreenshot()
        {
            Screenshot.TakeAndSaveScreenshot(this);
        }

        public void CloseAnimation_Completed(object sender, EventArgs e)
        {
            // Must be set before Close; otherwise OnClosing would cancel again and restart the
            // animation without end.
            closeAnimationEnd = true;
            this.Close();
        }

        public void AnimatedHide()
        {
            // The hook runs before the storyboard starts, while IsPopupHidden is still false.
            OnBeforeHide();
            HideAnimation.Begin(this);
        }

        public void AnimatedUnhide()
        {
            UnhideAnimation.Begin(this);
        }

        /// <summary>
        /// called before the animation begins
        /// </summary>
        protected virtual void OnBeforeHide() { }

        /// <summary>
        /// called after the animation is completed
        /// </summary>
        protected virtual void OnAfterUnhide() { }
        private void UnhideAnimationCompleted(object sender, EventArgs e)
        {
            OnAfterUnhide();
        }

        /// <summary>
        /// By default there is nothing to save, so it returns an empty string.
        /// </summary>
        public virtual string SavePresentMedia()
        {
            return string.Empty;
        }
    }
}
