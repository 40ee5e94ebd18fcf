using System.Collections.Generic;
using System.Xml.Serialization;

namespace Components.UI.VideoControls.AppDesktop
{
    [System.Serializable]
    public sealed class HWndGroup
    {
        /// <summary>
        /// Tells the AppControl not to prioritize the running process, giving a list of precedence to match.
        /// This is necessary for applications that use multiple processes. (i.e. VN Pro)
        /// </summary>
        [XmlAttribute(AttributeName = "priority_ignore")]
        public bool PriorityIgnore
        {
            get;
            set;
        }

        [XmlElement(ElementName = "Value")]
        public List<string> Values
        {
            get;
            set;
        } = new List<string>();
    }
}
