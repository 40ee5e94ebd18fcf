// Stand-in for the framework's session handler (outside code): the session attributes are kept in an XML
// document saved to a file (session.xml in the directory given to InitSessionHandler).
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace Components.UI.Config
{
    public class SessionHandler
    {
        private static readonly SessionHandler instance = new SessionHandler();
        private readonly object sync = new object();
        private XDocument document = new XDocument(new XElement("session"));
        private string filePath;

        public static SessionHandler GetSessionHandler() { return instance; }

        /// <summary>Raised by TriggerSaveForExit before the document is written.</summary>
        public event EventHandler SaveForExit;

        /// <summary>Keeps the session in session.xml under the directory, loading what is already there.</summary>
        public void InitSessionHandler(string directory, bool create)
        {
            lock (sync)
            {
                filePath = Path.Combine(directory, "session.xml");
                if (File.Exists(filePath))
                    document = XDocument.Load(filePath);
                else
                {
                    document = new XDocument(new XElement("session"));
                    if (create)
                    {
                        Directory.CreateDirectory(directory);
                        document.Save(filePath);
                    }
                }
            }
        }

        /// <summary>The session's name: its folder's name, "" before InitSessionHandler.</summary>
        public string GetSessionTag()
        {
            lock (sync)
                return filePath == null ? "" : Path.GetFileName(Path.GetDirectoryName(filePath));
        }

        public string GetAttribute(string name) { return GetAttribute(name, null); }

        /// <summary>The attribute's value, "" when it was never set.</summary>
        public string GetAttribute(string name, string element)
        {
            lock (sync)
            {
                XElement e = element == null ? document.Root : document.Root.Element(XmlConvert.EncodeLocalName(element));
                return (string)e?.Attribute(XmlConvert.EncodeLocalName(name)) ?? "";
            }
        }

        public void SetAttribute(string name, string value, bool save) { SetAttribute(name, value, null, save); }

        public void SetAttribute(string name, string value, string element, bool save)
        {
            lock (sync)
            {
                XElement e = document.Root;
                if (element != null)
                {
                    var elementName = XmlConvert.EncodeLocalName(element);
                    e = document.Root.Element(elementName);
                    if (e == null)
                        document.Root.Add(e = new XElement(elementName));
                }
                e.SetAttributeValue(XmlConvert.EncodeLocalName(name), value);
                if (save && filePath != null)
                    document.Save(filePath);
            }
        }

        public void SetAttribute(string name, string value, string element) { SetAttribute(name, value, element, true); }

        /// <summary>A copy of the session's element of that name; null when there is none.</summary>
        public XElement GetXmlElement(string name)
        {
            lock (sync)
            {
                var e = document.Root.Element(XmlConvert.EncodeLocalName(name));
                return e == null ? null : new XElement(e);
            }
        }

        /// <summary>Puts the element in the session in place of the one of the same name.</summary>
        public void SetXmlElement(XElement element, bool save)
        {
            lock (sync)
            {
                document.Root.Element(element.Name)?.Remove();
                document.Root.Add(new XElement(element));
                if (save && filePath != null)
                    document.Save(filePath);
            }
        }

        /// <summary>Writes the document to its file.</summary>
        public void SaveSession()
        {
            lock (sync)
                if (filePath != null)
                    document.Save(filePath);
        }

        /// <summary>Lets every subscriber save its state, then writes the document.</summary>
        public void TriggerSaveForExit()
        {
            SaveForExit?.Invoke(this, EventArgs.Empty);
            lock (sync)
            {
                if (filePath != null)
                    document.Save(filePath);
            }
        }
    
        /// <summary>The session handler (the same as GetSessionHandler()).</summary>
        public static SessionHandler m_SessionHandlerSingleton => GetSessionHandler();

        /// <summary>Sets the attribute and saves the session.</summary>
        public void SetAttribute(string name, string value) { SetAttribute(name, value, null, true); }
}
}
