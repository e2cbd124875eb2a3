/*
 * Header user control whose logs button click handler shows a debug instance.
 */
using System.Windows;
using System.Windows.Controls;

namespace RenbeRex.UserControls
{
    /// <summary>
    /// Interaction logic for header.xaml
    /// </summary>
    public partial class header : UserControl
    {
        public header()
        {
            InitializeComponent();
        }

        private void LogsButton_Click(object sender, RoutedEventArgs e)
        {
            // Each click creates a fresh instance and keeps no reference to it, so repeated clicks
            // open separate ones.
            new debug().Show();
        }
    }
}
