// Stand-in for the title library's panel of title presets (outside code).
using System.Windows.Controls;

namespace Components.UI.CG
{
    public class TitlePresetsPanel : UserControl
    {
    }
}
