// Stand-in for the framework's timecode display control (outside code).
using System.Windows.Controls;

namespace Components.UI.Controls
{
    /// <summary>Shows a timecode as text; IsCountdown selects time remaining instead of time elapsed.</summary>
    public class TimeCodeDisplay : TextBlock
    {
        public bool IsCountdown { get; set; }
    }
}
