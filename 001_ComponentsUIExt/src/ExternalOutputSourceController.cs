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
            m_SourceId = sourceId;
        }

        private string m_SourceId;
        private int m_TeeIndex;

        public int Index { get; }

        /// <summary>The audio source the output sends.</summary>
        public string SourceId
        {
            get { return m_SourceId; }
            set { if (m_SourceId != value) { m_SourceId = value; SourceChanged?.Invoke(this, EventArgs.Empty); } }
        }

        /// <summary>The audio tee input the output takes its sound from.</summary>
        public int TeeIndex
        {
            get { return m_TeeIndex; }
            set { if (m_TeeIndex != value) { m_TeeIndex = value; SourceChanged?.Invoke(this, EventArgs.Empty); } }
        }

        /// <summary>Raised when the output's source (its source id or tee input) changes.</summary>
        public event EventHandler SourceChanged;
    }
}
