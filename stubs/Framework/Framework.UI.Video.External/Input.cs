// Stand-in for the engine's external input with its video formats (outside code): plain state.
using System.Collections.Generic;

namespace Framework.UI.Video.External
{
    public class Input
    {
        /// <summary>The names of the formats the input offers.</summary>
        public List<string> FormatNamesList { get; } = new List<string>();
        /// <summary>The index of its current format in FormatNamesList.</summary>
        public int FormatNo { get; set; }
    }
}
