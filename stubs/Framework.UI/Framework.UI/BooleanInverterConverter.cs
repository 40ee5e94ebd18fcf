// Stand-in for the framework's converter that negates a bool (outside code).
using System;
using System.Globalization;
using System.Windows.Data;

namespace Framework.UI
{
    public class BooleanInverterConverter : IValueConverter
    {
        public static BooleanInverterConverter Instance { get; } = new BooleanInverterConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
