/*
 * Keeps a desktop window pinned to the bottom of the z-order and records where each managed app
 * sits relative to it. Window coordinates come from CoordsSavedOnExit or from the live app. They
 * are written into the session under keys built from this desktop's top-left corner, and the
 * session is saved only when an app actually wrote something. Saving runs when an app moves, when
 * the session handler raises SaveForExit, and on unload unless SaveForExit already ran. Loading
 * builds the taskbar icons and places the app windows. Unloading undoes the hook and event
 * subscriptions and minimizes the apps within this screen.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Styles;
using FrameWork.Versions.Base.CLR;
using FrameWork.Versions.CLR;
using Framework.UI;
using Framework.UI.UnifiedDisplayManager;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;


namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// Interaction logic for AppDesktopWindow.xaml
    /// </summary>
    public partial class AppDesktopWindow
    {
        private bool m_coordsSavedBeforeExit;
        private HwndSourceHook m_delegateHookRef;
        private HwndSource m_HwndSource;
        /// <summary>
        /// Minimum overlap, in pixels, that an app edge must have with a screen before it counts as
        /// partly inside it.
        /// </summary>
        public static int ScreenBorderTolerance { get; } = 30;

        public static uint InstanceCount { get; set; }
        /// <summary>
        /// Keyed by the window's GetHashCode; TryAdd leaves an existing entry untouched, and unload
        /// removes the entry by the same key.
        /// </summary>
        public static ConcurrentDictionary<int, AppDesktopWindow> _AppDesktopWindows = new ConcurrentDictionary<int, AppDesktopWindow>();
        public static readonly DependencyProperty IsTriCasterProperty = DependencyProperty.Register("IsTriCaster", typeof(bool), typeof(AppDesktopWindow), new PropertyMetadata(false));

        public static event EventHandler InterfaceDesktopClosed;

        public bool IsTriCaster
        {
            get => (bool)GetValue(IsTriCasterProperty);
            set => SetValue(IsTriCasterProperty, value);
        }

        public bool ShowExitToSwitcherButton
        {
            get;
            private set;
        }
        /// <summary>
        /// Coordinates keyed by FC4Name; SaveCoordsForOneApp reads them in preference to the live
        /// window position of a running app.
        /// </summary>
        public static IDictionary<string, IDictionary<string, int>> CoordsSavedOnExit = new Dictionary<string, IDictionary<string, int>>();
        readonly SessionHandler sessionHandler = SessionHandler.GetSessionHandler();

        public AppDesktopWindow(bool showExitToSwitcherButton = false)
        {
            ShowExitToSwitcherButton = showExitToSwitcherButton;

            InitializeComponent();
            // Registers this window in the static map before any event handlers are attached.
            _AppDesktopWindows.TryAdd(GetHashCode(), this);

            // The flag is set for two product types only and otherwise keeps its registered
            // default of false.
            var pType = Access.ProductType();
            if (pType == ProductType.TriCasterVSE || pType == ProductType.TriCaster)
            {
                IsTriCaster = true;
            }

            Loaded += AppDesktopWindow_Loaded;
            Unloaded += AppDesktopWindow_Unloaded;
            sessionHandler.SaveForExit += SessionHandler_SaveForExit;
            // AppLocationChanged is static, so it holds this window alive until the unload handler
            // unsubscribes.
            AppModel.AppLocationChanged += AppMoved;

            PreviewKeyDown += AppDesktopWindow_PreviewKeyDown;
        }

        private static void AppDesktopWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // WPF reports Alt+F4 as Key.System with SystemKey F4; marking it handled stops the
            // keyboard shortcut from closing the desktop.
            if (e.Key == Key.System && e.SystemKey == Key.F4)
            {
                e.Handled = true;
            }
        }

        public bool PartOfAppIsWithinWindow(IDictionary<string, int> coords, AppDesktopWindow appDesktopWindow = null)
        {
            if (appDesktopWindow == null)
                appDesktopWindow = this;

            // Uses the window's Left/Top/Width/Height truncated to int, so a window at Left 1920.6
            // is tested from x = 1920.
            var desktopSize = new System.Drawing.Rectangle((int)appDesktopWindow.Left, (int)appDesktopWindow.Top, (int)appDesktopWindow.Width, (int)appDesktopWindow.Height);
            return PartOfAppIsWithinWindow(desktopSize, coords);
        }


        /// <summary>
        /// update the app desktop coordinates with the new location in the cordsSaved dict
        /// to allow normalization without having to change its actual session save file
        /// </summary>
        public void SaveCoordsForAppDesktop(AppDesktopWindow appDesktopWindow = null, string movingToAnotherScreen = null, AppModel appDesktopApp = null)
        {
            if (appDesktopWindow == null)
                appDesktopWindow = this;

            if (!AppDesktopLauncher.SaveCoordsToSession)
                return;

            try
            {
                NetUtilities.InvokeIfNecessary(() =>
                {
                    var sessionHandler = SessionHandler.GetSessionHandler();
                    var anythingToSave = false;
                    if (appDesktopApp != null)
                    {
                        anythingToSave = SaveCoordsForOneApp(appDesktopApp, appDesktopWindow, movingToAnotherScreen);
                    }
                    else
                    {
                        // Aggregate enumerates every process, so every app gets its attributes
                        // written even after one already returned true; Any() would stop at the
                        // first true.
                        anythingToSave = ProcessOrchestrator.GetProcesses().Select(procInList => SaveCoordsForOneApp(procInList.Value, appDesktopWindow, movingToAnotherScreen)).Aggregate(false, (current, update) => current | update);
                    }
                    /* only save if there was actually something to save */
                    if (anythingToSave)
                        sessionHandler.SaveSession();
                });
            }
            catch { }
        }

        private bool SaveCoordsForOneApp(AppModel proc, AppDesktopWindow appDesktopWindow, string movingToAnotherScreen = null)
        {
            if (proc == null) return false;

            // Saved-on-exit coordinates win over live ones; a stopped app with no saved entry
            // contributes nothing.
            IDictionary<string, int> coords = null;
            if (CoordsSavedOnExit.ContainsKey(proc.FC4Name))
                coords = CoordsSavedOnExit[proc.FC4Name];
            else if (proc.IsRunning)
                coords = proc.GetWindowCoords();

            if (coords == null || coords.Count == 0) return false;

            /* only save if the app doesn't have a rectangle that would minimize the app, (-32000) */
            sessionHandler.SetAttribute("minimized_" + appDesktopWindow.Left + "_" + appDesktopWindow.Top, coords["minimized"].ToString(), proc.FC4Name.ToLower().Replace('\\', '-') + "_app");

            // A value of 1 returns here before any edges are written.
            if (coords["minimized"] > 0)
                return false;

            var desktopX = appDesktopWindow.Left;
            var desktopY = appDesktopWindow.Top;

            // An app outside this desktop's bounds is either re-keyed to the display it overlaps,
            // when it is the app named in movingToAnotherScreen (case-insensitive), or marked
            // minimized here.
            if (!PartOfAppIsWithinWindow(coords, appDesktopWindow))
            {
                /* found that we were moving the app bc the input screen was different so, only move the screens if we're forcing the app to launch on a certain screen,
                 * note we're not sending the screen's bounds to PartOfAppIsWithinWindow as there would be no point, we're forcing app to behave like this to follow SOP*/
                if (!string.IsNullOrEmpty(movingToAnotherScreen) && proc.FC4Name.ToLower().Equals(movingToAnotherScreen.ToLower()))
                {
                    var bConvertToScreenPlacement = false;

                    var screensinuse = DisplayManager.GetActiveDisplays;

                    // The first active display that the app overlaps supplies the new key origin,
                    // e.g. a display at Bounds 1920,0 yields keys like "left_1920_0".
                    foreach (var screen in screensinuse)
                    {
                        if (PartOfAppIsWithinWindow(screen.Screen.Bounds, coords))
                        {
                            desktopX = screen.Screen.Bounds.Left;
                            desktopY = screen.Screen.Bounds.Top;

                            bConvertToScreenPlacement = true;
                            break;
                        }
                    }

                    if (!bConvertToScreenPlacement) /* screen isn't in use to normalize the coords  */
                    {
                        return false;
                    }

                    // Marks the app not minimized for that screen's location, while the
                    // left/top/right/bottom written below use the same key origin.
                    sessionHandler.SetAttribute("minimized_" + desktopX + "_" + desktopY, "0", proc.FC4Name.ToLower().Replace('\\', '-') + "_app", false);
                }
                else
                {
                    /* defaulting to minimized bc screen is in use, but we can't save to where it needs to be */
                    sessionHandler.SetAttribute("minimized_" + desktopX + "_" + desktopY, "1", proc.FC4Name.ToLower().Replace('\\', '-') + "_app", false);
                    /* since app is out of bounds of desktop, there's no point to save these coords bc there's nothing to resave later
                     * and because the app is now normalized to proper screen, minimized is always zero for rendered cordsSaved bc it's in bounds
                     * so in terms of normalizing going forward it's no longer going to play a factor in this logic, even if we save it against process
                     * to persist it past the death of the app */
                    return true;
                }
            }

            // A maximized app stores only the maximized flag; its edges are left as they were.
            if (coords["maximized"] == 1)
                sessionHandler.SetAttribute("maximized_" + desktopX + "_" + desktopY, "1", proc.FC4Name.ToLower().Replace('\\', '-') + "_app", false);
            else
            {
                // AppDesktopCoords gets the origin truncated to int, while the attribute keys
                // embed desktopX/desktopY as formatted doubles.
                proc.AppDesktopCoords = new AppCoordinates((int)desktopX, (int)desktopY);

                if (!proc.DisableSerialization)
                {
                    // Section names lower-case FC4Name and turn backslashes into dashes, e.g.
                    // "Tools\Mixer" becomes "tools-mixer_app".
                    sessionHandler.SetAttribute("left_" + desktopX + "_" + desktopY, coords["left"].ToString(), proc.FC4Name.ToLower().Replace('\\', '-') + "_app", false);
                    sessionHandler.SetAttribute("top_" + desktopX + "_" + desktopY, coords["top"].ToString(), proc.FC4Name.ToLower().Replace('\\', '-') + "_app", false);
                    sessionHandler.SetAttribute("right_" + desktopX + "_" + desktopY, coords["right"].ToString(), proc.FC4Name.ToLower().Replace('\\', '-') + "_app", false);
                    sessionHandler.SetAttribute("bottom_" + desktopX + "_" + desktopY, coords["bottom"].ToString(), proc.FC4Name.ToLower().Replace('\\', '-') + "_app", false);
                    sessionHandler.SetAttribute("maximized_" + desktopX + "_" + desktopY, "0", proc.FC4Name.ToLower().Replace('\\', '-') + "_app", false);
                }
            }
            return true;
        }

        private void AppMoved(object sender, EventArgs e)
        {
            if (ProcessOrchestrator.IsClosingApps) return;

            // A sender that is not an AppModel becomes null, which makes SaveCoordsForAppDesktop
            // process every app.
            SaveCoordsForAppDesktop(null, null, sender as AppModel);
        }

        public bool PartOfAppIsWithinWindow(Rectangle screen, IDictionary<string, int> coords)
        {
            if (coords == null || coords.Count == 0)
                return false;

            IEnumerable<string> coordsOfWindow = new List<string>
            {
                "left",
                "top",
                "right",
                "bottom",
                "minimized",
            };

            // All five keys must be present, and a minimized value of 1 counts as not visible.
            if (!coords.Any() || !coordsOfWindow.All(coords.ContainsKey) || coords["minimized"] == 1)
                return false;

            // Horizontal test: the left edge lies between screen.Left and screen.Right minus 30,
            // or the right edge lies between screen.Left plus 30 and screen.Right. For a screen
            // 0..1920, an app 100..800 passes, but 1900..2500 fails both checks.
            var inWindow = (screen.Left + screen.Width >= coords["left"] + ScreenBorderTolerance && screen.Left <= coords["left"]) ||
                     ((screen.Left < coords["right"] - ScreenBorderTolerance) && ((screen.Left + screen.Width) > coords["right"]));

            // The vertical test mirrors the horizontal one with top and bottom, and both tests
            // must pass.
            return inWindow && ((screen.Top + screen.Height >= coords["top"] + ScreenBorderTolerance && screen.Top <= coords["top"]) ||
                     ((screen.Top < coords["bottom"] - ScreenBorderTolerance) && ((screen.Top + screen.Height) > coords["bottom"])));
        }

        private void ExitToSwitcherHandler(object sender, RoutedEventArgs e)
        {
            // The event is static, so subscribers hear every window's request; the sender
            // identifies which window raised it.
            InterfaceDesktopClosed?.Invoke(this, e);
        }

        private void AppDesktopWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes the same delegate instance stored at load; a new delegate would not match
            // the registered hook.
            m_HwndSource.RemoveHook(m_delegateHookRef);
            // Skips saving when SaveForExit already saved, so coordinates are not written twice on
            // exit.
            if (!m_coordsSavedBeforeExit)
            {
                if (!AppDesktopLauncher.ClosingDueToUpdate)
                {
                    SaveCoordsForAppDesktop();
                    m_coordsSavedBeforeExit = true;
                }
                else if (InstanceCount == 1)
                {
                    AppDesktopLauncher.ClosingDueToUpdate = false;
                }
            }
            AppModel.AppLocationChanged -= AppMoved;

            sessionHandler.SaveForExit -= SessionHandler_SaveForExit;

            if (!ProcessOrchestrator.IsClosingApps)
            {
                // Unless the orchestrator is closing apps, each app is released from its no-move
                // state and minimized within this window's screen.
                foreach (var proc in ProcessOrchestrator.GetProcesses().Select(x => x.Value))
                {
                    proc.AppIsNotExpectedToBeMoved = false;
                    proc.MinimizeAppWithinScreen(this);
                }
            }

            TaskBar.Children.Clear();
            InstanceCount--;
            _AppDesktopWindows.TryRemove(GetHashCode(), out var appWindow);
        }
        private void AppDesktopWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var hwnd = new WindowInteropHelper(this).Handle;
            // The handle exists only after load; the window is sent to the bottom without being
            // resized, moved or activated.
            NATIVE_UTIL.SetWindowPos(hwnd, NATIVE_UTIL.HWND_BOTTOM, 0, 0, 0, 0, NATIVE_UTIL.SWP_NOSIZE | NATIVE_UTIL.SWP_NOMOVE | NATIVE_UTIL.SWP_NOACTIVATE);

            m_HwndSource = HwndSource.FromHwnd(hwnd);
            m_delegateHookRef = new HwndSourceHook(WndProc);
            m_HwndSource.AddHook(m_delegateHookRef);

            // Deferred at Input priority, so icon creation and window positioning run after this
            // handler returns.
            Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
            {
                var apps = ProcessOrchestrator.GetProcesses().Select(x => x.Value).Where(proc => proc.ShowInTaskbar);
                // Keeps the first app for each DisplayName, and only enabled apps count toward the
                // width split. With an ActualWidth of 1200 and 4 enabled apps, each icon gets a
                // MaxWidth of 300.
                var appsList = apps.DistinctBy(x => x.DisplayName).ToList();
                var count = appsList.Count(x => !x.IsDisabled);
                foreach (var proc in appsList.DistinctBy(x => x.DisplayName))
                {
                    TaskBar.Children.Add(new AppIcon(proc, count, ActualWidth));
                }

                #region Adjust window location

                // Runs after the icons are added, so it sees the finished taskbar.
                AppModel.PositionWindows(this);

                #endregion
            }));
        }

        private static IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Every position change is rewritten to insert after HWND_BOTTOM, and SWP_NOZORDER is
            // cleared so that the z-order change is applied.
            if (msg == NATIVE_UTIL.WM_WINDOWPOSCHANGING)
            {
                var windowPos = (NATIVE_UTIL.WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(NATIVE_UTIL.WINDOWPOS));
                windowPos.hwndInsertAfter = NATIVE_UTIL.HWND_BOTTOM;
                windowPos.flags &= ~NATIVE_UTIL.SWP_NOZORDER;
                Marshal.StructureToPtr(windowPos, lParam, true);
                return IntPtr.Zero;
            }
            return IntPtr.Zero;
        }

        private void SessionHandler_SaveForExit(object sender, EventArgs e)
        {
            SaveCoordsForAppDesktop();
            // Tells the unload handler that coordinates were already saved.
            m_coordsSavedBeforeExit = true;
        }
    }

}
