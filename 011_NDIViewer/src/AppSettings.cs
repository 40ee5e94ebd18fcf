using FrameWork.Versions.CLR;

namespace NDIViewer
{
    /// <summary>
    /// The product settings the viewer's window reads through its App.
    /// </summary>
    public class AppSettings
    {
        /// <summary>The inputs the viewer shows (/product/num_inputs), at least one.</summary>
        public int NumInputs
        {
            get
            {
                int numInputs;
                return int.TryParse(Access.Setting("/product/num_inputs"), out numInputs) && numInputs > 0 ? numInputs : 1;
            }
        }

        public bool HasFourInputs
        {
            get { return NumInputs >= 4; }
        }

        /// <summary>The secondary display is laid out only for four inputs.</summary>
        public bool SupportSecondaryMonitor
        {
            get { return HasFourInputs; }
        }

        public bool SupportsFullFramePreview
        {
            get { return Access.Setting("/features/full_frame_preview") == "true"; }
        }
    }
}
