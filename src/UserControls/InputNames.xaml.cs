/*
 * Edits the input labels of a device and sends them to it. Each text box change stores its text in
 * _SelectedVals at the slot given by the box's Tag, and key presses reveal the Save/Cancel panel.
 * Save looks up the device by the MAC shown in the MAC field, posts all output labels and the
 * edited input labels to the device's config.cgi, then starts a get-info thread for that device.
 * Cancel restores the boxes from the device's stored input labels. Each handler catches its errors
 * and writes them to GlobalData.SystemLog.
 */
using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenbeRex.UserControls
{
    /// <summary>
    /// Interaction logic for InputNames.xaml
    /// </summary>
    public partial class InputNames : UserControl
    {
        /// <summary>
        /// Edited input labels, indexed from 0 for input 1. Seventeen empty slots are made up front
        /// so that the index assignments in TextChanged work without Add.
        /// </summary>
        private ObservableCollection<string> _SelectedVals;

        public InputNames()
        {
            InitializeComponent();
            _SelectedVals = new ObservableCollection<string>();
            for (int i = 0; i < 17; i++)
            {
                _SelectedVals.Add("");
            }
        }

        /// <summary>
        /// Any key press in a box shows the Save/Cancel panel, and both Save and Cancel hide it
        /// again.
        /// </summary>
        private void TB_KeyDown(object sender, KeyEventArgs e)
        {
            SaveCancel.Visibility = Visibility.Visible;
        }

        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The box's Tag holds the 1-based input number, so a Tag of "3" writes slot 2. A
                // Tag that is not a number, or is outside 1 to 17, throws and is logged, leaving
                // _SelectedVals unchanged.
                int inputid = int.Parse(((FrameworkElement)sender).Tag.ToString());
                string text = (sender as TextBox).Text;
                _SelectedVals[inputid - 1] = text;
            }
            catch (Exception ex)
            {
                GlobalData.SystemLog.Add("5777 : " + ex.ToString());
            }
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            SaveCancel.Visibility = Visibility.Hidden;

            try
            {
                int id = GlobalData.Active_modules.GetIDByMAC(MAC.Text);

                string post_data = "";
                // These are the key prefixes for the form fields. Plain devices use il/ol, and the
                // TORREREL-RGB&010 type uses ilab/lab.
                string input_type = "il";
                string output_type = "ol";
                if (GlobalData.Active_modules.Devices[id].type == "TORREREL-RGB&010")
                {
                    input_type = "ilab";
                    output_type = "lab";
                }

                // Output labels are sent as stored in the device's OutputLabel_List, joined by &,
                // with each value URL-encoded; two outputs give ol1=...&ol2=....
                for (int j = 0; j < GlobalData.Active_modules.Devices[id].OutputCount; j++)
                {
                    if (j != 0) post_data += "&";
                    post_data += output_type + (j + 1) + "=" + WebUtility.UrlEncode(GlobalData.Active_modules.Devices[id].OutputLabel_List[j]);

                }
                // Input fields follow, each prefixed with &, taking only the first InputCount
                // edited values. With 2 outputs and 2 inputs the body becomes
                // ol1=a&ol2=b&il1=c&il2=d.
                for (int i = 0; i < GlobalData.Active_modules.Devices[id].InputCount; i++)
                {
                    post_data += "&";
                    post_data += input_type + (i + 1) + "=" + WebUtility.UrlEncode(_SelectedVals[i]);
                }
                GlobalData.SystemLog.Add(post_data);

                // The post is sent first, and a get-info thread is then started for the same
                // device index.
                HTTP_handler.CreatePostRequest(GlobalData.Active_modules.Devices[id].ip_address, "config.cgi", post_data);

                HTTP.StartThreadForGetinfo(id);
            }
            catch (Exception ex)
            {
                GlobalData.SystemLog.Add("9702 : " + ex.ToString());
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            SaveCancel.Visibility = Visibility.Hidden;
            try
            {
                //// get the current module
                int id = GlobalData.Active_modules.GetIDByMAC(MAC.Text);

                // SetCurrentValue sets Text without removing any binding on it. Only the first 12
                // boxes are reset, from InputLabel_List[0] to [11]. A shorter list throws partway,
                // so the remaining boxes keep their edits and the error is logged.
                TB1.SetCurrentValue(TextBox.TextProperty, GlobalData.Active_modules.Devices[id].InputLabel_List[0]);
                TB2.SetCurrentValue(TextBox.TextProperty, GlobalData.Active_modules.Devices[id].InputLabel_List[1]);
                TB3.SetCurrentValue(TextBox.TextProperty, GlobalData.Active_modules.Devices[id].InputLabel_List[2]);
                TB4.SetCurrentValue(TextBox.TextProperty, GlobalData.Active_modules.Devices[id].InputLabel_List[3]);
                TB5.SetCurrentValue(TextBox.TextProperty, GlobalData.Active_modules.Devices[id].InputLabel_List[4]);
                TB6.SetCurrentValue(TextBox.TextProperty, GlobalData.Active_modules.Devices[id].InputLabel_List[5]);
                TB7.SetCurrentValue(TextBox.TextProperty, GlobalData.Active_modules.Devices[id].InputLabel_List[6]);
                TB8.SetCurrentValue(TextBox.TextProperty, GlobalData.Active_modules.Devices[id].InputLabel_List[7]);
                TB9.SetCurrentValue(TextBox.TextProperty, GlobalData.Active_modules.Devices[id].InputLabel_List[8]);
                TB10.SetCurrentValue(TextBox.TextProperty, GlobalData.Active_modules.Devices[id].InputLabel_List[9]);
                TB11.SetCurrentValue(TextBox.TextProperty, GlobalData.Active_modules.Devices[id].InputLabel_List[10]);
                TB12.SetCurrentValue(TextBox.TextProperty, GlobalData.Active_modules.Devices[id].InputLabel_List[11]);

            }
            catch (Exception ex)
            {
                GlobalData.SystemLog.Add("4474 : " + ex.ToString());
            }

        }
    }
}
