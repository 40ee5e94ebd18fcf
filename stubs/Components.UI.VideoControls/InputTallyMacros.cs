// Stand-in for the video controls' state-change (tally) macros control (outside work in Components.UI.VideoControls).
using System.Windows.Controls;

namespace Components.UI.VideoControls
{
    public class InputTallyMacros : UserControl
    {
        public void RestoreInputTallyMacrosToDefaults()
        {
            // The settings live in the engine, which this stand-in does not have.
        }
    }
}
