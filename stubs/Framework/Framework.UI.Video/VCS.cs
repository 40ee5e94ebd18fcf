// Stand-in for the engine's video control system constants (outside code).
namespace Framework.UI.Video
{
    public static class VCS
    {
        public enum PhysicalInputKind
        {
            NONE,
            EXT
        }
    }
}
