namespace Components.UI.Ext
{
    public class Controllers
    {
        /// <summary>The link to the launcher that started the program.</summary>
        public LauncherController Launcher { get; } = new LauncherController();

        public class LauncherController
        {
            /// <summary>Tells the launcher the program is closing: the launcher is a program outside these parts, so nothing is sent here.</summary>
            public void Closing()
            {
            }
        }
    }
}
