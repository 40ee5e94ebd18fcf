using System.Windows.Media;
using System.Windows.Media.Animation;
using Components.UI.Controls;
using Components.UI.VideoControls.Interfaces;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// An interface for deck-capable objects, such as the Transition Control
    /// </summary>
    public interface IHasDeck
    {
        // methods handed off to player
        void DeckPrevClip();
        /// <summary>
        /// Clip navigation is handed to the player.
        /// </summary>
        void DeckNextClip();
        void DeckStop();
        void DeckPlay();

        bool HasPlayback { get; }

        /// <summary>
        /// Minimum, Maximum and FrameRate describe the timeline range and its frame timing.
        /// </summary>
        double Maximum { get; }
        double Minimum { get; }
        double FrameRate { get; }
        Brush WarningColor { get; }

        TimeCodeDisplay MasterTimeCodeDisplay { get; }

        /// <summary>
        /// A tag that represents the shortcuts prefix, used to retrieve the shortcut mappings.
        /// </summary>
        string ShortcutsPrefix { get; }

        /// <summary>
        /// A thumbnail used for drag n drop
        /// </summary>
        ImageSource Thumbnail { get; } 
    }
}
