// Stand-in for the video controls' audio tee configuration (outside work in Components.UI.VideoControls).
namespace Components.UI.VideoControls
{
    public class TeeSoundConfig
    {
    }
}
