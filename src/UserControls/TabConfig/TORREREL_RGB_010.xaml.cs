/*
 * Handles the configuration page's clear button and sliders. The clear button empties the stored
 * command text of a device. Each finished slider drag becomes a ramp command, queued over TCP to
 * the device whose address is in the slider's Tag. The device is found in the active module list
 * by that address.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenbeRex.UserControls.TabConfig {

    /// <summary>
    /// The configuration page for a TORREREL-RGB-010 module
    /// </summary>
    public partial class TORREREL_RGB_010 : UserControl {

        /// <summary>
        /// Constructor for a TORREREL-RGB-010
        /// </summary>
		public TORREREL_RGB_010() {

            InitializeComponent();
        }

        /// <summary>
        /// Clear the process monitor
        /// </summary>
        public void Clear(object sender, RoutedEventArgs args) {

            Button button = sender as Button;
            // The button's Uid carries the device address used for the lookup.
            int index = GlobalData.Active_modules.GetIdByIp(button.Uid);
            GlobalData.Active_modules.Devices[index].Commands = "";
        }

        /// <summary>
        /// A fader has been instructed to change by the UI
        /// </summary>
        private void Slider_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e) {

            Slider slider = sender as Slider;
            int index = GlobalData.Active_modules.GetIdByIp(slider.Tag.ToString());
            // Only this exact type string gets the colour handling; any other device sends the
            // slider's Uid unchanged as the channel of a plain RAMP command.
            if (GlobalData.Active_modules.Devices[index].type == "TORREREL-RGB&010") {

                // The colour command always carries all three values, so the other two come from
                // the device's stored levels and only the dragged one is replaced.
                int R = GlobalData.Active_modules.Devices[index].Levels[0];
                int G = GlobalData.Active_modules.Devices[index].Levels[1];
                int B = GlobalData.Active_modules.Devices[index].Levels[2];

                if (int.Parse(slider.Uid) == 1) {
                    R = (int)slider.Value;
                    GlobalData.TCPSendQueueAdd(slider.Tag.ToString(), "FN,RGBRAMP," + R.ToString() + "," + G.ToString() + "," + B.ToString());
                } else if (int.Parse(slider.Uid) == 2) {
                    G = (int)slider.Value;
                    GlobalData.TCPSendQueueAdd(slider.Tag.ToString(), "FN,RGBRAMP," + R.ToString() + "," + G.ToString() + "," + B.ToString());
                } else if (int.Parse(slider.Uid) == 3) {
                    B = (int)slider.Value;
                    GlobalData.TCPSendQueueAdd(slider.Tag.ToString(), "FN,RGBRAMP," + R.ToString() + "," + G.ToString() + "," + B.ToString());
                } else {
                    // Sliders after the first three shift down by one, so Uid 4 is sent as channel
                    // 3.
                    GlobalData.TCPSendQueueAdd(slider.Tag.ToString(), "FN,RAMP," + (int.Parse(slider.Uid) - 1).ToString() + "," + Math.Round(slider.Value).ToString());
                }
            }
            else {
                GlobalData.TCPSendQueueAdd(slider.Tag.ToString(), "FN,RAMP," + slider.Uid + "," + Math.Round(slider.Value).ToString());
            }
        }
    }
}
