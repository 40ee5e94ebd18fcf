// Stand-in for the video engine's XML tree (outside code).
namespace FrameWork.Communication3.CLR
{
    public class XmlTree
    {
    }
}
