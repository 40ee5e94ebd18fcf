// Stand-in for the switcher library's streaming button of the top bar (outside code): a click asks for the stream's source setup.
using System;
using System.Windows.Controls;

namespace Components.UI.Switcher
{
    public class StreamingButton : Button
    {
        public object AudioMixer { get; set; }

        /// <summary>Raised when the user asks to set up the stream's source.</summary>
        public event EventHandler RequestStreamSourceSetup;

        protected override void OnClick()
        {
            base.OnClick();
            RequestStreamSourceSetup?.Invoke(this, EventArgs.Empty);
        }
    }
}
