// Stand-in for the controls library's text slider value change (outside code).

namespace Components.UI.Controls
{
    public class TextSliderValueChangedEventArgs : System.EventArgs
    {
    }
}
