/*
 * Edits one numeric option through a combo box whose selected index is the value sent to a device.
 * Closing the drop-down compares the selected index with the bound Value and shows the tick and
 * cross buttons only when they differ. The tick walks up the visual tree to find the row and the
 * host element. It then builds a command from SetCommand, an optional one-based row number and the
 * selected index, and queues it over TCP to Address, or to the host's Uid when Address is null.
 * The cross puts the selection back to Value.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
namespace RenbeRex.UserControls;
/// <summary>
/// Interaction logic for TCPSetParamComboBox.xaml
/// </summary>
public partial class TCPSetParamComboBox : UserControl
{
    public string SetCommand { get; set; }

    public string Type { get; set; }
    public static readonly DependencyProperty ValueProperty =
    DependencyProperty.Register("Value", typeof(object), typeof(TCPSetParamComboBox), new PropertyMetadata(null));
    public int Value
    {
        get { return (int)GetValue(ValueProperty); }
        set { SetValue(ValueProperty, value); }
    }
    public static readonly DependencyProperty AddressProperty =
    DependencyProperty.Register("Address", typeof(object), typeof(TCPSetParamComboBox), new PropertyMetadata(null));
    public object Address
    {
        get { return GetValue(AddressProperty); }
        set { SetValue(AddressProperty, value); }
    }
    public TCPSetParamComboBox()
    {
        InitializeComponent();
        LayoutRoot.DataContext = this;
    }
    /// <summary>
    /// Set only when the drop-down closes, and both button handlers read it, so the drop-down must
    /// have closed once before either button can act.
    /// </summary>
    private ComboBox cmb;
    private void DropDownClosed(object sender, EventArgs e)
    {
        try
        {
            cmb = sender as ComboBox;
            // Compared as text: with Value 3, closing on index 3 hides the buttons and any other
            // index shows them.
            if (Value.ToString() != cmb.SelectedIndex.ToString())
            {
                this.TickButton.Visibility = Visibility.Visible; this.XButton.Visibility = Visibility.Visible;
            }
            else
            {
                this.TickButton.Visibility = Visibility.Collapsed; this.XButton.Visibility = Visibility.Collapsed;
            }
        }
        catch (Exception f) { GlobalData.SystemLog.Add("9168 : " + f); }
    }
    /// <summary>
    /// Queues the set-command built from SetCommand, the selected index and a target address.
    /// </summary>
    private void TickButton_Click(object sender, RoutedEventArgs e)
    {
        string s = SetCommand;

        // The row is the sixth ancestor of the clicked button, and the element whose Uid is the
        // target address is the twelfth, so these fixed depths depend on the host's nesting.
        UIElement ancestor = VisualTreeHelper.GetParent(sender as DependencyObject) as UIElement;
        ancestor = VisualTreeHelper.GetParent(ancestor) as UIElement;
        ancestor = VisualTreeHelper.GetParent(ancestor) as UIElement;
        ancestor = VisualTreeHelper.GetParent(ancestor) as UIElement;
        ancestor = VisualTreeHelper.GetParent(ancestor) as UIElement;

        UIElement row = VisualTreeHelper.GetParent(ancestor) as UIElement;
        ancestor = VisualTreeHelper.GetParent(row) as UIElement;
        ancestor = VisualTreeHelper.GetParent(ancestor) as UIElement;
        ancestor = VisualTreeHelper.GetParent(ancestor) as UIElement;
        ancestor = VisualTreeHelper.GetParent(ancestor) as UIElement;
        ancestor = VisualTreeHelper.GetParent(ancestor) as UIElement;
        ancestor = VisualTreeHelper.GetParent(ancestor) as UIElement;

        string ip = ancestor.Uid;

        if (SetCommand.Contains("OPTI,SENSORSELECT"))
        {
            // The row's Uid must parse as an integer; it is sent one-based, so a Uid of 0 inserts
            // "1,".
            int r = int.Parse(row.Uid) + 1;
            // The row number goes in at fixed character index 18, or 17 for SETFANSPEED; for
            // example, row Uid 2 inserts "3," there before the selected index is appended.
            s = SetCommand.Insert(18, r.ToString() + ",");
        }
        else if (SetCommand.Contains("OPTI,SETFANSPEED"))
        {
            int r = int.Parse(row.Uid) + 1;
            s = SetCommand.Insert(17, r.ToString() + ",");
        }
        // An explicit Address wins over the address read from the ancestor's Uid; with index 4 the
        // queued text is the command plus "4".
        if (this.Address != null)
        {   
            GlobalData.TCPSendQueueAdd(this.Address.ToString(), s + cmb.SelectedIndex.ToString());
        }
        else
        {
            GlobalData.TCPSendQueueAdd(ip, s + cmb.SelectedIndex.ToString());
        }
         
        this.TickButton.Visibility = Visibility.Collapsed; this.XButton.Visibility = Visibility.Collapsed;
    }
    private void XButton_Click(object sender, RoutedEventArgs e)
    {
        // Restores the last confirmed selection: Value is turned into text and parsed back to an
        // index.
        cmb.SelectedIndex = int.Parse(Value.ToString());

        this.TickButton.Visibility = Visibility.Collapsed; this.XButton.Visibility = Visibility.Collapsed;
    }
}
