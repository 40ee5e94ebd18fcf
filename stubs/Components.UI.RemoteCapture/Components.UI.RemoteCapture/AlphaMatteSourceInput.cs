// Stand-in for the remote-capture library's alpha matte source of one input (outside code): plain state.
namespace Components.UI.RemoteCapture
{
    public class AlphaMatteSourceInput
    {
        public bool HasAlphaEnabled { get; set; }
        /// <summary>The source whose video is used as this input's alpha matte.</summary>
        public object CurrentAlphaSource { get; set; }
        /// <summary>Engine-side (the matte takes its source's format): not done here.</summary>
        public void UpdateAlphaSourceFormatNo()
        {
        }
    }
}
