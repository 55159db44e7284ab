/*
 * Keeps this window sized and placed over a target element inside another window, so the browser
 * it hosts looks embedded in that window. The constructor finds the window that contains the
 * target and hooks that window's moves and the target's resizes. It shows itself, owned by that
 * window, once the window is visible. Every hooked change recomputes the target's screen rectangle
 * in device pixels and moves this native window onto it. Closing this window also closes the
 * owner.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;

namespace Graphite.Windows
{
    /// <summary>
    /// Interaction logic for WebBrowserOverlay.xaml
    /// </summary>
    public partial class WebBrowserOverlay : Window
    {
        private Window m_owner;
        private FrameworkElement m_placementTarget;
        private const string DisableScriptError = "function noError() {\r\n\treturn true;\r\n   }\r\n   window.onerror = noError;";

        public WebBrowser WebBrowser { get { return xWebBrowser; } }
        public MediaViewer.CircularProgressBar ProgressBar { get { return progressBar; } }

        /// <summary>
        /// The target must sit inside a Window's element tree, because InitializeOwner asserts that
        /// an enclosing Window was found.
        /// </summary>
        public WebBrowserOverlay(FrameworkElement placementTarget)
        {
            InitializeComponent();

            InitializeOwner(placementTarget);
            WebBrowser.Navigated += new System.Windows.Navigation.NavigatedEventHandler(WebBrowser_Navigated);
        }

        /// <summary>
        /// After a navigation, the progress bar is hidden and the browser is shown. If a document
        /// exists, the handler asks it for the IWebBrowser2 service and sets Silent to true, which
        /// turns off the browser's dialog boxes.
        /// </summary>
        void WebBrowser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            progressBar.Visibility = System.Windows.Visibility.Hidden;
            xWebBrowser.Visibility = System.Windows.Visibility.Visible;

            IServiceProvider serviceProvider = null;
            if (WebBrowser.Document != null)
                serviceProvider = (IServiceProvider)WebBrowser.Document;
            if (serviceProvider == null)
                return;

            Guid serviceGuid = SID_SWebBrowserApp;
            Guid iid = typeof(SHDocVw.IWebBrowser2).GUID;
            var webBrowser = (SHDocVw.IWebBrowser2)serviceProvider.QueryService(ref serviceGuid, ref iid);
            webBrowser.Silent = true;
        }

        private static readonly Guid SID_SWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");

        [ComImport, Guid("6d5140c1-7436-11ce-8034-00aa006009fa"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IServiceProvider
        {
            [return: MarshalAs(UnmanagedType.IUnknown)]
            object QueryService(ref Guid guidService, ref Guid riid);
        }

        /// <summary>
        /// At each step this tries the logical parent, then the visual parent, then the templated
        /// parent. It stops at the first match, at null, or at an ancestor that is not a
        /// FrameworkElement, which yields null unless that ancestor matches. For example, for a
        /// Button in a Grid in a Window, the walk goes from the Grid to the Window and returns the
        /// Window.
        /// </summary>
        public static parentItem FindParent<parentItem>(FrameworkElement obj) where parentItem : DependencyObject
        {
            DependencyObject parent = obj.Parent;
            if (parent == null) parent = VisualTreeHelper.GetParent(obj);
            if (parent == null) parent = obj.TemplatedParent;

            while (parent != null && parent is FrameworkElement && !(parent is parentItem))
            {
                FrameworkElement fe = parent as FrameworkElement;
                parent = fe.Parent;
                if (parent == null) parent = VisualTreeHelper.GetParent(fe);
                if (parent == null) parent = fe.TemplatedParent;
            }

            return parent as parentItem;

        }

        private void InitializeOwner(FrameworkElement placementTarget)
        {
            m_placementTarget = placementTarget;
            m_owner = FindParent<Window>(m_placementTarget);
            Debug.Assert(m_owner != null);
            m_owner.LocationChanged += (a, b) =>
            {
                OnSizeLocationChanged();
            };
            m_placementTarget.SizeChanged += (a, b) =>
            {
                OnSizeLocationChanged();
            };

            if (m_owner.IsVisible)
            {
                Owner = m_owner;
                Show();
                OnSizeLocationChanged();
            }
            else
            {
                // This handler stays attached, so it calls Show again each time the owner becomes
                // visible.
                m_owner.IsVisibleChanged += (a, b) =>
                {
                    if (m_owner.IsVisible)
                    {
                        Owner = m_owner;
                        Show();
                        OnSizeLocationChanged();
                    }
                };
            }
        }


        /// <summary>
        /// The owner is closed through BeginInvoke, so it closes only after this window's own close
        /// has finished. A cancelled close leaves the owner open.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!e.Cancel)
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    Owner.Close();
                }));
        }

        private void OnSizeLocationChanged()
        {
            if (m_owner == null || !m_owner.IsLoaded)
                return;
            // Worked example: a target at (10,20) with a size of 200x100 in device-independent
            // units, at 150% scaling, becomes (15,30) with a size of 300x150 in device pixels.
            // ClientToScreen then offsets that point by the screen position of the owner's client
            // area.
            Point p = m_placementTarget.TranslatePoint(new Point(), m_owner);
            Point sz = new Point(m_placementTarget.ActualWidth, m_placementTarget.ActualHeight);

            HwndSource source = (HwndSource)PresentationSource.FromVisual(m_owner);
            CompositionTarget compositionTarget = source.CompositionTarget;

            p = compositionTarget.TransformToDevice.Transform(p);
            sz = compositionTarget.TransformToDevice.Transform(sz);

            Win32.POINT tempPt = new Win32.POINT(p);

            Win32.ClientToScreen(source.Handle, ref tempPt);
            Win32.POINT adjustSz = new Win32.POINT(sz);

            Win32.MoveWindow(((HwndSource)PresentationSource.FromVisual(this)).Handle, tempPt.X, tempPt.Y,
                    adjustSz.X, adjustSz.Y, true);
        }
    }
}
