// Stand-in for the switcher library's view model of one switcher (main or previz) (outside code): plain state.
using System;

namespace Components.UI.Switcher
{
    public class SwitcherViewModel : ISwitcherViewModel
    {
        public SwitcherViewModel(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public SwitcherPaneData TheSwitcherPaneData { get; } = new SwitcherPaneData();
        /// <summary>Whether the mix-effect ghost buttons are shown.</summary>
        public bool GhostButtonsEnabled { get; set; }
        /// <summary>Whether a switcher view shows this model.</summary>
        public bool ConnectedToSwitcherView { get; set; }

        public event EventHandler<SwitcherPaneModeChangedEventArgs> SwitcherPaneModeChanged;
        public event EventHandler<UndoRedoChangedEventArgs> UndoRedoChanged;
    }

    /// <summary>A switcher pane changed between the full and the compact (express) layout.</summary>
    public class SwitcherPaneModeChangedEventArgs : EventArgs
    {
    }

    /// <summary>What the switcher can undo and redo now.</summary>
    public class UndoRedoChangedEventArgs : EventArgs
    {
        public enum UndoRedoAction
        {
            None,
            Undo,
            Redo,
            Both
        }

        public UndoRedoAction URA { get; }
    }
}
