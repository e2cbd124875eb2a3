/*
 * Queues the button's Command string to a module over TCP when clicked, rewriting some OPTI
 * commands to include a channel and the device's current state. The click handler walks up the
 * visual tree from the button. The sixth ancestor's Uid is taken as a zero-based channel, and the
 * eighth ancestor's Uid is taken as the module IP used to look up the device. If Address is set,
 * it replaces that IP as the destination. Even then the IP and channel are still read from the
 * tree, so the control only works inside the expected nesting of elements.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenbeRex.UserControls
{
	/// <summary>
	/// Interaction logic for TCPControlButton.xaml
	/// </summary>
	public partial class TCPControlButton : UserControl
	{
		public string TextContent { get; set; }
		public string Command { get; set; }

		public static readonly DependencyProperty AddressProperty =
			DependencyProperty.Register(
					"Address", typeof(object), typeof(TCPControlButton)
			);

		public object Address
		{
			get
			{
				return this.GetValue(AddressProperty);
			}
			set { SetValue(AddressProperty, value); }
		}
		public TCPControlButton()
		{
			InitializeComponent();
			// DataContext is set on LayoutRoot rather than on the control itself. This lets the
			// inner XAML bind to TextContent and Command, while bindings placed on the control
			// from outside, such as Address, still resolve against the surrounding context.
			LayoutRoot.DataContext = this;
		}

		private void TheButton_Click(object sender, RoutedEventArgs e)
		{
			string newCommand = Command;
			UIElement ancestor = VisualTreeHelper.GetParent((DependencyObject)sender) as UIElement;
			ancestor = VisualTreeHelper.GetParent(ancestor) as UIElement;
			ancestor = VisualTreeHelper.GetParent(ancestor) as UIElement;
			ancestor = VisualTreeHelper.GetParent(ancestor) as UIElement;
			ancestor = VisualTreeHelper.GetParent(ancestor) as UIElement;
			// parent is the sixth ancestor and supplies the channel. Two more steps up reach the
			// element whose Uid holds the IP. Changing the XAML nesting shifts both values.
			UIElement parent = VisualTreeHelper.GetParent(ancestor) as UIElement;
			ancestor = VisualTreeHelper.GetParent(parent) as UIElement;
			ancestor = VisualTreeHelper.GetParent(ancestor) as UIElement;
			string ip = ancestor.Uid;
			int id = GlobalData.Active_modules.GetIdByIp(ip);


			if (Command.Contains("OPTI,OUT"))
			{
				int channel = int.Parse(parent.Uid);
				string[] tokens = Command.Split(',');
				int state = int.Parse(tokens[tokens.Length-1]);
				int newstate;
				// The last token of Command is a one-based output index, and the state stored
				// there is inverted. For example, "OPTI,OUT,2" on channel Uid "0" with
				// RelayStates[0][1] equal to 1 sends "OPTI,OUT,1,2,0\r".
				newstate = GlobalData.Active_modules.Devices[id].RelayStates[channel][state - 1];
				newstate = newstate > 0 ? 0 : 1;
				newCommand = "OPTI,OUT," + (channel+1).ToString() + "," + state.ToString() + "," + newstate.ToString() + "\r";
			}
			else if (Command.Contains("OPTI,SETHEATINGSP") || Command.Contains("OPTI,SETCOOLINGSP"))
			{
				int channel = int.Parse(parent.Uid);
				float temp = 0;
				if(Command.Contains("OPTI,SETHEATINGSP"))
				{
					temp = GlobalData.Active_modules.Devices[id].HeatingSetpoints[channel];
				}
				else if (Command.Contains("OPTI,SETCOOLINGSP"))
				{
					temp = GlobalData.Active_modules.Devices[id].CoolingSetpoints[channel];
				}
				
				string[] tokens;

				tokens = Command.Split(",");
				// A last token of "inc" raises the setpoint by 0.5, and any other last token
				// lowers it.
				if (tokens[tokens.Length - 1] == "inc")
				{
					temp = temp + 0.5f;
				}
				else
				{
					temp = temp - 0.5f;
				}

				newCommand = Command.Replace("inc", "");
				newCommand = newCommand.Replace("dec", "");
				// The trailing comma left after removing inc or dec is where the channel goes. For
				// example, "OPTI,SETHEATINGSP,inc" with channel 0 and a setpoint of 21.5 sends
				// "OPTI,SETHEATINGSP,1,220\r".
				newCommand = newCommand + (channel+1).ToString() + "," + (temp * 10).ToString() + "\r";
			}
			else if (Command.Contains("OPTI,MOVE"))
			{
				int channel = int.Parse(parent.Uid);
				// Index 10 is just after "OPTI,MOVE,", so "OPTI,MOVE,UP" on channel 0 becomes
				// "OPTI,MOVE,1,UP". Insert throws if Command is shorter than that.
				newCommand = Command.Insert(10,(channel+1).ToString() + ",");
			}
			else if (Command.Contains("OPTI,STOPMOVE"))
			{
				int channel = int.Parse(parent.Uid);
				// Index 14 is just after "OPTI,STOPMOVE,".
				newCommand = Command.Insert(14,(channel+1).ToString() + ",");
			}

			if (Address != null)
			{
				GlobalData.TCPSendQueueAdd(Address.ToString(), newCommand);
			}
			else
			{
				GlobalData.TCPSendQueueAdd(ip, newCommand);
			}
			
		}
	}
}
