/*
 * Opens a device's web configuration page. The button's Tag supplies the host address, which is
 * put into an http URL and handed to the shell so that the system's default handler opens it.
 */
using System.Windows;
using System.Windows.Controls;

namespace RenbeRex.UserControls
{
    /// <summary>
    /// Interaction logic for OpenConfigSiteButton.xaml
    /// </summary>
    public partial class OpenConfigSiteButton : UserControl
    {
        public OpenConfigSiteButton()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string ip = ConfigButton.Tag.ToString();
            System.Diagnostics.ProcessStartInfo sInfo = new System.Diagnostics.ProcessStartInfo("http://admin:PASSWORD_PLACEHOLDER@" + ip + "/?")
            {
                UseShellExecute = true,
            };
            System.Diagnostics.Process.Start(sInfo);
        }
    }
}
