// Stand-in for the controller of an external output's source (outside work in Components.UI.Ext).
using System;

namespace Components.UI.Ext
{
    public class ExternalOutputSourceController
    {
        /// <summary>What kind of output model the controller drives.</summary>
        public enum ExtOutModelType
        {
            LiveAudio
        }

        /// <param name="sourceId">The audio source the output sends (e.g. "input_1").</param>
        public ExternalOutputSourceController(IExtApp app, int index, string id, ExtOutModelType modelType, bool isVideo, bool isAudio, bool enabled, string sourceId)
        {
            Index = index;
        }

        public int Index { get; }
        /// <summary>The audio tee input the output takes its sound from.</summary>
        public int TeeIndex { get; set; }

        /// <summary>Raised when the output's source changes.</summary>
        public event EventHandler SourceChanged;
    }
}
