// Stand-in for the engine's timecode settings model (outside code): the per-input timecode sources, plain state.
using System.Collections.Generic;
using FrameWork.Data.Timecode.Input;

namespace Framework.UI.Video
{
    public class TimecodeConfiguration : RootViewModel
    {
        public List<Input> Inputs { get; } = new List<Input>();

        /// <summary>Adds a default entry to the list property named listName ("Inputs").</summary>
        public void AddDefaultItemToList(string listName, object template)
        {
            if (listName == "Inputs")
                Inputs.Add(new Input());
        }
    }
}
