// Stand-in for the engine's timecode input settings message (outside code): plain state.
namespace FrameWork.Data.Timecode.Input
{
    public class Input
    {
        public configuration.Types.e_timecode_source Source { get; set; }
        public int SourceNum { get; set; } = -1;
    }
}
