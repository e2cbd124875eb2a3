using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace RenbeRex.UserControls.TabConfig {

    /// <summary>
    /// The configuration page for a OPTI-LITE module
    /// </summary>
    public partial class OPTI_LITE : UserControl {

        /// <summary>
        /// Constructor for a OPTI-LITE
        /// </summary>
		public OPTI_LITE() {

            InitializeComponent();

            // The item list is published globally so other code can fill the per-row fader groups.
            GlobalData.itemsControl = icList;
        }

        /// <summary>
        /// Clear the process monitor
        /// </summary>
        public void Clear(object sender, RoutedEventArgs args) {

            Button button = sender as Button;
            int index = GlobalData.Active_modules.GetIdByIp(button.Uid);
            GlobalData.Active_modules.Devices[index].Commands = "";
        }

        /// <summary>
        /// A fader has been instructed to change by the UI
        /// </summary>
        private void Slider_DragCompleted(object sender, DragCompletedEventArgs e) {

            Slider slider = sender as Slider;
            // The slider sits in a StackPanel inside the template Grid, so two parent steps reach
            // the Grid whose Uid holds the row index.
            UIElement panel = VisualTreeHelper.GetParent(slider) as UIElement;
            UIElement grid = VisualTreeHelper.GetParent(panel) as UIElement;
            int index = GlobalData.Active_modules.GetIdByIp(slider.Tag.ToString());
            // The row index is zero-based for RampRates but sent one-based; fader Uid 1 to 4 picks
            // ramp rate 0 to 3. Row 0, fader 2 at 55.4 sends "OPTI,RAMP,1,2,55," plus
            // RampRates[0][1].
            GlobalData.TCPSendQueueAdd(slider.Tag.ToString(), "OPTI,RAMP," + (int.Parse(grid.Uid) + 1).ToString() + "," + slider.Uid + "," + Math.Round(slider.Value).ToString() + "," + GlobalData.Active_modules.Devices[index].RampRates[int.Parse(grid.Uid)][int.Parse(slider.Uid) - 1]);
        }
    }
}
