/*
 * Shows one clickable circle per output of a module and toggles that output when a circle is
 * clicked. When the control loads, it reads the module's MAC from the sender's Tag, finds the
 * device in GlobalData.Active_modules and reveals as many of its thirteen ellipses as the device
 * has outputs. A click finds the same device through the MAC element's Tag and queues a command to
 * the device's IP with GlobalData.TCPSendQueueAdd.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace RenbeRex.UserControls
{
/// <summary>
/// Interaction logic for OutputCircles.xaml
/// </summary>
public partial class OutputCircles : UserControl
{
   public OutputCircles()
   {
      InitializeComponent();
   }

   private void onLoad(object sender, RoutedEventArgs e)
   {
      // The Label's Tag is bound to the module's MAC.
      string mac = ((FrameworkElement)sender).Tag.ToString();
      // For example, an OutputCount of 5 reveals ELLIPSE1 to ELLIPSE5. A count of 13 or more
      // reveals all thirteen, and zero or less reveals none. This method only ever sets Visible,
      // so it never hides an ellipse that is already shown.
      int outputCount = GlobalData.Active_modules.Devices[GlobalData.Active_modules.GetIDByMAC(mac)].OutputCount;
      if (outputCount > 0)
      {
         ELLIPSE1.Visibility = Visibility.Visible;
      }
      if (outputCount > 1)
      {
         ELLIPSE2.Visibility = Visibility.Visible;
      }
      if (outputCount > 2)
      {
         ELLIPSE3.Visibility = Visibility.Visible;
      }
      if (outputCount > 3)
      {
         ELLIPSE4.Visibility = Visibility.Visible;
      }
      if (outputCount > 4)
      {
         ELLIPSE5.Visibility = Visibility.Visible;
      }
      if (outputCount > 5)
      {
         ELLIPSE6.Visibility = Visibility.Visible;
      }
      if (outputCount > 6)
      {
         ELLIPSE7.Visibility = Visibility.Visible;
      }
      if (outputCount > 7)
      {
         ELLIPSE8.Visibility = Visibility.Visible;
      }
      if (outputCount > 8)
      {
         ELLIPSE9.Visibility = Visibility.Visible;
      }
      if (outputCount > 9)
      {
         ELLIPSE10.Visibility = Visibility.Visible;
      }
      if (outputCount > 10)
      {
         ELLIPSE11.Visibility = Visibility.Visible;
      }
      if (outputCount > 11)
      {
         ELLIPSE12.Visibility = Visibility.Visible;
      }
      if (outputCount > 12)
      {
         ELLIPSE13.Visibility = Visibility.Visible;
      }
   }

   private void EllipseMouseDown(object sender, MouseButtonEventArgs e)
   {
      string channel = ((Ellipse)sender).Tag.ToString();
      string mac = MAC.Tag.ToString();
      string ip = GlobalData.Active_modules.Devices[GlobalData.Active_modules.GetIDByMAC(mac)].ip_address;
      int id = GlobalData.Active_modules.GetIDByMAC(mac);
      if (GlobalData.Active_modules.Devices[id].type == "TORREREL-12xPWM")
      {
         // Channel tags are one-based and Levels is zero-based, so channel "3" reads Levels[2].
         // Any level above 0 ramps the channel to 0, and a level of 0 ramps it to 255. int.Parse
         // throws if the Tag is not a number.
         int level = GlobalData.Active_modules.Devices[id].Levels[int.Parse(channel)-1] > 0 ? 0 : 255;
         GlobalData.TCPSendQueueAdd(ip, "FN,RAMP," + channel + "," + level);
      }
      else
      {
         // Module types other than the PWM one get a plain toggle, with the channel tag sent
         // unchanged.
         GlobalData.TCPSendQueueAdd(ip, "FN,TOG," + channel);
      }
   }
}
}
