// Stand-in for the remote-capture library's alpha matte source of one input (outside code): plain state.
// Matching the matte source's format to its input (UpdateAlphaSourceFormatNo) is the engine's work: nothing is done here.
namespace Components.UI.RemoteCapture
{
    public class AlphaMatteSourceInput
    {
        public bool HasAlphaEnabled { get; set; }
        /// <summary>The source whose video is used as this input's alpha matte.</summary>
        public object CurrentAlphaSource { get; set; }
        public void UpdateAlphaSourceFormatNo()
        {
        }
    }
}
