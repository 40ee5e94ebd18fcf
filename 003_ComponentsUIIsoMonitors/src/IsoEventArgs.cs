using System;
using System.Windows.Media;

namespace Components.UI.IsoMonitors
{
    /// <summary>
    /// A source or option chosen in a monitor's menu, by its internal name (e.g. "output2",
    /// "image", "clock", "ptz_presets_enabled").
    /// </summary>
    public class IsoSourceChangedEventArgs : EventArgs
    {
        public IsoSourceChangedEventArgs(string internalName)
        {
            InternalName = internalName;
        }

        public string InternalName { get; }
    }

    /// <summary>
    /// The scope signal colour chosen in a monitor's menu. Without a single colour the scope
    /// shows the source's own colours and Color is ignored.
    /// </summary>
    public class ScopeDataChangedEventArgs : EventArgs
    {
        public ScopeDataChangedEventArgs(bool isSingleColor, Color color)
        {
            IsSingleColor = isSingleColor;
            Color = color;
        }

        public bool IsSingleColor { get; }

        public Color Color { get; }
    }

    /// <summary>
    /// A monitor asks for the input settings of its source. EatFirstMouseUp is set when the
    /// click that asked is still in progress.
    /// </summary>
    public class RequestIsoConfigArgs : EventArgs
    {
        public RequestIsoConfigArgs(bool eatFirstMouseUp)
        {
            EatFirstMouseUp = eatFirstMouseUp;
        }

        public bool EatFirstMouseUp { get; }
    }
}
