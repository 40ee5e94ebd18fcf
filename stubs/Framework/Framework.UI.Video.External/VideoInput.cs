// Stand-in for the engine's external video input entry (outside code).
namespace Framework.UI.Video.External
{
    public class VideoInput
    {
        public string Name { get; set; }
        public bool Available { get; set; }
    }
}
