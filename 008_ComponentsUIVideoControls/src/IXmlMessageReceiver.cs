using System.Xml.Linq;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// A (callback) interface for message receivers as defined by 3rdParty.CommsKit
    /// </summary>
    public interface IXmlMessageReceiver
    {
        /// <summary>
        /// Callback for each received XML message.
        /// </summary>
        void ReceiveXml(XElement xml);
    }
}
