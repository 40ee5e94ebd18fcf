// Stand-in for the framework's localized string table (outside code); no table here, a key reads as itself.
namespace Framework.UI.Localization
{
    public static class LocalizedString
    {
        public static string GetStringResource(string key)
        {
            return key;
        }
    
        /// <summary>Whether the table has the key (no table here: none has).</summary>
        public static bool DoesStringResourceExist(string key)
        {
            return false;
        }
}
}
