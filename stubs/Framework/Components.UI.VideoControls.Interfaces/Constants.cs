// Stand-in for the video controls library's fixed counts (outside code).

namespace Components.UI.VideoControls.Interfaces
{
    public static class Constants
    {
    }
}
