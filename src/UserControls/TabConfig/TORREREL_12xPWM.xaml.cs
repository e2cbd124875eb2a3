/*
 * Code-behind for a panel whose Clear handler empties the Commands text of the device whose
 * address is the button's Uid, and whose slider sends a ramp level when a drag ends.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace RenbeRex.UserControls.TabConfig
{
    public partial class TORREREL_12xPWM : UserControl
    {
        public TORREREL_12xPWM()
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
            // The Tag holds the address and the Uid the channel; a value of 42.6 rounds to 43.
            GlobalData.TCPSendQueueAdd((slider.Tag).ToString(), "FN,RAMP," + slider.Uid + "," + Math.Round(slider.Value).ToString());
        }
    }

    

}
