// Stand-in for the video engine's message receiver base class (outside code).
namespace FrameWork.Communication3.CLR
{
    /// <summary>Receives the messages sent to the Server it is registered with.</summary>
    public class CommunicationsServerInterface
    {
        public virtual void ProcessXml(Xml p_msg) { }
    }
}
