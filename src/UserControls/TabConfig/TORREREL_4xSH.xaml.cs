/*
 * Code-behind whose only handler, Clear, finds the device whose address is the clicked button's
 * Uid and sets that device's Commands to an empty string.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace RenbeRex.UserControls.TabConfig
{
    public partial class TORREREL_4xSH : UserControl
    {
        public TORREREL_4xSH()
        {
            InitializeComponent();
        }
        public void Clear(object sender, RoutedEventArgs args)
        {
            Button button = sender as Button;
            int id = (GlobalData.Active_modules.GetIdByIp(button.Uid));
            GlobalData.Active_modules.Devices[id].Commands = "";
        }
    }

}
