// Stand-in for the video controls' video tee configuration (outside work in Components.UI.VideoControls).
namespace Components.UI.VideoControls
{
    public class TeeConfig
    {
    }
}
