// Stand-in for the outside styles library's styled toggle button (outside code).
using System.Windows.Controls.Primitives;

namespace Components.UI.Styles
{
    public class OnyxToggleButton : ToggleButton
    {
        /// <summary>Whether the expand arrows are drawn.</summary>
        public bool ArrowsVisible { get; set; }
    }
}
