// Stand-in for the engine's DataLink key/value state (outside code).

namespace Framework.UI.Video.DataLink
{
    public class DataLinkStateData
    {
    }
}
