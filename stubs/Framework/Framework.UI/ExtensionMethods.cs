// Stand-in for the framework's string/path helpers (outside code).
using System.IO;

namespace Framework.UI
{
    public static class ExtensionMethods
    {
        /// <summary>The last segment of a path or URL, without its extension.</summary>
        public static string GetFileNameWithoutExtension(string path)
        {
            return Path.GetFileNameWithoutExtension(path.Substring(path.LastIndexOfAny(new[] { '/', '\\' }) + 1));
        }
    }
}
