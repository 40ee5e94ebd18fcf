// Stand-in for the services library's source change notice (outside code).
using System;

namespace Components.UI.Services.Interfaces.Entities
{
    public class SourceChangedEventArgs : EventArgs
    {
        public SourceChangedEventArgs(int switcherIndex, ISourceBase source)
        {
            SwitcherIndex = switcherIndex;
            Source = source;
        }

        public int SwitcherIndex { get; }
        /// <summary>The new source; null when only a change ahead is announced.</summary>
        public ISourceBase Source { get; }
    }
}
