// Stand-in for the framework's localized string table (outside code); no table here, a key reads as itself.
namespace Framework.UI.Localization
{
    public static class LocalizedString
    {
        public static string GetStringResource(string key)
        {
            return key;
        }
    }
}
