// Stand-in for the switcher library's positioning (crop, position, borders, tracking) of a source (outside code).
using System.ComponentModel;

namespace Components.UI.Switcher.Interfaces.Models
{
    public interface IPositioning : INotifyPropertyChanged
    {
        bool IsCropEnabled { get; }
        bool IsPositioningEnabled { get; }
        bool IsPositionAndCropEnabled { get; set; }
        /// <summary>Column index of the tracking source; -1 for none.</summary>
        int TrackingSource { get; set; }
        int BorderIndex { get; set; }
        bool IsBorderEnabled { get; set; }
        void ResetPositionAndCropData();
    }
}
