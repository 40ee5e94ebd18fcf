// Stand-in for the shortcuts library's state change message (outside code).
using System;

namespace Components.UI.Shortcuts
{
    public class FeedbackEventArgs : EventArgs
    {
        public string ShortcutName { get; set; }
        public object Value { get; set; }
        /// <summary>Who set the state; null when not given.</summary>
        public string SenderName { get; set; }
    }
}
