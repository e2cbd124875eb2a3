/*
 * Code-behind whose Clear handler uses the clicked button's Uid as an address to find the device
 * and sets its Commands to an empty string.
 */
using System.Windows;
using System.Windows.Controls;

namespace RenbeRex.UserControls.TabConfig
{
    public partial class TORREREL_8x16A : UserControl
    {
        public TORREREL_8x16A()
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
