using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Framework.UI.Localization;

namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// Tells that a web-hosted app needs the WebView2 runtime; closes its popup when clicked.
    /// </summary>
    public class WebviewPopupUserControl : UserControl
    {
        public WebviewPopupUserControl(Popup popup)
        {
            var text = string.Format(LocalizedString.GetStringResource("WebView2Runtime"), string.Empty);
            Content = new Border
            {
                Background = Brushes.Black,
                Padding = new Thickness(8),
                Child = new TextBlock { Text = text, Foreground = Brushes.White, TextWrapping = TextWrapping.Wrap, MaxWidth = 320 }
            };
            MouseDown += (s, e) => popup.IsOpen = false;
        }
    }
}
