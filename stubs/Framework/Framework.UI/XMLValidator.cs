// Stand-in for the framework's XML text helper (outside code).
using System.Security;

namespace Framework.UI
{
    public static class XMLValidator
    {
        /// <summary>The text escaped for use in an XML attribute or element.</summary>
        public static string EncodeXML(string text)
        {
            return text == null ? "" : SecurityElement.Escape(text);
        }
    }
}
