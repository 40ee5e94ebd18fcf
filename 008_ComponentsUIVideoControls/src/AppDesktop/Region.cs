/*
 * XML-serializable rectangle given by Left, Top, Right and Bottom edges, all stored as attributes,
 * plus a Title and a Name.
 */
using System.Xml.Serialization;

namespace Components.UI.VideoControls.AppDesktop
{
    [System.Serializable]
    public sealed class Region
    {
        [XmlAttribute]
        public int Left
        {
            get;
            set;
        }

        [XmlAttribute]
        public int Top
        {
            get;
            set;
        }

        [XmlAttribute]
        public int Right
        {
            get;
            set;
        }

        [XmlAttribute]
        public int Bottom
        {
            get;
            set;
        }

        /// <summary>
        /// Title and Name both default to "Region Of Interest" when the XML leaves them out.
        /// </summary>
        [XmlAttribute]
        public string Title
        {
            get;
            set;
        } = "Region Of Interest";

        [XmlAttribute]
        public string Name
        {
            get;
            set;
        } = "Region Of Interest";
    }
}
