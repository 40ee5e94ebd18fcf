using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// Removes what earlier sessions left behind for the desktop apps.
    /// </summary>
    public static class AppUtil
    {
        private const string APPDESKTOP_REGISTRY_PATH = @"Software\ZennoNia\AppDesktop";

        /// <summary>Removes the Teams app's saved state so it starts afresh.</summary>
        public static void CleanTeamsConfig()
        {
            try
            {
                Registry.CurrentUser.DeleteSubKeyTree(APPDESKTOP_REGISTRY_PATH + @"\teams", false);
            }
            catch
            {
            }
        }

        /// <summary>Removes the saved state of apps that are no longer in the apps' list.</summary>
        public static void CleanRegistry(List<AppModel> apps)
        {
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(APPDESKTOP_REGISTRY_PATH, true))
                {
                    if (key == null)
                    {
                        return;
                    }

                    var names = apps.Where(x => !string.IsNullOrEmpty(x.FC4Name)).Select(x => x.FC4Name.ToLower()).ToList();
                    foreach (var subKey in key.GetSubKeyNames().Where(x => !names.Contains(x.ToLower())))
                    {
                        key.DeleteSubKeyTree(subKey, false);
                    }
                }
            }
            catch
            {
            }
        }
    }
}
