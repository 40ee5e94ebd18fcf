// Stand-in for the shortcuts library's manager of delegates (outside code): its delegates and switchers are
// plain state of this process; its filters see every shortcut before its handlers (Shortcuts).
using System.Collections.Generic;
using Components.UI.Switcher;

namespace Components.UI.Shortcuts
{
    public class DelegateManager
    {
        public List<Delegate> DelegateList { get; } = new List<Delegate>();
        public List<SwitcherViewModel> Switchers { get; } = new List<SwitcherViewModel>();

        /// <summary>The audio mixer the audio delegates drive.</summary>
        public object AudioMixer { get; set; }

        public DdrFocusFilter DdrKeyboardFocusFilter { get; } = new DdrFocusFilter();

        /// <summary>The menus of the control surfaces' displays; null when no surface has menus.</summary>
        public SurfaceMenu SurfaceMenu { get; set; }

        public void AddDelegate(Delegate @delegate)
        {
            DelegateList.Add(@delegate);
        }

        public void AddFilter(Filter filter)
        {
            Shortcuts.GetShortcuts().AddFilter(filter);
        }

        /// <summary>Adds a switcher whose rows the delegates drive (once).</summary>
        public void AddSwitcher(SwitcherViewModel switcher)
        {
            if (switcher != null && !Switchers.Contains(switcher))
                Switchers.Add(switcher);
        }

        /// <summary>Which media player keyboard shortcuts go to.</summary>
        public class DdrFocusFilter
        {
            public object CurrentFocusedDdr { get; set; }
        }
    }
}
