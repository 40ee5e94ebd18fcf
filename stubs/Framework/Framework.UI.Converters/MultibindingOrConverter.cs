// Stand-in for the framework's OR converter for multi-bindings (outside code).
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Framework.UI.Converters
{
    public class MultibindingOrConverter : IMultiValueConverter
    {
        /// <summary>True when any of the values is true.</summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values != null && values.Any(v => v is bool b && b);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
