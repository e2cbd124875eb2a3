using System.Windows;
using System.Windows.Controls;

namespace RenbeRex.UserControls
{
    /// <summary>
    /// ConfigCopyButton.xaml に対する相互作用ロジック
    /// </summary>
    public partial class ConfigCopyButton : UserControl
    {
        public ConfigCopyButton()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Show is modeless, so each click opens another independent copy window.
            ConfigCopy win = new ConfigCopy();
            win.Show();
        }
    }
}
