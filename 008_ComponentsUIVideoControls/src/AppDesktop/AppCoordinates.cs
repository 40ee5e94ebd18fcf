namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// The origin of the app desktop (screen) an app's position was saved for.
    /// </summary>
    public class AppCoordinates
    {
        public AppCoordinates(int left, int top)
        {
            Left = left;
            Top = top;
        }

        public int Left { get; }

        public int Top { get; }
    }
}
