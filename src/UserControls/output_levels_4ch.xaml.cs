/*
 * Draws four channel levels as bars and toggles a channel when its bar or border is clicked. Each
 * text change recomputes the four rectangle heights from the level texts and the module type. Both
 * mouse handlers pass the element's Tag to ToggleChannel, which finds the device through the MAC
 * element's Tag and queues a command to the device's IP.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace RenbeRex.UserControls
{
	/// <summary>
	/// Interaction logic for output_levels_4ch.xaml
	/// </summary>
	public partial class output_levels_4ch : UserControl
	{
		public output_levels_4ch()
		{
			this.InitializeComponent();
		}

		private void TextChanged(object sender, TextChangedEventArgs e)
		{
			int size = 100;

			// If any level text fails to parse, for example while it is empty, the exception is
			// swallowed and all heights stay as they were.
			try
			{
				if (Mtype.Text == "TORREREL-RGB&010")
					size = 255;
				if (Mtype.Text == "TORREREL-12xRGB")
					size = 255;
				decimal dec0 = int.Parse(Level_0.Text);
				decimal dec1 = int.Parse(Level_1.Text);
				decimal dec2 = int.Parse(Level_2.Text);
				decimal dec3 = int.Parse(Level_3.Text);
				// A height of 30 means level 0 and a height of 0 means full scale, so the
				// rectangle shrinks as the level rises. With size 100, level 40 gives (100-40)*0.3
				// = 18. With size 255, level 51 gives (100-20)*0.3 = 24.
				decimal Height0 = (((100 - (dec0 / size * 100)) * 0.3m));
				decimal Height1 = (((100 - (dec1 / size * 100)) * 0.3m));
				decimal Height2 = (((100 - (dec2 / size * 100)) * 0.3m));
				decimal Height3 = (((100 - (dec3 / size * 100)) * 0.3m));
				Rectangle0.Height = (double)Math.Round(Height0);
				Rectangle1.Height = (double)Math.Round(Height1);
				Rectangle2.Height = (double)Math.Round(Height2);
				Rectangle3.Height = (double)Math.Round(Height3);

			}
			catch (Exception)
			{
			}

		}

		private void RectangleMouseDown(object sender, MouseButtonEventArgs e)
		{
			string channel = ((Rectangle)sender).Tag.ToString();
			ToggleChannel(channel);
		}

		private void BorderMouseDown(object sender, MouseButtonEventArgs e)
		{
			string channel = ((Border)sender).Tag.ToString();
			ToggleChannel(channel);
		}

		private void ToggleChannel(string channel)
		{
			string mac = MAC.Tag.ToString();
			string ip = GlobalData.Active_modules.Devices[GlobalData.Active_modules.GetIDByMAC(mac)].ip_address;
			int id = GlobalData.Active_modules.GetIDByMAC(mac);

			// Only RGBmodes[0] is checked, for every channel. A value of 2 sends RGBTOG, and any
			// other value sends TOG.
			if (GlobalData.Active_modules.Devices[id].RGBmodes[0] == 2)
			{
				GlobalData.TCPSendQueueAdd(ip, "FN,RGBTOG," + channel);
			}
			else
			{
				GlobalData.TCPSendQueueAdd(ip, "FN,TOG," + channel);
			}
		}
	}
}
