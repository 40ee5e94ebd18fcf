// Stand-in for the application's set of controllers (outside work in Components.UI.Ext).
namespace Components.UI.Ext
{
    public class Controllers
    {
        /// <summary>The link to the launcher that started the program.</summary>
        public LauncherController Launcher { get; } = new LauncherController();

        public class LauncherController
        {
            /// <summary>Tells the launcher the program is closing (no launcher runs here).</summary>
            public void Closing()
            {
            }
        }
    }
}
