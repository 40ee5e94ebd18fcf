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

        private string m_Source;

        public ExternalOutputSourceController()
        {
        }

        /// <param name="sourceId">The audio source the output sends (e.g. "input_1").</param>
        public ExternalOutputSourceController(IExtApp app, int index, string id, ExtOutModelType modelType, bool isVideo, bool isAudio, bool enabled, string sourceId)
        {
            App = app;
            Index = index;
            Id = id;
            ModelType = modelType;
            IsVideo = isVideo;
            IsAudio = isAudio;
            Enabled = enabled;
            m_Source = sourceId;
        }

        public IExtApp App { get; }
        public int Index { get; }
        public string Id { get; }
        public ExtOutModelType ModelType { get; }
        public bool IsVideo { get; }
        public bool IsAudio { get; }
        public bool Enabled { get; set; }
        /// <summary>The audio tee input the output takes its sound from.</summary>
        public int TeeIndex { get; set; }

        /// <summary>The source sent; setting a different one raises SourceChanged.</summary>
        public string Source
        {
            get { return m_Source; }
            set
            {
                if (m_Source == value)
                    return;
                m_Source = value;
                SourceChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler SourceChanged;
    }
}
