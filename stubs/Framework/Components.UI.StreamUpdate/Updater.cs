// Stand-in for the product updater (outside code): the online update server always refuses, so no update is
// ever downloaded; installing asks first and runs the downloaded installer.
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace Components.UI.StreamUpdate
{
    public class Updater
    {
        public static Updater Instance { get; } = new Updater();

        /// <summary>The installer of a downloaded update; null while none was downloaded.</summary>
        public string DownloadedInstaller { get; set; }

        /// <summary>Asks to exit and install the downloaded update; does nothing when there is none.</summary>
        public void ShowExitAndInstallDialog(IntPtr owner)
        {
            if (string.IsNullOrEmpty(DownloadedInstaller) || !File.Exists(DownloadedInstaller))
                return;
            if (MessageBox.Show("Exit and install the update?", "Update", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                return;
            Process.Start(DownloadedInstaller);
            Application.Current?.Shutdown();
        }
    
        /// <summary>Where the streaming plugin's version information is read from.</summary>
        public string PluginVersionURL { get; set; }
        /// <summary>The address asked for version information last; null before GetVersionInfo.</summary>
        public string RequestedVersionInfoURL { get; private set; }

        public void GetVersionInfo()
        {
            RequestedVersionInfoURL = PluginVersionURL;
        }
}
}
