// Stand-in for the switcher library's source or target of a tee mapping (outside code).
using System;

namespace Components.UI.Switcher
{
    public class TeeSource
    {
        /// <param name="type">The kind of source or target (the video controls' TeeSourceType).</param>
        public TeeSource(Enum type, int index)
        {
            Type = type;
            Index = index;
        }

        public Enum Type { get; }
        public int Index { get; }
    }
}
