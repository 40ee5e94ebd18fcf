// Stand-in for the engine's combined video configuration (outside code).
namespace Framework.UI.Video.CombineVideo
{
    public class Configuration : RootViewModel
    {
    }
}
