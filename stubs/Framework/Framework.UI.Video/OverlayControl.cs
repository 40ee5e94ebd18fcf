// Stand-in for the engine's overlay (DSK) control (outside code): its output and source choice, plain state.
using System;
using System.Windows.Controls;

namespace Framework.UI.Video
{
    public class OverlayControl : Control
    {
        private string m_DskSource;

        public int OutputIndex { get; set; }

        /// <summary>Raised when DskSource changes.</summary>
        public event EventHandler DskSourceChanged;

        public string DskSource
        {
            get { return m_DskSource; }
            set { m_DskSource = value; DskSourceChanged?.Invoke(this, EventArgs.Empty); }
        }
    }
}
