// Stand-in for the engine's network output settings (outside code).

namespace Framework.UI.Video.Network.Output
{
    public class Output
    {
    }
}
