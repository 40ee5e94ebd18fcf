// Stand-in for the engine's playback configuration (outside code).
namespace Framework.UI.Video.Playback
{
    public class Configuration : RootViewModel
    {
    }
}
