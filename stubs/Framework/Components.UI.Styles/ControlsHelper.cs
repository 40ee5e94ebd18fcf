// Stand-in for the styles library's control helpers (outside code).
namespace Components.UI.Styles
{
    public static class ControlsHelper
    {
        /// <summary>Ordinal (case-sensitive) comparison of two strings.</summary>
        public static bool FastEquals(string a, string b)
        {
            return string.Equals(a, b, System.StringComparison.Ordinal);
        }
    }
}
