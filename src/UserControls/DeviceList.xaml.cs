/*
 * Shows the active devices in a grid bound directly to GlobalData.Active_modules.Devices, and
 * opens a device's web page when its row is double-clicked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;

namespace RenbeRex.UserControls
{
    /// <summary>
    /// Interaction logic for DeviceList.xaml
    /// </summary>
    public partial class DeviceList : UserControl
    {
        public DeviceList()
        {
            InitializeComponent();
            DeviceDataGrid.DataContext = this;
            DeviceDataGrid.ItemsSource = GlobalData.Active_modules.Devices;
        }

        void Row_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            DataGridRow dr = sender as DataGridRow;
            GlobalData.DoubleClickedIndex = dr.GetIndex();
            // Builds an http URL with login details and the chosen device's ip_address.
            // UseShellExecute hands it to the system's default handler for http links.
            var info = new ProcessStartInfo()
            {
                FileName = "http://admin:DEVICE_PASSWORD@" + GlobalData.Active_modules.Devices[dr.GetIndex()].ip_address + "/?",
                UseShellExecute = true
            };
            Process.Start(info);
        }
    }
}
