// Stand-in for the framework's user settings handler (outside code): the user attributes are kept in an XML
// document, saved to user.xml in the directory given to InitUserHandler.
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace Components.UI.Config
{
    public class UserHandler
    {
        private static readonly UserHandler instance = new UserHandler();
        private readonly object sync = new object();
        private XDocument document = new XDocument(new XElement("user"));
        private string filePath;

        public static UserHandler GetUserHandler() { return instance; }

        /// <summary>Keeps the attributes in user.xml under the directory (the user's application data when none), loading what is there.</summary>
        public void InitUserHandler(string directory = null)
        {
            lock (sync)
            {
                directory = directory ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZennoNia");
                filePath = Path.Combine(directory, "user.xml");
                document = File.Exists(filePath) ? XDocument.Load(filePath) : new XDocument(new XElement("user"));
            }
        }

        /// <summary>The attribute's value, "" when it was never set.</summary>
        public string GetAttribute(string name)
        {
            lock (sync)
                return (string)document.Root.Attribute(XmlConvert.EncodeLocalName(name)) ?? "";
        }

        /// <summary>Writes the attributes to the file.</summary>
        public void TriggerSaveForExit()
        {
            lock (sync)
            {
                if (filePath == null)
                    return;
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                document.Save(filePath);
            }
        }
    }
}
