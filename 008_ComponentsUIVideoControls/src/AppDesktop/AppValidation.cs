/*
 * XML record naming an app by FC4Name with its Catagory, both written as attributes.
 */
using System.Xml.Serialization;

namespace Components.UI.VideoControls.AppDesktop
{
    [System.Serializable]
    public sealed class AppValidation
    {
        [XmlAttribute]
        public string FC4Name
        {
            get;
            set;
        }

        [XmlAttribute]
        public string Catagory
        {
            get;
            set;
        }

    }
}
