/*
 * Keeps an owned window laid over a placement element of another window, showing in its
 * MediaViewer the file named by Source. The constructor hooks the owner's LocationChanged and the
 * target's SizeChanged to OnSizeLocationChanged. That method converts the target's position and
 * size into screen pixels and moves this window there. Showing waits until the owner is visible,
 * and closing this window also closes the owner.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Graphite.Windows
{
    /// <summary>
    /// Interaction logic for DocumentOverlay.xaml
    /// </summary>
    public partial class DocumentOverlay : Window
    {
        private FrameworkElement _placementTarget;

        /// <summary>
        /// The default is an empty string, which OnSourceChanged ignores.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(string), typeof(DocumentOverlay),
        new PropertyMetadata("", OnSourceChanged));
        public MediaViewer.MediaViewer MediaViewer
        {
            get { return this.xMediaViewer; }   
        }

      public DocumentOverlay(FrameworkElement placementTarget, string source)
      {
        InitializeComponent();
        _placementTarget = placementTarget;
        Window owner = Window.GetWindow(placementTarget);
        Debug.Assert(owner != null);
        // These handlers can fire before Owner is set, and OnSizeLocationChanged returns early in
        // that case.
        owner.LocationChanged += (a, b) => OnSizeLocationChanged();
        _placementTarget.SizeChanged += (a, b) => OnSizeLocationChanged();
        this.Source = source;

        {
          // Owner is set and the window shown only once the owner is visible; otherwise both wait
          // until IsVisibleChanged reports it visible.
          if (owner.IsVisible)
          {
             
            this.Owner = owner;
            this.Show();
            OnSizeLocationChanged();
          }
          else
            owner.IsVisibleChanged += (a, b) =>
              {
                if (owner.IsVisible)
                {
                   
                  this.Owner = owner;
                  
                  this.Show();
                  OnSizeLocationChanged();
                }
              };
        }
      }
        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
        private static void OnSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            DocumentOverlay ctrl = (DocumentOverlay)obj;

            string src = ctrl.Source;

            // Null or empty paths are ignored, and a path to a missing file shows a message box
            // and leaves the viewer's source unchanged.
            if (!string.IsNullOrEmpty(src))
            {
                if (File.Exists(src))
                {
                    ctrl.xMediaViewer.Source = src;
                }
                else
                {
                    MessageBox.Show(string.Format("Current file {0} doesn't exists", src));
                }
            }
        }

        private void xMediaViewer_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

      /// <summary>
      /// Renders an element to a 96 DPI Pbgra32 bitmap at its Width and Height, dropping its
      /// LayoutTransform and shifting its margin during the render, then restoring both.
      /// </summary>
      public static ImageSource ToImageSource(FrameworkElement obj)
      {
        Transform transform = obj.LayoutTransform;
        obj.LayoutTransform = null;
        Thickness margin = obj.Margin;

        // Zeroing left and top while keeping the right-minus-left and bottom-minus-top differences
        // puts the element at the bitmap origin; a margin of 10,5,20,15 becomes 0,0,10,10.
        obj.Margin = new Thickness(
          0,
          0,
          margin.Right - margin.Left,
          margin.Bottom - margin.Top
        );

        Size size = new Size(obj.Width, obj.Height);

        obj.Measure(size);
        obj.Arrange(new Rect(size));

        RenderTargetBitmap bmp = new RenderTargetBitmap(
          (int)obj.Width, (int)obj.Height, 96, 96, PixelFormats.Pbgra32
        );
        bmp.Render(obj);

        obj.LayoutTransform = transform;
        obj.Margin = margin;

        return bmp;
      }

      protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
      {
        // Closing the owner is queued on the dispatcher so it runs after this window's closing
        // finishes, and only when no handler cancelled it.
        base.OnClosing(e);

        if (!e.Cancel)
          this.Dispatcher.BeginInvoke(new Action(() =>
          {
            this.Owner.Close();
          }));
      }

      void OnSizeLocationChanged()
      {
          if (this.Owner == null)
              return;
        // The target origin is taken relative to the owner in device-independent units, then
        // scaled by the owner's TransformToDevice. At 144 DPI that factor is 1.5, so a 200 by 100
        // target becomes 300 by 150 pixels.
        Point pt = _placementTarget.TranslatePoint(new Point(), Owner);
        Point size = new Point(_placementTarget.ActualWidth, _placementTarget.ActualHeight);

        HwndSource ownerSrc = (HwndSource)PresentationSource.FromVisual(Owner);

        CompositionTarget ownerCT = ownerSrc.CompositionTarget;
        pt = ownerCT.TransformToDevice.Transform(pt);
        size = ownerCT.TransformToDevice.Transform(size);

        Win32.POINT posPt = new Win32.POINT(pt);
        // ClientToScreen turns the pixel point in the owner's client area into screen coordinates
        // for MoveWindow, which also takes the size in pixels.
        Win32.ClientToScreen(ownerSrc.Handle, ref posPt);

        Win32.POINT sizePt = new Win32.POINT(size);
        Win32.MoveWindow(
          ((HwndSource)PresentationSource.FromVisual(this)).Handle,
          posPt.X,
          posPt.Y,
          sizePt.X,
          sizePt.Y,
          true
        );
      }
    }
}
