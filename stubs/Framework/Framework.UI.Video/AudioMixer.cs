// Stand-in for the engine's audio mixer (outside code): plain state of this process.
namespace Framework.UI.Video
{
    public class AudioMixer
    {
        /// <summary>The output whose audio goes to every output, -1 when each has its own.</summary>
        public int DuplicatedOutput { get; private set; } = -1;

        public void DuplicateOutputOnAll(int output)
        {
            DuplicatedOutput = output;
        }
    }
}
