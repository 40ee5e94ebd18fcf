/*
 * Converts a T to an XML string and back, creating a new XmlSerializer on each call. Deserialize
 * expects the root element that Serialize writes for T; XmlSerializer throws
 * InvalidOperationException on other XML.
 */
using System.IO;
using System.Xml.Serialization;

namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// XML (de)serialization of a type.
    /// </summary>
    public static class XmlUtil<T>
    {
        public static string Serialize(T value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static T Deserialize(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
