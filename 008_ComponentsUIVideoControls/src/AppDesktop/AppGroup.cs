/*
 * Serializable group record whose FC4Name, Category, DisplayName and PriorityLoad are written as
 * XML attributes and whose member AppModels are held in Apps.
 */
using System.Collections.Generic;
using System.Xml.Serialization;


namespace Components.UI.VideoControls.AppDesktop
{
    [System.Serializable]
    public class AppGroup
    {

        [XmlAttribute]
        public string FC4Name
        {
            get;
            set;
        }

        [XmlAttribute]
        public string Category
        {
            get;
            set;
        }

        [XmlAttribute]
        public string DisplayName
        {
            get;
            set;
        }

        [XmlAttribute]
        public bool PriorityLoad
        {
            get;
            set;
        }

        /// <summary>
        /// Starts as an empty list, so readers need no null check.
        /// </summary>
        public List<AppModel> Apps
        {
            get;
            set;
        } = new List<AppModel>();
    }
}
