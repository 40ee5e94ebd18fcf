using System;
using System.Globalization;
using System.Windows.Data;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Converts a value to its string, or to an infinity sign when it is longer than three characters.
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class NumericLabelToInfinityConverter : IValueConverter
    {
        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // Anything whose string form is longer than three characters shows as ∞. For example,
            // a count of 1000 shows ∞, while 999 shows "999".
            if (value != null && value.ToString().Length > 3)
            {
                return "∞";
            }

            if (value != null)
            {
                return value.ToString();
            }

            // A null value returns the integer 0, not a string.
            return 0;
        }

        /// <summary>
        /// Converts back. Not supported.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
