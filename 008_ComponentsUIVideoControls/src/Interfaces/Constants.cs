using System.Linq;
using FrameWork.Versions.CLR;

namespace Components.UI.VideoControls.Interfaces
{
    /// <summary>
    /// The counts of outputs from the product's settings; a missing setting counts 0 (or false).
    /// </summary>
    public static class Constants
    {
        public static int NumStandardOutputs => Count("/output_hw/num_outputs");
        public static int NumStandardHdmiOutputs => Count("/output_hw/num_hdmi_outputs");
        public static int NumberOfNetworkOutputs => Count("/output_hw/num_network_outputs");
        public static int NumberOfAuxAudios => Count("/output_hw/num_aux_audios");
        public static bool SupportsAudio => Access.Setting("/audio/outputs_support_audio") == "true";

        /// <summary>Whether the output has a source of its own (the setting lists them, e.g. "0,1").</summary>
        public static bool IsOutputIndependent(int index)
        {
            return (Access.Setting("/output_hw/independent_outputs") ?? string.Empty).Split(',').Select(s => s.Trim()).Contains(index.ToString());
        }

        private static int Count(string setting)
        {
            int value;
            return int.TryParse(Access.Setting(setting), out value) ? value : 0;
        }
    }
}
