using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RenbeRex.UserControls.TabConfig
{
    public partial class TORREREL_12xMZT : UserControl
    {
        public TORREREL_12xMZT()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Empties the pending command string of the device whose address is held in the button's
        /// Uid, so the caller must set that Uid before a click.
        /// </summary>
        public void Clear(object sender, RoutedEventArgs args)
        {
            Button button = sender as Button;
            int id = (GlobalData.Active_modules.GetIdByIp(button.Uid));
            GlobalData.Active_modules.Devices[id].Commands = "";
        }
        public void EllipseMouseDown(object sender, RoutedEventArgs args)
        {
            Ellipse element = sender as Ellipse;

            string address = element.Uid;
            int id = GlobalData.Active_modules.GetIdByIp(address);
            // Red is the fill while the channel's lp is on, so red sends 0 and any other fill sends
            // 1; the fill itself is not changed here.
            int status = element.Fill.ToString() == Brushes.Red.ToString() ? 0 : 1;
            // The ellipse Tag is the channel number, for example Tag 3 on red gives "FN,LP,3,0".
            string command =  "FN,LP," + element.Tag?.ToString() + "," + status.ToString();
            GlobalData.TCPSendQueueAdd(address, command);
        }
    }
}
