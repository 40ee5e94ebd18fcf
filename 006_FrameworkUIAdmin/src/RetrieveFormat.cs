/*
 * Loads the embedded XML resource of format definitions on each call and returns the child element
 * whose format_name attribute equals the requested name, or null when none does; if several match,
 * the last one wins.
 */
using System;
using System.Xml.Linq;
using System.IO;

namespace Framework.UI.Admin
{
    public class RetrieveFormat
    {
        public RetrieveFormat()
        {
        }

        public static XElement Retrieve(string formatName)
        {
            Uri uri = new Uri("pack://application:,,,/Framework.UI.Admin;component/XML/XD Formats.xml");
            StreamReader reader = new StreamReader(System.Windows.Application.GetResourceStream(uri)?.Stream);

            XElement doc = XElement.Parse(reader.ReadToEnd());
            reader.Close();

            XElement element = null;

            foreach (XElement result in doc.Elements())
            {
                if ((string)result.Attribute("format_name") == formatName)
                {
                    element = result;
                }
            }
            return element;
        }
    }
}
