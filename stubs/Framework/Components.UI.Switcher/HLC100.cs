// Stand-in for the switcher library's compact switcher strip of the HLC100 (outside code).
using System.Windows.Controls;

namespace Components.UI.Switcher
{
    public class HLC100 : UserControl
    {
        /// <summary>The output its take buttons go to.</summary>
        public string DefaultOutputSource { get; set; }
    }
}
