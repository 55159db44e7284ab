/*
 * Runs a slide show over the graph's nodes. SetNodeStates keeps and sorts the nodes that have a
 * presentation order, and StartPresentation opens the first one as a window owned by the main
 * window. Next and Prev close the current slide window and open a new one for the neighbouring
 * index; the on-screen buttons, the arrow and page keys in each slide, and a two-second timer in
 * auto mode all call them. Hide and Unhide park and resume the show at the same index, while
 * FinishPresentation closes it and empties the list. SetNodeStates must run first:
 * StartPresentation reads nodeStates[0], so a null or empty list throws there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Graphite.Windows;
using System.Timers;

namespace Graphite.Controls
{
    /// <summary>
    /// Interaction logic for PresentationControl.xaml
    /// </summary>
    public partial class PresentationControl : UserControl
    {
        #region members
        /// <summary>
        /// Position of the slide being shown, kept between 0 and maxIndex - 1 by Next and Prev, and
        /// left untouched by Hide so Unhide reopens the same slide.
        /// </summary>
        private int index = 0;
        private List<NodeState> nodeStates;
        /// <summary>
        /// Slide count taken when SetNodeStates runs; Next wraps or finishes once index reaches it.
        /// </summary>
        private int maxIndex;
        /// <summary>
        /// Window of the slide on screen; Next, Prev and Hide close it before another is opened,
        /// and FinishPresentation sets it to null.
        /// </summary>
        private FadedWindow currentWindow;
        /// <summary>
        /// Last window built by LoadPopupWindow; ShowPopup and HidePopup change its visibility.
        /// </summary>
        private FadedWindow wnd;
        /// <summary>
        /// Interval in milliseconds between automatic advances; StartAutoPresentation starts it and
        /// FinishPresentation stops it.
        /// </summary>
        private Timer nextTimer = new Timer(2000);
        private bool loop;

        /// <summary>
        /// Raised when W is released in a slide window; B raises BlackBlank.
        /// </summary>
        public event Action WhiteBlank;
        public event Action BlackBlank;


        private bool isHided = false;
        public bool IsHided
        {
            get { return isHided; }
            set { isHided = value; }
        }

        /// <summary>
        /// Raised by both FinishPresentation and Hide, so listeners also hear it when the show is
        /// only parked.
        /// </summary>
        public event Action FinishPresentationEvent;

        public NodeState CurrentNode
        {
            get
            {
                return nodeStates[index];
            }
        }


        #endregion
        public PresentationControl()
        {
            InitializeComponent();
            // System.Timers fires on a thread-pool thread, so Next is marshalled to the UI thread
            // because it creates and closes windows. While the show is hidden no slide is opened,
            // and Unhide resumes it.
            nextTimer.Elapsed += new ElapsedEventHandler((a, b) =>
                {
                    this.Dispatcher.Invoke(new Action(() =>
                        {   if (!IsHided) Next();
                        }), null);
                });
   
        }

        public void SetNodeStates(List<NodeState> states)
        {
            // Nodes with PresentationOrder 0 are left out, and the rest are sorted ascending, so
            // orders 3, 0, 1 give the slides 1 then 3. ToList makes a new list, so
            // FinishPresentation's Clear leaves the caller's list alone.
            nodeStates = states.Where(s => s.Node.PresentationOrder != 0).OrderBy(n => n.Node.PresentationOrder).ToList();
            maxIndex = nodeStates.Count();
        }

        public void StartAutoPresentation()
        {
            // The timer starts before the first slide opens, and its first tick after two seconds
            // moves to the second slide; repeat is true, so the show wraps instead of ending.
            nextTimer.Start();
            StartPresentation(true);

        }

        public void StartPresentation(bool repeat)
        {
            loop = repeat;
            index = 0;
            // index is reset to 0 here, so a restarted show always begins at the first slide.
            currentWindow = LoadPopupWindow(nodeStates[index]);
            currentWindow.Show();
        }

        private void Next()
        {
            index++;
            // With 3 slides, Next from index 2 makes it 3, which is past maxIndex - 1 = 2, so the
            // show either wraps to slide 0 or finishes, depending on loop.
            if (index > maxIndex - 1)
            {
                if (!loop)
                    FinishPresentation();
                else
                {
                    index = 0;
                    currentWindow.Close();
                    currentWindow = LoadPopupWindow(nodeStates[index]);
                    currentWindow.Show();
                }
            }
            else
            {
                currentWindow.Close();

                currentWindow = LoadPopupWindow(nodeStates[index]);

                currentWindow.Show();

            }
        }
        private void Prev()
        {
            index--;
            // At the first slide, Prev takes index to -1 and resets it to 0, and the open window
            // stays as it is.
            if (index < 0)
                index = 0;
            else
            {
                currentWindow.Close();
                currentWindow = LoadPopupWindow(nodeStates[index]);
                currentWindow.Show();
            }

        }

        public void Hide()
        {
            // The node of the current slide is highlighted on the canvas while the show is parked;
            // Unhide drops the highlight.
            CurrentNode.Visual.Highlight();
            IsHided = true;
            currentWindow.Close();
            this.Visibility = System.Windows.Visibility.Collapsed;
            if (FinishPresentationEvent != null)
                FinishPresentationEvent();

        }

        public void Unhide()
        {
            CurrentNode.Visual.DropHighlight();
            // A fresh window is built for the saved index, because Hide closed the old one.
            currentWindow = LoadPopupWindow(nodeStates[index]);
            currentWindow.Show();
            // The flag is cleared only after the slide is shown again, and from then on timer
            // ticks advance the show again.
            IsHided = false;
            this.Visibility = System.Windows.Visibility.Visible;
        }

        public void ShowPopup()
        {
            // Only a slide that is showing is shown and hidden with the blank screen.
            if (currentWindow == null || IsHided)
                return;
            wnd.Visibility = System.Windows.Visibility.Visible;
        }

        public void HidePopup()
        {
            if (currentWindow == null || IsHided)
                return;
            wnd.Visibility = System.Windows.Visibility.Collapsed;
        }

        private FadedWindow LoadPopupWindow(NodeState n)
        {
            // PresentMedia takes priority over Resource; Resource is used only when PresentMedia
            // is null or empty.
            string path = string.IsNullOrEmpty(n.Node.PresentMedia) ? n.Node.Resource : n.Node.PresentMedia;
            if(path is string)
                {
                    // Image-URL and web nodes skip the extension check, and for other node types
                    // the path is read as a file name.
                    if (n.Node.Type != NodeType.ImageURL && n.Node.Type != NodeType.Web)
                    {
                        FileInfo modelFile = new FileInfo(path);
                        switch (modelFile.Extension.ToLower())
                        {
                            case ".pdf":
                            case ".doc":
                            case ".docx":
                            case ".xls":
                            case ".xlsx":
                            case ".ppt":
                            case ".pptx":
                            case ".odt":
                            case ".ods":
                            case ".odp":
                            case ".pak":
                            case ".mesh":
                                // Document-type files are shown only through their PresentMedia;
                                // without it a message says so, and the show goes on with an
                                // empty slide.
                                if (string.IsNullOrEmpty(n.Node.PresentMedia))
                                    MessageBox.Show("I'm sorry, the presentation media is not available.");
                                break;
                        }
                    }
                    wnd = new PresentationSlide();
                }

                // Each slide is a new window, so its handlers are added once.
                wnd.KeyUp += new KeyEventHandler((sender, e) =>
                    {
                        if (e.Key == Key.W)
                        {
                            if (WhiteBlank != null)
                                WhiteBlank();
                        }
                        if (e.Key == Key.B)
                        {
                            if (BlackBlank != null)
                                BlackBlank();
                        }
                    });

                wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // The slide is 80% of the main window's current width and height, centred on it,
                // and starts fully transparent.
                wnd.Width = Application.Current.MainWindow.ActualWidth * 0.8;
                wnd.Height = Application.Current.MainWindow.ActualHeight * 0.8;
                wnd.Opacity = 0;
                wnd.Owner = Application.Current.MainWindow;
                wnd.IsPresenetationMode = true;
                // Escape ends the show, Left or PageUp goes back, and Right or PageDown goes
                // forward.
                wnd.KeyDown += new KeyEventHandler((sender, e) =>
                    {
                        if (e.Key == Key.Escape)
                        {
                            FinishPresentation();
                        }
                        else if (e.Key == Key.Left || e.Key == Key.PageUp)
                            Prev();
                        else if (e.Key == Key.Right || e.Key == Key.PageDown)
                            Next();
                    });
                // The window receives the chosen PresentMedia or Resource path.
                wnd.ResourcePath = path as string;
                return wnd;
        }

        /// <summary>
        /// Back button in the control's layout.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Prev();
        }

        /// <summary>
        /// Forward button in the control's layout.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Next();
        }
        public void FinishPresentation()
        {
            currentWindow.Close();
            // Clearing the list ends the show's data; a new SetNodeStates is needed before the
            // next StartPresentation.
            nodeStates.Clear();
            currentWindow = null;
            // Hidden keeps the control's layout space, unlike the Collapsed that Hide uses.
            this.Visibility = System.Windows.Visibility.Hidden;
            nextTimer.Stop();
            if (FinishPresentationEvent != null)
                FinishPresentationEvent();

        }

        /// <summary>
        /// Exit only parks the show through Hide, keeping the list and index, while Stop ends it.
        /// </summary>
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            FinishPresentation();
        }
    }
}
