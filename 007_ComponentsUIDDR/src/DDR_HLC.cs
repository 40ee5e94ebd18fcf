using System;
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.DDR
{
    /// <summary>
    /// A media player placed inside another popup (the input settings). It tells its host when one
    /// of its own popups opens or closes, so the host can keep itself open meanwhile.
    /// </summary>
    public class DDR_HLC : DDR
    {
        public DDR_HLC()
        {
            SharedPlaylistsMenu.SubmenuOpened += (s, e) => PopupOpening?.Invoke(this, EventArgs.Empty);
            SharedPlaylistsMenu.SubmenuClosed += (s, e) => PopupClosing?.Invoke(this, EventArgs.Empty);
            ContextMenuOpening += (s, e) => PopupOpening?.Invoke(this, EventArgs.Empty);
            ContextMenuClosing += (s, e) => PopupClosing?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler PopupOpening;
        public event EventHandler PopupClosing;

        /// <summary>Position of this player among the user's media players.</summary>
        public int DDRIndex { get; set; }

        /// <summary>The content kinds the player takes, separated by '|' (e.g. "Clips|Stills|Audio").</summary>
        public string ContentTypes { get; set; }
    }
}
