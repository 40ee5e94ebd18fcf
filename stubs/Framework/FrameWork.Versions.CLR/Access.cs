// Stand-in for the framework's product settings access (outside code): settings come from a settings file.
using System;
using System.IO;
using System.Xml.Linq;

namespace FrameWork.Versions.CLR
{
    public static class Access
    {
        /// <summary>The settings file: an XML document whose element paths are the setting names
        /// ("/features/x" is &lt;settings&gt;&lt;features&gt;&lt;x&gt;value&lt;/x&gt;...). Defaults to settings.xml beside the program.</summary>
        public static string SettingsFile { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.xml");

        /// <summary>The setting's text from the settings file; "" when the file or the setting is missing.</summary>
        public static string Setting(string path)
        {
            if (!File.Exists(SettingsFile))
                return "";
            XElement e = XDocument.Load(SettingsFile).Root;
            foreach (var part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                e = e?.Element(part);
            }
            return e?.Value ?? "";
        }

        /// <summary>The product named by the setting /product/type; unknown when it names none.</summary>
        public static FrameWork.Versions.Base.CLR.ProductType ProductType()
        {
            FrameWork.Versions.Base.CLR.ProductType type;
            return Enum.TryParse(Setting("/product/type"), out type) ? type : FrameWork.Versions.Base.CLR.ProductType.frameworks_UNKNOWN;
        }
    
        /// <summary>The product's name (the setting /product/name).</summary>
        public static string ProductName()
        {
            return Setting("/product/name");
        }
}
}
