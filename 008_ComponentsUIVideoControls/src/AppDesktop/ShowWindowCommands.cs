namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// The show commands of the Win32 ShowWindow call.
    /// </summary>
    public enum ShowWindowCommands
    {
        Normal = 1,
        Minimized = 2,
        Maximized = 3
    }
}
