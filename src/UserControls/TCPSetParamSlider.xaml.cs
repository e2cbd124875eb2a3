/*
 * Sends a rounded slider value to a device over TCP once the user releases the thumb, so positions
 * passed through during a drag are not sent. Address must be set, because its text is the queue
 * target.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenbeRex.UserControls;
/// <summary>
/// Interaction logic for TCPSetParamSlider.xaml
/// </summary>
public partial class TCPSetParamSlider : UserControl
{
    public string SetCommand { get; set; }
    public static readonly DependencyProperty ValueProperty =
    DependencyProperty.Register("Value", typeof(object), typeof(TCPSetParamSlider), new PropertyMetadata(null));
    public object Value
    {
        get { return GetValue(ValueProperty); }
        set { SetValue(ValueProperty, value); }
    }
    public static readonly DependencyProperty AddressProperty =
    DependencyProperty.Register("Address", typeof(object), typeof(TCPSetParamSlider), new PropertyMetadata(null));
    public object Address
    {
        get { return GetValue(AddressProperty); }
        set { SetValue(AddressProperty, value); }
    }
    private bool dragStarted = false;
    public TCPSetParamSlider()
    {
        InitializeComponent();
        LayoutRoot.DataContext = this;
    }

   
    private void S1_ValueChanged(object sender, RoutedEventArgs args)
    {
       
    }
    private void Slider_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
    {

        dragStarted = true;
    }
    /// <summary>
    /// Only a thumb drag raises this, so changes that do not come from dragging, such as keyboard
    /// steps, queue nothing here.
    /// </summary>
    private void Slider_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
    {
        dragStarted = false;
        var slider = sender as Slider;

        // Math.Round rounds halves to even by default: 37.6 sends SetCommand followed by "38",
        // while 2.5 sends "2".
        GlobalData.TCPSendQueueAdd(Address.ToString(), SetCommand + Math.Round(slider.Value));
    }



}
