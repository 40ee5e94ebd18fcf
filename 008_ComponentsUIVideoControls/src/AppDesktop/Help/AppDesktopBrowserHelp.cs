using System;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Framework.UI.Localization;

namespace Components.UI.VideoControls.AppDesktop.Help
{
    /// <summary>
    /// Help overlay of the web browser app: one slide, and a button to get browser plugins that
    /// closes the help.
    /// </summary>
    [HelpTarget("web_browser")]
    public class AppDesktopBrowserHelp : HelpControl
    {
        public AppDesktopBrowserHelp()
        {
            foreach (var key in new[] { "ResetAll", "Buttons_DOWN", "Buttons_UP", "Slide1_ON" })
            {
                Resources[key] = new Storyboard();
            }

            var plugins = new Button { Content = LocalizedString.GetStringResource("AppDesktopBrowserPlugins") };
            plugins.Click += (s, e) => PluginClickedEvent?.Invoke(this, EventArgs.Empty);
            Content = new StackPanel { Children = { new TextBlock { Text = LocalizedString.GetStringResource("AppDesktopAssignBrowser") }, plugins } };
        }

        public event EventHandler PluginClickedEvent;
    }
}
