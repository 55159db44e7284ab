/*
 * Fills the About window with the running assembly's version and a license notice, choosing the
 * notice by asking the shared registration singleton whether a registered license exists. The OK
 * button hides the window instead of closing it.
 */
using System.Windows;
using System.Reflection;
using System;
using System.Deployment;

namespace NodeGraphWindow
{    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();

            Assembly assembly = Assembly.GetExecutingAssembly();
            Version version = assembly.GetName().Version;
            m_txtVersion.Text = "Version " + version.ToString();

            // Registered copies get a short two-line notice; any other status gets the longer text
            // about a commercial license.
            if (IsValidLicenseAvailable())
            {
                m_txtLicense.Text = "License: GNU General Public License\r\n" +
                    "Registered to: Maker's Notes Documentation Project";
            }
            else
            {
                m_txtLicense.Text = "License: GNU General Public License\r\n" +
                    "The underlying framework of Composer is " +
                    "licensed under the GNU GPL.\r\n\r\n" +
                    "Please contact us if you are interested in" +
                    "discussing a commercial license for this " +
                    "software.  We can be reached at " +
                    "contact@mail.example (this email address is munged" +
                    "to keep spammers from finding it), or by " +
                    "using the contact form on our web site.";
            }
        }

        public bool IsValidLicenseAvailable()
        {
            RegistrationForm.Registry sr = RegistrationForm.Registry.Instance;
            // Only the Registered status yields true; every other LicenseStatus value yields
            // false.
            if (sr.IsRegistered == RegistrationForm.LicenseStatus.Registered)
                return true;
            else
                return false;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Hiding keeps the window object alive, so the caller can show it again without
            // rebuilding it.
            Hide();
        }
    }
}
