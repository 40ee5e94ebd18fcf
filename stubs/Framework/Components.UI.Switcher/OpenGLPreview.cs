// Stand-in for the switcher library's preview monitor (outside code).

namespace Components.UI.Switcher
{
    public class OpenGLPreview : System.Windows.Controls.ContentControl
    {
    }
}
