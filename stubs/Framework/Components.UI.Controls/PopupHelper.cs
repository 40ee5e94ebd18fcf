// Stand-in for the controls library's popup tracker (outside code): asks WPF whether a popup is showing.
using System.Linq;
using System.Windows;

namespace Components.UI.Controls
{
    public static class PopupHelper
    {
        /// <summary>True while a popup of this process is open.</summary>
        public static bool IsPopupOpened
        {
            get { return PresentationSource.CurrentSources.OfType<PresentationSource>().Any(s => s.RootVisual != null && s.RootVisual.GetType().Name == "PopupRoot"); }
        }
    }
}
