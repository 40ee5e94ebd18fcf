// Stand-in for the switcher library's state of a switcher pane (outside code): plain state.
namespace Components.UI.Switcher
{
    public class SwitcherPaneData
    {
        /// <summary>Whether the pane shows the compact (express) switcher.</summary>
        public bool IsExpressMode { get; set; }
    }
}
