// Stand-in for the services library's change of an output's audio source (outside code).
using System;

namespace Components.UI.Services.Interfaces.Entities
{
    public class OutputAudioSourceEventArgs : EventArgs
    {
        public int OutputIndex { get; set; }
    }
}
