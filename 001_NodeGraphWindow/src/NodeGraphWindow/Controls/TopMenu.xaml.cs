using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace NodeGraphWindow.Controls
{
    /// <summary>
    /// The main window's menu bar: each entry raises its event, which MainWindow handles; it
    /// shows the composition's name and opens the About window itself.
    /// </summary>
    public partial class TopMenu : UserControl
    {
        /// <summary>
        /// The About window while it is open; null before the first click and after it closes.
        /// </summary>
        private About about;

        public event EventHandler NewGraph;
        public event EventHandler LoadGraph;
        public event EventHandler ImportGraph;
        public event EventHandler ExportGraphAs;
        public event EventHandler SaveCurrentGraph;
        public event EventHandler SaveGraph;
        public event EventHandler SaveAsGraph;
        public event EventHandler Undo;
        public event EventHandler Redo;
        public event EventHandler ShowQuickStart;
        public event EventHandler ShowIOMap;
        public event EventHandler ChangeBackground;
        public event EventHandler ManualModeOn;
        public event EventHandler ManualModeOff;
        public event EventHandler AutoArrangeOn;
        public event EventHandler BeginPresentation;

        /// <summary>
        /// Write-only: setting it only changes the displayed name.
        /// </summary>
        public string GraphName
        {
            set { tbGraphName.Text = value; }
        }

        public TopMenu()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens a web address in the browser.
        /// </summary>
        public void OpenLink(string url)
        {
            // The address is passed to Process.Start as the program to run; a failure to start it
            // throws here and is not caught.
            Process.Start(url);
        }

        /// <summary>
        /// The handler arrives as a copy, so a subscriber removed after the null check cannot cause
        /// a NullReferenceException; with no subscriber a click does nothing.
        /// </summary>
        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each entry raises its event with this control as sender, not the clicked menu item.
        /// </summary>
        private void NewGraph_Click(object sender, RoutedEventArgs e) { Raise(NewGraph); }
        private void LoadGraph_Click(object sender, RoutedEventArgs e) { Raise(LoadGraph); }
        private void ImportGraph_Click(object sender, RoutedEventArgs e) { Raise(ImportGraph); }
        private void ExportGraphAs_Click(object sender, RoutedEventArgs e) { Raise(ExportGraphAs); }
        private void SaveCurrentGraph_Click(object sender, RoutedEventArgs e) { Raise(SaveCurrentGraph); }
        private void SaveGraph_Click(object sender, RoutedEventArgs e) { Raise(SaveGraph); }
        private void SaveAsGraph_Click(object sender, RoutedEventArgs e) { Raise(SaveAsGraph); }
        private void Undo_Click(object sender, RoutedEventArgs e) { Raise(Undo); }
        private void Redo_Click(object sender, RoutedEventArgs e) { Raise(Redo); }
        private void ShowQuickStart_Click(object sender, RoutedEventArgs e) { Raise(ShowQuickStart); }
        private void ShowIOMap_Click(object sender, RoutedEventArgs e) { Raise(ShowIOMap); }
        private void ChangeBackground_Click(object sender, RoutedEventArgs e) { Raise(ChangeBackground); }
        private void ManualModeOn_Click(object sender, RoutedEventArgs e) { Raise(ManualModeOn); }
        private void ManualModeOff_Click(object sender, RoutedEventArgs e) { Raise(ManualModeOff); }
        private void AutoArrangeOn_Click(object sender, RoutedEventArgs e) { Raise(AutoArrangeOn); }
        private void BeginPresentation_Click(object sender, RoutedEventArgs e) { Raise(BeginPresentation); }

        /// <summary>
        /// About hides itself on OK, so the same window is shown again until it is closed.
        /// </summary>
        private void About_Click(object sender, RoutedEventArgs e)
        {
            if (about == null)
            {
                about = new About();
                // The owner keeps About above the main window and closes it with the main window;
                // outside any window GetWindow gives null and About has no owner.
                about.Owner = Window.GetWindow(this);
                // A closed Window cannot be shown again, so clearing the field makes the next
                // click create a new one.
                about.Closed += (a, b) => about = null;
            }
            about.Show();
            // Activate brings an already open window to the front; Show alone does not.
            about.Activate();
        }
    }
}
