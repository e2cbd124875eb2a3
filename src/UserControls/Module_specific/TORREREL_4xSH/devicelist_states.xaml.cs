/*
 * Keeps four bar rectangles in step with four level text fields: any text change re-reads every
 * level and resets every bar height, logging failures instead of throwing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenbeRex.UserControls.Module_specific.TORREREL_4xSH {

    /// <summary>
    /// The state slider view shown in the device list
    /// </summary>
    public partial class devicelist_states : UserControl {

        /// <summary>
        /// Constructor 
        /// </summary>
		public devicelist_states() {

            InitializeComponent();
        }

        /// <summary>
        /// A level text has been changed
        /// </summary>
        private void TextChanged(object sender, TextChangedEventArgs e) {

            try {

                // All four texts are parsed before any height is set, so one unreadable field
                // leaves every bar unchanged.
                int value1 = int.Parse(Level_0.Text);
                int value2 = int.Parse(Level_1.Text);
                int value3 = int.Parse(Level_2.Text);
                int value4 = int.Parse(Level_3.Text);

                // Height falls as the level rises, 0.3 per point: level 100 gives 0, level 40
                // gives 18, level 0 gives 30.
                Rectangle0.Height = Math.Round((100 - value1) * 0.3);
                Rectangle1.Height = Math.Round((100 - value2) * 0.3);
                Rectangle2.Height = Math.Round((100 - value3) * 0.3);
                Rectangle3.Height = Math.Round((100 - value4) * 0.3);
            }
            catch (Exception ex) {

                GlobalData.SystemLog.Add("3584 : " + ex.ToString());
            }
        }
    }
}
