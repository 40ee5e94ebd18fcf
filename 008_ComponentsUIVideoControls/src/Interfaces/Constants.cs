// Stand-in for the video controls' counts of outputs (outside code): read from the product's settings
// (/output_hw/num_outputs, num_hdmi_outputs, num_network_outputs, num_aux_audios, independent_outputs,
// /audio/outputs_support_audio); a missing setting counts 0 (or false).
using System.Linq;
using FrameWork.Versions.CLR;

namespace Components.UI.VideoControls.Interfaces
{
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
