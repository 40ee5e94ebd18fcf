// Stand-in for the switcher library's server of switcher events (outside code): the engine's switcher events
// reach it on the in-process bus under its name.
using FrameWork.Communication3.CLR;

namespace Components.UI.Switcher
{
    public class SwitcherEventsServer : CommunicationsServerInterface
    {
        public const string ServerName = "switcher:events";

        private readonly Server m_Server;

        public SwitcherEventsServer()
        {
            m_Server = new Server(ServerName, this);
        }

        /// <summary>The last event received; null before any.</summary>
        public string LastEvent { get; private set; }

        public override void ProcessXml(Xml message)
        {
            LastEvent = message.GetDataString();
        }
    }
}
