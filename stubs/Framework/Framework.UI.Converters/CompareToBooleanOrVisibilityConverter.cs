// Stand-in for the framework's converter that compares a value with its parameter (outside code).
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Framework.UI.Converters
{
    public class CompareToBooleanOrVisibilityConverter : IValueConverter
    {
        public enum CompareTypeEnum { Equals }

        public enum ResultTypeEnum { Visibility = 1 }

        public CompareTypeEnum CompareType { get; set; }

        public ResultTypeEnum ResultType { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool equal = Equals(value, parameter) || (value != null && parameter != null && value.ToString() == parameter.ToString());
            bool result = CompareType == CompareTypeEnum.Equals ? equal : !equal;
            if (ResultType == ResultTypeEnum.Visibility)
                return result ? Visibility.Visible : Visibility.Collapsed;
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
