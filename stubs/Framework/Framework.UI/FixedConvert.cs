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
    
        /// <summary>Parses the text (invariant culture) into value; false, value unchanged, when it is not a number.</summary>
        public static bool ToDoubleTry(string text, ref double value)
        {
            double parsed;
            if (!double.TryParse(text, System.Globalization.NumberStyles.Float, Cult, out parsed))
                return false;
            value = parsed;
            return true;
        }
}
}
