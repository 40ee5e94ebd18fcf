// Stand-in for the framework's culture-fixed number conversion (outside code): numbers as text in the invariant culture.
using System.Globalization;

namespace Framework.UI
{
    public static class FixedConvert
    {
        public static readonly CultureInfo Cult = CultureInfo.InvariantCulture;

        /// <summary>The number the text holds; 0 when it holds none.</summary>
        public static double ToDouble(string text)
        {
            double value;
            return double.TryParse(text, NumberStyles.Float, Cult, out value) ? value : 0;
        }
    }
}
