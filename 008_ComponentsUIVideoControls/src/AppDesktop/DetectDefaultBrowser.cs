using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// Finds the user's default web browser from the http association in the registry.
    /// </summary>
    public class DetectDefaultBrowser
    {
        private readonly string m_progId;
        private readonly string m_exePath;

        /// <exception cref="InvalidOperationException">No default browser is registered.</exception>
        public DetectDefaultBrowser()
        {
            using (var choice = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice"))
            {
                m_progId = choice?.GetValue("ProgId") as string;
            }

            if (string.IsNullOrEmpty(m_progId))
            {
                throw new InvalidOperationException("No default web browser is registered.");
            }

            using (var command = Registry.ClassesRoot.OpenSubKey(m_progId + @"\shell\open\command"))
            {
                var line = command?.GetValue(null) as string;
                if (string.IsNullOrEmpty(line))
                {
                    throw new InvalidOperationException("The default web browser has no open command.");
                }

                m_exePath = line.StartsWith("\"") ? line.Substring(1, line.IndexOf('"', 1) - 1) : line.Split(' ')[0];
            }
        }

        public string GetExePath() => m_exePath;

        /// <summary>The browser's own description, e.g. "Google Chrome".</summary>
        public string GetDisplayName() => FileVersionInfo.GetVersionInfo(m_exePath).FileDescription;

        /// <summary>The registered name of the association, e.g. "ChromeHTML".</summary>
        public string GetShortName() => m_progId;
    }
}
