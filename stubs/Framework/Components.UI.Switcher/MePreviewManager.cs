// Stand-in for the switcher library's manager of the mix-effect previews (outside code): plain state.
using System.Collections.Generic;

namespace Components.UI.Switcher
{
    public class MePreviewManager
    {
        public MePreviewManager(List<ISwitcherViewModel> switchers)
        {
            Switchers = switchers;
        }

        public List<ISwitcherViewModel> Switchers { get; }

        /// <summary>Which mix effect each preview shortcut ("me_preview_index", "web_preview_index") shows.</summary>
        public Dictionary<string, int> PreviewIndexes { get; } = new Dictionary<string, int>();

        public void SetPreviewIndex(string previewName, int index)
        {
            PreviewIndexes[previewName] = index;
        }
    }
}
