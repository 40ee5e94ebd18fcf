/*
 * Hosts a separate maximized AppDesktopWindow over the screen area this control occupies, and
 * punches a matching hole through the main window via WindowManager. On first load it initializes
 * ProcessOrchestrator, subscribes to the static TCHDLiveUpdated event and queues
 * ShowAppDesktopWindow on the dispatcher. Each update closes the current window and hole, then
 * either rebuilds them or minimizes every orchestrated process when no active display carries this
 * MultiviewIndex. Unloading removes the desktop registration, the hole, the subscription and the
 * window. The static ClosingDueToUpdate and SaveCoordsToSession flags are shared by every launcher
 * instance.
 */
using Components.UI.VideoControls.AppDesktop.Help;
using Framework.UI;
using Framework.UI.UnifiedDisplayManager;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace Components.UI.VideoControls.AppDesktop;

public partial class AppDesktopLauncher
{
    /// <summary>
    /// Zero means no display is bound yet; ShowAppDesktopWindow may replace it with the index of
    /// the active display whose top-left matches this control, and a value above zero pins the
    /// window to that display's bounds.
    /// </summary>
    public int MultiviewIndex = 0;

    private WindowRegion m_cutRgn;
    private AppDesktopWindow m_appDesktopWindow;

    /// <summary>
    /// Static, so one InvokeTCHDLiveUpdated call rebuilds the window of every loaded launcher.
    /// </summary>
    public static event EventHandler TCHDLiveUpdated;
    public static void InvokeTCHDLiveUpdated()
    {
        TCHDLiveUpdated?.Invoke(null, EventArgs.Empty);
    }
    
    /// <summary>
    /// Raised just before a window is closed by an update; nothing in this class clears it again.
    /// </summary>
    public static bool ClosingDueToUpdate
    {
        get;
        set;
    } = false;

    /// <summary>
    /// False while some displays are inactive (all-display count above active count), and true
    /// again once the two counts match.
    /// </summary>
    public static bool SaveCoordsToSession
    {
        get;
        private set;
    } = true;

    /// <summary>
    /// When true, the window origin and the hole are stretched to the primary display rather than
    /// fitted to this control.
    /// </summary>
    public bool IsInterface
    {
        get;
        set;
    } = false;

    public AppDesktopLauncher()
    {
        InitializeComponent();

        Loaded += AppDesktopLauncher_Loaded;
        Unloaded += AppDesktopLauncher_Unloaded;
    }

    private void AppDesktopLauncher_Unloaded(object sender, RoutedEventArgs e)
    {
        ProcessOrchestrator.RemoveDesktop(MultiviewIndex);
        Unloaded -= AppDesktopLauncher_Unloaded;
        if (m_cutRgn != null)
        {
            WindowManager.RemoveHole(m_cutRgn);
        }
        TCHDLiveUpdated -= OnTCHDLiveUpdated;

        m_appDesktopWindow?.Close();
    }

    private void OnTCHDLiveUpdated(object sender, EventArgs e)
    {
        // Saved coordinates are discarded while any display is inactive, so they are not reused
        // for a partial layout.
        if (DisplayManager.GetAllDisplays.Count > DisplayManager.GetActiveDisplays.Count)
        {
            ProcessOrchestrator.ClearCoordsForAppDesktop();
            SaveCoordsToSession = false;
        }
        if (m_cutRgn != null)
        {
            WindowManager.RemoveHole(m_cutRgn);
        }

        // The flag is raised only when a window actually exists to be closed.
        if (m_appDesktopWindow != null)
        {
            ClosingDueToUpdate = true;
        }
        m_appDesktopWindow?.Close();
        m_cutRgn = null;
        m_appDesktopWindow = null;

        // The window is rebuilt only if an active display still carries this index; otherwise
        // every orchestrated process is minimized.
        if (DisplayManager.GetActiveDisplays.Any(x => x.MultiviewIndex == MultiviewIndex))
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Input, ShowAppDesktopWindow);
        }
        else
        {
            foreach (var item in ProcessOrchestrator.GetProcesses().Select(x => x.Value))
            {
                item.Minimize(null);
            }
        }

        if (DisplayManager.GetAllDisplays.Count == DisplayManager.GetActiveDisplays.Count)
        {
            SaveCoordsToSession = true;
        }
    }

    private void ShowAppDesktopWindow()
    {
        try
        {
            // In interface mode the offsets shift the origin onto the primary display's top-left,
            // e.g. primary Left 0 with the control at screen X 200 gives an offset of -200.
            Point controlOrigin = PointToScreen(new Point(0, 0));
            double xOffsetToPrimaryHOME = 0;
            double yOffsetToPrimaryHOME = 0;
            if (IsInterface)
            {
                xOffsetToPrimaryHOME = DisplayManager.GetPrimaryDisplay.ScreenRect.Left - controlOrigin.X;
            }
            if (IsInterface)
            {
                yOffsetToPrimaryHOME = DisplayManager.GetPrimaryDisplay.ScreenRect.Top - controlOrigin.Y;
            }


            // These widen the hole to the primary display's size, e.g. width 1920 against an
            // ActualWidth of 1500 gives 420, so Right reaches origin plus 1920.
            double rWidthDiff = 0;
            double bHeightDiff = 0;
            if (IsInterface)
            {
                rWidthDiff = DisplayManager.GetPrimaryDisplay.GetCurrentBoundsIgnoreDiscrepancy.Width - this.ActualWidth;
            }
            if (IsInterface)
            {
                bHeightDiff = DisplayManager.GetPrimaryDisplay.GetCurrentBoundsIgnoreDiscrepancy.Height - this.ActualHeight;
            }

            controlOrigin = PointToScreen(new Point(0 + xOffsetToPrimaryHOME, 0 + yOffsetToPrimaryHOME));

            m_appDesktopWindow = new AppDesktopWindow(IsInterface);
            m_appDesktopWindow.Show();
            if (MultiviewIndex > 0)
            {
                foreach (var item in DisplayManager.GetActiveDisplays)
                {
                    if (item.MultiviewIndex == MultiviewIndex)
                    {
                        controlOrigin.X = item.Screen.Bounds.X;
                        controlOrigin.Y = item.Screen.Bounds.Y;
                        break;
                    }
                }
            }

            ProcessOrchestrator.AddDesktop(MultiviewIndex, m_appDesktopWindow);
            // Screen coordinates are divided by DPIDiscrepancyCheck before being used as window
            // Top and Left.
            m_appDesktopWindow.Top = controlOrigin.Y / DisplayManager.DPIDiscrepancyCheck();
            m_appDesktopWindow.Left = controlOrigin.X / DisplayManager.DPIDiscrepancyCheck();
            m_appDesktopWindow.WindowState = WindowState.Maximized;

            var mainWindow = Application.Current.MainWindow;
            // The origin is converted back into main-window coordinates, because the hole is built
            // from it.
            controlOrigin = TransformToAncestor(mainWindow).Transform(PointFromScreen(controlOrigin));

            // With no index yet, the control adopts the index of the active display whose top-left
            // equals its own origin; the float.Epsilon tolerance amounts to exact equality.
            if(MultiviewIndex == 0)
            {
                var activeDisplays = DisplayManager.GetActiveDisplays;
                foreach (var display in activeDisplays)
                {
                    var screenOrigin = PointToScreen(new Point(0 + xOffsetToPrimaryHOME, 0 + yOffsetToPrimaryHOME));
                    if (Math.Abs(display.Screen.Bounds.X - screenOrigin.X) <= float.Epsilon)
                    {
                        if (Math.Abs(display.Screen.Bounds.Y - screenOrigin.Y) <= float.Epsilon)
                        {
                            MultiviewIndex = display.MultiviewIndex;
                            break;
                        }
                    }
                }
            }


            // CurrentDPI is a percentage, e.g. 150 gives 1.5, so origin X 100 with width 800
            // yields Left 150 and Right 1350.
            var dpi = DisplayManager.GetPrimaryDisplay.CurrentDPI.Value / 100f;
            m_cutRgn = new WindowRegion() { Top = (int)(controlOrigin.Y * dpi), Left = (int)(controlOrigin.X * dpi), Bottom = (int)((controlOrigin.Y + ActualHeight + bHeightDiff) * dpi), Right = (int)((controlOrigin.X + ActualWidth + rWidthDiff) * dpi) };
            WindowManager.AddHole(m_cutRgn);
        }
        catch { }
    }

    private void AppDesktopLauncher_Loaded(object sender, RoutedEventArgs e)
    {
        ProcessOrchestrator.Init();
        // The handler detaches itself, so Init and the subscription run once per instance.
        Loaded -= AppDesktopLauncher_Loaded;
        TCHDLiveUpdated += OnTCHDLiveUpdated;

        // PointToScreen throws when the control has no PresentationSource, so showing is skipped
        // in that case.
        var source = PresentationSource.FromVisual((Visual)sender);
        if (source == null)
        {
            return;
        }

        this.Dispatcher.BeginInvoke(DispatcherPriority.Input, ShowAppDesktopWindow);
    }
}
