/*
 * Distinguishes video and audio elements on the input and output side of a tee.
 */
namespace Components.UI.VideoControls.Entities
{
    public enum TeeElementType
    {
        // TeeInput entries...
        InputVideo,
        InputAudio,
        // TeeOutput entries...
        OutputVideo,
        OutputAudio
    };
}
