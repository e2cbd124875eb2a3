/*
 * Shows and controls the outputs of one device. On load, the device found by the sender's Uid (an
 * IP) becomes the only item of icList. Text edits resize a bar beside the box. Clicks on bars,
 * borders or ellipses build OPTI text commands that toggle a shutter, relay or PWM channel, and
 * these are queued for TCP sending to the device. The click handlers take the slot number from the
 * Uid of an enclosing element and find the device through the MAC label's Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RenbeRex.UserControls
{
    /// <summary>
    /// Interaction logic for opti_outputs.xaml
    /// </summary>
    public partial class opti_outputs : UserControl
    {
        public opti_outputs()
        {
            InitializeComponent();
        }

        public void onLoad(object sender, RoutedEventArgs e)
        {
            UIElement uiElement = sender as UIElement;
            int id = GlobalData.Active_modules.GetIdByIp(uiElement.Uid);
            // Wrapping the single device in a collection lets the ItemsControl template bind to
            // it.
            icList.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<Gridline>() { GlobalData.Active_modules.Devices[id] };

        }
        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            var source = sender as TextBox;
            string text = source.Text;
            int max = 100;
            try
            {
                decimal result = int.Parse(text);
                // Maps 0 to 100 onto a bar height of 30 down to 0. For the text "40": 40/100*100 =
                // 40, then 100-40 = 60, then 60*0.3 = 18. Text that is not an integer throws and
                // is logged, leaving the height unchanged. Values above 100 give a negative
                // height, which WPF rejects with an exception that is logged the same way.
                decimal percent = (((100 - (result / max) * 100) * 0.3m));
                var parent = VisualTreeHelper.GetParent(source);
                // The bar is found by position, as the first child of the parent's third child, so
                // this depends on the element layout around the box. If that child is not a
                // Rectangle, the cast yields null and setting Height throws.
                var rectangle = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(parent, 2), 0) as Rectangle;
                rectangle.Height = (double)(decimal.Round(percent));

            }
            catch (Exception ex)
            {
                GlobalData.SystemLog.Add("3584 : " + ex.ToString());
            }

        }

        private void RectangleMouseDown(object sender, MouseButtonEventArgs e)
        {
            string channel = ((FrameworkElement)sender).Tag.ToString();
            ToggleShutter(sender, channel);

        }

        private void BorderMouseDown(object sender, MouseButtonEventArgs e)
        {
            string channel = ((FrameworkElement)sender).Tag.ToString();
            ToggleShutter(sender, channel);
        }

        /// <summary>
        /// Both mouse handlers pass the channel from Tag, but only the parent's Uid is used, as the
        /// 0-based slot. The device is found by MAC, and its IP is then mapped back to an index. A
        /// stored shutter state above 0 sends 0, otherwise 100; for example, slot 0 at 40 sends
        /// "OPTI,MOVE,1,1,0\r".
        /// </summary>
        private void ToggleShutter(object sender, string channel)
        {
            UIElement uiElement = VisualTreeHelper.GetParent((DependencyObject)sender) as UIElement;
            int uid = int.Parse(uiElement.Uid);
            string mac = MAC.Tag.ToString();
            string targetip = GlobalData.Active_modules.Devices[GlobalData.Active_modules.GetIDByMAC(mac)].ip_address;
            int index = GlobalData.Active_modules.GetIdByIp(targetip);
            int shutter = GlobalData.Active_modules.Devices[index].ShutterStates[uid];
            shutter = shutter > 0 ? 0 : 100;
            string sData = "OPTI,MOVE," + (uid + 1) + ",1," + shutter + "\r";
            GlobalData.TCPSendQueueAdd(targetip, sData);
        }

        private void EllipseMouseDown(object sender, MouseButtonEventArgs e)
        {

            int channel = int.Parse(((FrameworkElement)sender).Tag.ToString());
            // The ellipse sits two levels below the element whose Uid holds the 0-based slot. The
            // ellipse's own Tag is the 1-based channel, hence the channel - 1 indexing below.
            UIElement uiElement = VisualTreeHelper.GetParent((DependencyObject)sender) as UIElement;
            uiElement = VisualTreeHelper.GetParent(uiElement) as UIElement;
            int uid = int.Parse(uiElement.Uid);
            string mac = MAC.Tag.ToString();
            string targetip = GlobalData.Active_modules.Devices[GlobalData.Active_modules.GetIDByMAC(mac)].ip_address;
            int index = GlobalData.Active_modules.GetIdByIp(targetip);

            int state = 0;
            string sData = "";
            // Slots reported as 4xPWM toggle the channel level between 0 and 255 using that
            // channel's ramp rate. Any other slot toggles a relay between 0 and 1; for example,
            // slot 2, channel 3 with the relay off sends "OPTI,OUT,3,3,1\r".
            if (GlobalData.Active_modules.Devices[index].Nanos[uid] == "4xPWM")
            {
                state = GlobalData.Active_modules.Devices[index].PWMLevels[uid][channel - 1];
                state = state > 0 ? 0 : 255;
                sData = "OPTI,RAMP," + (uid + 1) + "," + channel.ToString() + "," + state + "," + GlobalData.Active_modules.Devices[index].RampRates[uid][channel-1].ToString() + "\r";
            }
            else
            {
                state = GlobalData.Active_modules.Devices[index].RelayStates[uid][channel - 1];
                state = state > 0 ? 0 : 1;
                sData = "OPTI,OUT," + (uid + 1) + "," + channel.ToString() + "," + state + "\r";
            }


            // The command is added to the send queue rather than written directly, and the
            // displayed state is not changed here.
            GlobalData.TCPSendQueueAdd(targetip, sData);
        }




    }
}
