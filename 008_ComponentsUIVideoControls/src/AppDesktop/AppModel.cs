/*
 * Models one configured external desktop application: its XML-attributed settings describe how to
 * find, launch, place and capture it, and the instance tracks its process and target window at
 * runtime. Init resolves the executable path, can auto-start the process, and wires the event
 * handlers and a per-app widget popup. Update then does its work across repeated calls, refreshing
 * the running state, window rectangle, window state and popup placement. GetRunningProcess is the
 * lookup most members rely on; it matches the process list given to SetProcesses against
 * configured names, title patterns and window classes. State is pushed into the shared
 * external-app settings by UpdateFc4 and RelearnRequestedHandler, each retrying inside a change
 * block until ChangedAndSync accepts the edit. Going live starts a helper lockout process chosen
 * by the target's bitness, plus a named pipe whose click messages are mapped to caller rectangles
 * to assign colour groups.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Collections.Concurrent;
using Components.UI.Config;
using Components.UI.Shortcuts;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.UnifiedDisplayManager;
using Framework.UI.Video;
using Framework.UI.Video.ExternalApp;
using FrameWork.Data.ExternalApp.settings.Types;
using FrameWork.Win32Utilities;
using Microsoft.Win32;
using Brushes = System.Windows.Media.Brushes;
using Icon = System.Drawing.Icon;
using Image = System.Drawing.Image;
using Point = System.Windows.Point;

namespace Components.UI.VideoControls.AppDesktop
{
    public class AppModel
    {
        #region Members

        /// <summary>
        /// Shared by every AppModel instance. Its ExternalApps list holds one entry per FC4Name and
        /// Category pair. UpdateFc4 creates or rewrites that entry, and RelearnRequestedHandler
        /// bumps its relearn command, each inside a ChangeBlock retry loop.
        /// </summary>
        private static readonly ExternalAppSettings _externalAppSettings = new ExternalAppSettings("external_apps");

        /// <summary>
        /// Shared feedback data read only by the pipe callback. It is synced before each click
        /// lookup, so the caller rectangles match the current layout of the window whose handle
        /// equals TargetWindow.
        /// </summary>
        private static readonly Framework.UI.Video.ExternalApp.FeedbackType _appRectFeedback = new Framework.UI.Video.ExternalApp.FeedbackType("external_apps_feedback");

        /// <summary>
        /// Shared across instances and set by SetNumHWInputs. When the assign-inputs shortcut
        /// carries no value, its first input number is this value plus one, so with 4 the first
        /// source goes to input5.
        /// </summary>
        private static int m_numHWInputs = 0;

        /// <summary>
        /// Helper started by StartLockoutProc for 64-bit targets; it sits beside the executing
        /// assembly. The null-coalescing keeps Path.Combine from receiving null when the location
        /// has no directory part.
        /// </summary>
        private static readonly string _lockout_exe64 = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty, "Application.DisableWindowInput.x64.exe");

        /// <summary>
        /// Helper for 32-bit targets, found in a Bin32 folder one level above the assembly
        /// directory. StartLockoutProc picks it when Check32BitProcess reports a 32-bit process.
        /// </summary>
        private static readonly string _lockout_exe32 = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty, "..\\Bin32\\Application.DisableWindowInput.x86.exe");

        private bool m_isRunning;

        /// <summary>
        /// Counts the automatic restarts made by blackout detection in Update. Once it reaches 5,
        /// no further restart is tried and a high-priority notice is posted instead.
        /// ResetLaunchTryCount sets it back to zero.
        /// </summary>
        private uint m_relaunchTryCount;

        /// <summary>
        /// Set at most once. The ShortcutPrefix setter ignores any value after the first non-empty
        /// one, so shortcuts are not registered twice for one instance.
        /// </summary>
        private string m_shortcutPrefix;

        /// <summary>
        /// Process snapshot handed in through SetProcesses. GetRunningProcess and
        /// GetWindowWithClassName search only this list, so their answers are as current as the
        /// last SetProcesses call. While it is null or empty, no process is found.
        /// </summary>
        private List<Process> m_Procs;

        private WindowState m_windowState;

        /// <summary>
        /// Created by Init only when ShowControls is true, so it stays null for apps without
        /// controls. The IsLive setter ignores writes while it is null, and most other members
        /// check it before use.
        /// </summary>
        private WidgetPopup m_layoutPopup;

        /// <summary>
        /// Zero means no hook is installed. AddMoveEventHandler installs one only while this is
        /// zero, and RemoveMoveEventHandler resets it only after UnhookWinEvent succeeds.
        /// </summary>
        private IntPtr m_hWinEventHook = IntPtr.Zero;

        /// <summary>
        /// Volatile field. It is written from the move-end hook callback, the running-state handler
        /// and the launch paths, and read during Update and popup handling.
        /// </summary>
        private volatile bool m_isActiveApp;

        /// <summary>
        /// Backing field for TargetWindow. UpdateFc4 sets it to the matched window while running
        /// and to zero once the app stops.
        /// </summary>
        private IntPtr m_targetWindowHandle = IntPtr.Zero;

        /// <summary>
        /// Kept in a field so the delegate handed to SetWinEventHook stays referenced for the life
        /// of the hook. A delegate held only by a local could be garbage collected while native
        /// code still calls it.
        /// </summary>
        private NATIVE_UTIL.WinEventDelegate m_Delegate;

        /// <summary>
        /// Raised at every launch. While set, Update minimizes the window and
        /// AppPositioningIsFinished stays false. Minimize and MoveToPreviousPosition clear it once
        /// the first placement is done.
        /// </summary>
        private bool m_minimizeOnStartup;

        /// <summary>
        /// Keys a full coordinate dictionary must contain. GetWindowCoords supplies all of them
        /// only for a window that is neither minimized nor zero-sized; for other windows it returns
        /// just the minimized key.
        /// </summary>
        private IEnumerable<string> m_coordsDictKeys = new List<string> { "left", "top", "right", "bottom", "minimized" };

        /// <summary>
        /// IsActiveApp as seen at the last Update pass with an unchanged rectangle. Comparing
        /// against it lets the popup be closed only on the change from active to inactive, not on
        /// every pass.
        /// </summary>
        private bool m_previousActiveState;

        /// <summary>
        /// Last window rectangle seen by Update. When positioning is finished and the rectangle
        /// still equals this one, Update only opens or closes the popup and skips both the settings
        /// push and the popup placement.
        /// </summary>
        private NATIVE_UTIL.RECT m_previousRect;

        /// <summary>
        /// Set when a launch is started or an already running process is adopted. Update clears it
        /// and calls Run the first time a target window exists, so one exit watcher is started per
        /// launch.
        /// </summary>
        private bool m_startWaitingForClose;

        /// <summary>
        /// Set at launch when LoadingWindow is positive. Update then sleeps LoadingWindow
        /// milliseconds once and looks the process up again before placing the window.
        /// </summary>
        private bool m_waitForLoadingScreen;

        /// <summary>
        /// Set by StartApp and LaunchNormalizeOrMinimize. MoveToPreviousPosition then skips the
        /// saved-minimized check for one call and clears the flag, so a window the user asked for
        /// is shown.
        /// </summary>
        private bool m_normalizeWhenLaunched;

        private bool m_isLive;

        /// <summary>
        /// Copied from Init's argument. When true, StartApp and auto-start add -orange-product true
        /// to Args if it is not there yet.
        /// </summary>
        private bool _isOrangeProduct;

        /// <summary>
        /// Helper process started while live. It stays non-null until its Exited handler runs, and
        /// StartLockoutProc does nothing while it is set.
        /// </summary>
        private Process m_lockoutProc;

        /// <summary>
        /// At most one inbound, message-mode server exists at a time, named after the target
        /// process ID. KillPipeServer closes it and sets this to null.
        /// </summary>
        private NamedPipeServerStream _pipeServer;

        #endregion

        #region Properties

        /// <summary>
        /// Initialized with true to ensure that ShowControls is true for capture if it's not set.
        /// </summary>
        [XmlAttribute]
        public bool ShowControls { get; set; } = true;

        /// <summary>
        /// Written into the CropConfig XML that UpdateFc4 stores as the entry's LayoutConfig,
        /// together with OutputThumbHeight and the eight crop values.
        /// </summary>
        [XmlAttribute]
        public int OutputThumbWidth { get; set; }

        [XmlAttribute]
        public int OutputThumbHeight { get; set; }

        /// <summary>
        /// Holds the name of the registery setting 
        /// </summary>
        [XmlAttribute]
        public string RegSetting { get; set; }

        /// <summary>
        /// This literally just holds a string of key presses that need to be called on the app in order to prep it for capture
        /// i.e. F11 for chrome to get rid of chrome window.
        /// </summary>
        [XmlAttribute]
        public string InitKeyPresses { get; set; }

        /// <summary>
        ///     Gets or sets the name.
        /// </summary>
        /// <value>
        ///     The name.
        /// </value>
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// Turns on the check in Update that samples the window's pixels through IsWindowBlack.
        /// When only black is read, the check kills the process and starts it again.
        /// </summary>
        [XmlAttribute]
        public bool BlackoutDetection { get; set; }

        /// <summary>
        /// When set, UpdateFc4 and the target-window handler look for a process of this app that
        /// owns a window of this class. They then use that process's main window instead of the
        /// matched target.
        /// </summary>
        [XmlAttribute]
        public string CaptureClass { get; set; }

        [XmlAttribute]
        public string AspectRatio { get; set; }

        /// <summary>
        /// Title condition tested by MaximizeOnMatch when the app goes live. MaximizeOnAlt is a
        /// second condition tested right after it, and either one can trigger a maximize.
        /// </summary>
        [XmlAttribute]
        public string MaximizeOn { get; set; }

        [XmlAttribute]
        public string MaximizeOnAlt { get; set; }

        /// <summary>
        /// When a MaximizeOn condition matches, chooses RealMaximize (the system maximized state)
        /// over PseudoMaximize (an explicit size computed from the display).
        /// </summary>
        [XmlAttribute]
        public bool UseRealMaximize { get; set; }

        [XmlAttribute]
        public uint MaxRows { get; set; }

        [XmlAttribute]
        public uint MaxColumns { get; set; }

        /// <summary>
        /// When true, RectifyExePath points ExePath at the web caller host next to the assembly.
        /// GetIcon then builds the icon from key and value pairs in Args rather than from the
        /// executable.
        /// </summary>
        [XmlAttribute]
        public bool WebHosted { get; set; }

        [XmlAttribute]
        public string WebSite { get; set; }

        [XmlAttribute]
        public string DisplayName { get; set; }

        /// <summary>
        ///     Gets or sets the exe path.
        /// </summary>
        /// <value>
        ///     The exe path.
        /// </value>
        [XmlAttribute]
        public string ExePath { get; set; }

        [XmlAttribute]
        public string IconPath { get; set; }

        [XmlAttribute]
        public bool AutoStart { get; set; }

        [XmlAttribute]
        public string Args { get; set; }

        /// <summary>
        /// Read only when ExePath is empty. The format is hive|subkey with an optional third
        /// |valueName part, and RectifyExePath reads that registry value into ExePath.
        /// </summary>
        [XmlAttribute]
        public string RegPath { get; set; }

        /// <summary>
        /// Oldest title setting. GetHWndTitle uses it only when HWndTitle_v3 yields nothing and
        /// HWndTitle_v2 is empty.
        /// </summary>
        [XmlAttribute]
        public string HWndTitle { get; set; }

        [XmlAttribute]
        public string HWndTitle_v2 { get; set; }

        /// <summary>
        /// Title groups for window matching. GetHWndTitle joins all their values, and
        /// GetRunningProcess also ranks candidates from groups whose PriorityIgnore is false ahead
        /// of its general rules.
        /// </summary>
        [XmlArray]
        public List<HWndGroup> HWndTitle_v3 { get; set; } = new List<HWndGroup>();

        /// <summary>
        /// Cache built by GetHWndTitle the first time HWndTitle_v3 has values. It is not rebuilt,
        /// so later edits to HWndTitle_v3 do not show up in the joined string.
        /// </summary>
        [XmlIgnore]
        private string HWndTitle_v3_str = string.Empty;

        /// <summary>
        /// Returns the backslash-separated title pattern list that GetRunningProcess splits again.
        /// Groups {a, b} and {c} give a\b\c. With no v3 values the result is HWndTitle_v2, or
        /// HWndTitle when v2 is empty.
        /// </summary>
        public string GetHWndTitle()
        {
            if (string.IsNullOrEmpty(HWndTitle_v3_str))
            {
                if (HWndTitle_v3.Any())
                {
                    foreach (HWndGroup kvp in HWndTitle_v3)
                    {
                        foreach (string value in kvp.Values)
                        {
                            HWndTitle_v3_str += (value + "\\");
                        }
                    }

                    // Each value was appended with a trailing separator; trimming drops the one
                    // after the last value.
                    HWndTitle_v3_str = HWndTitle_v3_str.TrimEnd('\\');
                }
            }

            if (!string.IsNullOrEmpty(HWndTitle_v3_str))
            {
                return HWndTitle_v3_str;
            }

            return string.IsNullOrEmpty(HWndTitle_v2) ? HWndTitle : HWndTitle_v2;
        }

        /// <summary>
        /// Backslash-separated list of window classes. GetRunningProcess uses them, in order, to
        /// choose among windows whose titles match.
        /// </summary>
        [XmlAttribute]
        public string WindowClass { get; set; }

        [XmlAttribute]
        public bool ShowInTaskbar { get; set; }

        /// <summary>
        /// Makes StopApp kill every process whose name matches Name, instead of asking the target
        /// window and main windows to close.
        /// </summary>
        [XmlAttribute]
        public bool KillOnExit { get; set; }

        /// <summary>
        /// Backslash-separated process names. When the matched process has one of these names,
        /// Update measures and tracks its main window rather than TargetWindow.
        /// </summary>
        [XmlAttribute]
        public string UseMainWindowCaptureOn { get; set; }

        [XmlAttribute]
        public int WndCropLeft { get; set; }

        [XmlAttribute]
        public int WndCropTop { get; set; }

        [XmlAttribute]
        public int WndCropRight { get; set; }

        [XmlAttribute]
        public int WndCropBottom { get; set; }

        [XmlAttribute]
        public int CallerCropLeft { get; set; }

        [XmlAttribute]
        public int CallerCropTop { get; set; }

        [XmlAttribute]
        public int CallerCropRight { get; set; }

        [XmlAttribute]
        public int CallerCropBottom { get; set; }

        /// <summary>
        /// Key of this app's settings entry, matched together with Category, and of its saved
        /// session data. The session element is named after it, lowercased with backslashes turned
        /// into hyphens, so Tool\Main becomes tool-main_app.
        /// </summary>
        [XmlAttribute]
        public string FC4Name { get; set; }

        [XmlAttribute]
        public bool CaptureMonitor { get; set; }

        /// <summary>
        /// Lets MoveToPreviousPosition show the window normally even with no saved session data. It
        /// also lets PositionWindows schedule a delayed move on the first app desk for apps in one
        /// category.
        /// </summary>
        [XmlAttribute]
        public bool NormalizeOnFirstLaunch { get; set; }

        /// <summary>
        /// When true, saved coordinates are not applied, although a saved maximized flag and the
        /// fallback placement still are.
        /// </summary>
        [XmlAttribute]
        public bool DisableSerialization { get; set; }

        /// <summary>
        /// Milliseconds Update waits once after launch before looking the window up again. Zero or
        /// less means no wait.
        /// </summary>
        [XmlAttribute]
        public int LoadingWindow { get; set; }

        /// <summary>
        /// Exact title of a secondary popup window. Any non-null value makes Update call
        /// MoveThirdPartyPopupIfNecessary on every pass that finds a window.
        /// </summary>
        [XmlAttribute]
        public string PopupTitle { get; set; }

        [XmlAttribute]
        public bool CaptureFullApp { get; set; }

        /// <summary>
        /// Prefix for caller names, built as DisplayName (CallerPrefix plus number) with numbers
        /// starting at 1. It is used by the assign-inputs shortcut and by the pipe click handler.
        /// </summary>
        [XmlAttribute]
        public string CallerPrefix { get; set; }

        /// <summary>
        /// Number of caller sources. Init lowers it to the configured lcc_limit when it is non-zero
        /// and above that limit.
        /// </summary>
        [XmlAttribute]
        public int NumSubSources { get; set; }

        /// <summary>
        /// Used by web browser apps when inputs are assigned: each region with a non-empty Title
        /// becomes one source named after GroupName.
        /// </summary>
        [XmlArray]
        public List<Region> Regions { get; set; } = new List<Region>();

        [XmlAttribute]
        public bool CaptureScreen { get; set; }

        /// <summary>
        /// The first non-empty value registers six dynamic shortcuts named prefix plus suffix, so
        /// app1 gives app1_close through app1_select_color_group, all routed to OnShortcutReceived.
        /// The prefix is stored before the shortcuts object is fetched, so when GetShortcuts
        /// returns null no later set registers them either.
        /// </summary>
        [XmlAttribute]
        public string ShortcutPrefix
        {
            get => m_shortcutPrefix;
            set
            {
                if (!string.IsNullOrEmpty(m_shortcutPrefix) || string.IsNullOrEmpty(value))
                {
                    return;
                }

                m_shortcutPrefix = value;
                var shortcuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();
                if (shortcuts == null)
                {
                    return;
                }

                foreach (var suffix in new[] { "_close", "_open", "_set_live", "_relearn", "_assign_inputs", "_select_color_group" })
                {
                    var shortcutName = $"{m_shortcutPrefix}{suffix}";
                    shortcuts.AddDynamicShortcut(shortcutName);
                    shortcuts.AttachToShortcut(shortcutName, this.OnShortcutReceived);
                }
            }
        }

        /// <summary>
        /// App desk that should place this app once its window exists. It is set by StartApp and
        /// PositionWindows, and cleared by DelayedMove after Update calls it.
        /// </summary>
        internal AppDesktopWindow RequesterForDelayedMove { get; set; }

        [XmlIgnore]
        public WindowState WindowState
        {
            get => m_windowState;
            private set
            {
                if (value == m_windowState)
                {
                    return;
                }

                m_windowState = value;
                WindowStateChanged?.Invoke(this, m_windowState);
            }
        }

        [XmlIgnore]
        public bool AppIsNotExpectedToBeMoved { get; set; }

        /// <summary>
        /// Reads true only when no startup minimize and no delayed move is pending and
        /// AppIsNotExpectedToBeMoved is set. The setter writes only that flag, so setting true can
        /// still read back false.
        /// </summary>
        [XmlIgnore]
        public bool AppPositioningIsFinished
        {
            get => !m_minimizeOnStartup && RequesterForDelayedMove == null && AppIsNotExpectedToBeMoved;
            set
            {
                if (value != AppIsNotExpectedToBeMoved)
                {
                    AppIsNotExpectedToBeMoved = value;
                }
            }
        }

        /// <summary>
        /// Runs when the app goes live. Apps in the category tested here are left untouched;
        /// otherwise both maximize conditions are tried, so either one can trigger.
        /// </summary>
        private void EnterProductionMode()
        {
            if (Category == "verdi")
            {
                return;
            }

            this.MaximizeOnMatch(MaximizeOn);
            this.MaximizeOnMatch(MaximizeOnAlt);
        }

        /// <summary>
        /// Tests the target window title against one condition and maximizes on the first rule that
        /// matches. CONTAINS_x needs x anywhere, a pattern without * needs an exact title, *x needs
        /// the title to end with x, and x* needs it to start with x. With the title Editor - doc,
        /// the conditions CONTAINS_doc, *doc and Editor* all match.
        /// </summary>
        private void MaximizeOnMatch(string condition)
        {
            if (string.IsNullOrEmpty(condition))
            {
                return;
            }

            // The title is read into a 255-character buffer, so longer titles are cut off before
            // any comparison.
            var sb = new StringBuilder(255);
            NATIVE_UTIL.GetWindowText(m_targetWindowHandle, sb, sb.Capacity);
            if (condition.StartsWith("CONTAINS_") && sb.ToString().Contains(condition.Replace("CONTAINS_", string.Empty)))
            {
                if (this.UseRealMaximize)
                {
                    this.RealMaximize();
                }
                else
                {
                    this.PseudoMaximize();
                }

                return;
            }

            if ((!condition.Contains('*')) && sb.ToString().Equals(condition))
            {
                if (this.UseRealMaximize)
                {
                    this.RealMaximize();
                }
                else
                {
                    this.PseudoMaximize();
                }

                return;
            }

            if (condition.StartsWith("*"))
            {
                if (sb.ToString().EndsWith(condition.TrimStart('*')) || sb.ToString().Equals(condition.TrimStart('*')))
                {
                    if (this.UseRealMaximize)
                    {
                        this.RealMaximize();
                    }
                    else
                    {
                        this.PseudoMaximize();
                    }

                    return;
                }
            }

            if (condition.EndsWith("*"))
            {
                if (sb.ToString().StartsWith(condition.TrimEnd('*')) || sb.ToString().Equals(condition.TrimEnd('*')))
                {
                    if (this.UseRealMaximize)
                    {
                        this.RealMaximize();
                    }
                    else
                    {
                        this.PseudoMaximize();
                    }
                }
            }
        }

        /// <summary>
        /// Changes only on a new handle. UpdateIsLive first starts or stops the lockout helper for
        /// it; then TargetWindowChanged runs AppModel_FirstHook once after Init, and
        /// appModel_TargetWindowChanged on each change. UpdateFc4 is what writes it.
        /// </summary>
        internal IntPtr TargetWindow
        {
            get => m_targetWindowHandle;
            set
            {
                if (value == m_targetWindowHandle)
                {
                    return;
                }

                m_targetWindowHandle = value;
                this.UpdateIsLive();
                this.TargetWindowChanged?.Invoke(this, m_targetWindowHandle);
            }
        }

        /// <summary>
        /// IsActiveChanged fires only on a change. Every write of true also records FC4Name as
        /// ProcessOrchestrator.LastActiveApp, which LaunchNormalizeOrMinimize compares when
        /// choosing between bringing the window forward and minimizing it.
        /// </summary>
        [XmlIgnore]
        public bool IsActiveApp
        {
            get => m_isActiveApp;
            set
            {
                if (value != m_isActiveApp)
                {
                    m_isActiveApp = value;
                    IsActiveChanged?.Invoke(this, m_isActiveApp);
                }

                if (value)
                {
                    ProcessOrchestrator.LastActiveApp = this.FC4Name;
                }
            }
        }

        /// <summary>
        /// The category this application belongs to.
        /// </summary>
        [XmlIgnore]
        public string Category { get; private set; }

        /// <summary>
        /// The group name that this application desktop belongs to.
        /// </summary>
        [XmlIgnore]
        public string GroupName { get; private set; }

        /// <summary>
        /// Whether or not this app will be loaded to memory on startup
        /// </summary>
        [XmlIgnore]
        public bool PriorityLoaded { get; private set; }

        /// <summary>
        /// Saved app desk location. CheckLocationAndMove uses its Left and Top to find the display
        /// the app belongs to and moves the window there; while null, no such check is made.
        /// </summary>
        [XmlIgnore]
        public AppCoordinates AppDesktopCoords { get; set; }

        [XmlIgnore]
        public bool IsValid => !string.IsNullOrEmpty(this.ExePath);

        /// <summary>
        /// Initialized with true so buttons get their default appearance.
        /// </summary>
        [XmlIgnore]
        public bool ButtonIsEnabled { get; set; } = true;

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is running.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is running; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public bool IsRunning
        {
            get => m_isRunning;
            set
            {
                if (m_isRunning == value)
                {
                    return;
                }

                m_isRunning = value;
                IsRunningChanged?.Invoke(this, m_isRunning);
            }
        }

        /// <summary>
        /// Indicates if this app is a web browser or not.
        /// </summary>
        [XmlIgnore]
        public bool IsWebBrowser { get; private set; }

        /// <summary>
        /// Indicates if this app is a skype tx or not.
        /// </summary>
        [XmlIgnore]
        public bool IsSkypeTx { get; private set; }

        [XmlIgnore]
        public bool IsDisabled { get; private set; }

        [XmlIgnore]
        public ImageSource GeneratedIcon { get; private set; }

        /// <summary>
        /// Writes are ignored when controls are hidden, when no popup exists or when the value is
        /// unchanged. The new value is stored and mirrored to the popup before UpdateFc4 runs, so
        /// the settings entry already reflects it. Cursor capture is turned off while live, and the
        /// window handle is published only while live or for a web browser.
        /// </summary>
        [XmlIgnore]
        public bool IsLive
        {
            get => m_isLive;
            set
            {
                if (!this.ShowControls)
                {
                    return;
                }

                if (m_layoutPopup == null)
                {
                    return;
                }

                if (m_isLive == value)
                {
                    return;
                }

                m_isLive = value;
                m_layoutPopup.IsLive = value;
                this.UpdateFc4(this.GetRunningProcess(), this.IsRunning, !value);

                // Going live keeps the popup open, applies the maximize conditions, starts the
                // lockout helper for non-browser apps and requests a relearn. Leaving live
                // releases the popup, asks the helper to quit and puts back any window rectangle
                // saved by a maximize.
                if (m_isLive)
                {
                    if (!this.IsWebBrowser && m_layoutPopup != null)
                    {
                        m_layoutPopup.KeepOpen = true;
                    }

                    this.EnterProductionMode();
                    if (!this.IsWebBrowser)
                    {
                        this.UpdateIsLive();
                    }

                    this.RelearnRequestedHandler(this, EventArgs.Empty);
                }
                else
                {
                    if (!this.IsWebBrowser && m_layoutPopup != null)
                    {
                        m_layoutPopup.KeepOpen = false;
                    }

                    if (!this.IsWebBrowser)
                    {
                        this.ExitLockoutProc();
                    }

                    this.Restore();
                }
            }
        }

        /// <summary>
        /// Indicates if it was launched in this client session or not.
        /// A false value indicates an app has been launched in a previous session of the client app.
        /// </summary>
        [XmlIgnore]
        public bool LaunchedInThisSession { get; private set; }

        /// <summary>
        /// Every write, even of the same value, pushes the tracking flag and the current state into
        /// the settings entry through UpdateFc4.
        /// </summary>
        [XmlIgnore]
        public bool EnableTracking
        {
            get => m_enableTracking;
            set
            {
                m_enableTracking = value;
                this.UpdateFc4(this.GetRunningProcess(), this.IsRunning, !m_isLive);
            }
        }

        private bool m_enableTracking = true;

        /// <summary>
        /// Source of the saved per-app session elements that hold coordinates and the colour group.
        /// </summary>
        private readonly SessionHandler m_sessionHandler = SessionHandler.GetSessionHandler();

        /// <summary>
        /// The one secondary popup window found by MoveThirdPartyPopupIfNecessary. Its
        /// LocationChecked flag limits the location check to a single pass for that window.
        /// </summary>
        private ThirdPartyPopup m_thirdPartyPopup { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Static, so listeners hear about every instance. It is raised when a move or resize of
        /// any tracked window ends, and at the start of each StopApp call.
        /// </summary>
        public static event EventHandler AppLocationChanged;

        private event EventHandler<IntPtr> TargetWindowChanged;

        public event EventHandler XmlPropertiesUpdated;

        public event EventHandler<bool> IsRunningChanged;

        public event EventHandler<WindowState> WindowStateChanged;

        public event EventHandler<bool> IsActiveChanged;
        #endregion

        #region Pinvoke

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        [Flags]
        public enum AssocF
        {
            None = 0
        }

        public enum AssocStr
        {
            Command = 1
        }

        [DllImport("Shlwapi.dll", SetLastError = true)]
        private static extern uint AssocQueryString(AssocF flags, AssocStr str, string pszAssoc, string pszExtra, [Out] StringBuilder pszOut, [In, Out] ref uint pcchOut);
        #endregion

        /// <summary>
        /// Returns false when the bitness cannot be found, for example when reading the process
        /// handle throws because access is denied. Otherwise is32Bit is true for a 32-bit process.
        /// On a 64-bit system, IsWow64Process reports true for 32-bit processes running under
        /// WOW64.
        /// </summary>
        private static bool Check32BitProcess(Process process, out bool is32Bit)
        {
            is32Bit = true;
            if (!Environment.Is64BitOperatingSystem)
            {
                // On 32-bit systems, the process is defaultly a 32-bit process.
                return true;
            }

            try
            {
                if (!NATIVE_UTIL.IsWow64Process(process.Handle, out is32Bit))
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs only when no helper exists, a target window is set and the process bitness is
        /// known. The pipe server is created and waiting before the helper starts. The helper is
        /// chosen to match the target's bitness and gets the target handle as its only argument.
        /// </summary>
        private void StartLockoutProc()
        {
            if (m_lockoutProc != null || this.TargetWindow == IntPtr.Zero)
            {
                return;
            }

            RunningProcess runningProcess = this.GetRunningProcess();
            if (runningProcess == null || runningProcess.Process == null)
            {
                return;
            }

            bool is32BitProcess;
            if (!Check32BitProcess(runningProcess.Process, out is32BitProcess))
            {
                return;
            }

            // Named after the target process ID, for example AppDesktopPipe.1234 for process 1234.
            var pipeName = $"AppDesktopPipe.{runningProcess.Process.Id}";
            // Any older server is closed first. With an instance limit of 1, creating a second
            // server of the same name while another is open would throw.
            this.KillPipeServer();
            _pipeServer = new NamedPipeServerStream(pipeName, PipeDirection.In, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous);
            _pipeServer.BeginWaitForConnection(this.WaitForPipeConnectionCallBack, _pipeServer);

            // IntPtr.ToString writes the handle as a decimal number. Standard input is redirected
            // so ExitLockoutProc can send the quit line.
            var startInfo = new ProcessStartInfo(is32BitProcess ? _lockout_exe32 : _lockout_exe64, this.TargetWindow.ToString()) { UseShellExecute = false, RedirectStandardInput = true, CreateNoWindow = true };
            try
            {
                this.m_lockoutProc = new Process { StartInfo = startInfo, EnableRaisingEvents = true };
                this.m_lockoutProc.Start();
                // AutoFlush makes each WriteLine reach the helper at once instead of sitting in
                // the buffer.
                this.m_lockoutProc.StandardInput.AutoFlush = true;
                // EnableRaisingEvents is needed for Exited to fire. The handler clears the helper
                // reference and closes the pipe.
                this.m_lockoutProc.Exited += this.LockoutProcExited;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Asks the helper to stop by sending quit on its standard input, then closes the pipe.
        /// m_lockoutProc stays set until LockoutProcExited runs, so StartLockoutProc does nothing
        /// until the helper has actually exited.
        /// </summary>
        private void ExitLockoutProc()
        {
            if (m_lockoutProc == null)
            {
                return;
            }

            try
            {
                this.m_lockoutProc.StandardInput.WriteLine("quit");
            }
            catch
            {
            }

            this.KillPipeServer();
        }

        /// <summary>
        /// Reads newline-separated XML messages until the pipe closes or ReadLine returns null. A
        /// message counts only while the popup has a colour group other than NONE selected. A click
        /// such as &lt;WM_LBUTTONDOWN x="150" y="80"/&gt; is matched against the caller rectangles
        /// of this app's window.
        /// </summary>
        private void WaitForPipeConnectionCallBack(IAsyncResult iar)
        {
            // The callback works on the server it was started for, which is passed as the state.
            // A server that KillPipeServer has closed makes EndWaitForConnection throw, and the
            // catch below ends the callback.
            var pipeServer = iar.AsyncState as NamedPipeServerStream;
            if(pipeServer == null)
            {
                return;
            }

            try
            {
                // EndWaitForConnection completes the wait. The reader then owns the stream and
                // disposes it when the loop ends.
                pipeServer.EndWaitForConnection(iar);
                using (var sr = new StreamReader(pipeServer))
                {
                    while (pipeServer.IsConnected)
                    {
                        var str = sr.ReadLine();
                        if (str == null)
                        {
                            break;
                        }

                        // Empty lines, and any message received while no colour group is selected,
                        // are read and dropped.
                        if (!string.IsNullOrEmpty(str) && this.m_layoutPopup != null && this.m_layoutPopup.SelectedColorGroup != ColorGroup.NONE)
                        {
                            try
                            {
                                var root = XElement.Parse(str);
                                // Only left-button-down messages are handled, with the name
                                // compared case-insensitively. Messages with a missing or
                                // non-numeric x or y are skipped.
                                if (string.Compare(root.Name.LocalName, "WM_LBUTTONDOWN", true) == 0)
                                {
                                    var x = 0;
                                    var y = 0;
                                    if (!int.TryParse(root.Attribute("x")?.Value, out x))
                                    {
                                        continue;
                                    }

                                    if (!int.TryParse(root.Attribute("y")?.Value, out y))
                                    {
                                        continue;
                                    }

                                    _appRectFeedback.Sync();

                                    // Only the feedback entry for the current target window is
                                    // used, and callers with a negative index are skipped. Caller
                                    // coordinates are relative to that window, and edges count as
                                    // inside. A caller at Left 100, Top 50, Width 200, Height 100
                                    // takes clicks with x from 100 to 300 and y from 50 to 150.
                                    foreach (var desc in _appRectFeedback.Apps)
                                    {
                                        if (desc.WindowHandle != this.TargetWindow)
                                        {
                                            continue;
                                        }

                                        foreach (var caller in desc.Callers)
                                        {
                                            if (caller.CallerIndex < 0)
                                            {
                                                continue;
                                            }

                                            var right = caller.Left + caller.Width;
                                            var bottom = caller.Top + caller.Height;
                                            if (x < caller.Left || x > right || y < caller.Top || y > bottom)
                                            {
                                                continue;
                                            }

                                            // Index 0 maps to the name DisplayName
                                            // (CallerPrefix1), which matches the names the
                                            // assign-inputs shortcut gives its sources. The
                                            // set_color_group_input_by_name shortcut then assigns
                                            // the selected colour to that name.
                                            var title = caller.CallerIndex < 0 ? "Full Application" : this.CallerPrefix + (caller.CallerIndex + 1);
                                            var name = $"{this.DisplayName} ({title})";

                                            var sea = new ShortcutEventArgs();
                                            sea.ShortcutName = "set_color_group_input_by_name";
                                            sea.SetValue("name", name);
                                            sea.SetValue("color", this.m_layoutPopup.SelectedColorGroup.ToString());
                                            Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(sea.ShortcutName, sea);

                                            // The flash runs on the UI dispatcher, at screen
                                            // coordinates built from the window's current
                                            // rectangle plus the caller offset.
                                            NetUtilities.BeginInvokeIfNecessary(
                                                () =>
                                                {
                                                    if (NATIVE_UTIL.GetWindowRect(this.TargetWindow, out var rect))
                                                    {
                                                        var top = rect.TOP + caller.Top;
                                                        var left = rect.LEFT + caller.Left;
                                                        WindowFlasher.Flash(top, left, caller.Width, caller.Height, this.m_layoutPopup.SelectedColorGroup);
                                                    }
                                                } );

                                            // Only the first caller hit is used. The outer break
                                            // then stops after the first entry for this window,
                                            // whether or not a caller was hit.
                                            break;
                                        }
                                        break;
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread when the helper exits. Clearing the reference lets the next
        /// StartLockoutProc start a new helper.
        /// </summary>
        private void LockoutProcExited(object sender, EventArgs e)
        {
            this.KillPipeServer();
            this.m_lockoutProc = null;
        }

        /// <summary>
        /// Closing the server ends any pending connection wait or read in the callback. The field
        /// is nulled so later calls start from no server.
        /// </summary>
        private void KillPipeServer()
        {
            if (_pipeServer != null)
            {
                try
                {
                    _pipeServer.Close();
                }
                catch
                {
                }

                _pipeServer = null;
            }
        }

        /// <summary>
        /// Removes the move hook when the object is finalized. RemoveMoveEventHandler does nothing
        /// when no hook is installed.
        /// </summary>
        ~AppModel()
        {
            this.RemoveMoveEventHandler();
        }

        #region Methods

        /// <summary>
        /// With a target window, live mode starts the helper (a no-op when one already runs) and
        /// non-live mode closes only the pipe. The helper itself is stopped by ExitLockoutProc.
        /// </summary>
        private void UpdateIsLive()
        {
            if (this.TargetWindow == IntPtr.Zero)
            {
                return;
            }

            if (this.IsLive)
            {
                this.StartLockoutProc();
            }
            else
            {
                this.KillPipeServer();
            }
        }

        /// <summary>
        /// Handles the six shortcuts registered by ShortcutPrefix by testing which suffix the name
        /// contains. Open launches through the first app desk and close calls StopApp. Set_live and
        /// relearn apply to running non-browser apps, assign_inputs names the input sources, and
        /// select_color_group picks the popup's colour group.
        /// </summary>
        private void OnShortcutReceived(object sender, ShortcutEventArgs e)
        {
            if (e.ShortcutName.Contains("_open"))
            {
                if (this.IsRunning)
                {
                    NotificationSystem.Instance.AddMessage($"{e.ShortcutName}: Application {this.DisplayName} is already running.", PriorityLevel.MEDIUM);
                    return;
                }

                // Launching needs an app desk to place the window. With none open, the user is
                // told and nothing starts.
                if (AppDesktopWindow._AppDesktopWindows.IsEmpty)
                {
                    NotificationSystem.Instance.AddMessage($"Please open an App Desktop before launching {this.DisplayName}.", PriorityLevel.MEDIUM);
                    return;
                }

                // Whichever entry FirstOrDefault yields is used as the requester.
                KeyValuePair<int, AppDesktopWindow> firstAppDesk = AppDesktopWindow._AppDesktopWindows.FirstOrDefault();
                this.LaunchNormalizeOrMinimize(firstAppDesk.Value);
            }

            if (e.ShortcutName.Contains("_close"))
            {
                if (!this.IsRunning)
                {
                    NotificationSystem.Instance.AddMessage($"{e.ShortcutName}: Application {this.DisplayName} is already closed.", PriorityLevel.MEDIUM);
                    return;
                }

                this.StopApp();
                return;
            }

            if (e.ShortcutName.Contains("_set_live") && !this.IsWebBrowser)
            {
                if (!this.IsRunning)
                {
                    NotificationSystem.Instance.AddMessage($"{e.ShortcutName}: Application {this.DisplayName} is not running.", PriorityLevel.MEDIUM);
                    return;
                }

                // The value may be a bool, or a string that bool.TryParse accepts such as true or
                // False. A missing value or any other type leaves the live state unchanged.
                if (e.HasValue("value"))
                {
                    if (e.GetValue("value").GetType() == typeof(bool))
                    {
                        this.IsLive = (bool) e.GetValue("value");
                        return;
                    }

                    if (e.GetValue("value").GetType() == typeof(string))
                    {
                        var parsedValue = false;
                        if (bool.TryParse((string) e.GetValue("value"), out parsedValue))
                        {
                            this.IsLive = parsedValue;
                            return;
                        }
                    }
                }

                return;
            }

            if (e.ShortcutName.Contains("_relearn") && !this.IsWebBrowser)
            {
                if (!this.IsRunning)
                {
                    NotificationSystem.Instance.AddMessage($"{e.ShortcutName}: Application {this.DisplayName} is not running.", PriorityLevel.MEDIUM);
                    return;
                }

                this.RelearnRequestedHandler(this, EventArgs.Empty);
                return;
            }

            // Sources go to consecutive inputs, starting at the given value or at m_numHWInputs
            // plus one. With m_numHWInputs 2, NumSubSources 3 and CallerPrefix C, the shortcuts
            // input3_video_source, input4_video_source and input5_video_source receive the names
            // DisplayName (C1), (C2) and (C3).
            if (e.ShortcutName.Contains("_assign_inputs"))
            {
                int inputId = m_numHWInputs + 1;
                if (e.HasValue("value"))
                {
                    if (e.GetValue("value").GetType() == typeof(int))
                    {
                        inputId = (int)e.GetValue("value");
                    }
                    else if (e.GetValue("value").GetType() == typeof(string))
                    {
                        int.TryParse((string)e.GetValue("value"), out inputId);
                    }
                }

                // Browsers use one source per region with a non-empty title, named GroupName
                // (Title). Regions without a title do not use up an input number.
                if (this.IsWebBrowser)
                {
                    if (this.Regions == null)
                    {
                        return;
                    }

                    foreach (var region in this.Regions)
                    {
                        if (string.IsNullOrEmpty(region.Title))
                        {
                            continue;
                        }

                        string name = $"{this.GroupName} ({region.Title})";
                        string nameID = $"input{inputId}_video_source";
                        ShortcutEventArgs sea = new ShortcutEventArgs();
                        sea.ShortcutName = nameID;
                        sea.SetValue("source_name", name);
                        Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(sea.ShortcutName, sea, false);
                        inputId++;
                    }
                }
                else
                {
                    for (var i = 0; i < this.NumSubSources; i++)
                    {
                        string name = $"{this.DisplayName} ({this.CallerPrefix}{i + 1})";
                        string nameID = $"input{inputId}_video_source";
                        ShortcutEventArgs sea = new ShortcutEventArgs();
                        sea.ShortcutName = nameID;
                        sea.SetValue("source_name", name);
                        Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(sea.ShortcutName, sea, false);
                        inputId++;
                    }
                }
            }
            else if (e.ShortcutName.Contains("_select_color_group") && !this.IsWebBrowser)
            {
                // The colour group comes from a ColorGroup value or from a string naming one.
                // After that, e.Value is parsed as well, and when it names a group it replaces the
                // first result.
                if (!IsRunning)
                {
                    NotificationSystem.Instance.AddMessage($"{e.ShortcutName}: Application {this.DisplayName} is not running.", PriorityLevel.MEDIUM);
                    return;
                }

                if (e.HasValue("value") && this.m_layoutPopup != null)
                {
                    if (e.GetValue("value").GetType() == typeof(ColorGroup))
                    {
                        this.m_layoutPopup.SelectedColorGroup = (ColorGroup)e.GetValue("value");
                    }
                    else if (e.GetValue("value").GetType() == typeof(string))
                    {
                        var colorGroup = ColorGroup.NONE;
                        if (Enum.TryParse<ColorGroup>((string)e.GetValue("value"), out colorGroup))
                        {
                            this.m_layoutPopup.SelectedColorGroup = colorGroup;
                        }
                    }
                }

                if (Enum.TryParse(e.Value.ToString(), out ColorGroup colorGroup1))
                {
                    if (this.m_layoutPopup != null)
                    {
                        this.m_layoutPopup.SelectedColorGroup = colorGroup1;
                    }
                }
            }
        }

        /// <summary>
        ///     Identifies if we should be trying to capture or not
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="isLive"></param>
        private void OnIsLiveChanged(object sender, bool isLive)
        {
            this.IsLive = isLive;
        }

        /// <summary>
        /// Finds the settings entry for this FC4Name and Category and marks it for a relearn,
        /// retrying the whole edit until ChangedAndSync accepts it. Incrementing TimeStamp makes
        /// each request a distinct change even when Type already holds DoRelearn. With no entry,
        /// nothing is changed.
        /// </summary>
        private void RelearnRequestedHandler(object sender, EventArgs e)
        {
            using (var change = new RootViewModel.ChangeBlock(_externalAppSettings))
            {
                do
                {
                    var externalApp = _externalAppSettings.ExternalApps.FirstOrDefault(x => x.Name == this.FC4Name && x.Category == this.Category);
                    if (externalApp == null)
                    {
                        return;
                    }

                    //This is done to ensure that the type is changed even if done via shortcuts.
                    externalApp.RelearnCommand.Type = FrameWork.Data.ExternalApp.settings.Types.external_app_type.Types.relearn_type_enum.DoRelearn;
                    externalApp.RelearnCommand.TimeStamp++;
                } while (!_externalAppSettings.ChangedAndSync(change));
            }
        }

        private static Dictionary<string, object> GetRegistrySubKeys(RegistryKey key, string root)
        {
            var map = new Dictionary<string, object>();
            using (var subKey = key.OpenSubKey(root))
            {
                if (subKey == null)
                {
                    return map;
                }

                foreach (var valueName in subKey.GetValueNames())
                {
                    var value = subKey.GetValue(valueName);
                    map.Add(valueName, value);
                }

                subKey.Close();
            }

            return map;
        }

        /// <summary>
        /// Fills DisplayName, ExePath and Name from the system's default browser. Known display
        /// names map to fixed process names. Any other name is cut at the first HTML in its short
        /// name, so FooHTML gives DisplayName Foo and Name foo. Returns false only when the
        /// fallback path also fails, which makes Init return false.
        /// </summary>
        private bool InitDefaultWebBrowser()
        {
            try
            {
                try
                {
                    var browser = new DetectDefaultBrowser();
                    this.DisplayName = browser.GetDisplayName();
                    this.ExePath = browser.GetExePath();

                    switch (this.DisplayName)
                    {
                        case "Firefox":
                            this.Name = "firefox";
                            break;
                        case "Microsoft Edge":
                            this.Name = "msedge";
                            break;
                        case "Google Chrome":
                            this.Name = "chrome";
                            break;
                        case "Opera Internet Browser":
                            this.DisplayName = "Opera";
                            this.Name = "opera";
                            break;
                        default:
                            this.DisplayName = browser.GetShortName().Split(new[] { "HTML" }, StringSplitOptions.None)[0];
                            this.Name = this.DisplayName.ToLower();
                            break;
                    }

                    return true;
                }
                catch (InvalidOperationException)
                {
                    // Default to Microsoft Edge if the default browser unable to be obtained.
                    var baseBrowserPath = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                    // The fallback is a fixed executable under the ProgramFiles(x86) folder. If it
                    // is missing, the thrown exception reaches the outer catch and the method
                    // returns false.
                    var exePath = baseBrowserPath + "\\Microsoft\\Edge\\Application\\msedge.exe";
                    if (!File.Exists(exePath))
                    {
                        throw new InvalidDataException("Failed to obtain the default web browser.");
                    }

                    this.DisplayName = "Microsoft Edge";
                    this.Name = "msedge";
                    this.ExePath = exePath;

                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Keeps the popup in step with activity. It is opened while the window is not minimized
        /// and the app is active and running, and closed only on the change from active to
        /// inactive. Both actions run synchronously on the popup's dispatcher and are skipped while
        /// ProcessOrchestrator is closing apps.
        /// </summary>
        private void AppModel_IsActiveChanged(object sender, bool e)
        {
            if (this.m_layoutPopup == null)
            {
                return;
            }

            if ((this.WindowState != WindowState.Minimized) && this.IsActiveApp && this.IsRunning)
            {
                this.m_layoutPopup.Dispatcher.Invoke(
                    () =>
                    {
                        if (ProcessOrchestrator.IsClosingApps == true)
                        {
                            return;
                        }

                        this.OpenLayoutPopup();
                    });
            }
            else
            {
                if ((this.WindowState != WindowState.Minimized) && (this.IsActiveApp != this.m_previousActiveState) && !this.IsActiveApp)
                {
                    this.m_layoutPopup.Dispatcher.Invoke(
                        () =>
                        {
                            if (ProcessOrchestrator.IsClosingApps == false)
                            {
                                m_layoutPopup.IsOpen = false;
                            }
                        });
                }
            }
        }

        private void OpenLayoutPopup()
        {
            this.m_layoutPopup.IsOpen = true;
        }

        /// <summary>
        /// Polls GetRunningProcess every 200 ms until a target window appears or 5000 ms pass,
        /// which is at most 25 sleeps. The delegate runs synchronously before Task.FromResult wraps
        /// its result, so the polling blocks the calling thread; Run calls it from a thread-pool
        /// task.
        /// </summary>
        private async Task<RunningProcess> GetRunningProcessWait()
        {
            return await Task.FromResult(
                       new Func<RunningProcess>(
                       () =>
                       {
                           var timeElapsed = 0; // ms
                           var proc = this.GetRunningProcess();
                           while ((proc == null || proc.TargetWindow == IntPtr.Zero) && timeElapsed < 5000)
                           {
                               const int millisecondsChunk = 200;
                               timeElapsed += millisecondsChunk;
                               Thread.Sleep(millisecondsChunk);
                               proc = this.GetRunningProcess();
                           }

                           // A process found without a target window falls back to its main
                           // window, so a process whose window titles never matched can still be
                           // tracked.
                           if (proc != null && proc.TargetWindow == IntPtr.Zero && proc.Process.MainWindowHandle != IntPtr.Zero)
                           {
                               proc = new RunningProcess(proc.Process, proc.Process.MainWindowHandle);
                           }

                           return proc;
                       }).Invoke());
        }

        /// <summary>
        /// Brings a window back onto the display where the app desk was saved. Only the display
        /// whose top-left corner equals AppDesktopCoords.Left and Top is considered. The window is
        /// first restored from maximized, then moved to that corner without resizing unless both
        /// its horizontal and vertical extents are judged inside the display.
        /// </summary>
        private void CheckLocationAndMove(IntPtr windowHandle)
        {
            if (this.AppDesktopCoords == null)
            {
                return;
            }

            foreach (var screen in DisplayManager.GetActiveDisplays)
            {
                if (AppDesktopCoords.Left != screen.Screen.Bounds.Left || AppDesktopCoords.Top != screen.Screen.Bounds.Top)
                {
                    continue;
                }

                // This is done to make the window not-maximized. There are some instances where the
                // app would be within the appdesk talerance and would not be moved to the appDesk location because it
                // thinks that it's within the bounds.
                NATIVE_UTIL.ShowWindow(windowHandle, ShowWindowCommands.Normal);

                // Nothing is done for a minimized window or when any coordinate key is missing.
                Dictionary<string, int> coords = this.GetWindowCoords(windowHandle);
                if (coords == null ||
                    !coords.Any() ||
                    !this.m_coordsDictKeys.All(key => coords.ContainsKey(key)) ||
                    coords["minimized"] == 1)
                {
                    return;
                }

                bool coordsWithinDisplay = false;
                // Horizontal test with tolerance T. A window whose left edge is not left of the
                // display's, and whose right edge is at least T inside the display's right edge,
                // passes directly. Otherwise it passes only when its left edge is more than T
                // inside the display's left edge and its right edge is left of the display's right
                // edge. On a display from 0 to 1920, a window from 100 to 1910 passes for any T
                // under 100, while one from 10 to 1910 with T of 20 fails and is moved.
                if (screen.Screen.Bounds.Right < coords["right"] + AppDesktopWindow.ScreenBorderTolerance ||
                    screen.Screen.Bounds.Left > coords["left"])
                {
                    if (screen.Screen.Bounds.Left < coords["left"] - AppDesktopWindow.ScreenBorderTolerance)
                    {
                        coordsWithinDisplay = screen.Screen.Bounds.Right > coords["right"];
                    }
                }
                else
                {
                    coordsWithinDisplay = true;
                }

                // The vertical test follows the same rules with top and bottom, and runs only when
                // the horizontal test passed.
                bool coordsWithinDisplayBottom = false;
                if (coordsWithinDisplay)
                {
                    if ((screen.Screen.Bounds.Bottom < coords["bottom"] + AppDesktopWindow.ScreenBorderTolerance) ||
                        (screen.Screen.Bounds.Top > coords["top"]))
                    {
                        if (screen.Screen.Bounds.Top < coords["top"] - AppDesktopWindow.ScreenBorderTolerance)
                        {
                            coordsWithinDisplayBottom = screen.Screen.Bounds.Bottom > coords["bottom"];
                        }
                    }
                    else
                    {
                        coordsWithinDisplayBottom = true;
                    }
                }

                if (coordsWithinDisplayBottom)
                {
                    return;
                }

                // HWND_NOTOPMOST with SWP_NOSIZE moves only the top-left corner and keeps the
                // window out of the topmost band. The loop ends after the first matching display.
                NATIVE_UTIL.SetWindowPos(
                    windowHandle,
                    NATIVE_UTIL.HWND_NOTOPMOST,
                    this.AppDesktopCoords.Left,
                    this.AppDesktopCoords.Top,
                    0,
                    0,
                    (uint)(NATIVE_UTIL.SetWindowPosFlags.SWP_NOSIZE | NATIVE_UTIL.SetWindowPosFlags.SWP_SHOWWINDOW));
                break;
            }
        }

        /// <summary>
        /// Runs on the UI thread for every target window change after the first. A new window drops
        /// live mode and closes the popup, and the move hook is reinstalled for it. Unless a
        /// delayed move is pending, no saved desk location exists or the handle is zero, the window
        /// is then checked and pulled back onto its display.
        /// </summary>
        private void appModel_TargetWindowChanged(object sender, IntPtr e)
        {
            NetUtilities.InvokeIfNecessary(
                () =>
                {
                    if (this.IsLive)
                    {
                        this.IsLive = false;
                        m_layoutPopup.IsOpen = false;
                    }

                    if (this.GetRunningProcess() == null)
                    {
                        return;
                    }

                    // Removing first lets AddMoveEventHandler, which installs only when no hook
                    // exists, hook the new window's thread.
                    this.RemoveMoveEventHandler();
                    this.AddMoveEventHandler();

                    if (RequesterForDelayedMove != null || this.AppDesktopCoords == null || TargetWindow == IntPtr.Zero)
                    {
                        return;
                    }

                    var hwnd = this.TargetWindow;

                    // With CaptureClass set, the main window of a process owning a window of that
                    // class is checked instead, if one is found.
                    if (!string.IsNullOrEmpty(this.CaptureClass))
                    {
                        var hwndWithClass = this.GetWindowWithClassName(this.Name, this.CaptureClass);
                        if (hwndWithClass != IntPtr.Zero)
                        {
                            hwnd = hwndWithClass;
                        }
                    }

                    this.CheckLocationAndMove(hwnd);
                });
        }

        /// <summary>
        ///     Reattaches controls when running property is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AppModel_IsRunningChanged(object sender, bool e)
        {
            // A hook is added when the app starts running. When it stops, live mode is dropped and
            // the popup closed on the UI thread, the hook is removed and the app marked inactive.
            // All of that is skipped while apps are being closed, and the closing flag is read
            // again inside the dispatched action because it can change before the action runs.
            if (this.IsRunning && this.m_hWinEventHook == IntPtr.Zero)
            {
                this.AddMoveEventHandler();
            }

            if (IsRunning == false)
            {
                if (ProcessOrchestrator.IsClosingApps == true)
                {
                    return;
                }

                NetUtilities.InvokeIfNecessary(
                    () =>
                    {
                        if (ProcessOrchestrator.IsClosingApps == true)
                        {
                            return;
                        }

                        this.IsLive = false;

                        if (m_layoutPopup != null)
                        {
                            m_layoutPopup.IsOpen = false;
                        }
                    });

                if (this.m_hWinEventHook != IntPtr.Zero)
                {
                    this.RemoveMoveEventHandler();
                }

                this.IsActiveApp = false;
            }
        }

        /// <summary>
        /// Resolves ExePath in place. Web-hosted apps get the host executable, and an empty path is
        /// read from RegPath. Folder tokens are then expanded, and [MAX_NUM] and [CONTAINS_x] are
        /// replaced by directory names found on disk. Any exception leaves ExePath empty, which
        /// Init treats as disabled.
        /// </summary>
        private void RectifyExePath()
        {
            try
            {
                if (this.WebHosted)
                {
                    this.ExePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Application.WebCallerHost.exe");
                    return;
                }

                if (string.IsNullOrEmpty(this.ExePath) && !string.IsNullOrEmpty(this.RegPath))
                {
                    // A RegPath such as HKEY_CURRENT_USER|Software\Tool|InstallDir reads the
                    // InstallDir value; with only two parts, the key's default value is read. The
                    // hive part must equal a RegistryKey name exactly.
                    var arry = this.RegPath.Split('|');
                    if (arry.Length < 2 || string.IsNullOrEmpty(arry[0]) || string.IsNullOrEmpty(arry[1]))
                    {
                        return;
                    }

                    RegistryKey regKey = null;
                    if (arry[0] == Registry.LocalMachine.Name)
                    {
                        regKey = Registry.LocalMachine;
                    }
                    else if (arry[0] == Registry.CurrentUser.Name)
                    {
                        regKey = Registry.CurrentUser;
                    }
                    else if (arry[0] == Registry.Users.Name)
                    {
                        regKey = Registry.Users;
                    }
                    else if (arry[0] == Registry.ClassesRoot.Name)
                    {
                        regKey = Registry.ClassesRoot;
                    }
                    else if (arry[0] == Registry.CurrentConfig.Name)
                    {
                        regKey = Registry.CurrentConfig;
                    }

                    if (regKey == null)
                    {
                        return;
                    }

                    var key = regKey.OpenSubKey(arry[1]);
                    this.ExePath = key?.GetValue(arry.Length > 2 ? arry[2] : string.Empty).ToString();
                }

                if (string.IsNullOrEmpty(this.ExePath))
                {
                    return;
                }

                // %LocalAppData% and %AppData% are matched only with this exact casing.
                if (ExePath.Contains("%LocalAppData%"))
                {
                    ExePath = ExePath.Replace("%LocalAppData%", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
                }

                if (ExePath.Contains("%AppData%"))
                {
                    ExePath = ExePath.Replace("%AppData%", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                }

                // Both the test and the replacement ignore case.
                if (ExePath.ToLower().Contains("%programfiles%"))
                {
                    ExePath = Regex.Replace(ExePath, Regex.Escape("%programfiles%"), m => Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), RegexOptions.IgnoreCase);
                }

                if (ExePath.ToLower().Contains("%programfiles(x86)%"))
                {
                    ExePath = Regex.Replace(ExePath, Regex.Escape("%programfiles(x86)%"), m => Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), RegexOptions.IgnoreCase);
                }

                // [MAX_NUM] picks the highest-numbered directory. For
                // C:\Apps\Tool\v[MAX_NUM]\tool.exe, the text before the token is C:\Apps\Tool\v,
                // the separator is its last segment v, and the root is the text before the first
                // v, C:\Apps\Tool\. For directories v1.2 and v1.10, the numbers after v with dots
                // removed are 12 and 110. So v1.10 wins and the path becomes
                // C:\Apps\Tool\v1.10\tool.exe.
                if (ExePath.Contains("[MAX_NUM]"))
                {
                    var version = ExePath.Split(new[] { "[MAX_NUM]" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    var versionArr = version.Split(new[] { '\\' });
                    string separator = string.Empty;
                    if (!string.IsNullOrEmpty(versionArr[versionArr.Length - 1]))
                    {
                        separator = versionArr[versionArr.Length - 1];
                    }

                    // If no directory name ends in a number, the separator and token are replaced
                    // by 0.
                    var topNum = -1;
                    var topNumFile = "0";
                    var rootFile = version.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries)[0];
                    if (string.IsNullOrEmpty(rootFile) || !Directory.Exists(rootFile))
                    {
                        return;
                    }

                    var dirs = Directory.GetDirectories(rootFile);
                    foreach (var dir in dirs)
                    {
                        var dirArr = dir.Split(new[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
                        var dirName = dirArr[dirArr.Length - 1];
                        var dirNameArr = dirName.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
                        int num;
                        if (int.TryParse(dirNameArr[dirNameArr.Length - 1].Replace(".", string.Empty), out num) && (num > topNum))
                        {
                            topNum = num;
                            topNumFile = dirArr[dirArr.Length - 1];
                        }
                    }

                    ExePath = ExePath.Replace(separator + "[MAX_NUM]", topNumFile);
                }

                // [CONTAINS_x] picks the first directory under the preceding path whose full path
                // contains x, ignoring case. For C:\Apps\[CONTAINS_tool]\run.exe, the directories
                // of C:\Apps\ are searched for tool, and \run.exe is appended to the one found.
                if (ExePath.Contains("[CONTAINS_"))
                {
                    var contains = ExePath.Split(new[] { "[CONTAINS_" }, StringSplitOptions.None);
                    var trail = contains[1].Split(new[] { ']' })[1];
                    var name = contains[1].Substring(0, contains[1].IndexOf(']'));
                    var targetDirectories = Directory.GetDirectories(contains[0]);
                    var targetDirectory = targetDirectories.FirstOrDefault(x => x.ToLowerInvariant().Contains(name.ToLowerInvariant()));
                    ExePath = targetDirectory + trail;
                }
            }
            catch (Exception)
            {
                this.ExePath = string.Empty;
            }
        }

        /// <summary>
        /// Publishes this app's state into its settings entry, creating one when none matches
        /// FC4Name and Category, and retries the edit until ChangedAndSync accepts it. Nothing
        /// happens when controls are hidden, FC4Name is empty or no process is given. captureCursor
        /// becomes CursorCaptureEnabled; the IsLive and EnableTracking setters pass the opposite of
        /// the live state.
        /// </summary>
        private void UpdateFc4(RunningProcess process, bool running, bool captureCursor = true)
        {
            if (!this.ShowControls)
            {
                return;
            }

            if (string.IsNullOrEmpty(this.FC4Name) || process == null)
            {
                return;
            }

            // Sync runs before the retry loop so the first lookup sees current entries.
            _externalAppSettings.Sync();

            using (var change = new RootViewModel.ChangeBlock(_externalAppSettings))
            {
                do
                {
                    // When no entry matches, a default entry is appended and the last entry is
                    // used.
                    var externalApp = _externalAppSettings.ExternalApps.ToList().FirstOrDefault(x => x.Name == this.FC4Name && x.Category == this.Category);
                    if (externalApp == null)
                    {
                        _externalAppSettings.AddDefaultItemToList("ExternalApps");
                        externalApp = _externalAppSettings.ExternalApps.Last();
                    }

                    // Setting TargetWindow here raises the target-window events on the calling
                    // thread, and starts or stops the lockout helper, before the entry is written.
                    this.TargetWindow = running ? process.TargetWindow : IntPtr.Zero;

                    externalApp.Name = this.FC4Name;
                    externalApp.Path = this.ExePath;
                    externalApp.Category = this.Category;

                    // ProcessId is taken from the given process even when running is false.
                    externalApp.ProcessId = process.Process.Id;
                    externalApp.TrackingEnabled = m_enableTracking;

                    externalApp.LayoutConfig = XmlUtil<CropConfig>.Serialize(new CropConfig
                    {
                        WndCropLeft = this.WndCropLeft,
                        WndCropTop = this.WndCropTop,
                        WndCropRight = this.WndCropRight,
                        WndCropBottom = this.WndCropBottom,
                        CallerCropLeft = this.CallerCropLeft,
                        CallerCropTop = this.CallerCropTop,
                        CallerCropRight = this.CallerCropRight,
                        CallerCropBottom = this.CallerCropBottom,
                        OutputThumbWidth = this.OutputThumbWidth,
                        OutputThumbHeight = this.OutputThumbHeight
                    });
                    // The capture handle is published only while running and either live or a web
                    // browser; otherwise zero is written.
                    externalApp.WindowHandle = (running && (this.IsLive || this.IsWebBrowser)) ? process.TargetWindow : IntPtr.Zero;

                    if (!string.IsNullOrEmpty(this.CaptureClass) && running)
                    {
                        if (this.IsLive || this.IsWebBrowser)
                        {
                            var hwndWithClass = this.GetWindowWithClassName(this.Name, this.CaptureClass);
                            if (hwndWithClass != IntPtr.Zero)
                            {
                                externalApp.WindowHandle = hwndWithClass;
                            }
                        }
                    }

                    externalApp.IsRunning = running;
                    externalApp.CursorCaptureEnabled = captureCursor;
                    externalApp.CaptureMonitor = this.CaptureMonitor;
                } while (!_externalAppSettings.ChangedAndSync(change));
            }
        }

        #region DImproveAutomationPatch

        /// <summary>
        ///     Patches embedded applications to allow automation.
        ///     This method currently just puts addition string (Viz Verdi) to the title bar of dimproveXpanel.
        /// </summary>
        /// <param name="exePath">Path to the application</param>
        /// <param name="category">App category</param>
        private static void EditTitle(string exePath, string category)
        {
            // Acts only when the category is empty or is the one value tested here, and an
            // executable path is given. It reads info.ini beside the executable and, unless a line
            // already equals the target product= line, rewrites the file with each product= line
            // replaced. Lines are split on CRLF, and empty lines are not written back. Errors are
            // only written to debug output.
            if (((string.IsNullOrEmpty(category) == false) && (category != "verdi")) || string.IsNullOrEmpty(exePath))
            {
                return;
            }

            var actualExePath = exePath;
            try
            {
                if (actualExePath.ToLower().Contains("%programfiles%"))
                {
                    actualExePath = actualExePath.Replace("%programfiles%", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
                }

                if (actualExePath.ToLower().Contains("%programfiles(x86)%"))
                {
                    actualExePath = actualExePath.Replace("%programfiles(x86)%", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86));
                }

                // Keeps everything before the last backslash, which is the executable's folder.
                actualExePath = actualExePath.Substring(0, actualExePath.LastIndexOf('\\'));
                if (Directory.Exists(actualExePath) == false)
                {
                    return;
                }

                var infoPath = actualExePath + "\\info.ini";
                if (File.Exists(infoPath) == false)
                {
                    return;
                }

                string[] lines;
                using (var sr = new StreamReader(infoPath))
                {
                    lines = Regex.Split(sr.ReadToEnd(), "\r\n");
                }

                const string field = "product=";
                if (Array.Exists(lines, e => e.Equals(field + "Viz Verdi")))
                {
                    return;
                }

                using (var sw = new StreamWriter(infoPath))
                {
                    foreach (var str in lines)
                    {
                        if (string.IsNullOrEmpty(str) == false)
                        {
                            sw.WriteLine(str.StartsWith(field) ? field + "Viz Verdi" : str);
                        }
                    }

                    sw.Flush();
                }
            }
            catch (Exception ex)
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"Could not overwrite Vredi app title to Viz Verdi. Error message: {ex.Message}");
            }
        }

        #endregion

        /// <summary>
        /// If said app is not part of the group and needs to be moved...
        /// </summary>
        /// <param name="requester"></param>
        private void DelayedMove(Window requester)
        {
            // Places the app for the app desk stored in RequesterForDelayedMove once its window is
            // known. On the UI thread it moves the window, using the requester's top-left screen
            // point as the fallback. It then saves coordinates for the desk, clears the request
            // and pushes the running state.
            var runningProcess = this.GetRunningProcess();
            if (runningProcess == null || runningProcess.TargetWindow == IntPtr.Zero)
            {
                return;
            }

            NetUtilities.InvokeIfNecessary(
                () =>
                {
                    var requestPoint = requester.PointToScreen(new Point(0, 0));
                    this.MoveToPreviousPosition(requester as AppDesktopWindow, runningProcess, requestPoint);

                    if (this.RequesterForDelayedMove != null)
                    {
                        this.RequesterForDelayedMove.SaveCoordsForAppDesktop(null, null, this);
                    }

                    this.RequesterForDelayedMove = null;
                    this.UpdateFc4(runningProcess, true);
                });
        }

        /// <summary>
        /// Runs on a thread-pool task, and the async void caller continues at once. An already
        /// maximized window is left as is. Otherwise its current rectangle is saved in positions
        /// for Restore and it is maximized. The final SetWindowPos with NOMOVE and NOSIZE only
        /// places it in the non-topmost band.
        /// </summary>
        private async void RealMaximize()
        {
            await Task.Run(
                () =>
                {
                    var runningProc = this.GetRunningProcess();
                    if (runningProc != null && runningProc.TargetWindow != IntPtr.Zero)
                    {
                        var lStyle = NATIVE_UTIL.GetWindowLong(runningProc.TargetWindow, NATIVE_UTIL.GWL_STYLE);
                        if ((lStyle & NATIVE_UTIL.WS_MAXIMIZE) == NATIVE_UTIL.WS_MAXIMIZE)
                        {
                            return;
                        }

                        var display = DisplayManager.GetDisplayFromHwnd(runningProc.TargetWindow);
                        var dpi = ((float)display.CurrentDPI.Value / 100);
                        var top = display.ScreenRect.Y;
                        var left = display.ScreenRect.X / dpi;
                        var width = display.GetCurrentBoundsIgnoreDiscrepancy.Width;
                        var height = display.GetCurrentBoundsIgnoreDiscrepancy.Height;
                        NATIVE_UTIL.GetWindowRect(runningProc.TargetWindow, out var rect);
                        lock (this.positions)
                        {
                            if (this.positions.ContainsKey(runningProc.TargetWindow))
                            {
                                this.positions.Remove(runningProc.TargetWindow);
                            }

                            this.positions.Add(runningProc.TargetWindow, rect);
                        }

                        NATIVE_UTIL.ShowWindow(runningProc.TargetWindow, ShowWindowCommands.Maximized);
                        NATIVE_UTIL.SetWindowPos(runningProc.TargetWindow, NATIVE_UTIL.HWND_NOTOPMOST, 0, 0, 0, 0, (uint)(NATIVE_UTIL.SetWindowPosFlags.SWP_NOMOVE | NATIVE_UTIL.SetWindowPosFlags.SWP_NOSIZE));
                    }
                });
        }

        /// <summary>
        /// Rectangles saved before each maximize, keyed by window handle. Maximize and restore
        /// tasks run on pool threads, so all access is under a lock on this dictionary. Each save
        /// replaces an older one for the same handle.
        /// </summary>
        private Dictionary<IntPtr, NATIVE_UTIL.RECT> positions = new Dictionary<IntPtr, NATIVE_UTIL.RECT>();

        /// <summary>
        /// Sizes the window to its display without the maximized state. With CurrentDPI 150 the
        /// factor is 1.5, so a display at X 1920 gives left 1280. Bounds of 1280 by 720 give width
        /// 1920 and height 1080 minus 52.5, which the cast turns into 1027. Top is the display's Y,
        /// unscaled. The previous rectangle is saved first so Restore can undo the change.
        /// </summary>
        private async void PseudoMaximize()
        {
            await Task.Run(
                () =>
                {
                    var runningProc = this.GetRunningProcess();
                    if (runningProc != null && runningProc.TargetWindow != IntPtr.Zero)
                    {
                        var lStyle = NATIVE_UTIL.GetWindowLong(runningProc.TargetWindow, NATIVE_UTIL.GWL_STYLE);
                        if ((lStyle & NATIVE_UTIL.WS_MAXIMIZE) == NATIVE_UTIL.WS_MAXIMIZE)
                        {
                            return;
                        }

                        var display = DisplayManager.GetDisplayFromHwnd(runningProc.TargetWindow);
                        var dpi = ((float)display.CurrentDPI.Value / 100);
                        var top = display.ScreenRect.Y;
                        var left = display.ScreenRect.X / dpi;
                        var width = display.GetCurrentBoundsIgnoreDiscrepancy.Width * dpi;
                        var height = (display.GetCurrentBoundsIgnoreDiscrepancy.Height * dpi) - (35 * dpi);

                        NATIVE_UTIL.GetWindowRect(runningProc.TargetWindow, out var rect);
                        lock (this.positions)
                        {
                            if (this.positions.ContainsKey(runningProc.TargetWindow))
                            {
                                this.positions.Remove(runningProc.TargetWindow);
                            }

                            this.positions.Add(runningProc.TargetWindow, rect);
                        }

                        NATIVE_UTIL.SetWindowPos(runningProc.TargetWindow, IntPtr.Zero, (int)left, top, (int)width, (int)height, 0);
                    }
                });
        }

        /// <summary>
        /// Restores the window to the position saved before maximizing.
        /// </summary>
        private async void Restore()
        {
            // Only windows with a saved rectangle are changed. A window now in the maximized state
            // is just shown normal and keeps its entry. Otherwise it is set back to the saved
            // rectangle and the entry removed, so a saved 100, 50, 900, 650 becomes position 100,
            // 50 with size 800 by 600.
            await Task.Run(
                () =>
                {
                    var runningProc = this.GetRunningProcess();
                    if (runningProc != null && runningProc.TargetWindow != IntPtr.Zero)
                    {
                        lock (this.positions)
                        {
                            if (this.positions.ContainsKey(runningProc.TargetWindow))
                            {
                                var lStyle = NATIVE_UTIL.GetWindowLong(runningProc.TargetWindow, NATIVE_UTIL.GWL_STYLE);
                                if ((lStyle & NATIVE_UTIL.WS_MAXIMIZE) == NATIVE_UTIL.WS_MAXIMIZE)
                                {
                                    NATIVE_UTIL.ShowWindow(runningProc.TargetWindow, ShowWindowCommands.Normal);
                                    return;
                                }

                                var rect = this.positions[runningProc.TargetWindow];
                                var width = Math.Abs(rect.RIGHT - rect.LEFT);
                                var height = Math.Abs(rect.BOTTOM - rect.TOP);
                                NATIVE_UTIL.SetWindowPos(runningProc.TargetWindow, IntPtr.Zero, rect.LEFT, rect.TOP, width, height, 0);
                                this.positions.Remove(runningProc.TargetWindow);
                            }
                        }
                    }
                });
        }

        /// <summary>
        /// True when the matched process name, without extension, equals one of the names in
        /// UseMainWindowCaptureOn exactly, case included. False when either is missing.
        /// </summary>
        private bool CheckUseMainWindowCapture()
        {
            var useMainWindowCaptureOnArr = this.UseMainWindowCaptureOn?.Split('\\');
            var runningProcess = this.GetRunningProcess();
            if (runningProcess == null || useMainWindowCaptureOnArr == null)
            {
                return false;
            }

            return useMainWindowCaptureOnArr.Any(proc => runningProcess.Process.ProcessName.Equals(proc));
        }

        /// <summary>
        /// Finds a single secondary popup of this app and pulls it onto the app desk display once.
        /// A known popup that is still present is checked once through LocationChecked. Then every
        /// window of the app's processes is filtered by exact PopupTitle and style bits; only when
        /// exactly one remains is it stored as the popup and checked. The moves run later on the UI
        /// dispatcher and are skipped while apps are closing.
        /// </summary>
        private void MoveThirdPartyPopupIfNecessary()
        {
            var procWnds = new List<ProcWnd>();
            if (this.m_thirdPartyPopup != null)
            {
                foreach (var proc in this.GetProcessesByNames())
                {
                    procWnds.AddRange(WindowUtil.GetWindows(proc.Id));
                }

                if (procWnds.Any(x => x.Hwnd == m_thirdPartyPopup.Hwnd))
                {
                    if (m_thirdPartyPopup.LocationChecked)
                    {
                        return;
                    }

                    if (ProcessOrchestrator.IsClosingApps == false)
                    {
                        NetUtilities.BeginInvokeIfNecessary(
                            () =>
                            {
                                if (m_thirdPartyPopup.LocationChecked)
                                {
                                    return;
                                }

                                if (ProcessOrchestrator.IsClosingApps == true)
                                {
                                    return;
                                }

                                this.m_thirdPartyPopup.LocationChecked = true;
                                this.CheckLocationAndMove(this.m_thirdPartyPopup.Hwnd);
                            });
                    }
                }
            }

            if (this.m_thirdPartyPopup == null)
            {
                foreach (var proc in this.GetProcessesByNames())
                {
                    procWnds.AddRange(WindowUtil.GetWindows(proc.Id));
                }
            }

            if (procWnds.Count <= 0)
            {
                return;
            }

            procWnds = procWnds.Distinct().ToList();
            // A candidate must have the popup and visible styles, three further style bits set and
            // no minimize box.
            procWnds = procWnds.Where(
                x =>
                {
                    var lStyle = NATIVE_UTIL.GetWindowLong(x.Hwnd, NATIVE_UTIL.GWL_STYLE);
                    return x.Title == this.PopupTitle &&
                           ((lStyle & NATIVE_UTIL.WS_POPUP) == NATIVE_UTIL.WS_POPUP) &&
                           ((lStyle & NATIVE_UTIL.WS_VISIBLE) == NATIVE_UTIL.WS_VISIBLE) &&
                           ((lStyle & 0x00080000L) == 0x00080000L) &&
                           ((lStyle & 0x02000000L) == 0x02000000L) &&
                           ((lStyle & 0x04000000L) == 0x04000000L) &&
                           ((lStyle & NATIVE_UTIL.WS_MINIMIZEBOX) != NATIVE_UTIL.WS_MINIMIZEBOX);
                }).ToList();

            if (procWnds.Count != 1)
            {
                return;
            }

            // A fresh ThirdPartyPopup replaces the stored one, even for the same window handle.
            // The dispatched actions read the field when they run, so once the first action marks
            // it checked, a later one returns early.
            this.m_thirdPartyPopup = new ThirdPartyPopup(procWnds[0].Hwnd);

            if (ProcessOrchestrator.IsClosingApps == false)
            {
                NetUtilities.BeginInvokeIfNecessary(
                    () =>
                    {
                        if (m_thirdPartyPopup.LocationChecked)
                        {
                            return;
                        }

                        if (ProcessOrchestrator.IsClosingApps)
                        {
                            return;
                        }

                        this.m_thirdPartyPopup.LocationChecked = true;
                        this.CheckLocationAndMove(this.m_thirdPartyPopup.Hwnd);
                    });
            }
        }

        /// <summary>
        /// Places the window on the requesting app desk. When several desks exist, a visible window
        /// on another desk is left alone, and a saved minimized state for this desk is kept.
        /// Otherwise saved coordinates for this desk are applied when they lie at least partly on
        /// it, then a saved maximized flag; failing those, the window goes to the given point.
        /// Afterwards the placement is checked again after 200 ms, the window brought to the
        /// foreground and the state pushed. Exceptions are swallowed.
        /// </summary>
        private void MoveToPreviousPosition(AppDesktopWindow requester, RunningProcess runningProcessArg, Point point)
        {
            try
            {
                var runningProcess = runningProcessArg;
                if (runningProcess == null || runningProcess.TargetWindow == IntPtr.Zero)
                {
                    runningProcess = this.GetRunningProcess();
                    if (runningProcess == null || runningProcess.TargetWindow == IntPtr.Zero)
                    {
                        return;
                    }
                }

                // Session attributes are keyed by the desk's Left and Top. For a desk at 0, 0, the
                // saved left edge is left_0_0 and the saved minimized state is minimized_0_0.
                XElement elem = this.m_sessionHandler.GetXmlElement($"{this.FC4Name.ToLower().Replace('\\', '-')}_app");
                var moved = false;

                var style = NATIVE_UTIL.GetWindowLong(runningProcess.TargetWindow, NATIVE_UTIL.GWL_STYLE);
                // With more than one desk, a visible, non-minimized window that does not touch
                // this desk belongs elsewhere. The desk only records coordinates, and the app is
                // marked placed.
                if (!this.m_minimizeOnStartup
                    && AppDesktopWindow.InstanceCount > 1
                    && ((style & NATIVE_UTIL.WS_MINIMIZE) != NATIVE_UTIL.WS_MINIMIZE)
                    && NATIVE_UTIL.IsWindowVisible(runningProcess.TargetWindow)
                    && !requester.PartOfAppIsWithinWindow(this.GetWindowCoords(runningProcess.TargetWindow)))
                {
                    requester.SaveCoordsForAppDesktop(null, null, this);
                    this.UpdateFc4(runningProcess, true);
                    this.AppIsNotExpectedToBeMoved = true;
                    return;
                }

                IDictionary<string, XAttribute> coords = new Dictionary<string, XAttribute>();
                // m_normalizeWhenLaunched skips this check once. The else branch clears the flag,
                // and it also runs when there is no saved element.
                if (elem != null && !this.m_normalizeWhenLaunched)
                {
                    coords.Add("minimized", elem.Attribute(string.Concat("minimized_", requester.Left, "_", requester.Top)));
                    int min;
                    if (coords["minimized"] != null && int.TryParse(coords["minimized"].Value, out min) && min == 1)
                    {
                        this.m_minimizeOnStartup = false;
                        this.AppIsNotExpectedToBeMoved = true;
                        return;
                    }
                }
                else
                {
                    this.m_normalizeWhenLaunched = false;
                }

                // Saved data, NormalizeOnFirstLaunch, or one of the two categories tested here
                // restore the window from minimized before placement.
                if (elem != null || this.NormalizeOnFirstLaunch || this.Category == "web_browser" || this.Category == "verdi")
                {
                    NATIVE_UTIL.ShowWindow(runningProcess.TargetWindow, ShowWindowCommands.Normal);
                }

                if (elem != null)
                {
                    foreach (var coordKey in this.m_coordsDictKeys)
                    {
                        if (!coords.ContainsKey(coordKey))
                        {
                            coords.Add(coordKey, elem.Attribute(coordKey + "_" + requester.Left + "_" + requester.Top));
                        }
                    }

                    coords.Add("maximized", elem.Attribute("maximized_" + requester.Left + "_" + requester.Top));
                    // Saved coordinates need all five keys plus the maximized attribute, with
                    // DisableSerialization off. Each must parse as an integer, and minimized is
                    // forced to 0 so PartOfAppIsWithinWindow sees a normal window. Saved left 100,
                    // top 50, right 900 and bottom 650 move the window to 100, 50 with size 800 by
                    // 600.
                    if (!coords.Values.Contains(null) && !this.DisableSerialization)
                    {
                        var validate = true;
                        var finalCoords = this.m_coordsDictKeys.ToDictionary(s => s, s => 0);

                        foreach (var coordKey in this.m_coordsDictKeys)
                        {
                            int val;
                            validate &= int.TryParse(coords[coordKey].Value, out val);
                            if (!validate)
                            {
                                break;
                            }

                            finalCoords[coordKey] = val;
                        }

                        finalCoords["minimized"] = 0;

                        if (validate && requester.PartOfAppIsWithinWindow(finalCoords))
                        {
                            NATIVE_UTIL.ShowWindow(runningProcess.TargetWindow, ShowWindowCommands.Normal);
                            NATIVE_UTIL.MoveWindow(runningProcess.TargetWindow, finalCoords["left"], finalCoords["top"], finalCoords["right"] - finalCoords["left"], finalCoords["bottom"] - finalCoords["top"], true);
                            moved = true;
                        }
                    }

                    // If the window still does not touch the desk, its top-left corner goes to the
                    // desk's Left and Top, cast from WPF units to int.
                    if (!requester.PartOfAppIsWithinWindow(this.GetWindowCoords(runningProcess.TargetWindow)))
                    {
                        NATIVE_UTIL.SetWindowPos(runningProcess.TargetWindow, NATIVE_UTIL.HWND_NOTOPMOST, (int)requester.Left, (int)requester.Top, 0, 0, (uint)(NATIVE_UTIL.SetWindowPosFlags.SWP_NOSIZE | NATIVE_UTIL.SetWindowPosFlags.SWP_SHOWWINDOW));
                    }

                    int maximized;
                    if (coords["maximized"] != null && int.TryParse(coords["maximized"].Value, out maximized) && maximized == 1)
                    {
                        NATIVE_UTIL.ShowWindow(runningProcess.TargetWindow, ShowWindowCommands.Maximized);
                        moved = true;
                    }
                }

                // Without saved data, or when nothing was applied, the window goes to point, the
                // desk's top-left in screen coordinates, and keeps its size.
                if (elem == null || !moved)
                {
                    NATIVE_UTIL.ShowWindow(runningProcess.TargetWindow, ShowWindowCommands.Normal);
                    NATIVE_UTIL.SetWindowPos(runningProcess.TargetWindow, NATIVE_UTIL.HWND_NOTOPMOST, (int)point.X, (int)point.Y, 0, 0, (uint)(NATIVE_UTIL.SetWindowPosFlags.SWP_NOSIZE | NATIVE_UTIL.SetWindowPosFlags.SWP_SHOWWINDOW));
                }

                // If the window now touches the desk, its rectangle is checked again about 200 ms
                // later at application-idle priority. If it has since left the desk while not
                // minimized, it is moved back to the rectangle recorded here.
                // AppIsNotExpectedToBeMoved is set only after that check, so
                // AppPositioningIsFinished stays false until then.
                var newCoords = this.GetWindowCoords(runningProcess.TargetWindow);
                if (requester.PartOfAppIsWithinWindow(newCoords))
                {
                    Task.Run(
                        () =>
                        {
                            Thread.Sleep(200);
                            NetUtilities.BeginInvokeIfNecessary(
                                () =>
                                {
                                    var coordsAgain = this.GetWindowCoords(runningProcess.TargetWindow);
                                    if ((coordsAgain != null) && (coordsAgain.Count > 0) && coordsAgain.ContainsKey("minimized") && (coordsAgain["minimized"] == 0) && !requester.PartOfAppIsWithinWindow(coordsAgain))
                                    {
                                        var requestPoint = requester.PointToScreen(new Point(0, 0));
                                        NATIVE_UTIL.MoveWindow(
                                            runningProcess.TargetWindow,
                                            newCoords["left"],
                                            newCoords["top"],
                                            newCoords["right"] - newCoords["left"],
                                            newCoords["bottom"] - newCoords["top"],
                                            true);
                                    }

                                    this.AppIsNotExpectedToBeMoved = true;
                                },
                                DispatcherPriority.ApplicationIdle);
                        });
                }
                else
                {
                    this.AppIsNotExpectedToBeMoved = true;
                }

                // The window is brought forward and its state pushed. Clearing m_minimizeOnStartup
                // ends the startup phase that Update watches.
                NATIVE_UTIL.SetForegroundWindow(runningProcess.TargetWindow);
                this.UpdateFc4(runningProcess, true);
                this.m_minimizeOnStartup = false; // return initial value
            }
            catch
            {
            }
        }

        /// <summary>
        /// Hook callback for this app's thread. Any end of a move or resize marks the app active
        /// and raises the static AppLocationChanged event.
        /// </summary>
        private void OnLocationChanged(IntPtr hWinEventHook, uint eventType, IntPtr lParam, int idObject, int idChild, uint dwEventThread, uint dwmsEventTime)
        {
            // EVENT_SYSTEM_MOVESIZEEND
            if (eventType != 11u)
            {
                return;
            }

            this.IsActiveApp = true;
            AppLocationChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Add move event handler to wait for move and send back details to coordinate width/height 
        /// of target window.
        /// </summary>
        private void AddMoveEventHandler()
        {
            // Runs on the UI thread. The hook is installed only when none exists and a target
            // window is found, and it is limited to the target's process and thread.
            NetUtilities.InvokeIfNecessary(
                () =>
                {
                    if (this.m_hWinEventHook != IntPtr.Zero)
                    {
                        return;
                    }

                    var runningProcess = this.GetRunningProcess();

                    IntPtr winhndl;
                    if (runningProcess != null && runningProcess.TargetWindow != IntPtr.Zero)
                    {
                        winhndl = runningProcess.TargetWindow;
                    }
                    else
                    {
                        return;
                    }

                    if (winhndl != IntPtr.Zero)
                    {
                        m_Delegate = OnLocationChanged;

                        // EVENT_SYSTEM_MOVESIZEEND, out of context, skipping own thread and own process.
                        this.m_hWinEventHook = NATIVE_UTIL.SetWinEventHook(
                            11u,
                            11u,
                            IntPtr.Zero,
                            this.m_Delegate,
                            (uint)runningProcess.Process.Id,
                            NATIVE_UTIL.GetWindowThreadProcessId(runningProcess.TargetWindow, IntPtr.Zero),
                            3u);
                    }
                    else
                    {
                        this.RemoveMoveEventHandler();
                        this.m_hWinEventHook = IntPtr.Zero;
                    }
                });
        }

        /// <summary>
        /// Queries the system for processes with each backslash-separated name in Name rather than
        /// using the snapshot from SetProcesses, so it also returns processes started since the
        /// last snapshot.
        /// </summary>
        private List<Process> GetProcessesByNames()
        {
            var processes = new List<Process>();

            var procs = this.Name.Split('\\');
            foreach (var proc in procs)
            {
                if (Process.GetProcessesByName(proc).Length != 0)
                {
                    processes.AddRange(Process.GetProcessesByName(proc));
                }
            }

            return processes;
        }

        /// <summary>
        /// Reads a window's class name into a 255-character buffer. When the call fails, the buffer
        /// stays empty and an empty string is returned.
        /// </summary>
        private static string GetWindowClassName(IntPtr hwnd)
        {
            var sb = new StringBuilder(255);
            _ = GetClassName(hwnd, sb, sb.Capacity);

            return sb.ToString();
        }

        /// <summary>
        /// Searches the snapshot for processes named in name that have a main window and own any
        /// window of className, and returns the first such process's main window. Zero means none,
        /// and callers then keep the handle they had.
        /// </summary>
        private IntPtr GetWindowWithClassName(string name, string className)
        {
            // Get the name of the process, but since multiple processes may be
            // running with the same name, multiple processes should be atempted.
            string[] nameArray = name.Split('\\');
            foreach (string singleName in nameArray)
            {
                foreach (var proc in this.m_Procs)
                {
                    if (!proc.ProcessName.Equals(singleName))
                    {
                        continue;
                    }

                    List<ProcWnd> procWnds = new List<ProcWnd>();
                    if (proc.ProcessName.Equals(singleName) && proc.MainWindowHandle != IntPtr.Zero)
                    {
                        procWnds.AddRange(WindowUtil.GetWindows(proc.Id));
                    }

                    // Get the main application window.
                    if (procWnds.Any(hwnd => GetWindowClassName(hwnd.Hwnd).Equals(className)))
                    {
                        return proc.MainWindowHandle;
                    }
                }
            }

            // Default to the application window.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Watches the process in the background, but only when IsRunning is already true. If no
        /// target window appears within GetRunningProcessWait's limit, a still running process is
        /// killed. Otherwise the task blocks in WaitForExit. In each case, including exceptions,
        /// the app is marked stopped and its state pushed.
        /// </summary>
        private void Run(RunningProcess process)
        {
            if (this.IsRunning == false)
            {
                return;
            }

            Task.Run(
                async () =>
            {
                try
                {
                    if (process != null)
                    {
                        var hwnd = process.TargetWindow;
                        if (hwnd == IntPtr.Zero)
                        {
                            process = await this.GetRunningProcessWait();
                            if (process != null)
                            {
                                hwnd = process.TargetWindow;
                            }
                        }

                        if (process == null || hwnd == IntPtr.Zero)
                        {
                            if (process != null && !process.Process.HasExited)
                            {
                                process.Process.Kill();
                            }

                            this.IsRunning = false;
                            this.UpdateFc4(process, false);
                            return;
                        }

                        // WaitForExit holds the pool thread for the whole life of the process.
                        process.Process.WaitForExit();
                        this.IsRunning = false;
                        this.UpdateFc4(process, false);
                    }
                }
                catch (Exception)
                {
                    this.IsRunning = false;
                    this.UpdateFc4(process, false);
                }
            });
        }

        private bool MoveChildWindowIfNeeded(IntPtr hwnd)
        {
            if (hwnd == IntPtr.Zero)
            {
                return false;
            }

            var process = this.GetRunningProcess();
            if (process != null && process.TargetWindow != IntPtr.Zero)
            {
                var currentDisplay = DisplayManager.GetDisplayFromHwnd(hwnd);
                var appDisplay = DisplayManager.GetDisplayFromHwnd(process.TargetWindow);
                if (currentDisplay == null || appDisplay == null || !appDisplay.Active)
                {
                    return false;
                }

                if (currentDisplay == appDisplay)
                {
                    return true;
                }

                if (!NATIVE_UTIL.GetWindowRect(process.TargetWindow, out var appRect))
                {
                    return false;
                }

                var result = NATIVE_UTIL.SetWindowPos(hwnd, process.TargetWindow, appRect.LEFT + (int)((float)Math.Abs(appRect.RIGHT - appRect.LEFT) / 6), appRect.TOP + (int)((float)(appRect.BOTTOM - appRect.TOP) / 6), 0, 0, (uint)(NATIVE_UTIL.SetWindowPosFlags.SWP_NOSIZE));

                return result;
            }

            return false;
        }

        /// <summary>
        /// Reports whether a sampled area near a window's top-right corner reads as pure black on
        /// the desktop DC. Bounds come from the extended frame on systems with major version 6 or
        /// later, and otherwise from GetWindowRect. Windows under 50 pixels in either direction are
        /// never called black.
        /// </summary>
        private static bool IsWindowBlack(IntPtr hwnd)
        {
            var area = new NATIVE_UTIL.RECT();
            if (hwnd == IntPtr.Zero)
            {
                return false;
            }

            if (Environment.OSVersion.Version.Major < 6)
            {
                NATIVE_UTIL.GetWindowRect(hwnd, out area);
            }
            else
            {
                var result = NATIVE_UTIL.DwmGetWindowAttribute(hwnd, NATIVE_UTIL.DWMWA_EXTENDED_FRAME_BOUNDS, out area, Marshal.SizeOf(typeof(NATIVE_UTIL.RECT)));
                if (result != 0)
                {
                    NATIVE_UTIL.GetWindowRect(hwnd, out area);
                }
            }

            // Skip child windows
            if (((area.RIGHT - area.LEFT) < 50) || ((area.BOTTOM - area.TOP) < 50))
            {
                return false;
            }

            // For a window at 0, 0, 800, 600, the first area spans x 764 to 783 and y 16 to 35, so
            // 400 pixels are read from the desktop device context.
            var right = area.RIGHT - 16;
            var top = area.TOP + 16;
            var left = right - 20;
            var bottom = top + 20;

            var desktop = NATIVE_UTIL.GetDesktopWindow();
            if (desktop == IntPtr.Zero)
            {
                return false;
            }

            var hdcDesktop = NATIVE_UTIL.GetWindowDC(desktop);
            if (hdcDesktop == IntPtr.Zero)
            {
                return false;
            }

            // Search in the top right corner of the welcome window.

            for (int y = top; y < bottom; y++)
            {
                for (int x = left; x < right; x++)
                {
                    // Any pixel other than 0 ends the check as not black. The device context is
                    // released on every path after it is obtained.
                    if (NATIVE_UTIL.GetPixel(hdcDesktop, x, y) != 0u)
                    {
                        _ = NATIVE_UTIL.ReleaseDC(desktop, hdcDesktop);
                        return false;
                    }
                }
            }

            right = area.RIGHT - 16;
            bottom = area.BOTTOM - 16;
            top = area.BOTTOM - 10;
            left = right - 10;

            for (int y = top; y < bottom; y++)
            {
                for (int x = left; x < right; x++)
                {
                    if (NATIVE_UTIL.GetPixel(hdcDesktop, x, y) != 0u)
                    {
                        _ = NATIVE_UTIL.ReleaseDC(desktop, hdcDesktop);
                        return false;
                    }
                }
            }

            _ = NATIVE_UTIL.ReleaseDC(desktop, hdcDesktop);

            return true;
        }

        public static void SetNumHWInputs(int numHWInputs)
        {
            m_numHWInputs = numHWInputs;
        }

        /// <summary>
        /// Replaces the snapshot reference used by all lookups; the list itself is not copied.
        /// </summary>
        public void SetProcesses(List<Process> procs)
        {
            this.m_Procs = procs;
        }

        /// <summary>
        ///     Sets the Group of processes to attempt to load into AppDesk and applies
        ///     Category for applications within group
        /// </summary>
        /// <param name="group"></param>
        public void SetGroup(AppGroup group)
        {
            // FC4Name is taken from the group only when this app has none, and Category only when
            // the group gives one. GroupName and PriorityLoaded are always overwritten.
            if (string.IsNullOrEmpty(this.FC4Name) == true && string.IsNullOrEmpty(group.FC4Name) == false)
            {
                this.FC4Name = group.FC4Name;
            }

            if (string.IsNullOrEmpty(group.Category) == false)
            {
                this.Category = group.Category;
            }

            this.GroupName = group.DisplayName;
            this.PriorityLoaded = group.PriorityLoad;
        }

        #region Initialisation and Updating

        /// <summary>
        ///     Initializes this instance.
        /// </summary>
        /// <param name="onlyCheck">true to only check whether the application can be used.</param>
        public bool Init(bool onlyCheck = false, bool isOrangeProduct = false)
        {
            // _isOrangeProduct is kept for later StartApp calls. AppModel_FirstHook is subscribed
            // first, so the first target window found after Init receives InitKeyPresses.
            this._isOrangeProduct = isOrangeProduct;
            this.TargetWindowChanged += this.AppModel_FirstHook;

            // Runs before ExePath is resolved, so it works on the unresolved path with its own
            // token handling.
            EditTitle(this.ExePath, this.Category);

            // An app named web_browser has its name, display name and path replaced by the
            // detected default browser; if that fails, Init ends with false.
            this.IsSkypeTx = this.Name.Equals("SkypeTX");
            if (this.Name.Equals("web_browser"))
            {
                this.IsWebBrowser = true;
                if (!this.InitDefaultWebBrowser())
                {
                    return false;
                }
            }

            // Set the max LCC number of callers from config
            var lccLimit = FrameWork.Versions.CLR.Access.Setting("/features/lcc_limit");
            int lccLimitInt;
            // The limit comes from the lcc_limit setting, so NumSubSources 8 with a limit of 4
            // becomes 4. A zero count, a lower count or a limit that does not parse leaves it
            // unchanged.
            if ((this.NumSubSources != 0) && int.TryParse(lccLimit, out lccLimitInt) && (this.NumSubSources > lccLimitInt))
            {
                this.NumSubSources = lccLimitInt;
            }

            this.RectifyExePath();

            // A missing or non-existent executable disables the app. Check-only calls then return
            // false, and full calls return true without wiring any handlers or creating the popup.
            if (string.IsNullOrEmpty(this.ExePath) ||
                !string.IsNullOrEmpty(this.ExePath) && !File.Exists(this.ExePath))
            {
                this.IsDisabled = true;
                return !onlyCheck;
            }

            // A check-only call stops here once the path exists.
            if (onlyCheck)
            {
                return true;
            }

            this.IsActiveChanged += this.AppModel_IsActiveChanged;
            var process = this.GetRunningProcess();

            // Auto-start launches the executable minimized when no matching process exists and
            // ExePath is not the literal tested there, and records launch state for Update. An
            // already running process is adopted instead. A failed launch disables the app, and
            // Init returns true before the handlers, icon and popup are set up.
            if (this.AutoStart)
            {
                bool disable = false;
                if (string.IsNullOrEmpty(this.ExePath))
                {
                    disable = true;
                }

                if ((process == null) && this.ExePath != "EDGE_NULL")
                {
                    try
                    {
                        // The -orange-product true pair is appended only when Args lacks
                        // -orange-product followed by a space, so repeated launches do not add it
                        // twice.
                        if (isOrangeProduct)
                        {
                            // -orange-product true
                            if (string.IsNullOrEmpty(this.Args))
                            {
                                this.Args = $"-orange-product true";
                            }
                            else if (!this.Args.Contains("-orange-product "))
                            {
                                this.Args += $" -orange-product true";
                            }
                        }

                        // Started with a minimized window style. The process is looked up again at
                        // once, which finds it only if the snapshot already includes it.
                        Process.Start(new ProcessStartInfo(this.ExePath, this.Args) { WindowStyle = ProcessWindowStyle.Minimized });
                        this.LaunchedInThisSession = true;

                        this.m_startWaitingForClose = true;
                        if (this.LoadingWindow > 0)
                        {
                            this.m_waitForLoadingScreen = true;
                        }

                        this.m_minimizeOnStartup = true;
                        this.AppIsNotExpectedToBeMoved = false;
                        process = this.GetRunningProcess();
                    }
                    catch (Exception)
                    {
                        disable = true;
                    }
                }
                else if (process != null)
                {
                    this.m_startWaitingForClose = true;
                    if (this.LoadingWindow > 0)
                    {
                        this.m_waitForLoadingScreen = true;
                    }

                    this.AppIsNotExpectedToBeMoved = false;
                }

                if (disable)
                {
                    this.IsDisabled = true;
                    return true;
                }

                // Run does nothing while IsRunning is false; Update starts the watcher later
                // through m_startWaitingForClose.
                this.Run(process);
            }

            // IsRunningChanged is wired only for apps that are not disabled.
            if (!this.IsDisabled)
            {
                this.IsRunningChanged += this.AppModel_IsRunningChanged;
            }

            // An icon is generated only when IconPath is null; an empty IconPath counts as set.
            if (this.IconPath == null)
            {
                this.GeneratedIcon = this.GetIcon(this.ExePath);
            }

            // Registered with ProcessWatcher after the event wiring above; XmlPropertiesUpdated is
            // then raised with a null argument.
            ProcessWatcher.RegisterAppModel(this);
            this.TargetWindowChanged += this.appModel_TargetWindowChanged;
            this.XmlPropertiesUpdated?.Invoke(this, null);

            if (!ShowControls)
            {
                return true;
            }

            // The popup starts closed, and StaysOpen keeps it open on outside clicks. Its live and
            // relearn events feed IsLive and RelearnRequestedHandler. A colour group saved in the
            // session element is applied when it parses.
            this.m_layoutPopup = new WidgetPopup(this) { StaysOpen = true, IsOpen = false, RunningProcess = this.GetRunningProcess() };
            this.m_layoutPopup.IsLiveChanged += this.OnIsLiveChanged;
            this.m_layoutPopup.RelearnRequested += this.RelearnRequestedHandler;
            var xmlAttribute = this.m_sessionHandler.GetXmlElement($"{this.FC4Name.ToLower().Replace('\\', '-')}_app")?.Attribute("color_group");
            if (xmlAttribute != null)
            {
                if (Enum.TryParse(xmlAttribute.Value, out ColorGroup colorGroup))
                {
                    this.m_layoutPopup.SelectedColorGroup = colorGroup;
                }
            }

            this.IsLive = false;
            return true;
        }

        /// <summary>
        /// Unsubscribes itself first, so InitKeyPresses is sent at most once per Init.
        /// </summary>
        private void AppModel_FirstHook(object sender, IntPtr e)
        {
            this.TargetWindowChanged -= this.AppModel_FirstHook;
            if (string.IsNullOrEmpty(this.InitKeyPresses))
            {
                return;
            }

            KeySimulator.Simulate(this.InitKeyPresses, this.TargetWindow);
        }

        /// <summary>
        /// Gets the icon associated with an exe or an internet icon in case of a webhosted icon;
        /// </summary>
        /// <param name="fileName"></param>
        public ImageSource GetIcon(string fileName)
        {
            // For web-hosted apps, Args is read as space-separated key and value pairs. One flag
            // key set to true selects a fixed domain; otherwise the host of the -addr URI is used,
            // and a favicon image for that domain is loaded from a public lookup service. An odd
            // number of parts, a duplicate key, a missing -addr or an invalid URI returns null.
            if (this.WebHosted)
            {
                try
                {
                    var dictionary = new Dictionary<string, string>();
                    var parts = this.Args.Split(' ');
                    for (var i = 0; i < parts.Length; i += 2)
                    {
                        dictionary.Add(parts[i], parts[i + 1]);
                    }

                    var iconUrl = string.Empty;
                    if (dictionary.ContainsKey("-facetime") && dictionary["-facetime"].ToLowerInvariant().Equals("true"))
                    {
                        iconUrl = "http://www.google.com/s2/favicons?domain=facetime.apple.com";
                    }
                    else
                    {
                        var url = new Uri(dictionary["-addr"]);
                        iconUrl = "http://www.google.com/s2/favicons?domain=" + url.DnsSafeHost;
                    }

                    return new BitmapImage(new Uri(iconUrl));
                }
                catch
                {
                    return null;
                }
            }

            // For other apps, the icon associated with the file is used; a missing or empty path
            // gives null.
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return null;
            }

            var icon = Icon.ExtractAssociatedIcon(fileName);

            // This will return an HICON that needs to be disposed later.
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, new Int32Rect(0, 0, icon.Width, icon.Height), BitmapSizeOptions.FromEmptyOptions());
        }

        /// <summary>
        /// Gets the window handle of the parent process if the process is running or Zero if the process is not running.
        /// </summary>
        public IntPtr GetHwnd()
        {
            var proc = this.GetRunningProcess();
            if (proc != null && proc.TargetWindow != IntPtr.Zero)
            {
                return proc.TargetWindow;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Returns the matched process's main window, which can differ from the target window
        /// GetHwnd returns. Zero when not running.
        /// </summary>
        public IntPtr GetHwndMain()
        {
            var proc = this.GetRunningProcess();
            if (proc != null && proc.Process.MainWindowHandle != IntPtr.Zero)
            {
                return proc.Process.MainWindowHandle;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Runs on the UI thread. A window that is already minimized is left as is, and
        /// m_minimizeOnStartup is cleared whenever a target window was found.
        /// </summary>
        public void Minimize(RunningProcess proc = null)
        {
            NetUtilities.InvokeIfNecessary(
                () =>
                {
                    RunningProcess runningProc = proc ?? this.GetRunningProcess();
                    if (runningProc == null || runningProc.TargetWindow == IntPtr.Zero)
                    {
                        return;
                    }

                    int style = NATIVE_UTIL.GetWindowLong(runningProc.TargetWindow, NATIVE_UTIL.GWL_STYLE);
                    if ((style & NATIVE_UTIL.WS_MINIMIZE) != NATIVE_UTIL.WS_MINIMIZE)
                    {
                        NATIVE_UTIL.ShowWindow(runningProc.TargetWindow, ShowWindowCommands.Minimized);
                    }

                    m_minimizeOnStartup = false; // return initial value
                });
        }

        /// <summary>
        /// Lets blackout detection in Update make up to five restarts again.
        /// </summary>
        public void ResetLaunchTryCount()
        {
            this.m_relaunchTryCount = 0;
        }

        /// <summary>
        ///     Saves the current screen position, so that if it will be moved from app desk it would keep its prior
        ///     position
        /// </summary>
        public void Update()
        {
            // Each pass finds the process and finishes any launch work still pending. It keeps the
            // move hook in place and notices a process that has disappeared. While the app is in
            // the foreground, it also tracks the window's rectangle and state and places the popup
            // over it.
            try
            {
                var runningProcess = this.GetRunningProcess();
                if ((runningProcess != null) && runningProcess.TargetWindow != IntPtr.Zero)
                {
                    this.IsRunning = true;
                    // Settings are pushed only when the matched handle differs from TargetWindow,
                    // not on every pass.
                    if (this.TargetWindow != runningProcess.TargetWindow)
                    {
                        this.UpdateFc4(runningProcess, true);
                    }

                    if (m_minimizeOnStartup || m_startWaitingForClose || this.RequesterForDelayedMove != null)
                    {
                        if (m_minimizeOnStartup)
                        {
                            // The minimize runs synchronously on the UI thread and re-checks the
                            // flag, which Minimize then clears, so the window is minimized once
                            // per launch.
                            NetUtilities.InvokeIfNecessary(
                                () =>
                                {
                                    if (m_minimizeOnStartup)
                                    {
                                        this.Minimize();
                                    }
                                });
                        }

                        // This Sleep blocks the thread calling Update for LoadingWindow
                        // milliseconds. The process is then looked up again, so the window shown
                        // after the loading screen is used.
                        if (m_waitForLoadingScreen)
                        {
                            Thread.Sleep(this.LoadingWindow);
                            m_waitForLoadingScreen = false;
                            runningProcess = this.GetRunningProcess();
                        }

                        if (m_startWaitingForClose || this.RequesterForDelayedMove != null)
                        {
                            // Queued on the UI thread. The flag is cleared before Run, so the exit
                            // watcher is started once, and any pending delayed move is then
                            // carried out.
                            NetUtilities.BeginInvokeIfNecessary(
                                () =>
                                {
                                    if (this.IsRunning && (runningProcess != null) && runningProcess.TargetWindow != IntPtr.Zero)
                                    {
                                        if (this.m_startWaitingForClose)
                                        {
                                            m_startWaitingForClose = false;
                                            this.Run(runningProcess);
                                        }

                                        if (this.RequesterForDelayedMove != null)
                                        {
                                            this.DelayedMove(this.RequesterForDelayedMove);
                                        }
                                    }
                                });
                        }
                    }

                    if (this.PopupTitle != null)
                    {
                        this.MoveThirdPartyPopupIfNecessary();
                    }
                }

                // The move hook is reinstalled on any pass where the app runs without one.
                if (this.IsRunning && (this.m_hWinEventHook == IntPtr.Zero))
                {
                    this.AddMoveEventHandler();
                }

                // A running app whose positioning is finished but whose process is no longer found
                // is marked stopped and its popup closed, unless apps are being closed.
                if (this.AppPositioningIsFinished && this.IsRunning && runningProcess == null && ProcessOrchestrator.IsClosingApps == false)
                {
                    this.IsRunning = false;
                    this.m_layoutPopup?.Dispatcher.Invoke(
                        () =>
                        {
                            if (ProcessOrchestrator.IsClosingApps == false)
                            {
                                m_layoutPopup.IsOpen = false;
                            }
                        });
                    return;
                }

                if (!this.ShowControls)
                {
                    return;
                }

                // Popup tracking happens only while the target window or the process's main window
                // is the foreground window.
                if ((runningProcess == null) || (runningProcess.TargetWindow != WindowManager.GetForegroundWindow() && runningProcess.Process.MainWindowHandle != WindowManager.GetForegroundWindow()))
                {
                    return;
                }

                var wnd = this.CheckUseMainWindowCapture() ? runningProcess.Process.MainWindowHandle : runningProcess.TargetWindow;
                NATIVE_UTIL.GetWindowRect(wnd, out var rect);
                // With positioning finished and an unchanged rectangle, only the popup's open
                // state is updated: it is opened while active and closed on the change to
                // inactive.
                if (this.AppPositioningIsFinished && this.m_previousRect.Equals(rect))
                {
                    if (this.m_layoutPopup != null)
                    {
                        if ((this.WindowState != WindowState.Minimized) && this.IsActiveApp && this.IsRunning)
                        {
                            this.m_layoutPopup.Dispatcher.Invoke(this.OpenLayoutPopup);
                        }
                        else
                        {
                            if ((this.WindowState != WindowState.Minimized) && (this.IsActiveApp != this.m_previousActiveState) && !this.IsActiveApp)
                            {
                                this.m_layoutPopup.Dispatcher.Invoke(() => { m_layoutPopup.IsOpen = false; });
                            }
                        }
                    }

                    this.m_previousActiveState = this.IsActiveApp;
                    return;
                }

                // A moved or resized window pushes its state again, records the rectangle and
                // derives WindowState from the style bits, with minimized taking precedence over
                // maximized.
                this.UpdateFc4(runningProcess, true);
                this.IsRunning = true;
                this.m_previousRect = rect;

                var bits = NATIVE_UTIL.GetWindowLong(wnd, NATIVE_UTIL.GWL_STYLE);
                if ((bits & NATIVE_UTIL.WS_MINIMIZE) == NATIVE_UTIL.WS_MINIMIZE)
                {
                    this.WindowState = WindowState.Minimized;
                }
                else if ((bits & NATIVE_UTIL.WS_MAXIMIZE) == NATIVE_UTIL.WS_MAXIMIZE)
                {
                    this.WindowState = WindowState.Maximized;
                }
                else
                {
                    this.WindowState = WindowState.Normal;
                }

                // Placement runs synchronously on the popup's dispatcher and is skipped while apps
                // are being closed.
                if (ProcessOrchestrator.IsClosingApps == false)
                {
                    this.m_layoutPopup?.Dispatcher.Invoke(
                        () =>
                        {
                            if (ProcessOrchestrator.IsClosingApps == true)
                            {
                                return;
                            }

                            // The popup is closed before it is repositioned. Because it is now
                            // closed, a minimized app ends the pass here.
                            m_layoutPopup.IsOpen = false;
                            if (m_layoutPopup == null)
                            {
                                return;
                            }

                            if (!m_layoutPopup.IsOpen && this.WindowState == WindowState.Minimized)
                            {
                                return;
                            }

                            if (this.BlackoutDetection && WindowManager.IsInitialized())
                            {
                                // After five restarts, blackout detection gives up and posts a
                                // notice on each such pass.
                                if (this.m_relaunchTryCount >= 5)
                                {
                                    NotificationSystem.Instance.AddMessage($"Application {this.DisplayName} has failed to launch properly.", PriorityLevel.HIGH);
                                    return;
                                }

                                // A black window counts as one restart. The process is killed and,
                                // when an app desk exists, IsRunning is cleared and StartApp
                                // forces a new launch through the first desk.
                                if (IsWindowBlack(runningProcess.TargetWindow))
                                {
                                    this.m_relaunchTryCount++;
                                    runningProcess.Process.Kill();

                                    if (!AppDesktopWindow._AppDesktopWindows.IsEmpty)
                                    {
                                        var firstAppDesk = AppDesktopWindow._AppDesktopWindows.FirstOrDefault();
                                        this.IsRunning = false;
                                        this.StartApp(firstAppDesk.Value, true);
                                        NotificationSystem.Instance.AddMessage($"Application {this.DisplayName} has stopped responding, attempting to restart the application.", PriorityLevel.MEDIUM);
                                    }

                                    return;
                                }
                            }

                            // Attempt to display over the top of the app window...
                            var dpi = ((float)DisplayManager.GetPrimaryDisplay.CurrentDPI.Value / 100);
                            // Centres the popup over the window in device-independent units, using
                            // the primary display's CurrentDPI. At 125 the factor is 1.25, so a
                            // window from 500 to 1500 pixels spans 400 to 1200 units. Half its
                            // width is 400, and a 200-unit widget gives an offset of 400 + 400 -
                            // 100 = 700. The top edge is divided the same way.
                            var presentationRectWidth = ((float)rect.LEFT / dpi);
                            var widthHalfHwnd = (Math.Abs((rect.RIGHT / dpi) - presentationRectWidth) * .5) - (m_layoutPopup.GetWidgetWidth / 2);
                            var horizontalOffset = presentationRectWidth + widthHalfHwnd;

                            this.m_layoutPopup.Placement = PlacementMode.Absolute;
                            this.m_layoutPopup.HorizontalOffset = horizontalOffset;
                            this.m_layoutPopup.VerticalOffset = rect.TOP / dpi;
                        });
                }
            }
            catch (TaskCanceledException)
            {
            }
            catch (Exception)
            {
                // Not our exception - do not care
            }
        }

        /// <summary>
        /// Minimizes the app only when it is running, not already minimized and at least partly on
        /// the given desk.
        /// </summary>
        public void MinimizeAppWithinScreen(AppDesktopWindow appDesktopWindow)
        {
            if (this.IsRunning == false)
            {
                return;
            }

            var runningProcess = this.GetRunningProcess();
            if (runningProcess == null || runningProcess.TargetWindow == IntPtr.Zero)
            {
                return;
            }

            var bits = NATIVE_UTIL.GetWindowLong(runningProcess.TargetWindow, NATIVE_UTIL.GWL_STYLE);
            var partWithin = appDesktopWindow.PartOfAppIsWithinWindow(this.GetWindowCoords(runningProcess.TargetWindow));

            if (((bits & NATIVE_UTIL.WS_MINIMIZE) != NATIVE_UTIL.WS_MINIMIZE) && partWithin)
            {
                NATIVE_UTIL.ShowWindow(runningProcess.TargetWindow, ShowWindowCommands.Minimized);
            }
        }

        /// <summary>
        /// Describes a window as a coordinate dictionary; with no handle given, the matched target
        /// is used. A minimized window, or one with zero width or height, gives only minimized 1.
        /// Otherwise a rectangle of 10, 20, 810, 620 gives left 10, top 20, right 810, bottom 620,
        /// minimized 0, and maximized 0 or 1. No window or any exception gives an empty dictionary.
        /// </summary>
        public Dictionary<string, int> GetWindowCoords(IntPtr windowHandle = default)
        {
            var window = windowHandle;
            var rtnDict = new Dictionary<string, int>();

            try
            {
                if (window == IntPtr.Zero)
                {
                    var runningProc = this.GetRunningProcess();
                    if (runningProc == null || runningProc.TargetWindow == IntPtr.Zero)
                    {
                        return rtnDict;
                    }

                    window = runningProc.TargetWindow;
                }

                var bits = NATIVE_UTIL.GetWindowLong(window, NATIVE_UTIL.GWL_STYLE);
                NATIVE_UTIL.GetWindowRect(window, out var localRect);
                if ((bits & NATIVE_UTIL.WS_MINIMIZE) == NATIVE_UTIL.WS_MINIMIZE || (localRect.LEFT == localRect.RIGHT) || (localRect.TOP == localRect.BOTTOM))
                {
                    rtnDict.Add("minimized", 1);
                }
                else
                {
                    rtnDict.Add("left", localRect.LEFT);
                    rtnDict.Add("top", localRect.TOP);
                    rtnDict.Add("right", localRect.RIGHT);
                    rtnDict.Add("bottom", localRect.BOTTOM);
                    rtnDict.Add("minimized", 0);
                    rtnDict.Add("maximized", ((bits & NATIVE_UTIL.WS_MAXIMIZE) == NATIVE_UTIL.WS_MAXIMIZE) ? 1 : 0);
                }
            }
            catch
            {
            }

            return rtnDict;
        }

        /// <summary>
        /// Launches the app minimized unless it is running or a matching process exists, or always
        /// when force is true. It then arms the launch state: Update minimizes the window, starts
        /// the exit watcher and, through RequesterForDelayedMove, places it for requester. All
        /// exceptions, including a failed Process.Start, are swallowed.
        /// </summary>
        public void StartApp(Window requester, bool force)
        {
            try
            {
                var process = this.GetRunningProcess();
                if (this.IsRunning)
                {
                    return;
                }

                // The web caller host needs a pv value under a fixed registry key; without it, a
                // localized notice is posted and nothing starts.
                if (this.Name.Contains("Application.WebCallerHost"))
                {
                    var result = false;
                    try
                    {
                        var key = Registry.LocalMachine;
                        key = key.OpenSubKey(@"Software\WOW6432Node\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}", false);

                        //To check for Chromium-based Edge
                        var pv = key?.GetValue("pv") as string;
                        if (!string.IsNullOrEmpty(pv))
                        {
                            result = true;
                        }
                    }
                    catch
                    {
                    }

                    if (!result)
                    {
                        var strFormat = LocalizedString.GetStringResource("WebView2Runtime");
                        strFormat = string.Format(strFormat, this.DisplayName);

                        NotificationSystem.Instance.AddMessage(strFormat, PriorityLevel.HIGH, "https://developer.microsoft.com/en-us/microsoft-edge/webview2/#download-section", "https://developer.microsoft.com/en-us/microsoft-edge/webview2/#download-section");
                        return;
                    }
                }

                if (!this.ButtonIsEnabled)
                {
                    return;
                }

                // The same Args rule as in Init's auto-start.
                if (this._isOrangeProduct)
                {
                    // -orange-product true
                    if (string.IsNullOrEmpty(this.Args))
                    {
                        this.Args = $"-orange-product true";
                    }
                    else if (!this.Args.Contains("-orange-product "))
                    {
                        this.Args += $" -orange-product true";
                    }
                }

                // A new process is started when none matches or force is set; otherwise the
                // existing one is adopted.
                if (process == null || force)
                {
                    Process.Start(new ProcessStartInfo(this.ExePath, this.Args) { WindowStyle = ProcessWindowStyle.Minimized });
                    this.LaunchedInThisSession = true;
                    this.m_startWaitingForClose = true;
                    if (this.LoadingWindow > 0)
                    {
                        this.m_waitForLoadingScreen = true;
                    }

                    process = this.GetRunningProcess();
                }

                // These flags set up the startup phase that Update completes. Run returns at once
                // here, because IsRunning is false at this point.
                this.m_minimizeOnStartup = true;
                this.AppIsNotExpectedToBeMoved = false;
                this.Run(process);
                this.RequesterForDelayedMove = requester as AppDesktopWindow;
                this.m_normalizeWhenLaunched = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reacts to the app's desk button. A running app that is minimized or hidden is restored
        /// onto the desk, and a visible live app is brought forward without moving. A visible app
        /// that is not live is brought forward when another app was last active and it touches the
        /// desk. Otherwise it is minimized and, when off the desk, moved back. StartApp is then
        /// called, which does nothing for a running app.
        /// </summary>
        public void LaunchNormalizeOrMinimize(Window requester, bool onlyMinimizeOnRequester = false)
        {
            var process = this.GetRunningProcess();
            if (process != null && process.TargetWindow != IntPtr.Zero && this.IsRunning)
            {
                var bits = NATIVE_UTIL.GetWindowLong(process.TargetWindow, NATIVE_UTIL.GWL_STYLE);
                var appDeskWindow = requester as AppDesktopWindow;
                // The requester's top-left in screen coordinates is the fallback point for
                // MoveToPreviousPosition.
                var requestPoint = requester.PointToScreen(new Point(0, 0));

                if (((bits & NATIVE_UTIL.WS_MINIMIZE) == NATIVE_UTIL.WS_MINIMIZE) || !NATIVE_UTIL.IsWindowVisible(process.TargetWindow))
                {
                    this.AppIsNotExpectedToBeMoved = false;
                    var process1 = process;

                    // The restore runs synchronously on the UI thread with m_normalizeWhenLaunched
                    // set, so a saved minimized state does not keep the window minimized. The app
                    // is then marked active and the desk records its coordinates.
                    NetUtilities.InvokeIfNecessary(
                        () =>
                        {
                            m_normalizeWhenLaunched = true;
                            this.MoveToPreviousPosition(appDeskWindow, process1, requestPoint);
                            this.IsActiveApp = true;
                            appDeskWindow?.SaveCoordsForAppDesktop(null, null, this);
                        });
                }

                // This else block executes when an application is already running and visible.
                else if (this.IsRunning)
                {
                    if (this.IsLive)
                    {
                        // bring the app to front but not call for attention.
                        NATIVE_UTIL.SetForegroundWindow(process.TargetWindow);
                        NATIVE_UTIL.SetWindowPos(process.TargetWindow, NATIVE_UTIL.HWND_NOTOPMOST, 0, 0, 0, 0, (uint)(NATIVE_UTIL.SetWindowPosFlags.SWP_NOSIZE | NATIVE_UTIL.SetWindowPosFlags.SWP_NOMOVE | NATIVE_UTIL.SetWindowPosFlags.SWP_SHOWWINDOW));
                        return;
                    }
                    else
                    {
                        var rt = appDeskWindow.PartOfAppIsWithinWindow(this.GetWindowCoords(process.TargetWindow));

                        // Update current targetwindow child coordinates to the app_desktop.
                        appDeskWindow.SaveCoordsForAppDesktop(null, this.FC4Name, this);
                        // Bringing the window forward requires a different, non-empty last active
                        // app and some part of the window on this desk.
                        if (((!string.IsNullOrEmpty(ProcessOrchestrator.LastActiveApp) && (ProcessOrchestrator.LastActiveApp != this.FC4Name)) == true) && (rt == true))
                        {
                            NATIVE_UTIL.SetForegroundWindow(process.TargetWindow);
                            this.IsActiveApp = true;
                        }
                        else
                        {
                            // Minimize an active app after clicking minimize from app_desk
                            NATIVE_UTIL.ShowWindow(process.TargetWindow, ShowWindowCommands.Minimized);
                            // A window that was off the desk is minimized, then restored onto it
                            // by MoveToPreviousPosition and marked active; a window on the desk
                            // stays minimized and inactive.
                            if (!rt)
                            {
                                var process1 = process;

                                this.AppIsNotExpectedToBeMoved = false;
                                NetUtilities.InvokeIfNecessary(
                                    () =>
                                    {
                                        this.MoveToPreviousPosition(appDeskWindow, process1, requestPoint);
                                    });

                                this.IsActiveApp = true;
                            }
                            else
                            {
                                this.IsActiveApp = false;
                            }

                            appDeskWindow.SaveCoordsForAppDesktop(null, null, this);
                        }
                    }
                }
            }

            this.StartApp(requester, false);
        }

        /// <summary>
        /// Runs on the UI thread. If UnhookWinEvent fails, the handle is kept, so a later call
        /// tries again and AddMoveEventHandler does not install a second hook.
        /// </summary>
        public void RemoveMoveEventHandler()
        {
            NetUtilities.InvokeIfNecessary(
                () =>
                {
                    if (this.m_hWinEventHook == IntPtr.Zero)
                    {
                        return;
                    }

                    if (NATIVE_UTIL.UnhookWinEvent(this.m_hWinEventHook))
                    {
                        this.m_hWinEventHook = IntPtr.Zero;
                    }
                });
        }

        /// <summary>
        ///     Sets <see cref="AppModel" />'s appDesktopWindow to be used.
        /// </summary>
        /// <param name="appDesktop">The app desktop.</param>
        public static void PositionWindows(AppDesktopWindow appDesktop)
        {
            // For each known process, the saved minimized_Left_Top attribute for this desk
            // decides. A value of 0 schedules a delayed move to this desk; a missing or other
            // value marks the app placed. lastSaveIsMin ends up reporting whether the last process
            // examined had a value that parses.
            try
            {
                var lastSaveIsMin = false;

                // for each process saved from before....
                foreach (var process in ProcessOrchestrator.GetProcesses())
                {
                    var coords = SessionHandler.GetSessionHandler().GetXmlElement($"{process.Value.FC4Name.ToLower().Replace('\\', '-')}_app")?.Attribute("minimized_" + appDesktop.Left + "_" + appDesktop.Top);
                    if (coords == null)
                    {
                        process.Value.AppIsNotExpectedToBeMoved = true;
                    }
                    else
                    {
                        int val;
                        lastSaveIsMin = int.TryParse(coords.Value, out val);
                        if (lastSaveIsMin && val == 0)
                        {
                            process.Value.RequesterForDelayedMove = appDesktop;
                        }
                        else
                        {
                            process.Value.AppIsNotExpectedToBeMoved = true;
                        }
                    }
                }

                // On the first desk, when that last value did not parse, two kinds of app get a
                // delayed move to this desk: apps in the category checked here with
                // NormalizeOnFirstLaunch, and apps whose window lies wholly off the desk.
                if (lastSaveIsMin == false && AppDesktopWindow.InstanceCount == 0)
                {
                    foreach (AppModel appModel in ProcessOrchestrator.GetProcesses().Select(x => x.Value))
                    {
                        if (appModel != null)
                        {
                            if (appModel.Category.Equals("Verdi", StringComparison.OrdinalIgnoreCase) && appModel.NormalizeOnFirstLaunch)
                            {
                                appModel.RequesterForDelayedMove = appDesktop;
                                continue;
                            }

                            var hwnd = appModel.TargetWindow;
                            if (hwnd == IntPtr.Zero)
                            {
                                var process = appModel.GetRunningProcess();
                                if (process == null || process.TargetWindow == IntPtr.Zero)
                                {
                                    continue;
                                }

                                hwnd = process.TargetWindow;
                            }

                            if (hwnd != IntPtr.Zero && !appDesktop.PartOfAppIsWithinWindow(appModel.GetWindowCoords(hwnd)))
                            {
                                appModel.RequesterForDelayedMove = appDesktop;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // The instance count is raised even when the loops above throw. This process's main
            // window is then moved to 0, 0 and sent to the bottom of the z-order, keeping its
            // size.
            AppDesktopWindow.InstanceCount++;

            NATIVE_UTIL.SetWindowPos(
                Process.GetCurrentProcess().MainWindowHandle,
                NATIVE_UTIL.HWND_BOTTOM,
                0,
                0,
                0,
                0,
                (uint)(NATIVE_UTIL.SetWindowPosFlags.SWP_NOSIZE | NATIVE_UTIL.SetWindowPosFlags.SWP_SHOWWINDOW));
        }

        /// <summary>
        /// AppLocationChanged is raised first, even when the app is not running. A running process
        /// is then handled in one of two ways. With KillOnExit, it is killed together with every
        /// process sharing a configured name. Otherwise it is asked to close through the target
        /// window's UI Automation window pattern, and CloseMainWindow is called on each named
        /// process that has not exited. Failures for a single process are ignored.
        /// </summary>
        public void StopApp()
        {
            var process = this.GetRunningProcess();

            AppModel.AppLocationChanged?.Invoke(this, EventArgs.Empty);

            if (!this.IsRunning || process == null)
            {
                return;
            }

            if (process.Process.HasExited)
            {
                return;
            }

            if (this.KillOnExit)
            {
                var processes = this.GetProcessesByNames();
                foreach (var proc in processes)
                {
                    try
                    {
                        proc.Kill();
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                if (process.TargetWindow != IntPtr.Zero)
                {
                    try
                    {
                        var element = AutomationElement.FromHandle(process.TargetWindow);
                        if (element != null)
                        {
                            var pattern = element.GetCurrentPattern(WindowPattern.Pattern) as WindowPattern;
                            pattern?.Close();
                        }
                    }
                    catch
                    {
                    }
                }

                var processes = this.GetProcessesByNames();
                if (processes.Count <= 0)
                {
                    return;
                }

                foreach (var proc in processes)
                {
                    try
                    {
                        if (!proc.HasExited)
                        {
                            proc.CloseMainWindow();
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Matches with the configured process names, the title patterns from GetHWndTitle and
        /// WindowClass.
        /// </summary>
        public RunningProcess GetRunningProcess()
        {
            return this.GetRunningProcess(this.Name, this.GetHWndTitle(), this.WindowClass);
        }

        /// <summary>
        /// Determines if the specified running process contains the specified win`name.
        /// </summary>
        public RunningProcess GetRunningProcess(string name, string winName, string className)
        {
            // Until SetProcesses provides a non-empty snapshot, no process counts as running.
            if (this.m_Procs == null || !this.m_Procs.Any())
            {
                return null;
            }

            var windowClassNames = className?.Split('\\');
            var possibleTitles = new List<WinTitle>();
            // Each candidate window is keyed by the pattern part that matched it, its class, its
            // handle and its process. The value records whether the window has child windows,
            // which the ranking below prefers.
            var possibleHwnds = new Dictionary<Tuple<string, string, IntPtr, Process>, bool>();

            // Get the name of the process, but since multiple processes may be
            // running with the same name, multiple processes should be atempted.
            var nameArray = name.Split('\\');
            // Names are tried in order. With title patterns, every name adds its candidates before
            // any ranking happens.
            for (int i = 0; i < nameArray.Length; i++)
            {
                var proc = nameArray[i];

                // With no title configured, the first process whose name matches wins and its main
                // window becomes the target. Later names in the list are tried only when no
                // earlier name matches.
                if (string.IsNullOrEmpty(winName))
                {
                    var found = this.m_Procs.Where(clsProcess => clsProcess.ProcessName.Equals(proc)).Select(clsProcess => new RunningProcess(clsProcess, clsProcess.MainWindowHandle))
                        .FirstOrDefault();
                    if (found != null)
                    {
                        return found;
                    }

                    continue;
                }

                // In title patterns, a leading * means ends with, a trailing * means starts with,
                // both mean contains, and neither means equals; a $A prefix counts as both.
                // Asterisks and spaces are trimmed from each part and empty parts are dropped, so
                // *Editor* becomes Editor with contains matching.
                var winNameArray = winName.Split('\\');
                possibleTitles = winNameArray.Select(part =>
                                      {
                                          return new
                                          {
                                              part,
                                              startAst = !string.IsNullOrEmpty(part) && (part.StartsWith("*") || part.StartsWith("$A"))
                                          };
                                      }).Select(
                                      c => new
                                      {
                                          c.part,
                                          c.startAst,
                                          endAst = !string.IsNullOrEmpty(c.part) && (c.part.EndsWith("*") || c.part.StartsWith("$A"))
                                      }).Where(c => !string.IsNullOrEmpty(c.part))
                                  .Select(c => new WinTitle(c.part.Trim('*').Trim(' '), c.startAst, c.endAst))
                                  .ToList();

                foreach (var item in possibleTitles.Where(x => string.IsNullOrEmpty(x.Part) || string.IsNullOrWhiteSpace(x.Part)).ToList())
                {
                    possibleTitles.Remove(item);
                }

                // [EMPTY] adds a pattern with an empty part. Since empty parts skip the
                // comparison, every window of the process becomes a candidate under an empty part.
                if (winName.Contains("[EMPTY]"))
                {
                    possibleTitles.Add(new WinTitle(string.Empty, true, true));
                }

                foreach (var process in this.m_Procs)
                {
                    var hasVarSubst = false;
                    var scriptVariable = string.Empty;
                    // Only processes with this name and a main window are searched.
                    if (process.MainWindowHandle == IntPtr.Zero || process.ProcessName.Equals(proc) == false)
                    {
                        continue;
                    }

                    var procWnds = new List<ProcWnd>();
                    procWnds.AddRange(WindowUtil.GetWindows(process.Id));
                    if (!procWnds.Any())
                    {
                        continue;
                    }

                    int total = 0;

                    foreach (var title in possibleTitles)
                    {
                        foreach (var hdl in procWnds)
                        {
                            var match = true;
                            if (string.IsNullOrEmpty(title.Part) == false)
                            {
                                // $A is removed from the pattern object itself, and a match then
                                // derives a value for the $B pattern, of which exactly one must
                                // exist. With patterns $AMain: and $B, a window titled Main:Editor
                                // sets $B to Editor. A window of the same process titled exactly
                                // Editor is then added as a candidate too.
                                if (title.Part.Contains("$A"))
                                {
                                    hasVarSubst = true;
                                    title.Part = title.Part.Replace("$A", string.Empty);
                                }

                                // Zero-width spaces are removed from the window title before it is
                                // compared.
                                var titleClean = hdl.Title.Replace('\u200b'.ToString(), string.Empty);
                                if (title.StartAst && title.EndAst && string.IsNullOrEmpty(title.Part)) // if title = $__NULL__$
                                {
                                    match = string.IsNullOrEmpty(titleClean);
                                }
                                else if (title.StartAst && title.EndAst)
                                {
                                    match = titleClean.Contains(title.Part);
                                }
                                else if (title.EndAst)
                                {
                                    match = titleClean.StartsWith(title.Part);
                                }
                                else if (title.StartAst)
                                {
                                    match = titleClean.EndsWith(title.Part);
                                }
                                else
                                {
                                    match = titleClean.Equals(title.Part);
                                }
                            }

                            if (match)
                            {
                                total++;
                                if (hasVarSubst)
                                {
                                    hasVarSubst = false;
                                    scriptVariable = hdl.Title.Replace(title.Part, string.Empty);
                                    possibleTitles.Single(x => x.Part.Equals("$B")).Part = scriptVariable;

                                    var prcWnd = procWnds.FirstOrDefault(x => x.Title.Replace('\u200b'.ToString(), string.Empty).Equals(scriptVariable));
                                    if (prcWnd != null)
                                    {
                                        possibleHwnds.Add(
                                            new Tuple<string, string, IntPtr, Process>(scriptVariable, GetWindowClassName(prcWnd.Hwnd), prcWnd.Hwnd, process),
                                            WindowUtil.GetChildWindows(prcWnd.Hwnd).Any());
                                    }
                                }

                                // The key stores the pattern part, not the window's title, so the
                                // ranking below compares pattern parts.
                                possibleHwnds.Add(new Tuple<string, string, IntPtr, Process>(title.Part, GetWindowClassName(hdl.Hwnd), hdl.Hwnd, process), WindowUtil.GetChildWindows(hdl.Hwnd).Any());
                            }
                        }
                    }
                }
            }

            // No candidate at all means the app is not running.
            if (!possibleHwnds.Any())
            {
                return null;
            }

            // When an empty pattern is present and classes are configured, the first class, in
            // configured order, that any candidate has decides, and the first such candidate is
            // taken.
            if (possibleTitles.Any(x => string.IsNullOrEmpty(x.Part)) && windowClassNames != null)
            {
                foreach (var windowClass in windowClassNames)
                {
                    if (possibleHwnds.Any(x => x.Key.Item2.Equals(windowClass)))
                    {
                        // return main window defined by the class.
                        var ip = possibleHwnds.Where(x => x.Key.Item2.Equals(windowClass)).ToArray()[0];
                        return new RunningProcess(ip.Key.Item4, ip.Key.Item3);
                    }
                }
            }

            // Single value check - Check by single name for specific exe title, does not cater for $__NULL__$ exe (no debug? and cropping will set to full screen - bad quality)
            if (HWndTitle_v3.Any())
            {
                // Preferred titles come from v3 groups without PriorityIgnore, with asterisks
                // trimmed. The first candidate part that is also preferred wins, taking a window
                // with children when one exists.
                List<string> targetGroups = new List<string>();

                HWndTitle_v3.Where(x => x.PriorityIgnore == false).ToList().ForEach(x => x.Values.ForEach(y => targetGroups.Add(y.Trim('*'))));
                var intersection = possibleHwnds.Keys.Select(x => x.Item1).Intersect(targetGroups).ToArray();

                if (intersection.Any())
                {
                    if (possibleHwnds.Any(x => x.Key.Item1.Equals(intersection[0]) && (x.Value == true)))
                    {
                        var ip = possibleHwnds.Where(x => (x.Key.Item1.Equals(intersection[0]) && x.Value == true)).ToArray()[0];
                        return new RunningProcess(ip.Key.Item4, ip.Key.Item3);
                    }

                    if (possibleHwnds.Any(x => x.Key.Item1.Equals(intersection[0])))
                    {
                        // return first found with any title.
                        var ip = possibleHwnds.Where(x => (x.Key.Item1.Equals(intersection[0]))).ToArray()[0];
                        return new RunningProcess(ip.Key.Item4, ip.Key.Item3);
                    }
                }
            }

            // Next, the first pattern decides, again preferring a window with children.
            if (possibleHwnds.Any(x => (x.Key.Item1.Equals(possibleTitles[0].Part) && (x.Value == true))))
            {
                var ip = possibleHwnds.Where(x => (x.Key.Item1.Equals(possibleTitles[0].Part) && x.Value == true)).ToArray()[0];
                return new RunningProcess(ip.Key.Item4, ip.Key.Item3);
            }

            if (possibleHwnds.Any(x => x.Key.Item1.Equals(possibleTitles[0].Part)))
            {
                var ip = possibleHwnds.Where(x => x.Key.Item1.Equals(possibleTitles[0].Part)).ToArray()[0];
                return new RunningProcess(ip.Key.Item4, ip.Key.Item3);
            }

            // Then each configured class, in order, is paired with each pattern. A candidate must
            // match both, and candidates with child windows come first.
            if (windowClassNames != null)
            {
                foreach (var windowClass in windowClassNames)
                {
                    foreach (var title in possibleTitles)
                    {
                        if (possibleHwnds.Any(x => x.Key.Item1.Equals(title.Part) && (x.Value == true) && (x.Key.Item2.Equals(windowClass))))
                        {
                            var ip = possibleHwnds.Where(x => (x.Key.Item1.Equals(title.Part) && x.Value == true && (x.Key.Item2.Equals(windowClass)))).ToArray()[0];
                            return new RunningProcess(ip.Key.Item4, ip.Key.Item3);
                        }

                        if (possibleHwnds.Any(x => x.Key.Item1.Equals(title.Part) && (x.Key.Item2.Equals(windowClass))))
                        {
                            var ip = possibleHwnds.Where(x => (x.Key.Item1.Equals(title.Part) && (x.Key.Item2.Equals(windowClass)))).ToArray()[0];
                            return new RunningProcess(ip.Key.Item4, ip.Key.Item3);
                        }
                    }
                }
            }

            // for verdi the information text and process name is similar, thus if mainWinClassName is not defined then
            // try and match just the name - the rest should take the match.
            foreach (var title in possibleTitles)
            {
                // Finally any pattern is tried in order, a window with children first; when
                // nothing matches, null is returned.
                if (possibleHwnds.Any(x => x.Key.Item1.Equals(title.Part) && (x.Value == true)))
                {
                    var ip = possibleHwnds.Where(x => (x.Key.Item1.Equals(title.Part) && x.Value == true)).ToArray()[0];
                    return new RunningProcess(ip.Key.Item4, ip.Key.Item3);
                }

                if (possibleHwnds.Any(x => x.Key.Item1.Equals(title.Part)))
                {
                    var ip = possibleHwnds.Where(x => (x.Key.Item1.Equals(title.Part))).ToArray()[0];
                    return new RunningProcess(ip.Key.Item4, ip.Key.Item3);
                }
            }

            return null;
        }

        #endregion Initialisation and Updating

        #endregion
    }
}
