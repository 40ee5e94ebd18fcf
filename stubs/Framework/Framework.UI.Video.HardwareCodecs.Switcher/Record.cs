// Stand-in for the engine's switcher recorder settings (outside code): every instance views the one
// recorder of this process, as the engine has one. When a change block is accepted, the engine starts each
// muxer that was given a file name or address (its status turns streaming) and stops each streaming muxer
// whose name was cleared.
using System;
using System.Collections.Generic;
using FrameWork.Data.HardwareCodecs.switcher.Types.record.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types;

namespace Framework.UI.Video.HardwareCodecs.Switcher
{
    public class Record : RootViewModel
    {
        private static readonly List<RecordOutput> s_outputs = new List<RecordOutput>();

        public Record()
        {
            DataChanged += (sender, e) => Sync();
        }

        public List<RecordOutput> Outputs => s_outputs;

        public object AddDefaultItemToList(string listName)
        {
            if (listName != "Outputs")
                throw new ArgumentException("No list " + listName, nameof(listName));
            var output = new RecordOutput();
            s_outputs.Add(output);
            return output;
        }

        private static void Sync()
        {
            foreach (var output in s_outputs.ToArray())
                foreach (var muxer in output.Muxers.ToArray())
                {
                    bool named = !string.IsNullOrEmpty(muxer.Filename);
                    if (named && muxer.Status.State == e_codec_status.eCS_Uninstalled)
                        muxer.Status.State = e_codec_status.eCS_Streaming;
                    else if (!named && muxer.Status.State == e_codec_status.eCS_Streaming)
                        muxer.Status.State = e_codec_status.eCS_Uninstalled;
                }
        }
    }
}
