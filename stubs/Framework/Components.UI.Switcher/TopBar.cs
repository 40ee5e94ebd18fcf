// Stand-in for the switcher library's top bar of the live window (outside code): its menus are plain state; it shows the streaming button.
using System.Windows.Controls;

namespace Components.UI.Switcher
{
    public class TopBar : UserControl
    {
        public MenuController MenuController { get; } = new MenuController();

        public TopBar()
        {
            StreamingButton = new StreamingButton { Content = "STREAM", HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
            Content = StreamingButton;
        }

        /// <summary>The record settings reached from the bar; null when the bar has none.</summary>
        public RecordConfig RecordConfig { get; set; }

        /// <summary>The streaming button; null when the bar has none.</summary>
        public StreamingButton StreamingButton { get; set; }

        /// <summary>The audio mixer its meters show.</summary>
        public object Audiomixer { get; set; }

        public SwitcherEventsServer SwitEventServer { get; set; }

        /// <summary>Whether the mouse is kept on the primary display.</summary>
        public bool IsClippedToPrimary { get; private set; }

        public bool GetOption(MenuOption option)
        {
            return MenuController.GetOption(option);
        }

        public void ClipToPrimary(bool clip)
        {
            IsClippedToPrimary = clip;
        }
    }
}
