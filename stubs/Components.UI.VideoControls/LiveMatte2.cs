// Stand-in for the video controls' LiveMatte settings control (outside work in Components.UI.VideoControls).
// The matte settings and their defaults live in the engine, which is not here: RestoreDefaults does nothing.
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.VideoControls
{
    public class LiveMatte2 : UserControl
    {
        public void RestoreDefaults(object sender, RoutedEventArgs e)
        {
        }
    }
}
