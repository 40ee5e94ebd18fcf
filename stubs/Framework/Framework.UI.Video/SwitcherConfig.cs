// Stand-in for the engine's switcher configuration (outside code): plain state of this process.
namespace Framework.UI.Video
{
    public class SwitcherConfig
    {
        /// <summary>The output shown on every output, -1 when each shows its own.</summary>
        public int DuplicatedOutput { get; private set; } = -1;

        /// <summary>The switcher offers per-angle thumbnail previews.</summary>
        public bool ThumbsPreviewFeature { get; set; }

        public void DuplicateOutputOnAll(int output)
        {
            DuplicatedOutput = output;
        }
    }
}
