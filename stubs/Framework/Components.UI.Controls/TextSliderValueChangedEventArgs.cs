// Stand-in for the controls library's change of a text slider's value (outside code).
using System;

namespace Components.UI.Controls
{
    public class TextSliderValueChangedEventArgs : EventArgs
    {
        public TextSliderValueChangedEventArgs(double value)
        {
            TextSliderValue = value;
        }

        public double TextSliderValue { get; }
    }
}
