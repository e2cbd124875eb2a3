/*
 * Provides a checkbox control carrying a SetCommand string plus two bindable properties, Value and
 * Address. Setting LayoutRoot's DataContext to the control lets its XAML bind to those properties.
 * The Checked and Unchecked handlers contain no statements, so checking the box sends nothing from
 * this code.
 */
using System.Windows;
using System.Windows.Controls;

namespace RenbeRex.UserControls
{
	/// <summary>
	/// Interaction logic for TCPSetParamCheckBox.xaml
	/// </summary>
	public partial class TCPSetParamCheckBox : UserControl
	{
		public string SetCommand { get; set; }
		public object Value
		{
			get { return GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		/// <summary>
		/// Value and Address are registered as dependency properties, so a page can bind them.
		/// SetCommand is a plain property.
		/// </summary>
		public static readonly DependencyProperty ValueProperty =
			DependencyProperty.Register(
					"Value", typeof(object), typeof(TCPSetParamCheckBox)
			);

		public object Address
		{
			get
			{
				return this.GetValue(AddressProperty);
			}
			set { SetValue(AddressProperty, value); }
		}

		public static readonly DependencyProperty AddressProperty =
			DependencyProperty.Register(
					"Address", typeof(object), typeof(TCPSetParamCheckBox)
			);

		public TCPSetParamCheckBox()
		{
			InitializeComponent();
			LayoutRoot.DataContext = this;
		}

		private void CB1_Checked(object sender, RoutedEventArgs args)
		{
		}

		private void CB1_Unchecked(object sender, RoutedEventArgs args)
		{
		}
	}
}
