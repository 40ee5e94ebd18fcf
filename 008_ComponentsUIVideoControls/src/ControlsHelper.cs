using System.Text.RegularExpressions;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Reads numbers out of display texts and checks sizes for the controls of this part.
    /// </summary>
    internal static class ControlsHelper
    {
        /// <summary>The digits of the text as a number, e.g. "Width:  2" gives 2; 0 when it has none.</summary>
        public static int ExtractNumbersAsInt(this string text)
        {
            int.TryParse(Regex.Replace(text ?? string.Empty, "[^0-9]", string.Empty), out var value);
            return value;
        }

        /// <summary>True for a size that is not set (NaN) or zero.</summary>
        public static bool IsZeroOrNaN(double value)
        {
            return double.IsNaN(value) || value == 0;
        }
    }
}
