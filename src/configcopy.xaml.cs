/*
 * Window that copies one module's input settings and labels onto another module of the same type.
 * Both lists are bound to the shared device collection, and the button handler checks both
 * selections before sending anything. Input modes and scene numbers are added as text commands to
 * the send queue that the TCP session for the target IP reads. Labels go out as one HTTP form
 * post. Only two type names are handled; for any other type the button does nothing and shows no
 * message.
 */
using RenbeRex;
using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;

namespace RenbeRex
{
    /// <summary>
    /// Interaction logic for ConfigCopy.xaml
    /// </summary>
    public partial class ConfigCopy : Window
    {
        public ConfigCopy()
        {
            InitializeComponent();


            SourceBox.ItemsSource = GlobalData.Active_modules.Devices;
            TargetBox.ItemsSource = GlobalData.Active_modules.Devices;

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            int Source = SourceBox.SelectedIndex;
            int Target = TargetBox.SelectedIndex;

            // Index 0 is the placeholder entry, not a module, so it is rejected along with no
            // selection (-1).
            if (Source <= 0 || Target <= 0 || Source >= GlobalData.Active_modules.Devices.Count || Target >= GlobalData.Active_modules.Devices.Count)
            {
                MessageBox.Show("Invalid selection");
                return;
            }

            if (Source == Target)
            {
                MessageBox.Show("Cannot copy to itself!");
                return;
            }
            // Requiring matching types is what lets the loops below take their bounds from the
            // target's counts while indexing the source's lists.
            if (GlobalData.Active_modules.Devices[Source].type != GlobalData.Active_modules.Devices[Target].type)
            {
                MessageBox.Show("Module type mismatch!");
                return;
            }

            string IP = GlobalData.Active_modules.Devices[Target].ip_address;

            if (
                    GlobalData.Active_modules.Devices[Target].type == "TORREREL-12xIO"
                || GlobalData.Active_modules.Devices[Target].type == "TORREREL-8x16A")
            {

                try
                {
                    //Input states

                    for (int i = 0; i < GlobalData.Active_modules.Devices[Target].InputCount; i++)
                    {
                        // Input numbers are sent 1-based: index 0 with mode 3 is queued as
                        // FN,MODE,1,3. All mode commands are queued first, then all scene
                        // commands, in input order.
                        int mode = GlobalData.Active_modules.Devices[Source].InputModes[i];
                        GlobalData.TCPSendQueueAdd(IP, "FN,MODE," + (i + 1) + "," + mode);
                    }

                    for (int i = 0; i < GlobalData.Active_modules.Devices[Target].InputCount; i++)
                    {
                        int scene = GlobalData.Active_modules.Devices[Source].SceneToActivate_List[i];
                        GlobalData.TCPSendQueueAdd(IP, "FN,SCNO," + (i + 1) + "," + scene);
                    }

                    //Labels
                    string labels = "";
                    // Labels go as one form body over HTTP, output labels first, e.g. two outputs
                    // and one input give "ol1=A&ol2=B&il1=C"; each label is form-encoded.
                    for (int i = 0; i < GlobalData.Active_modules.Devices[Target].OutputCount; i++)
                    {
                        if (i != 0) labels += "&";
                        labels += "ol" + (i + 1) + "=" + WebUtility.UrlEncode(GlobalData.Active_modules.Devices[Source].OutputLabel_List[i]);
                    }

                    for (int i = 0; i < GlobalData.Active_modules.Devices[Target].InputCount; i++)
                    {
                        // Every input pair is prefixed with &, which relies on the output pairs
                        // coming first in the body.
                        labels += "&";
                        labels += "il" + (i + 1) + "=" + WebUtility.UrlEncode(GlobalData.Active_modules.Devices[Source].InputLabel_List[i]);
                    }
                    GlobalData.SystemLog.Add(labels);
                    // The post and the following StartThreadForGetinfo call for the target index
                    // run once the TCP commands are queued, possibly before those commands have
                    // been sent.
                    HTTP_handler.CreatePostRequest(IP, "config.cgi", labels);
                    HTTP.StartThreadForGetinfo(Target);

                }
                catch (Exception ex)
                {
                    // Any exception while queuing or posting shows the error text and returns, so
                    // Done appears only when every step ran without throwing.
                    MessageBox.Show("Failed" + ex.ToString());
                    return;
                }

                MessageBox.Show("Done");
            }

        }
    }
}
