// Stand-in for the debug library's shared converters that XAML names (outside code).
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FrameWork.Debug.CLR
{
    public static class Statics
    {
        public static IValueConverter TrueToVisibilityConverter { get; } = new BoolToVisibility(true, Visibility.Collapsed);
        public static IValueConverter FalseToVisibilityConverter { get; } = new BoolToVisibility(false, Visibility.Collapsed);
        public static IValueConverter FalseToHiddenConverter { get; } = new BoolToVisibility(true, Visibility.Hidden);

        /// <summary>Visible when the value equals the visible value, else the hidden kind.</summary>
        private class BoolToVisibility : IValueConverter
        {
            private readonly bool m_VisibleWhen;
            private readonly Visibility m_Hidden;

            public BoolToVisibility(bool visibleWhen, Visibility hidden)
            {
                m_VisibleWhen = visibleWhen;
                m_Hidden = hidden;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value is bool b && b == m_VisibleWhen ? Visibility.Visible : m_Hidden;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value is Visibility v && v == Visibility.Visible ? m_VisibleWhen : !m_VisibleWhen;
            }
        }
    }
}
