// Stand-in for the video controls' LiveMatte settings control (outside work in Components.UI.VideoControls).
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.VideoControls
{
    public class LiveMatte2 : UserControl
    {
        public void RestoreDefaults(object sender, RoutedEventArgs e)
        {
            // The settings live in the engine, which this stand-in does not have.
        }
    }
}
