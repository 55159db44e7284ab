/*
 * Slide window that fades like its FadedWindow base, shows the image named by ResourcePath and
 * lets callers raise or test its CloseButtonPressed event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Graphite.Windows
{
    /// <summary>
    /// Interaction logic for PresentationSlide.xaml
    /// </summary>
    public partial class PresentationSlide : FadedWindow
    {
        public event EventHandler CloseButtonPressed;
        public string resourcePath;
        public override string ResourcePath
        {
            get
            {
                return resourcePath;
            }
            set
            {
                // The path is kept even when loading the image fails.
                resourcePath = value;
                // A relative path, null or bad image makes the constructor or load throw; the
                // error is swallowed and imgResource keeps its previous source.
                try
                {
                    Uri url = new Uri(value);                    
                    imgResource.Source = new BitmapImage(url);
                }
                catch { }
            }
        }

        public void FireCloseButtonPressedEvent(object sender)
        {
            if (CloseButtonPressed != null)
                CloseButtonPressed(sender, null);
        }

        public bool IsCloseButtonEventNull()
        {
            // True when no handler is subscribed.
            return CloseButtonPressed == null;
        }

        public PresentationSlide() : base()
        {
            InitializeComponent();
        }
    }
}
