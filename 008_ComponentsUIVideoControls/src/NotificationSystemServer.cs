/*
 * Receives XML messages through a communications Server and passes each one that carries a message
 * attribute to the shared NotificationSystem. The constructor creates the Server with this
 * instance as its handler, and ProcessXml then parses the payload, maps its priority_level label
 * to a PriorityLevel and adds the message.
 */
using System.Xml.Linq;
using Components.UI.Config;
using FrameWork.Communication3.CLR;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Server class for NotificationSystem
    /// </summary>
    public class NotificationSystemServer : CommunicationsServerInterface
    {
        private Server m_Server;

        /// <summary>
        /// Creates a new NotificationSystemServer
        /// </summary>
        public NotificationSystemServer()
        {
            this.m_Server = new Server("ui:notification_messages", this);
        }

        /// <summary>
        /// Processes an incoming message.
        /// </summary>
        /// <param name="p_msg">The message.</param>
        public override void ProcessXml(Xml p_msg)
        {
            // XElement.Parse throws on malformed text, so such a payload stops here before
            // anything is added.
            var xe = XElement.Parse(p_msg.GetDataString());
            var message = xe.Attribute("message")?.Value;
            var priorityLevel = PriorityLevel.INFO;

            var pl = xe.Attribute("priority_level")?.Value;

            // Matching is case-sensitive. A missing attribute gives null, which goes to the
            // default INFO, as does any unlisted label such as "low". For example, "High" becomes
            // ERROR.
            switch (pl)
            {
                case "Custom":
                    priorityLevel = PriorityLevel.CUSTOM;
                    break;

                case "High":
                    priorityLevel = PriorityLevel.ERROR;
                    break;

                case "Medium":
                    priorityLevel = PriorityLevel.WARNING;
                    break;

                case "None":
                    priorityLevel = PriorityLevel.DEBUG;
                    break;

                default:
                    priorityLevel = PriorityLevel.INFO;
                    break;
            }

            // When there is no message attribute, nothing is added, even if a priority was given.
            if (message != null)
            {
                NotificationSystem.Instance.AddMessage(message, priorityLevel);
            }
        }
    }
}
