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

        private int m_TeeIndex;

        public int Index { get; }

        /// <summary>The audio tee input the output takes its sound from.</summary>
        public int TeeIndex
        {
            get { return m_TeeIndex; }
            set { if (m_TeeIndex != value) { m_TeeIndex = value; SourceChanged?.Invoke(this, EventArgs.Empty); } }
        }

        /// <summary>Raised when the output's source (its tee input) changes.</summary>
        public event EventHandler SourceChanged;
    }
}
