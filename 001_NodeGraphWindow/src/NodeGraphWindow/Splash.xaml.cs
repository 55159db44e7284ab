using System.Windows;
using System.Reflection;
using System;

namespace NodeGraphWindow
{
    /// <summary>
    /// Interaction logic for Splash.xaml
    /// </summary>
    public partial class Splash : Window
    {
        public Splash()
        {
            InitializeComponent();

            Assembly assembly = Assembly.GetExecutingAssembly();
            Version version = assembly.GetName().Version;
            // The version is read from the running assembly, so it matches whatever build is
            // started.
            m_txtVersion.Text = "Version " + version.ToString();

        }
    }
}
