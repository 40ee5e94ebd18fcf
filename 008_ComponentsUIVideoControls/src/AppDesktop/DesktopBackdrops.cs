using System.Windows.Controls;
using System.Windows.Media;

namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// The app desktop's backdrop for Verdi apps.
    /// </summary>
    public class AnimBackdropVerdi : UserControl
    {
        public AnimBackdropVerdi()
        {
            Background = new LinearGradientBrush(Color.FromRgb(0x10, 0x18, 0x28), Color.FromRgb(0x20, 0x30, 0x48), 90);
        }
    }

    /// <summary>
    /// The app desktop's plain backdrop.
    /// </summary>
    public class TCDesktopBackdrop : UserControl
    {
        public TCDesktopBackdrop()
        {
            Background = new SolidColorBrush(Color.FromRgb(0x1E, 0x1E, 0x1E));
        }
    }
}
