using System.Windows;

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
        /// Shows the splash screen while the main window loads.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (e.Args.Length > 0)
                mArgs = e.Args;

            Splash splash = new Splash();
            splash.Show();
        }
    }
}
