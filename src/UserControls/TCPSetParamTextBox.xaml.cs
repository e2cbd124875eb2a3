/*
 * Edits one text parameter and sends it to a device over TCP after the user confirms. Each key
 * release compares the box text with the bound Value and shows the tick and cross buttons only
 * when they differ. The tick finds the row and the host element by fixed ancestor depths and
 * inserts a one-based row number into some commands. When an Address is set, it scales calibration
 * and hysteresis values by ten before queuing the result. The cross resets the text to Value and
 * hides the buttons.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenbeRex.UserControls;
/// <summary>
/// Interaction logic for TCPSetParamTextBox.xaml
/// </summary>
public partial class TCPSetParamTextBox : UserControl
{
    public string SetCommand { get; set; }
    public static readonly DependencyProperty ValueProperty =
    DependencyProperty.Register("Value", typeof(object), typeof(TCPSetParamTextBox), new PropertyMetadata(null));
    public object Value
    {
        get { return GetValue(ValueProperty); }
        set { SetValue(ValueProperty, value); }
    }
    public static readonly DependencyProperty AddressProperty =
    DependencyProperty.Register("Address", typeof(object), typeof(TCPSetParamTextBox), new PropertyMetadata(null));
    public object Address
    {
        get { return GetValue(AddressProperty); }
        set { SetValue(AddressProperty, value); }
    }
    public TCPSetParamTextBox()
    {
        InitializeComponent();
        LayoutRoot.DataContext = this;
    }

    private void TickButton_Click(object sender, RoutedEventArgs e)
    {   
        string s = SetCommand;

        // Fixed ancestor depths: the row is six levels up and the module twelve, so changing the
        // host's nesting breaks both lookups.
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

        // SETRAMPRATE is checked on its own, while SETSHADINGTIME and SETSHADINGSTARTDELAY exclude
        // each other; each insertion starts again from SetCommand, so a later match replaces an
        // earlier one.
        if(SetCommand.Contains("OPTI,SETRAMPRATE"))
        {
            int r = int.Parse(row.Uid) + 1;
            // Row Uid 0 inserts "1," at character index 17; the shading commands below use indexes
            // 20 and 26.
            s = SetCommand.Insert(17, r.ToString()+",");
        }
        if (SetCommand.Contains("OPTI,SETSHADINGTIME"))
        {
            int r = int.Parse(row.Uid)+1;
            s = SetCommand.Insert(20, r.ToString() + ",");
        }
        else if (SetCommand.Contains("OPTI,SETSHADINGSTARTDELAY"))
        {
            int r = int.Parse(row.Uid) + 1;
            s = SetCommand.Insert(26, r.ToString() + ",");
        }
        if (this.Address != null)
        {
            // These commands send the typed value times ten: "2.5" is sent as 25. The value is
            // read with a point, as the box shows it; text that is not a number sends nothing and
            // leaves the buttons shown.
            if (SetCommand.Contains("FN,CAL") || SetCommand.Contains("FN,HYS"))
            {
                if (!float.TryParse(TB1.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out float value)) return;
                GlobalData.TCPSendQueueAdd(this.Address.ToString(), s + (value*10).ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                // Other commands send the box text exactly as typed, with no parsing or checks.
                GlobalData.TCPSendQueueAdd(this.Address.ToString(), s + TB1.Text);
            }
        }
        else
        {
            // Without an Address the text goes to the ancestor's address with no scaling.
            GlobalData.TCPSendQueueAdd(ip, s + TB1.Text);
        }
        this.TickButton.Visibility = Visibility.Collapsed; this.XButton.Visibility = Visibility.Collapsed;
    }
    private void XButton_Click(object sender, RoutedEventArgs e)
    {
        // Discards the edit by writing Value's text back; SetCurrentValue keeps any binding on the
        // text box in place.
        TB1.SetCurrentValue(TextBox.TextProperty, Value.ToString());

        this.TickButton.Visibility = Visibility.Collapsed; this.XButton.Visibility = Visibility.Collapsed;
    }
    private void TB1_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
    {
        try
        {
            // Runs on each key release, so typing back the original text hides the buttons again:
            // with Value 12, the text "125" shows them and "12" hides them. Any exception is
            // written to the system log instead of being thrown.
            if (Value.ToString() != TB1.Text)
            {
                this.TickButton.Visibility = Visibility.Visible; this.XButton.Visibility = Visibility.Visible;
            }
            else
            {
                this.TickButton.Visibility = Visibility.Collapsed; this.XButton.Visibility = Visibility.Collapsed;
            }
        }
        catch (Exception f) { GlobalData.SystemLog.Add("8720 : " + f); }
    }
}
