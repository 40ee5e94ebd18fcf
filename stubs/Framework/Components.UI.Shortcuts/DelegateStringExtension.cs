// Stand-in for the shortcuts library's string helper for delegated shortcut names (outside code).
namespace Components.UI.Shortcuts
{
    public static class DelegateStringExtension
    {
        /// <summary>The text with the first occurrence of oldValue replaced (unchanged when there is none).</summary>
        public static string ReplaceFirst(this string text, string oldValue, string newValue)
        {
            int i = string.IsNullOrEmpty(oldValue) ? -1 : text.IndexOf(oldValue, System.StringComparison.Ordinal);
            return i < 0 ? text : text.Substring(0, i) + newValue + text.Substring(i + oldValue.Length);
        }
    }
}
