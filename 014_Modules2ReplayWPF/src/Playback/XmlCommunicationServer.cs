using System.Xml.Linq;
using FrameWork.Communication3.CLR;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// A named end point on the engine's message bus: messages sent to the name reach the
	/// receiver as XML; Send posts a message to another name.
	/// </summary>
	public class XmlCommunicationServer : CommunicationsServerInterface
	{
		private readonly IXmlMessageReceiver m_receiver;
		private readonly Server m_server;

		public XmlCommunicationServer(IXmlMessageReceiver receiver, string name, bool local)
		{
			m_receiver = receiver;
			m_server = new Server(name, this, local);
		}

		public override void ProcessXml(Xml p_msg)
		{
			XElement xml;
			try
			{
				xml = XElement.Parse(p_msg.GetDataString());
			}
			catch (System.Xml.XmlException)
			{
				return;
			}
			m_receiver?.ReceiveXml(xml);
		}

		/// <summary>
		/// Posts xml to the end point named destination; wait is unused, posts never block.
		/// </summary>
		public void Send(string destination, bool wait, string xml)
		{
			using (Xml msg = new Xml(xml))
			{
				msg.Send(destination);
			}
		}
	}
}
