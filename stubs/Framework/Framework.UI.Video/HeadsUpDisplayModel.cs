// Stand-in for the engine's preview heads-up display model (outside code): plain state.
namespace Framework.UI.Video
{
    public class HeadsUpDisplayModel
    {
        public enum PBStateEnum
        {
            eStop,
            ePlay
        }

        public PBStateEnum PlaybackState { get; set; } = PBStateEnum.eStop;
    }
}
