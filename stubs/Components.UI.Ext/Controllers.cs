// Stand-in for the application's set of controllers (outside work in Components.UI.Ext).
namespace Components.UI.Ext
{
    public class Controllers
    {
        /// <summary>The link to the launcher that started the program.</summary>
        public LauncherController Launcher { get; } = new LauncherController();

        public class LauncherController
        {
            /// <summary>True once the program told the launcher it is closing.</summary>
            public bool IsClosing { get; private set; }

            public void Closing()
            {
                IsClosing = true;
            }
        }
    }
}
