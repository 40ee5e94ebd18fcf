// Stand-in for the video controls' state-change (tally) macros control (outside work in Components.UI.VideoControls).
// The tally macros and their defaults live in the engine, which is not here: restoring them does nothing.
using System.Windows.Controls;

namespace Components.UI.VideoControls
{
    public class InputTallyMacros : UserControl
    {
        public void RestoreInputTallyMacrosToDefaults()
        {
        }
    }
}
