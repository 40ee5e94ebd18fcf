// Stand-in for the services library's change of an output's source (outside code).
using System;

namespace Components.UI.Services.Interfaces.Entities
{
    public class OutputSourceChangedEventArgs : EventArgs
    {
        public OutputSourceChangedEventArgs(IOutputConfigRow row)
        {
            Row = row;
        }

        /// <summary>The output settings row whose source changed.</summary>
        public IOutputConfigRow Row { get; }
    }
}
