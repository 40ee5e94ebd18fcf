/*
 * Loads the desktop application list from an Apps.xml configuration file, keeps the resulting
 * application models in one lazily created shared instance, and coordinates their lifetime with
 * the session. A call to Init reads the file, recovering it from an Apps.back copy or backing it
 * up as needed, and filters groups by the feature setting. It also starts a background check for a
 * newer file and hooks active-window changes so each model's IsActiveApp tracks focus.
 * ValidateAppInstallations reuses the same loader in a serialize-only mode that returns models
 * instead of storing them. On session exit the instance cancels the update download, records
 * window coordinates of running apps and stops the apps launched in this session.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Documents;
using System.Xml.Linq;
using Microsoft.Win32;
using FrameWork.Versions;
using FrameWork.Versions.CLR;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Localization;
using Components.UI.Config;

namespace Components.UI.VideoControls.AppDesktop
{
    public sealed class ProcessOrchestrator
    {
        const string VERSION_REGISTRY_PATH = @"Software\ZennoNia\Version\";
        const string APPDESKTOP_REGISTRY_PATH = @"Software\ZennoNia\AppDesktop\";
        const int GWL_STYLE = -16;
        const long WS_MINIMIZE = 0x20000000L;

        /// <summary>
        /// Loaded models keyed by their Name, filled only by a full (non-serialize) load;
        /// GetProcesses hands out this same list, not a copy.
        /// </summary>
        private readonly List<KeyValuePair<string, AppModel>> m_appDesktopAppModels = new List<KeyValuePair<string, AppModel>>();
        /// <summary>
        /// Maps a workspace number to its window; static, so it is shared across the process and is
        /// independent of the singleton's load state.
        /// </summary>
        private static readonly Dictionary<int, System.Windows.Window> m_appDesktopWorkspaces = new Dictionary<int, System.Windows.Window>();
        private static readonly Lazy<ProcessOrchestrator> _lazy = new Lazy<ProcessOrchestrator>(() => new ProcessOrchestrator());

        private static ProcessOrchestrator _instance
        {
            get { return _lazy.Value; }
        }

        private WebClient _updatesWebClient;
        private int _currentAppXmlVersion;
        /// <summary>
        /// Cache for ProductBrand; an empty value means not read yet or the last read failed, so
        /// the getter retries.
        /// </summary>
        private static string m_productBrand = string.Empty;

        public static bool WebView2Installed { get; private set; }
        public static bool IsClosingApps { get; private set; }
        public static string ProductBrand
        {
            get
            {
                if (string.IsNullOrEmpty(m_productBrand))
                {
                    try
                    {
                        // A failed read leaves the cache empty, so the next access tries again
                        // instead of keeping a failure.
                        m_productBrand = FrameWork.Versions.CLR.Access.Setting("/product/brand");
                    }
                    catch { }
                }
                return m_productBrand;
            }
        }
        /// <summary>
        /// Case-insensitive substring test on the brand, done by lowering the brand before
        /// Contains; an empty brand is never a match.
        /// </summary>
        public static bool IsOrangeProduct => !string.IsNullOrEmpty(ProductBrand) && ProductBrand.ToLower().Contains("selroto");
        public static string LastActiveApp
        {
            get { return _instance.m_lastActiveApp; }
            set
            {
                // The value lives on the singleton, so reading or writing LastActiveApp forces the
                // instance, and with it the exit handler, into existence.
                if (_instance.m_lastActiveApp != value)
                {
                    _instance.m_lastActiveApp = value;
                }
            }
        }

        string m_lastActiveApp;

        private ProcessOrchestrator()
        {
            // The exit hook is attached once, when the lazy instance is first created.
            SessionHandler.GetSessionHandler().SaveForExit += SessionHandler_SaveForExit;
        }

        /// <summary>
        /// Runs at session exit: it cancels any pending update download, stores each running app's
        /// window coordinates by FC4Name, and only then stops the apps, so the coordinates are read
        /// while the windows still exist.
        /// </summary>
        private void SessionHandler_SaveForExit(object sender, EventArgs e)
        {
            _updatesWebClient?.CancelAsync();
            foreach (var proc in GetProcesses().Select(x => x.Value).Where(proc => proc.IsRunning))
            {
                AppDesktopWindow.CoordsSavedOnExit[proc.FC4Name] = proc.GetWindowCoords();
            }
            KillAllProcesses();
        }

        /// <summary>
        /// Reads the configuration and builds models. With onlySerialize it ignores the feature
        /// filter and returns the models without storing them. Otherwise it appends them to
        /// m_appDesktopAppModels, posts notices, subscribes to window focus changes and returns an
        /// empty list, so callers get the loaded models through GetProcesses. Failures are reported
        /// through NotificationSystem, not thrown.
        /// </summary>
        List<AppModel> init(bool onlySerialize = false, string overridePath = null)
        {
            string xmlPath = string.Empty;
            string bakPath = string.Empty;

            // An override path skips both the directory search and the backup handling.
            if (overridePath != null)
            {
                xmlPath = overridePath;
            }
            else
            {
                // Configuration directories are searched in order, and the first one holding
                // Apps.xml wins.
                IEnumerable<string> dirs = DirectoryProperties.GetDirectories(DirectoryProperties.ShortcutType.DesktopAppsConfiguration);
                foreach (string dir in dirs)
                {
                    string temp = System.IO.Path.Combine(dir, "Apps.xml");
                    if (File.Exists(temp))
                    {
                        xmlPath = temp;
                        break;
                    }
                }

                //Apps.xml was removed from live location
                if (string.IsNullOrEmpty(xmlPath))
                {
                    foreach (string dir in dirs)
                    {
                        //Check live directory for Apps.back
                        string temp = System.IO.Path.Combine(dir, "Apps.back");
                        if (File.Exists(temp))
                        {
                            bakPath = temp;
                            break;
                        }
                    }
                    if (string.IsNullOrEmpty(bakPath))
                    {
                        NotificationSystem.Instance.AddMessage("Unable to locate the apps.xml configuration file.", PriorityLevel.Priority_High);
                        return new List<AppModel>();
                    }

                    // With no Apps.xml anywhere, the first Apps.back found is copied to an .xml of
                    // the same name in its directory, and loading continues from that copy.
                    xmlPath = Path.ChangeExtension(bakPath, ".xml");

                    try
                    {
                        File.Copy(bakPath, xmlPath, true);
                        NotificationSystem.Instance.AddMessage("Apps.xml configuration file successfully recovered.", PriorityLevel.Priority_Medium);
                    }
                    catch
                    {
                        xmlPath = string.Empty;
                        NotificationSystem.Instance.AddMessage("Error recovering apps.xml configuration file.", PriorityLevel.Priority_High);
                        return new List<AppModel>();
                    }
                }
                else if (string.IsNullOrEmpty(bakPath))
                {
                    // Apps.xml exists, so a backup is made beside it only when no directory
                    // already has an Apps.back; an existing backup is never refreshed here.
                    foreach (string dir in dirs)
                    {
                        //Check live directory
                        string temp = System.IO.Path.Combine(dir, "Apps.back");
                        if (File.Exists(temp))
                        {
                            bakPath = temp;
                            break;
                        }
                    }

                    if (string.IsNullOrEmpty(bakPath))
                    {
                        bakPath = System.IO.Path.ChangeExtension(xmlPath, ".back");
                        try
                        {
                            File.Copy(xmlPath, bakPath, true);
                        }
                        catch
                        {
                            NotificationSystem.Instance.AddMessage("Failed to back up apps.xml configuration file.", PriorityLevel.Priority_Medium);
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(xmlPath))
            {
                return new List<AppModel>();
            }

            // Any failure from here on, including a missing collection, ends in one high-priority
            // notice; the cleanup and subscription below still run.
            try
            {
                AppCollection appcol = null;

                using (StreamReader reader = new StreamReader(xmlPath))
                {
                    appcol = XmlUtil<AppCollection>.Deserialize(reader.ReadToEnd());
                }

                if (appcol != null)
                {
                    // The loaded version is stored before the update check starts, because the
                    // download handler accepts only a strictly higher version.
                    _currentAppXmlVersion = appcol.Version;
                    CheckForAppUpdates();
                }

                string[] featureSet = null;
                bool defaultIsEnabled = true;
                // The filter is a '|' separated list. If the first entry is "*", uncategorized
                // groups are enabled; the other entries name enabled categories. For example
                // "*|news" enables uncategorized groups and the category news, while "news" alone
                // enables only news.
                var featureFilter = Access.Setting("/features/desktop_app_filter");

                if (!string.IsNullOrEmpty(featureFilter))
                {
                    var filters = featureFilter.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    defaultIsEnabled = filters[0] == "*";
                    featureSet = filters.Where(x => x != "*").ToArray();
                }

                if (appcol != null)
                {
                    if (appcol.UpdateNotifications != null && appcol.UpdateNotifications.Count > 0)
                    {
                        foreach (var mess in appcol.UpdateNotifications.Where(mess => mess.AlwaysShow))
                            NotificationSystem.Instance.AddMessage(mess.Message, mess.Priority);
                    }

                    List<AppModel> tempModels = new List<AppModel>();
                    List<AppModel> serializedModels = new List<AppModel>();
                    // With no filter setting, featureSet stays null, so groups that have a
                    // category are excluded and only uncategorized groups load.
                    IEnumerable<AppGroup> appCollection = appcol.AppGroups //Only process appcol where category is enabled
                        .Where(x => string.IsNullOrEmpty(x.Category) ? defaultIsEnabled : featureSet?.Contains(x.Category) == true);

                    List<string> disabledApps = new List<string>();
                    List<string> webView2Apps = new List<string>();
                    // Serialize-only mode replaces the filtered sequence with every group, so
                    // validation covers all categories.
                    if (onlySerialize)
                    {
                        appCollection = appcol.AppGroups;
                    }

                    foreach (var appExec in appCollection)
                    {
                        tempModels.Clear();
                        foreach (var proc in appExec.Apps)
                        {
                            // The registry is read once per app here, and again below for apps
                            // with a RegSetting; the read creates the key with default values when
                            // it is missing.
                            if (proc.Name == "launcher" && ReadManusSettingsFromRegistry().Item1 == "Showmaker")
                            {
                                proc.AutoStart = true;
                                proc.ShowInTaskbar = true;
                            }
                            if (!string.IsNullOrEmpty(proc.RegSetting))
                            {
                                var pathAndRegSetting = ReadManusSettingsFromRegistry();
                                if (!string.IsNullOrEmpty(pathAndRegSetting.Item1))
                                {
                                    // An app bound to a registry setting is skipped unless the
                                    // registry value equals it. When that value is empty, the app
                                    // is kept unchanged.
                                    if (pathAndRegSetting.Item1 != proc.RegSetting)
                                        continue;

                                    // Only for the one setting value tested here, the second
                                    // registry value is passed to the app as a "-mse" argument,
                                    // replacing any existing Args.
                                    var appendArgs = pathAndRegSetting.Item1 == "Showmaker" ? pathAndRegSetting.Item2 : null;
                                    if(!string.IsNullOrEmpty(appendArgs))
                                    {
                                        proc.Args = $"-mse {appendArgs}";
                                    }
                                }
                            }
                            // The group is attached before Init, and only apps whose Init returns
                            // true are collected.
                            proc.SetGroup(appExec);
                            if (proc.Init(onlySerialize, IsOrangeProduct))
                            {
                                tempModels.Add(proc);
                                // Disabled apps are listed for the install notice, except those in
                                // the excluded category, which is the same one
                                // ValidateAppInstallations filters out.
                                if (proc.IsDisabled && !proc.Category.Equals("verdi"))
                                {
                                    disabledApps.Add(proc.DisplayName);
                                }
                                if (proc.Name.Contains("Application.WebCallerHost"))
                                {
                                    webView2Apps.Add(proc.DisplayName);
                                }
                                // In a priority-load group, the first app that initializes and is
                                // valid ends that group, so later alternatives are never loaded;
                                // this short-cut is off in serialize-only mode.
                                if (appExec.PriorityLoad && proc.IsValid &!onlySerialize)
                                {
                                    break;
                                }
                            }
                        }

                        // Models of a group are committed only after the group's loop finishes,
                        // and tempModels is cleared per group, so each group adds only its own
                        // apps.
                        foreach (var tp in tempModels)
                        {
                            if (onlySerialize)
                                serializedModels.Add(tp);
                            else
                                m_appDesktopAppModels.Add(new KeyValuePair<string, AppModel>(tp.Name, tp));
                        }
                    }

                    if (onlySerialize)
                    {
                        return serializedModels;
                    }

                    bool isWebView2Installed = false;
                    try
                    {
                        // The runtime counts as installed when its update client key exists and
                        // has a non-empty "pv" version value; any registry error counts as not
                        // installed.
                        var evergreen = Registry.LocalMachine;
                        evergreen = evergreen.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}", false);
                        if (evergreen != null && !string.IsNullOrEmpty(evergreen.GetValue("pv") as string))
                            isWebView2Installed = true;
                    }
                    catch
                    {}
                    WebView2Installed = isWebView2Installed;
                    if (!isWebView2Installed)
                    {
                        int webLineCount = 1;
                        string webNotificationMessage = string.Empty;
                        webView2Apps.Sort();
                        for (var i = 0; i < webView2Apps.Count; i++)
                        {
                            webNotificationMessage += webView2Apps[i];
                            if (i < webView2Apps.Count - 1)
                            {
                                if (webView2Apps.Count > 2)
                                {
                                    webNotificationMessage += ", ";
                                }
                                else
                                {
                                    webNotificationMessage += " ";
                                }
                            }
                            if (i == webView2Apps.Count - 2)
                            {
                                webNotificationMessage += "and ";
                            }
                            // The test uses the total length over the line count, so it
                            // approximates 60-character lines rather than measuring the current
                            // line.
                            if (webNotificationMessage.Length / webLineCount >= 60)
                            {
                                webNotificationMessage += "\n";
                                webLineCount++;
                            }
                        }

                        var notificationMessage = LocalizedString.GetStringResource("WebView2Runtime");
                        notificationMessage = string.Format(notificationMessage, webNotificationMessage);

                        NotificationSystem.Instance.AddMessage(notificationMessage, PriorityLevel.Priority_Medium,
                            "https://developer.microsoft.com/en-us/microsoft-edge/webview2/#download-section",
                            "https://developer.microsoft.com/en-us/microsoft-edge/webview2/#download-section");
                    }

                    // Same list building as above, but always joined with ", ", so two names read
                    // "A, and B".
                    int lineCount = 1;
                    string notificationMessageForApps = "Once installed, ";
                    disabledApps.Sort();
                    for(var i = 0; i < disabledApps.Count; i++)
                    {
                        notificationMessageForApps += disabledApps[i];
                        if(i < disabledApps.Count - 1)
                        {
                            notificationMessageForApps += ", ";
                        }
                        if(i == disabledApps.Count - 2)
                        {
                            notificationMessageForApps += "and ";
                        }
                        if(notificationMessageForApps.Length / lineCount >= 60)
                        {
                            notificationMessageForApps += "\n";
                            lineCount++;
                        }
                    }
                    // The sentence is built even when no app is disabled, but it is posted only
                    // when at least one is.
                    notificationMessageForApps += " can be captured as video streams by Application Desktop.\nBe sure to exit to Windows before downloading and installing.";
                    if (disabledApps.Count > 0)
                    {
                        NotificationSystem.Instance.AddMessage(notificationMessageForApps, PriorityLevel.Priority_Low);
                    }
                }
                else
                {
                    // A null deserialization result is turned into an exception, so it reaches the
                    // same catch and notice as a read error.
                    throw new FileNotFoundException("Apps.xml file is not found");
                }
            }
            catch
            {
                NotificationSystem.Instance.AddMessage("An error occurred reading the apps.xml configuration file.", PriorityLevel.Priority_High);
            }

            // Cleanup gets the full stored list, including models left from any earlier load.
            AppUtil.CleanTeamsConfig();
            AppUtil.CleanRegistry(m_appDesktopAppModels.Select(x => x.Value).ToList());
            // The handler is added on every full load that reaches this point.
            WindowManager.ActiveWindowChanged += WindowManager_ActiveWindowChanged;

            return new List<AppModel>();
        }


        /// <summary>
        /// Applies a downloaded configuration only when it parses and its version is strictly
        /// greater than the loaded one. The new XML is saved to a .tmp file, then FileInfo.Replace
        /// puts it in place of Apps.xml and moves the old file to .back in one step. The change
        /// takes effect on the next load, which is why the default notice asks for a restart.
        /// </summary>
        private void WebUpdateDownloadCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // Cancellation happens at session exit, so a cancelled download is dropped silently
            // like a failed one.
            if (e.Error != null || e.Cancelled)
            {
                return;
            }

            try
            {
                AppCollection updateAppCollection = XmlUtil<AppCollection>.Deserialize(e.Result);
                // Equal or older versions are ignored, so serving the same file again changes
                // nothing.
                if (updateAppCollection == null || updateAppCollection.Version <= _currentAppXmlVersion)
                {
                    return;
                }

                IEnumerable<string> dirs = DirectoryProperties.GetDirectories(DirectoryProperties.ShortcutType.DesktopAppsConfiguration);
                string xmlPath = string.Empty;
                foreach (string dir in dirs)
                {
                    string temp = System.IO.Path.Combine(dir, "Apps.xml");
                    if (File.Exists(temp))
                    {
                        xmlPath = temp;
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(xmlPath))
                {
                    string bakPath = System.IO.Path.ChangeExtension(xmlPath, ".back");
                    string tempPath = System.IO.Path.ChangeExtension(xmlPath, ".tmp");

                    XElement newXml = XElement.Parse(e.Result);
                    newXml.Save(tempPath);

                    FileInfo fileInfo = new FileInfo(tempPath);
                    fileInfo.Replace(xmlPath, bakPath, false);
                    if (updateAppCollection.UpdateNotifications != null && updateAppCollection.UpdateNotifications.Count > 0)
                    {
                        foreach (var mess in updateAppCollection.UpdateNotifications)
                            NotificationSystem.Instance.AddMessage(mess.Message, mess.Priority);
                    }
                    else
                        NotificationSystem.Instance.AddMessage("Restart the session to apply application desktop updates.",
                        PriorityLevel.Priority_Low);
                }
                else
                {
                    NotificationSystem.Instance.AddMessage("Failed to check for application updates.", PriorityLevel.Priority_Low);
                }
            }
            catch
            {
                NotificationSystem.Instance.AddMessage("Failed to check for application updates.", PriorityLevel.Priority_Low);
            }
        }

        /// <summary>
        /// The update URL comes from a machine-wide registry value; when it is absent or
        /// unreadable, no download starts. The result arrives later through
        /// WebUpdateDownloadCompleted.
        /// </summary>
        private void CheckForAppUpdates()
        {
            string webUrl = string.Empty;
            try
            {
                RegistryKey versionKey = Registry.LocalMachine.OpenSubKey(VERSION_REGISTRY_PATH);
                webUrl = versionKey?.GetValue("apps_xml_update_url") as string;
            }
            catch { }

            if (string.IsNullOrEmpty(webUrl))
            {
                return;
            }

            _updatesWebClient = new WebClient();
            _updatesWebClient.DownloadStringCompleted += WebUpdateDownloadCompleted;
            try
            {
                _updatesWebClient.DownloadStringAsync(new Uri(webUrl));
            }
            catch { }
        }

        /// <summary>
        /// Receives the newly focused window handle and recomputes IsActiveApp for every model. An
        /// app matches by its own window handle or, failing that, by its main window handle. It
        /// counts as active only when the matched window is not minimized and is visible; a zero
        /// handle is never active.
        /// </summary>
        void WindowManager_ActiveWindowChanged(object sender, IntPtr e)
        {
            foreach (var proc in m_appDesktopAppModels.Select(x => x.Value))
            {
                bool focus = false;

                IntPtr hwnd = proc.GetHwnd();
                if (e == hwnd)
                {
                    focus = true;
                }
                else
                {
                    hwnd = proc.GetHwndMain();
                    if (e == hwnd)
                    {
                        focus = true;
                    }
                }

                if (focus && hwnd != IntPtr.Zero)
                {
                    // Tests the WS_MINIMIZE bit in the window style read through GWL_STYLE; the
                    // handle tested is whichever of the two matched.
                    focus = (NATIVE_UTIL.GetWindowLong(hwnd, GWL_STYLE) & WS_MINIMIZE) != WS_MINIMIZE && NATIVE_UTIL.IsWindowVisible(hwnd);
                }
                else
                {
                    focus = false;
                }

                proc.IsActiveApp = focus;
            }
        }

        /// <summary>
        /// Returns the registry setting and its companion value, with built-in defaults. When the
        /// key is missing it is created with those defaults and the defaults are returned. When the
        /// key exists, values absent from it fall back to the defaults. Any error also returns the
        /// defaults.
        /// </summary>
        static Tuple<string, string> ReadManusSettingsFromRegistry()
        {
            string result = "iNews";
            string ip = "127.0.0.1";
            try
            {
                using (var zennoNiaKey = Registry.LocalMachine.OpenSubKey(VERSION_REGISTRY_PATH, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    if (zennoNiaKey == null)
                    {
                        using (var key = Registry.LocalMachine.CreateSubKey(VERSION_REGISTRY_PATH, RegistryKeyPermissionCheck.ReadWriteSubTree, ZennoNiaRegistrySecurity.GetZennoNiaRegistrySecurity()))
                        {
                            key?.SetValue("manus_value", result);
                            key?.SetValue("manus_mse_ip", ip);
                        }
                    }
                    else
                    {
                        result = zennoNiaKey.GetValue("manus_value", result) as string;
                        ip = zennoNiaKey.GetValue("manus_mse_ip", ip) as string;
                    }
                    return Tuple.Create(result, ip);
                }
            }
            catch
            {
                return Tuple.Create(result, ip);
            }
        }

        /// <summary>
        /// Stops only models started in this session that have an executable path and are still
        /// running, so apps that were already open are left alone. IsClosingApps is set first and
        /// is never reset here.
        /// </summary>
        static void KillAllProcesses()
        {
            IsClosingApps = true;
            foreach (var model in _instance.m_appDesktopAppModels.Select(x => x.Value)
                .Where(model => model.LaunchedInThisSession)
                .Where(model => !string.IsNullOrEmpty(model.ExePath))
                .Where(model => model.IsRunning))
            {
                model.StopApp();
            }
        }

        /// <summary>
        /// Loads in serialize-only mode, so the stored models and the focus subscription are not
        /// touched, and reports each enabled app outside the excluded category by FC4Name and
        /// category.
        /// </summary>
        public static AppSettings ValidateAppInstallations(string overridePath = null)
        {
            AppSettings result = new AppSettings();
            foreach (var model in _instance.init(true, overridePath).Where(app => !app.IsDisabled && !app.Category.Equals("verdi")))
            {
                result.Apps.Add(new AppValidation() { FC4Name = model.FC4Name, Catagory = model.Category });
            }
            return result;
        }

        public static void AddDesktop(int workspace, System.Windows.Window window)
        {
            m_appDesktopWorkspaces[workspace] = window;
        }

        /// <summary>
        /// Reverse lookup by window; -1 means the window is not registered. If one window is
        /// registered under several numbers, the first entry enumerated is returned.
        /// </summary>
        public static int Workspace(System.Windows.Window window)
        {
            if (m_appDesktopWorkspaces.ContainsValue(window))
            {
                return m_appDesktopWorkspaces.FirstOrDefault(x => x.Value == window).Key;
            }
            return -1;
        }

        public static void RemoveDesktop(int workspace)
        {
            m_appDesktopWorkspaces.Remove(workspace);
        }

        /// <summary>
        /// Runs the load as a continuation on the caller's synchronization context, so it must be
        /// called from a thread that has one, such as the UI thread;
        /// TaskScheduler.FromCurrentSynchronizationContext throws without one. The lock and the
        /// count check make repeated calls load only once, as long as the first load added at least
        /// one model.
        /// </summary>
        public static async void Init()
        {
            await Task.Factory.StartNew(() => Task.CompletedTask).ContinueWith(task =>
            {
                lock (_instance)
                {
                    if (_instance.m_appDesktopAppModels.Count == 0)
                        _instance.init();
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Writes one element per loaded app, named from FC4Name in lower case with backslashes
        /// turned into dashes and "_app" added (for example "Foo\Bar" becomes "foo-bar_app"), then
        /// saves the session once at the end.
        /// </summary>
        public static void ClearCoordsForAppDesktop()
        {
            var handler = SessionHandler.GetSessionHandler();
            foreach (var kvp in GetProcesses())
            {
                handler.SetXmlElement(new XElement(kvp.Value.FC4Name.ToLower().Replace('\\','-') + "_app"), false);
            }
            handler.SaveSession();
        }

        /// <summary>
        /// Returns the live list; enumerating it while a load is adding to it is not guarded by the
        /// lock used in Init.
        /// </summary>
        internal static List<KeyValuePair<string, AppModel>> GetProcesses()
        {
            return _instance.m_appDesktopAppModels;
        }
    }
}
