/*
 * Shows one ellipse per input of a device. When the control's label loads, its Tag is read as a
 * MAC address, the device is looked up in GlobalData.Active_modules, and its InputCount decides
 * how many of the sixteen ellipses are made visible.
 */
using System.Windows;
using System.Windows.Controls;

namespace RenbeRex.UserControls
{
    /// <summary>
    /// Interaction logic for InputCircles.xaml
    /// </summary>
    public partial class InputCircles : UserControl
    {
        public InputCircles()
        {
            InitializeComponent();
        }

        private void onLoad(object sender, RoutedEventArgs e)
        {
            // The sender must be a Label whose Tag holds the device MAC. The MAC is turned into an
            // index into Devices to read InputCount.
            string mac = ((Label)sender).Tag.ToString();
            int inputs = GlobalData.Active_modules.Devices[GlobalData.Active_modules.GetIDByMAC(mac)].InputCount;

            // Each test reveals one more ellipse, so an InputCount of 5 shows ELLIPSE1 to
            // ELLIPSE5. Zero or less shows none, and anything above 16 still shows only the
            // sixteen. Ellipses are only made visible here, never hidden again.
            if (inputs > 0) { ELLIPSE1.Visibility = Visibility.Visible; }
            if (inputs > 1) { ELLIPSE2.Visibility = Visibility.Visible; }
            if (inputs > 2) { ELLIPSE3.Visibility = Visibility.Visible; }
            if (inputs > 3) { ELLIPSE4.Visibility = Visibility.Visible; }
            if (inputs > 4) { ELLIPSE5.Visibility = Visibility.Visible; }
            if (inputs > 5) { ELLIPSE6.Visibility = Visibility.Visible; }
            if (inputs > 6) { ELLIPSE7.Visibility = Visibility.Visible; }
            if (inputs > 7) { ELLIPSE8.Visibility = Visibility.Visible; }
            if (inputs > 8) { ELLIPSE9.Visibility = Visibility.Visible; }
            if (inputs > 9) { ELLIPSE10.Visibility = Visibility.Visible; }
            if (inputs > 10) { ELLIPSE11.Visibility = Visibility.Visible; }
            if (inputs > 11) { ELLIPSE12.Visibility = Visibility.Visible; }
            if (inputs > 12) { ELLIPSE13.Visibility = Visibility.Visible; }
            if (inputs > 13) { ELLIPSE14.Visibility = Visibility.Visible; }
            if (inputs > 14) { ELLIPSE15.Visibility = Visibility.Visible; }
            if (inputs > 15) { ELLIPSE16.Visibility = Visibility.Visible; }
        }
    }
}
