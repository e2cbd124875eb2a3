/*
 * Code-behind for a panel with three handlers: Clear empties the Commands of the device whose
 * address is the button's Uid, a slider sends a ramp level once dragging ends, and clicking an
 * ellipse sends a dimming on or off command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RenbeRex.UserControls.TabConfig
{
    public partial class TORREREL_6x2AD : UserControl
    {
        public TORREREL_6x2AD()
        {
            InitializeComponent();
        }
        public void Clear(object sender, RoutedEventArgs args)
        {
            Button button = sender as Button;
            int id = (GlobalData.Active_modules.GetIdByIp(button.Uid));
            GlobalData.Active_modules.Devices[id].Commands = "";
        }

        private void Slider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            Slider slider = sender as Slider;
            // Here Tag is the address and Uid the channel, the reverse of the ellipse handler.
            GlobalData.TCPSendQueueAdd((slider.Tag).ToString(), "FN,RAMP," + slider.Uid + "," + Math.Round(slider.Value).ToString());
        }

        public void EllipseMouseDown(object sender, RoutedEventArgs args)
        {
            Ellipse element = sender as Ellipse;

            string address = element.Uid;
            int id = GlobalData.Active_modules.GetIdByIp(address);
            // A red fill sends OFF and any other sends ON, giving for example "FN,DIMMING,OFF,3";
            // the fill is not changed here.
            string status = element.Fill.ToString() == Brushes.Red.ToString() ? "OFF" : "ON";
            string command = "FN,DIMMING," + status + "," + element.Tag?.ToString();
            GlobalData.TCPSendQueueAdd(address, command);
        }
    }

}
