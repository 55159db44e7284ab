using System;
using System.Windows;
using System.Windows.Threading;

namespace NodeGraphWindow
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The command-line arguments; null when there are none.
        /// </summary>
        public static string[] mArgs;

        /// <summary>
        /// Shows the splash screen while the main window loads, then the main window, which opens
        /// a composition given as the first argument.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (e.Args.Length > 0)
                mArgs = e.Args;

            Splash splash = new Splash();
            splash.Show();
            // Lets the splash screen draw before the main window is built.
            splash.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { }));

            MainWindow main = new MainWindow();
            main.Show();
            splash.Close();
        }
    }
}
