/*
 * Code-behind for a set of channel label text boxes for one device, found by the text of the MAC
 * box. Each edit is copied into _SelectedVals at the slot given by the box's Tag, and a key press
 * shows the SaveCancel panel. Save turns the edited output labels and the device's stored input
 * labels into form data, posts it to the device and starts a refresh. Cancel reloads thirteen
 * boxes from the stored output labels. Each handler catches exceptions and writes them to
 * GlobalData.SystemLog.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace RenbeRex.UserControls
{
    /// <summary>
    /// Interaction logic for ChannelNames.xaml
    /// </summary>
    public partial class ChannelNames : UserControl
    {
        /// <summary>
        /// Pending output labels, where slot i belongs to the box whose Tag is i+1. It is filled
        /// with 17 empty strings so TextChanged can assign by index before any text exists.
        /// </summary>
        private ObservableCollection<string> _SelectedVals;

        public ChannelNames()
        {
            InitializeComponent();
            _SelectedVals = new ObservableCollection<string>();
            for (int i = 0; i < 17; i++)
            {
                _SelectedVals.Add("");
            }
        }

        private void TB_KeyDown(object sender, KeyEventArgs e)
        {
            SaveCancel.Visibility = Visibility.Visible;
        }

        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Tag holds a 1-based channel number as text. A missing or non-numeric Tag, or one
                // above 17, throws and is only logged.
                int index = int.Parse(((TextBox)sender).Tag.ToString());
                string data = (sender as TextBox).Text;
                _SelectedVals[index - 1] = data;
            }
            catch (Exception error)
            {
                GlobalData.SystemLog.Add("7549 : " + error.ToString());
            }
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            SaveCancel.Visibility = Visibility.Hidden;
            try
            {
                int index = GlobalData.Active_modules.GetIDByMAC(MAC.Text);
                string data = "";
                string output_type = "ol";
                string input_type = "il";
                // This device type uses different form keys for outputs and inputs.
                if (GlobalData.Active_modules.Devices[index].type == "TORREREL-RGB&010")
                {
                    output_type = "lab";
                    input_type = "ilab";
                }
                for (int i = 0; i < GlobalData.Active_modules.Devices[index].OutputCount; i++)
                {
                    if (i != 0) data = data + "&";
                    // The & goes only between pairs. Example: OutputCount 2 with slots "A B" and
                    // "x" gives ol1=A+B&ol2=x, since UrlEncode turns spaces into +.
                    data = data + output_type + (i + 1) + "=" + WebUtility.UrlEncode(_SelectedVals[i]); 
                }
                // Input labels are not edited here. The device's stored InputLabel_List is sent
                // unchanged, and each pair is prefixed with &.
                for (int i = 0; i < GlobalData.Active_modules.Devices[index].InputCount; i++)
                {
                    data = data + "&";
                    data = data + input_type + (i + 1) + "=" + WebUtility.UrlEncode(GlobalData.Active_modules.Devices[index].InputLabel_List[i]);
                }
                GlobalData.SystemLog.Add(data);
                // Posts the data to the device's config.cgi, then starts the info fetch for the
                // same index.
                HTTP_handler.CreatePostRequest(GlobalData.Active_modules.Devices[index].ip_address, @"config.cgi", data);
                HTTP.StartThreadForGetinfo(index);
            }
            catch (Exception error)
            {
                GlobalData.SystemLog.Add("8270 : " + error.ToString());
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            SaveCancel.Visibility = Visibility.Hidden;
            try
            {
                int index = GlobalData.Active_modules.GetIDByMAC(MAC.Text);
                // SetCurrentValue changes Text without replacing any binding, and each change
                // raises TextChanged on that box. If the list has fewer than 13 entries, it throws
                // partway through, and the boxes already set keep their new text.
                TB1.SetCurrentValue(TextBox.TextProperty, GlobalData.Active_modules.Devices[index].OutputLabel_List[0]);
                TB2.SetCurrentValue(TextBox.TextProperty, GlobalData.Active_modules.Devices[index].OutputLabel_List[1]);
                TB3.SetCurrentValue(TextBox.TextProperty, GlobalData.Active_modules.Devices[index].OutputLabel_List[2]);
                TB4.SetCurrentValue(TextBox.TextProperty, GlobalData.Active_modules.Devices[index].OutputLabel_List[3]);
                TB5.SetCurrentValue(TextBox.TextProperty, GlobalData.Active_modules.Devices[index].OutputLabel_List[4]);
                TB6.SetCurrentValue(TextBox.TextProperty, GlobalData.Active_modules.Devices[index].OutputLabel_List[5]);
                TB7.SetCurrentValue(TextBox.TextProperty, GlobalData.Active_modules.Devices[index].OutputLabel_List[6]);
                TB8.SetCurrentValue(TextBox.TextProperty, GlobalData.Active_modules.Devices[index].OutputLabel_List[7]);
                TB9.SetCurrentValue(TextBox.TextProperty, GlobalData.Active_modules.Devices[index].OutputLabel_List[8]);
                TB10.SetCurrentValue(TextBox.TextProperty, GlobalData.Active_modules.Devices[index].OutputLabel_List[9]);
                TB11.SetCurrentValue(TextBox.TextProperty, GlobalData.Active_modules.Devices[index].OutputLabel_List[10]);
                TB12.SetCurrentValue(TextBox.TextProperty, GlobalData.Active_modules.Devices[index].OutputLabel_List[11]);
                TB13.SetCurrentValue(TextBox.TextProperty, GlobalData.Active_modules.Devices[index].OutputLabel_List[12]);
            }
            catch (Exception error)
            {
                GlobalData.SystemLog.Add("6263 : " + error.ToString());
            }
        }
    }
}
