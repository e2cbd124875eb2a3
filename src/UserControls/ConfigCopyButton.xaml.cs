/*
 * Button control whose click opens a new, non-modal ConfigCopy window. Each click creates a
 * separate window.
 */
using System.Windows;
using System.Windows.Controls;

namespace RenbeRex.UserControls
{
    /// <summary>
    /// Interaction logic for ConfigCopyButton.xaml
    /// </summary>
    public partial class ConfigCopyButton : UserControl
    {
        public ConfigCopyButton()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ConfigCopy win = new ConfigCopy();
            win.Show();
        }
    }
}
