using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace RenbeRex;

/// <summary>
/// Colours a state dot: true or 1 gives red, anything else gray. The 12xMZT and 6x2AD handlers
/// read the state back by comparing the Fill with red (#FFFF0000).
/// </summary>
public class StateBrushConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is true || value is 1 ? Brushes.Red : Brushes.Gray;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
