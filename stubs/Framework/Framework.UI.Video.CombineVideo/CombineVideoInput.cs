// Stand-in for the engine's combined video settings of one input (outside code): plain state.
namespace Framework.UI.Video.CombineVideo
{
    public class CombineVideoInput
    {
        /// <summary>Index of the input this one is the alpha of; -1 when it is none's.</summary>
        public int ActAsAlphaFor { get; set; } = -1;
    }
}
