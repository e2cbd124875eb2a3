/*
 * Code-behind whose Clear handler reads a device IP from the clicked button's Uid, finds that
 * device's id and empties its Commands string.
 */
using System.Windows;
using System.Windows.Controls;

namespace RenbeRex.UserControls.TabConfig;

public partial class TORREREL_12xDIO
{
    public TORREREL_12xDIO()
    {
        InitializeComponent();
    }

    public void Clear(object sender, RoutedEventArgs args)
    {
        var clear = sender as Button;
        var ip = clear.Uid;
        var id = GlobalData.Active_modules.GetIdByIp(ip);
        GlobalData.Active_modules.Devices[id].Commands = "";
    }
}
