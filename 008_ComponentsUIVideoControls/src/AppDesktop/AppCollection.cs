using System.Collections.Generic;
using System.Xml.Serialization;
using Components.UI.Config;

namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// The desktop apps' list (Apps.xml): its version, the groups of apps and the notifications that
    /// come with an update of the list.
    /// </summary>
    [System.Serializable]
    public class AppCollection
    {
        [XmlAttribute]
        public int Version { get; set; }

        public List<AppGroup> AppGroups { get; set; } = new List<AppGroup>();

        public List<UpdateNotification> UpdateNotifications { get; set; } = new List<UpdateNotification>();
    }

    /// <summary>
    /// A notification shown after the list was updated, or at every start when AlwaysShow is set.
    /// </summary>
    [System.Serializable]
    public class UpdateNotification
    {
        [XmlAttribute]
        public string Message { get; set; }

        [XmlAttribute]
        public PriorityLevel Priority { get; set; } = PriorityLevel.INFO;

        [XmlAttribute]
        public bool AlwaysShow { get; set; }
    }
}
