// Stand-in for the engine's playback clip model (outside code).
namespace Framework.UI.Video.Playback
{
    public class ClipModel
    {
    }
}
