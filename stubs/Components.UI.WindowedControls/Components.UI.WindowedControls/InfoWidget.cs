// Stand-in for the windowed-controls library's info widget (outside code): shows its content.
using System.Windows.Controls;

namespace Components.UI.WindowedControls
{
    public class InfoWidget : ContentControl
    {
        /// <summary>The information text.</summary>
        public string Text { get; set; }

        /// <summary>The title over the information text.</summary>
        public string HerderHeaderText { get; set; }

        /// <summary>How the information is shown (e.g. "Popup").</summary>
        public string ShowModes { get; set; }

        /// <summary>When its popup shows (e.g. "NotFocussed").</summary>
        public string PopupMode { get; set; }
    }
}
