using System.Xml.Linq;

namespace Components.UI.Ext
{
    public class NDISourceModel : ExternalSourceModel
    {
        public NDISourceModel(string ndiName, string url) : base(ndiName, ndiName)
        {
            Label = ndiName;
            URL = url;
            InputSourceType = InputSourceType.NDISource;
        }

        /// <summary>The source's full NDI name.</summary>
        public string Label { get; set; }

        /// <summary>The entry as published on the web server's NDI list.</summary>
        public XElement ToXml()
        {
            return new XElement("ndi_source", new XAttribute("name", Label ?? string.Empty), new XAttribute("url", URL ?? string.Empty));
        }
    }
}
