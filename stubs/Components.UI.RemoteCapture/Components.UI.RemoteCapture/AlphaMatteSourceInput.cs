// Stand-in for the remote-capture library's alpha matte source of one input (outside code): plain state.
namespace Components.UI.RemoteCapture
{
    public class AlphaMatteSourceInput
    {
        public bool HasAlphaEnabled { get; set; }
        /// <summary>The source whose video is used as this input's alpha matte.</summary>
        public object CurrentAlphaSource { get; set; }
        /// <summary>How many times the alpha source's format was taken over from its input.</summary>
        public int FormatUpdates { get; private set; }

        public void UpdateAlphaSourceFormatNo()
        {
            FormatUpdates++;
        }
    }
}
