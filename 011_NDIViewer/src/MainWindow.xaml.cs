/*
 * Runs the main viewer window. The constructor wires up settings, workspaces, display handling and
 * shortcut-state publishing, and OnLoaded finishes the setup that needs a window handle, including
 * a Win32 message hook and a background thread. Shortcut state updates are queued by
 * OnUpdateStateWebPage and drained one at a time by ShortcutStatesProcessor, which writes them to
 * a page dictionary and to a persisted configuration. Layout follows the attached displays:
 * SetWindowMode and SetupLayoutContainers stretch the window over the primary and optional
 * secondary display and place MainGrid and VgaContainer over them. Mouse messages forwarded from
 * preview windows are turned into WPF routed mouse events by WndProc and
 * OnPreviewWindowMouseMessage, and OnClosing saves session settings through OnSaveForExit.
 */
using FrameWork.Win32Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Xml.Linq;
using Components.UI.RemoteCapture;
using Components.UI.Controls;
using Components.UI.Shortcuts;
using Components.UI.Config;
using Framework.UI;
using Components.UI.Ext;
using Framework.UI.Video.WebServer;
using Framework.UI.Video;
using System.Windows.Media.Animation;
using System.Threading.Tasks;
using Framework.UI.Graphics;
using Point = System.Windows.Point;
using Components.UI.Ext.Controls;
using Components.UI.RemoteCapture.Workspaces;
using Components.UI.WindowedControls;
using Components.UI.Styles;
using NativeMethods = Components.UI.RemoteCapture.NativeMethods;

namespace NDIViewer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RemoteCaptureWindow
    {        
        /// <summary>
        /// Images reported by OnImageSizeChanged since the configuration panel last opened;
        /// OnOpened logs how many there are and empties the set, so each logged figure covers one
        /// opening.
        /// </summary>
        private HashSet<Image> m_ImagesLoaded = new HashSet<Image>();

        protected bool m_IsSourceManagerOpen = false;

        /// <summary>
        /// Order matters here: settings, tally states and view models are prepared before
        /// InitializeComponent, while every step that touches named XAML elements (VgaContainer,
        /// Configuration_panel_popup, InputsContainer, the monitor button panels) runs after it.
        /// Workspaces are filled before the workspace buttons are set up, because button setup
        /// selects a workspace out of those lists. IsWindowInitialized is set last, once every
        /// handler is attached.
        /// </summary>
        public MainWindow(App theApp)
		{
            m_App = theApp;
            if (m_App != null)
            {
                // Display settings come from the app; when present, ClearWindows runs now and
                // again in OnSaveForExit before the handle is detached on exit.
                m_SwitcherDisplaySettings = m_App.SwitcherDisplaySettings;
                if (m_SwitcherDisplaySettings != null)
                {
                    ClearWindows();
                }
                // Serialized settings are sized by the app's input count, and they are read back
                // later for the saved workspace indexes.
                m_SerializedSettings = new SerializedSettings(m_App.NumInputs);
            }

            m_shortcutManager = new ShortcutManager(this);
            // The shortcut manager is not initialized here; OnMainWindowInitialized does that once
            // the window raises OnWindowInitializedEvent.
            OnWindowInitializedEvent += OnMainWindowInitialized;

            InitTallyStates();

            SetupExtConfigViewModels();

            m_MachineInfo = new MachineInfo();

            HandlePopupActions();

            InitializeComponent();

            // 2 second timer to check for mouse inactivity over the main preview windows
            // used for bringing preview window fullscreen
            m_MouseTimer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromSeconds(2)
            };
            // The timer ticks every two seconds; OnMouseTimerTick hides the cursor after more than
            // 2000 ms of idle time while full-frame preview is shown.
            m_MouseTimer.Tick += OnMouseTimerTick;
            m_MouseTimer.Start();
            
            // Activation hides the taskbar and deactivation shows it again, both through
            // HideTaskBar.
            Activated += OnMainWindowActivated;
            Deactivated += OnMainWindowDeactivated;

            // The secondary-monitor screen exists only when the app supports a second monitor, and
            // it is added to VgaContainer only outside the designer. OnSelectWorkspace relies on
            // this when it assigns secondary workspaces, since InitWorkspacesButtons collects
            // secondary buttons only under the same condition.
            if (this.m_App.SupportSecondaryMonitor)
            {
                m_VgaScreen = new VGAScreen(this);
                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    VgaContainer.Children.Add(m_VgaScreen);
                }
            }

            // Kept as the setup popup; OnConfigPanelPopupOpened binds whichever input it was
            // opened for.
            m_SetupConfigPopup = this.Configuration_panel_popup;

            // initialize main window workspaces
            InitWorkspaces();

            // setup workspace select button states
            InitWorkspacesButtons();

            m_PrimaryInputContainer = this.InputsContainer;
			
			if (this.m_App.SupportsFullFramePreview)
            {
                // Full-frame workspaces are created only when the app supports full-frame preview;
                // OnPreviewKeyDown walks them on Escape.
                InitFullFrameWorkspaces();
            }

			
            // Any display setting change reapplies the current window mode, which recomputes the
            // whole layout.
            DisplayManager.DisplaySettingChanged += OnDisplaySettingsChanged;

            SetMediaControllerMediaAddedEvents();
			
            HandleExtInputVideoSourceChanges();
            HandleExtInputAudioSourceChanges();
            HandleExtOutputVideoSourceChanges();

            // Attaches OnShortcutStateChanged to each shortcut named in the state XML so the
            // shortcut_states page follows their values.
            AddShortcutStatestoWebPage();
            // Every state update is also queued for the background processor, which writes the
            // per-shortcut page entry and the stored configuration.
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().UpdateStateWebPage += OnUpdateStateWebPage;
            IsWindowInitialized = true;
        }

        /// <summary>
        /// Runs on whichever thread raises the event and only enqueues, so the raiser never waits
        /// for the page and configuration writes; those happen on the processor thread started in
        /// OnLoaded.
        /// </summary>
        private void OnUpdateStateWebPage(object sender, Components.UI.Shortcuts.FeedbackEventArgs fargs)
        {
            _ShortcutStatesFc4Queue.Add(fargs);
        }

        /// <summary>
        /// Publishes one shortcut state to the page under "state." plus the shortcut name, then
        /// records it in the shortcut state configuration. For a shortcut named X with the int
        /// value 5 sent by S, the entry named X gets Sender S, Type System.Int32 and Value 5; a
        /// null sender is stored as the text null, and a null value as an empty Type and Value.
        /// </summary>
        private void ProcessUpdateStateWebPage(Components.UI.Shortcuts.FeedbackEventArgs fargs)
        {
            if (m_shortcut_pgDic == null)
            {
                return;
            }

            m_shortcut_pgDic.UpdatePage("state." + fargs.ShortcutName, ShortcutsServer.GenerateShortcutStateTag(fargs));

            lock (_ShortcutStatesFc4Lock)
            {
                // The configuration is created lazily on the first processed update, inside the
                // lock.
                if (_shortcutStateConfiguration == null)
                {
                    _shortcutStateConfiguration = new ShortcutStateConfiguration("ShortcutState.configuration");
                }
                using (RootViewModel.ChangeBlock change = new RootViewModel.ChangeBlock(_shortcutStateConfiguration))
                {
                    // The edit is repeated inside the change block until ChangedAndSync returns
                    // true, so each pass must be repeatable: a later pass finds the entry an
                    // earlier pass added rather than adding a second one.
                    do
                    {
                        // Entries with a null name never match, and the first entry whose name
                        // equals the shortcut name is the one updated.
                        ShortcutEntry shortcutEntry = _shortcutStateConfiguration.Entries.ToList().Where(entry => entry != null && entry.Name != null? entry.Name.Equals(fargs.ShortcutName):false).FirstOrDefault();
                        if (shortcutEntry == null)
                        {
                            // No entry has this name yet, so a default item is appended and the
                            // last entry, the new one, is filled in.
                            _shortcutStateConfiguration.AddDefaultItemToList("Entries");
                            shortcutEntry = _shortcutStateConfiguration.Entries.Last();
                        }
                        shortcutEntry.Name = fargs.ShortcutName;
                        shortcutEntry.Sender = fargs.SenderName == null ? "null" : fargs.SenderName;
                        shortcutEntry.Type = fargs.Value == null? "" : fargs.Value.GetType().ToString();
                        shortcutEntry.Value = fargs.Value == null ? "" : fargs.Value.ToString();
                    } while (!_shortcutStateConfiguration.Owner.ChangedAndSync(change));
                }
            }
        }

        /// <summary>
        /// State XML from GetShortcutStatesInfo; each child carries a name attribute, and
        /// OnShortcutStateChanged rewrites its value attribute. Stays null when the shortcuts
        /// return no state info, and then state changes are ignored.
        /// </summary>
        private XElement m_shortcut_states_xml = null;

        /// <summary>
        /// Finds the first child whose name attribute equals the changed shortcut, sets its value
        /// attribute, and republishes the whole XML as the shortcut_states page. When no child
        /// matches, nothing is republished.
        /// </summary>
        private void OnShortcutStateChanged(object sender, Components.UI.Shortcuts.FeedbackEventArgs e)
        {
            if (m_shortcut_states_xml == null)
            {
                return;
            }

            bool pageUpdate = false;
            if (m_shortcut_pgDic == null)
            {
                return;
            }

            foreach (XElement child in m_shortcut_states_xml.Elements())
            {
                string name = child.Attribute("name")?.Value;
                if (!String.IsNullOrEmpty(name))
                {
                    if (e.ShortcutName == name)
                    {
                        child.SetAttributeValue("value", e.Value);
                        pageUpdate = true;
                        break;
                    }
                }
            }

            if (pageUpdate)
            {
                m_shortcut_pgDic.UpdatePage("shortcut_states", m_shortcut_states_xml.ToString());
            }
        }
        /// <summary>
        /// Body of the background thread. Take blocks until an item is queued, so the shutdown
        /// check runs only between items; items are processed one at a time in the order they were
        /// queued.
        /// </summary>
        private void ShortcutStatesProcessor()
        {
            while (!System.Windows.Application.Current.Dispatcher.HasShutdownStarted)
            {
                Components.UI.Shortcuts.FeedbackEventArgs fargs = _ShortcutStatesFc4Queue.Take();
                ProcessUpdateStateWebPage(fargs);
            }
        }

        /// <summary>
        /// Loads the state XML once and attaches OnShortcutStateChanged to every child; a child
        /// without a name attribute passes a null name to AttachToStateChange.
        /// </summary>
        private void AddShortcutStatestoWebPage()
        {
            Components.UI.Shortcuts.Shortcuts shortcuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();

            m_shortcut_states_xml = shortcuts.GetShortcutStatesInfo();
            if (m_shortcut_states_xml != null)
            {
                foreach (XElement child in m_shortcut_states_xml.Elements())
                {
                    string name = child.Attribute("name")?.Value;
                    shortcuts.AttachToStateChange(name, OnShortcutStateChanged);
                }
            }
        }

        /// <summary>
        /// Invoked through OnWindowInitializedEvent, after the constructor has attached it.
        /// </summary>
        private void OnMainWindowInitialized(object sender, EventArgs e)
        {
            m_shortcutManager?.Initialize();
        }

        #region Helpers - Workspaces

        /// <summary>
        /// Collects the radio button in each column of the monitor panels: with a second monitor,
        /// DisplayMonitor1 feeds the primary list and DisplayMonitor2 the secondary; otherwise
        /// SoloMonitor feeds the primary list. Columns without a radio button are skipped, so a
        /// list index counts only columns that have one. The saved workspace for each non-empty
        /// list is then selected.
        /// </summary>
        protected void InitWorkspacesButtons()
        {
            if (m_App.SupportSecondaryMonitor)
            {
                foreach (UIElement column in DisplayMonitor1.Children.Cast<UIElement>())
                {
                    RadioButton radioButton = UiUtils.GetVisualChild<RadioButton>(column);
                    if (radioButton != null)
                    {
                        m_PrimaryMonitorButtons.Add(radioButton);
                    }
                }

                foreach (UIElement column in DisplayMonitor2.Children.Cast<UIElement>())
                {
                    RadioButton radioButton = UiUtils.GetVisualChild<RadioButton>(column);
                    if (radioButton != null)
                    {
                        m_SecondaryMonitorButtons.Add(radioButton);
                    }
                }
            }
            else
            {
                foreach (UIElement column in SoloMonitor.Children.Cast<UIElement>())
                {
                    RadioButton radioButton = UiUtils.GetVisualChild<RadioButton>(column);
                    if (radioButton != null)
                    {
                        m_PrimaryMonitorButtons.Add(radioButton);
                    }
                }
            }
            
            if (m_PrimaryMonitorButtons.Count > 0)
            {
                int index = SerializedSettings.PrimaryMonitorWorkspace;
                // A saved index outside the button range falls back to the first button. With 3
                // buttons, a saved 5, or the -1 that OnSaveForExit stores when the shown workspace
                // is not in its list, both select index 0.
                int valid_index = (index >= 0 && index < m_PrimaryMonitorButtons.Count)? index : 0;
                // Passing the button with no event args runs the same path as a click: the button
                // is checked and its workspace shown.
                OnSelectWorkspace(m_PrimaryMonitorButtons[valid_index], null);
            }

            if (m_SecondaryMonitorButtons.Count > 0)
            {
                int index = SerializedSettings.SecondaryMonitorWorkspace;
                int valid_index = (index >= 0 && index < m_SecondaryMonitorButtons.Count) ? index : 0;
                OnSelectWorkspace(m_SecondaryMonitorButtons[valid_index], null);
            }
        }

        /// <summary>
        /// Does nothing until both workspace lists exist; true marks the input (primary) list and
        /// false the VGA list.
        /// </summary>
        protected void InitWorkspaces()
        {
            if (m_InputWorkspaces == null || m_VgaWorkspaces == null)
            {
                return;
            }

            PopulateWorkSpaces(m_InputWorkspaces, true);
            PopulateWorkSpaces(m_VgaWorkspaces, false);
        }
        #endregion

        /// <summary>
        /// Forces a measure, render and layout pass so element sizes are current before the
        /// containers are positioned for the displays.
        /// </summary>
        private void AdjustDisplaySizes()
        {
            InvalidateMeasure();
            InvalidateVisual();
            UpdateLayout();

            SetupLayoutContainers();
        }

        /// <summary>
        /// Set by SetWindowMode and read through IsInWindowMode by the size handler, the
        /// display-change handler and the second-monitor button state.
        /// </summary>
        private bool m_IsInWindowMode = false;

        /// <summary>
        /// Reapplies the frameless window setup and the layout, either in window mode or in the
        /// normal mode that spans the displays. Runs from OnLoaded and again on every display
        /// settings change, so it must be safe to repeat.
        /// </summary>
        private void SetWindowMode(bool windowMode)
        {
            m_IsInWindowMode = windowMode;

            // Both size handlers are detached first so repeated calls never attach them twice;
            // OnWindowModeSizeChanged is attached again only in window mode.
            SizeChanged -= OnSizeChanged;
            SizeChanged -= OnWindowModeSizeChanged;

            // Placement is manual with no border, no resize grip and normal state, so
            // SetupLayoutContainers can set Left, Top, Width and Height directly.
            WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            ResizeMode = System.Windows.ResizeMode.NoResize;
            WindowStyle = System.Windows.WindowStyle.None;
            WindowState = System.Windows.WindowState.Normal;
            
            AdjustDisplaySizes();

            SizeChanged += OnSizeChanged;
            if (windowMode)
            {
                // WindowMode now allows resizing
                SizeChanged += OnWindowModeSizeChanged;
            }

            InvalidateMeasure();
            InvalidateVisual();
            UpdateLayout();

            // DeferRefresh(100) also runs on every later size change through OnSizeChanged.
            DeferRefresh(100);

            // Set the secondary monitor display buttons enabled state to disabled if the secondary display is
            // not attached.
            bool enableMonitor2 = DisplayManager.SecondaryDisplay.IsAttached && DisplayManager.SecondaryDisplay.SupportedDisplayModes != null && !IsInWindowMode();
            DisplayMonitor2.IsEnabled = enableMonitor2;
            DisplayMonitor2.Opacity = enableMonitor2 ? 1.0 : 0.5;
        }
        
        private bool IsInWindowMode()
        {
            return m_IsInWindowMode;
        }

        /// <summary>
        /// Stretches the window over the bounding box of the primary display and, when it is
        /// attached and the app has four inputs, the secondary display, then puts MainGrid over the
        /// primary and VgaContainer over the secondary. With scale 1, a primary at 0,0 sized
        /// 1920x1080 and a secondary at 1920,0 sized 1280x720 give Left 0, Top 0, Width 3200 and
        /// Height 1080; MainGrid goes to column 0 and VgaContainer to column 1, both with zero
        /// margins.
        /// </summary>
        private void SetupLayoutContainers()
        {
            // Display coordinates are divided by the primary Dpi over 100; a Dpi of 150 gives 1.5,
            // so a display 3840 pixels wide becomes 2560 layout units.
            double dpiScale = (double)Display.PrimaryDpi / 100; 

            // The second slot stays null when the secondary display is absent or the app lacks
            // four inputs; the loop below then collapses VgaContainer.
            Display[] displays = { DisplayManager.PrimaryDisplay, (DisplayManager.SecondaryDisplay.IsAttached && m_App.HasFourInputs) ? DisplayManager.SecondaryDisplay : null };
            Grid[]    monitors = { MainGrid, VgaContainer };

            // The lists order by left edge, top edge, right edge and bottom edge. A null display
            // sorts with key 0 and is removed right after, so the first and last items are the
            // outermost real displays.
            List<Display> displaysLeftMost  = displays.OrderBy(display => display == null ? 0 : display.CurrentDisplayMode.Left).ToList();
            List<Display> displaysTopMost   = displays.OrderBy(display => display == null ? 0 : display.CurrentDisplayMode.Top).ToList();
            List<Display> displaysRightMost = displays.OrderBy(display => display == null ? 0 : display.CurrentDisplayMode.Left + display.CurrentDisplayMode.Width).ToList();
            List<Display> displaysBottomMost = displays.OrderBy(display => display == null ? 0 : display.CurrentDisplayMode.Top + display.CurrentDisplayMode.Height).ToList();

            // filter out the missing display
            displaysLeftMost.RemoveAll(item => item == null);
            displaysTopMost.RemoveAll(item => item == null);
            displaysRightMost.RemoveAll(item => item == null);
            displaysBottomMost.RemoveAll(item => item == null);


            Left   = displaysLeftMost[0].CurrentDisplayMode.Left      / dpiScale;
            Top    = displaysTopMost[0].CurrentDisplayMode.Top        / dpiScale;
            Width  = (displaysRightMost.Last().CurrentDisplayMode.Left + displaysRightMost.Last().CurrentDisplayMode.Width - displaysLeftMost[0].CurrentDisplayMode.Left) / dpiScale;
            Height = (displaysBottomMost.Last().CurrentDisplayMode.Top + displaysBottomMost.Last().CurrentDisplayMode.Height - displaysTopMost[0].CurrentDisplayMode.Top) / dpiScale;

            // With two displays the parent window that hosts this one can end up smaller than the
            // layout computed above; if its width or height falls short, it is moved to this
            // window's screen position and resized to Width by Height.
            if (displaysLeftMost.Count > 1)
            {
                IntPtr wpfWindowHwnd = NativeMethods.GetParent(m_WpfWindowHwnd);
                
                WindowManager.RECT rectWpfWindow = default(WindowManager.RECT);
                WindowManager.GetWindowRect(m_WpfWindowHwnd, ref rectWpfWindow);

                WindowManager.RECT rectInteropWindow = default(WindowManager.RECT);
                WindowManager.GetWindowRect(wpfWindowHwnd, ref rectInteropWindow);

                if (wpfWindowHwnd != IntPtr.Zero)
                {
                    // if the wrapper window size is smaller than our layout window
                    // (which can happen when multiple DPI values are in use)
                    if (((rectInteropWindow.RIGHT - rectInteropWindow.LEFT) < Width) ||
                        ((rectInteropWindow.BOTTOM - rectInteropWindow.TOP) < Height))
                    {
                        Point topLeft = new Point();
                        topLeft = PointToScreen(topLeft);
                        WindowManager.MoveWindow(wpfWindowHwnd, (int)topLeft.X, (int)topLeft.Y,
                            (int)Width, (int)Height, true);
                    }
                }
            }

#pragma warning disable CS0253 // Possible unintended reference comparison; right hand side needs cast
            // Pairs displays[i] with monitors[i]: index 0 is the primary display and MainGrid,
            // index 1 the secondary display and VgaContainer.
            for (int i = 0; i < displays.Count(); i++)
            {
                if (displays[i] == null)
                {
                    monitors[i].Visibility = System.Windows.Visibility.Collapsed;
                    continue;
                }

                // The grid column is the display's left-to-right rank, so a secondary placed left
                // of the primary takes column 0 and pushes MainGrid to column 1.
                Grid.SetColumn(monitors[i], displaysLeftMost.IndexOf(displays[i]));
                monitors[i].Visibility = System.Windows.Visibility.Visible;

                monitors[i].VerticalAlignment   = System.Windows.VerticalAlignment.Top;
                monitors[i].HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                var margin_calc = new Thickness(0.0);

                // The top margin is the drop below the highest display; a secondary with top 200
                // beside a primary with top 0, at scale 1, gets a top margin of 200.
                margin_calc.Top = (displays[i].CurrentDisplayMode.Top - displaysTopMost[0].CurrentDisplayMode.Top) / dpiScale;

                double leftSpacing = 0.0;
                var idx = displaysLeftMost.IndexOf(displays[i]);
                // The left margin is the gap to the display ranked just left of this one; a
                // primary spanning 0 to 1920 and a secondary starting at 2000 give the secondary
                // 80.
                if (idx > 0)
                {
                    // The gap between this display and the one to its left.
                    leftSpacing = (displaysLeftMost[idx].CurrentDisplayMode.Left - (displaysLeftMost[idx - 1].CurrentDisplayMode.Left + displaysLeftMost[idx - 1].CurrentDisplayMode.Width)) / dpiScale;
                }

                var width_calc  = displays[i].CurrentDisplayMode.Width  / dpiScale;
                var height_calc = displays[i].CurrentDisplayMode.Height / dpiScale;
                margin_calc.Left = leftSpacing;
                monitors[i].Margin = margin_calc;

                // When the computed size equals the current one, 0.01 is added so the value
                // assigned differs: a Width of 1920 computed as 1920 becomes 1920.01, and the next
                // call sets 1920 again. A dependency property set to an equal value raises no
                // change, so each call changes the size.
                monitors[i].Width  = monitors[i].Width  == width_calc  ? width_calc  + 0.01 : width_calc;
                monitors[i].Height = monitors[i].Height == height_calc ? height_calc + 0.01 : height_calc;
            }
#pragma warning restore CS0253 // Possible unintended reference comparison; right hand side needs cast
        }

        #region Helpers - Audio
        /// <summary>
        /// Any toggle click rebuilds the switcher VU XML; the toggle's own checked state is not
        /// read here.
        /// </summary>
        private void OnAudioMuteToggledClicked(object sender, RoutedEventArgs e)
        {
            ToggleButton toggleButton = sender as ToggleButton;
            if (toggleButton == null)
                return;
            SetupSwitcherVuXML();
        }
        #endregion

        #region Event Handlers
        private void OnExtOutputSourcesComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// When an external input's format combo changes, the alpha matte source attached to that
        /// input's switcher number is asked to update its format number. Nothing happens without an
        /// enabled alpha source that is an ExternalInputModel with an External.Input video input,
        /// or when the selected name already equals that input's current format name.
        /// </summary>
        private void OnExtInputVideoFormatComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combo = sender as ComboBox;

            if (combo == null || combo.SelectedItem == null)
                return;

            ExternalInputModel extInput = combo.DataContext as ExternalInputModel;
            if (extInput == null)
                return;

            int switcherIn = extInput.InputNum;

            // The input number is used directly as an index into the alpha matte list.
            AlphaMatteSourceInput alphaInput = m_App.AlphaMatteSourceInputList[switcherIn];
            // if there is no alpha source
            if (alphaInput == null || !alphaInput.HasAlphaEnabled)
                return;

            ExternalInputModel alphaSource = alphaInput.CurrentAlphaSource as ExternalInputModel;
            if (alphaSource == null)
                return;
            
            var input = alphaSource.CurrentVideoInput as Framework.UI.Video.External.Input;

            if (input == null)
            {
                return;
            }

            if (string.Equals(input.FormatNamesList[input.FormatNo], combo.SelectedItem as string))
            {
                return;
            }

            if (alphaInput != null)
            {
                alphaInput.UpdateAlphaSourceFormatNo();
            }
        }

        // Used to capture KeyDown events from all child controls inside the window
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes every open popup and, for each selected full-frame workspace, restores
            // the normal workspace on its monitor and leaves full-frame preview.
            if (e.Key == Key.Escape)
            {
                CloseAllOpenedPopups(null);
                foreach(var workspace in m_FullFrameWorkspaces)
                {
                    var ff = workspace as Components.UI.RemoteCapture.Workspaces.FullFrameWorkspace;
                    if (ff != null)
                    {
                        if (ff.IsSelected)
                        {
                            SetDisplayWorkspace(ff.IsPrimaryWorkspace);
                            ShowFullFramePreview = false;
                        }               
                    }
                }
            }
        }
        
        /// <summary>
        /// Shows the workspace whose Tag matches the button's Tag, comparing both as strings and
        /// using only the first match. Buttons in the DisplayMonitor1 or SoloMonitor group choose
        /// from the input workspaces and fill InputsContainer; any other group chooses from the VGA
        /// workspaces and sets the VGA screen's workspace. Full-frame preview is turned off and the
        /// display widget popup closed even when the sender is not a radio button.
        /// </summary>
        private void OnSelectWorkspace(object sender, RoutedEventArgs e)
        {
            RadioButton button = sender as RadioButton;
            if (button != null)
            {
                bool isPrimary = button.GroupName == "DisplayMonitor1" || button.GroupName == "SoloMonitor";
                List<WorkspaceBase> workspaces = isPrimary ? m_InputWorkspaces : m_VgaWorkspaces;
                if (workspaces == null)
                    return;

                foreach (var workspace in workspaces)
                {
                    if (button.Tag.ToString() != ((FrameworkElement)workspace).Tag.ToString())
                        continue;

                    button.IsChecked = true;
                    // The flag tells the workspace which monitor it sits on; OnPreviewKeyDown
                    // passes it to SetDisplayWorkspace when leaving full-frame preview.
                    workspace.IsPrimaryWorkspace = isPrimary;

                    if (isPrimary)
                    {
                        InputsContainer.Content = workspace;
                        break;
                    }

                    // not primary so assign the correct vga workspace
                    m_VgaScreen.Workspace = workspace;
                    break;
                }
            }

            ShowFullFramePreview = false;
            DeferRefresh(100);
            Display_widget_popup.IsOpen = false;
        }

        private void SystemConfigDialogCloseClicked(object sender, RoutedEventArgs e)
        {
            SystemConfigurationGear_toggle.IsChecked = false;
        }

        /// <summary>
        /// Attached only in window mode, where MainGrid follows the window's new size.
        /// </summary>
        private void OnWindowModeSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (IsInWindowMode())
            {
                this.MainGrid.Width = e.NewSize.Width;
                this.MainGrid.Height = e.NewSize.Height;
            }
        }

        /// <summary>
        /// Keeps the current mode and reruns the full layout for the new display arrangement.
        /// </summary>
        private void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
            SetWindowMode(IsInWindowMode());
        }
        private void OnOpened(object sender, EventArgs e)
        {
            // Logs how many distinct images were reported before the panel opened, then starts a
            // fresh count.
            Utilities.FrameworkDebugOutput("Images Loaded = " + m_ImagesLoaded.Count(), "CFGPANEL");
            m_ImagesLoaded.Clear();
        }

        private void OnImageSizeChanged(object sender, EventArgs e)
        {
            if (!m_ImagesLoaded.Contains(sender as Image))
                m_ImagesLoaded.Add(sender as Image);
        }

        /// <summary>
        /// Enter commits the name only when it is non-empty and the reboot warning returns true:
        /// the binding source is updated and the computer name set. Any other Enter, and Escape,
        /// reload the text from the source; both keys end editing.
        /// </summary>
        private void OnMachineDisplayNamePreviewKeyDown(object sender, KeyEventArgs e)
        {
            TextBox textbox = sender as TextBox;
            if (textbox == null)
                return;

            BindingExpression binding = BindingOperations.GetBindingExpression(textbox, TextBox.TextProperty);

            if (binding == null)
                return;

            if (e.Key == Key.Enter)
            {
                if (!string.IsNullOrEmpty(textbox.Text) && ShowRebootWarningDialog() == true)
                {
                    binding.UpdateSource();
                    MachineInfo.SetComputerName(textbox.Text);
                }
                else
                {
                    binding.UpdateTarget();
                }
                m_MachineInfo.IsMachineEditable = false;
            }
            else if (e.Key == Key.Escape)
            {
                binding.UpdateTarget();
                m_MachineInfo.IsMachineEditable = false;
            }
        }

        /// <summary>
        /// A click on any framework element turns on editing of MachineDisplayNameText, focuses it,
        /// and selects all its text when it is a TextBox.
        /// </summary>
        private void OnMachineDisplayNameMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is FrameworkElement)) return;

            FrameworkElement fe = MachineDisplayNameText;

            if (fe == null) return;

            if (m_MachineInfo != null)
            {
                m_MachineInfo.IsMachineEditable = true;
            }

            fe.Focus();

            TextBox tb = fe as TextBox;
            if (tb != null)
            {
                tb.SelectAll();
            }
        }

        /// <summary>
        /// Leaving the field ends editing and clears keyboard focus without pushing the typed text
        /// to the binding source.
        /// </summary>
        private void OnMachineDisplayNameLostFocus(object sender, RoutedEventArgs e)
        {
            m_MachineInfo.IsMachineEditable = false;

            Keyboard.ClearFocus();
        }
        #endregion
        #region Record

        // Set GrabPath button click, you can pick a directory to use for recording
        private void OnSetGrabPathButtonClicked(object sender, RoutedEventArgs e)
        {
            Button button = (Button) sender;

            if (button == null)
                return;

            ExtInputConfigViewModel extInputViewModel = button.DataContext as ExtInputConfigViewModel;
            if (extInputViewModel == null)
                return;

            // The dialog starts in the parent directory of the current grab folder when that
            // directory exists; a folder of C:\Rec\Cam1 opens the dialog at C:\Rec.
            string curGrabFolder = extInputViewModel.GrabFolder;

            try
            {
                System.Windows.Forms.FolderBrowserDialog openFolder = new System.Windows.Forms.FolderBrowserDialog();

                openFolder.Description = "Select the directory that you want to use for recording.";
                openFolder.RootFolder = Environment.SpecialFolder.MyComputer;

                if (!string.IsNullOrEmpty(curGrabFolder))
                {
                    string curDir = System.IO.Path.GetDirectoryName(curGrabFolder);
                    if (System.IO.Directory.Exists(curDir))
                    {
                        openFolder.SelectedPath = curDir;
                    }
                    else
                    {
                        curGrabFolder = string.Empty;
                    }
                }

                // Only an OK result stores the chosen folder; cancelling, or an exception from the
                // dialog, leaves the grab folder as it was.
                if (openFolder.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    extInputViewModel.GrabFolder = openFolder.SelectedPath;
                }
            }
            catch (Exception)
            { }
        }

        // Receives OnLostFocus event when you manually type something in GrabPath and then click another control,
        // it will update the Grab path
        private void OnGrabPathLostFocus(object sender, RoutedEventArgs e)
        {
            // Focus loss commits the typed path without the directory-existence check that Enter
            // applies in OnGrabPathPreviewKeyDown.
            FrameworkElement textbox = sender as FrameworkElement;
            if (textbox == null)
                return;

            BindingExpression binding = BindingOperations.GetBindingExpression(textbox, TextBox.TextProperty);

            if (binding == null)
                return;

            binding.UpdateSource();
            Keyboard.ClearFocus();
        }

        // KeyPress event from GrabPath to validate and update grab path, you can enter the path manually
        private void OnGrabPathPreviewKeyDown(object sender, KeyEventArgs e)
        {
            TextBox textbox = sender as TextBox;
            if (textbox == null)
                return;

            BindingExpression binding = BindingOperations.GetBindingExpression(textbox, TextBox.TextProperty);

            if (binding == null)
                return;

            // Enter commits only a path to an existing directory; any other path reverts to the
            // bound value. Empty text does nothing, and an exception from the check returns with
            // the text left as typed. Escape always reverts.
            if (e.Key == Key.Enter)
            {
                string path = textbox.Text;
                if (string.IsNullOrEmpty(path))
                    return;
                try
                {
                    if (System.IO.Directory.Exists(path))
                    {
                        binding.UpdateSource();
                    }
                    else
                    {
                        binding.UpdateTarget();
                    }
                }
                catch (Exception)
                {
                    return;
                }
            }
            else if (e.Key == Key.Escape)
            {
                binding.UpdateTarget();
            }
        }

        /// <summary>
        /// The Tag holds the recorder index, parsed with int.Parse. With a path set, recording
        /// follows the toggle's checked state if the recorder can record, and otherwise nothing
        /// changes. With an empty path, a warning is shown, the configuration panel opens unless
        /// the warning returns false, and the toggle is unchecked.
        /// </summary>
        private void OnRecordToggleClicked(object sender, RoutedEventArgs e)
        {
            ToggleButton button = sender as ToggleButton;
            if (button == null)
                return;

            int id = int.Parse(button.Tag.ToString());

            if (m_App.RecordConfiguration.Recorders[id].Path != string.Empty)
            {
                if (m_App.RecordConfiguration.Recorders[id].CanRecord)
                {
                    m_App.RecordConfiguration.Recorders[id].IsRecording = (button.IsChecked == true) ? true : false;
                }
            }
            else
            {
                if (ShowRecordPathNotSetWarningDialog(id) != false)
                {
                    Configuration_panel_popup.IsOpen = true;
                }
                button.IsChecked = false;
            }
        }

        private void OnStartStopRecordingClicked(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
                return;

            // A Tag of "Record" starts recording; any other Tag stops it.
            bool record = (button.Tag.ToString() == "Record") ? true : false;

            // The warning appears only when starting while at least one recorder has an empty
            // path; unless it returns false, recording still starts on the recorders that have a
            // path, because StartStopRecording skips the rest.
            if (!m_App.RecordConfiguration.Recorders.All(o => o.Path != string.Empty)
                && record)
            {
                if (ShowRecordPathNotSetWarningDialog(-1) != false)
                {
                    StartStopRecording(record);
                }
            }
            else
            {
                StartStopRecording(record);
            }
        }

        /// <summary>
        /// Sets IsRecording on each recorder that can record and has a path, inside a change block
        /// that is repeated until ChangedAndSync returns true.
        /// </summary>
        private void StartStopRecording(bool record)
        {
            using (RootViewModel.ChangeBlock change = new RootViewModel.ChangeBlock(m_App.RecordConfiguration))
            {
                do
                {
                    for (int i = 0; i < m_App.RecordConfiguration.Recorders.Count; i++)
                    {
                        if (m_App.RecordConfiguration.Recorders[i].CanRecord && m_App.RecordConfiguration.Recorders[i].Path != string.Empty)
                        {
                            m_App.RecordConfiguration.Recorders[i].IsRecording = record;
                        }
                    }
                } while (!m_App.RecordConfiguration.Owner.ChangedAndSync(change));
            }
        }

        #endregion

        /// <summary>
        /// The taskbar is hidden only when the screen holding the largest part of the window bounds
        /// is the primary one and hide is true or null; false, or any other screen, shows it.
        /// </summary>
        private void HideTaskBar(bool? hide)
        {
            System.Drawing.Rectangle windowBounds = new System.Drawing.Rectangle((int)Left, (int)Top, (int)Width, (int)Height);
            if (System.Windows.Forms.Screen.FromRectangle(windowBounds).Primary && hide != false)
            {
                API.Taskbar.Hide();
                return;
            }
            API.Taskbar.Show();
        }

        /// <summary>
        /// Only the AddMedia action opens the browser, and only one at a time: while m_MediaBrowser
        /// is set, further requests return. One still, clip or audio file can be chosen; it is
        /// appended to the controller's sources and made current, and then
        /// RemoveMediaFileIfNecessary runs on the list.
        /// </summary>
        private void OnBrowseMediaClicked(object sender, ComboActionEventArgs e)
        {
            if (e.Action != ComboAction.AddMedia)
                return;

            ExtSourcesMenu sourcesMenu = sender as ExtSourcesMenu;
            if (sourcesMenu == null)
                return;

            ExternalInputSourceController controller = sourcesMenu.DataContext as ExternalInputSourceController;
            if (controller == null)
                return;

            if (m_MediaBrowser != null)
                return;

            m_MediaBrowser = new MediaBrowser(this);
            m_MediaBrowser.AllowMultiple = false;
            m_MediaBrowser.Clips = true;
            m_MediaBrowser.Stills = true;
            m_MediaBrowser.Audio = true;

            if (m_MediaBrowser.Show() && m_MediaBrowser.SelectedClips.Count > 0)
            {
                string clipPath = m_MediaBrowser.SelectedClips[0] as string;
                if (controller.ExternalSources == null)
                    return;

                controller.ExternalSources.Add(new MediaFileModel(clipPath));
                if (controller.ExternalSources.Last() is MediaFileModel)
                {
                    controller.CurrentExternalSource = controller.ExternalSources.Last();
                    RemoveMediaFileIfNecessary(controller.ExternalSources);
                }
            }

            // Clearing the field lets a later AddMedia action open a new browser.
            m_MediaBrowser = null;
        }

        /// <summary>
        /// Finds the preview window from the popup's placement target, or from its Tag when the
        /// target is not one, turns the preview's Tag into a switcher number, and binds the popup
        /// to that input. Opening from a waveform/vectorscope control also selects the colour
        /// balance tab.
        /// </summary>
        private void OnConfigPanelPopupOpened(object sender, EventArgs e)
        {
            Popup popup = sender as Popup;
            if (popup == null)
                return;

            PreviewWindow previewWindow = popup.PlacementTarget as PreviewWindow;
            if (previewWindow == null)
            {
                previewWindow = popup.Tag as PreviewWindow;
            }
            if (previewWindow == null)
                return;

            string switcherInNumTag = previewWindow.Tag as string;
            if (string.IsNullOrEmpty(switcherInNumTag))
                return;

            int switcherInNum = previewWindow.GetSwitcherPreviewNum(switcherInNumTag);
            SetupConfigPopupDataContext(popup, switcherInNum);

            if (previewWindow is WaveformVectorscopeControl)
            {
                ColorBalanceTab.IsSelected = true;
            }
        }

        /// <summary>
        /// Closing drops the data context, so the popup holds no input's settings until it is
        /// opened and bound again.
        /// </summary>
        private void OnConfigPanelPopupClosed(object sender, EventArgs e)
        {
            Popup popup = sender as Popup;
            if (popup == null)
                return;

            if (popup.DataContext != null)
            {
                popup.DataContext = null;
            }
        }

        /// <summary>
        /// The web view button is enabled only while IsProcessOpen reports the named web server
        /// process, checked each time the help popup opens.
        /// </summary>
        private void OnHelpPopupOpened(object sender, EventArgs e)
        {
            if (!(sender is Popup))
                return;

            WebViewButton.IsEnabled = IsProcessOpen("Application.Network.WebServer.x64");
        }

        /// <summary>
        /// An indeterminate toggle is ignored; otherwise the configuration popup is tied to the
        /// toggle.
        /// </summary>
        private void OnSetupButtonToggled(object sender, RoutedEventArgs e)
        {
            ToggleButton toggleButton = sender as ToggleButton;
            if (toggleButton == null || !toggleButton.IsChecked.HasValue)
                return;

            UiUtils.BindPopupToToggleButton(toggleButton, Configuration_panel_popup);
        }

        /// <summary>
        /// Closes the popup that contains the clicked element, but only while PopupHelper reports a
        /// popup open.
        /// </summary>
        private void OnClosePopupClicked(object sender, RoutedEventArgs e)
        {
            if (!PopupHelper.IsPopupOpened)
                return;

            UiUtils.CloseParentPopup<DependencyObject>(sender as DependencyObject);
        }

        #region Configuration / External
        
        #region Display Names

        // KeyPress event for Display names to validate and update display name
        private void DisplayNameEditModeKeyPress(object sender, KeyEventArgs e)
        {
            // Enter commits only a non-empty name that ValidateInputPreviewNames accepts and
            // otherwise reverts, then clears focus; Escape only reverts and keeps focus.
            TextBox textbox = sender as TextBox;
            if (textbox == null)
                return;

            BindingExpression binding = BindingOperations.GetBindingExpression(textbox, TextBox.TextProperty);

            if (binding == null)
                return;

            if (e.Key == Key.Enter)
            {
                if (ValidateInputPreviewNames(textbox) && !string.IsNullOrEmpty(textbox.Text))
                {
                    binding.UpdateSource();
                }
                else
                {
                    binding.UpdateTarget();
                }
                Keyboard.ClearFocus();
            }
            else if (e.Key == Key.Escape)
            {
                binding.UpdateTarget();
            }
        }

        // Receives OnLostFocus event when you manually type something in display name and then click somewhere in the preview, it will update display name
        private void DisplayNameEditModeLostFocus(object sender, RoutedEventArgs e)
        {
            // Focus loss uses the same rule as Enter: an accepted non-empty name is committed and
            // focus cleared, while a rejected name reverts to the bound value.
            TextBox textbox = sender as TextBox;

            if (textbox == null)
                return;

            bool isNotDuplicateName = ValidateInputPreviewNames(textbox);
            BindingExpression binding = BindingOperations.GetBindingExpression(textbox, TextBox.TextProperty);

            if (binding == null)
                return;

            if (isNotDuplicateName && !string.IsNullOrEmpty(textbox.Text))
            {
                binding.UpdateSource();
                Keyboard.ClearFocus();
            }
            else
            {
                binding.UpdateTarget();
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// Setup that needs the window handle; skipped in the designer. It refreshes the first
        /// external input's source list, starts the boot timer, installs the WndProc hook, and
        /// stores the handle used by layout, minimize and mouse routing. It then applies window
        /// mode when the dev_mode session attribute is "on" and starts the shortcut state thread.
        /// </summary>
        private void OnLoaded(object sender, EventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            if (m_ExternalInputViewModels != null && m_ExternalInputViewModels.Count > 0)
            {
                m_ExternalInputViewModels[0].ExtInputVideoSourceController?.RefreshSourceList();
            }

            // notifications
            DateTime appLaunched = DateTime.Now;
            NotificationSystem.Instance.StartBootTimer(appLaunched, FrameWork.Versions.CLR.Access.Setting("/product/verbose_name"));

            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            // The hook delegate is kept in a field so OnClosing can remove the same instance.
            m_hwndSourceHook = new HwndSourceHook(WndProc);
            if (source != null)
            {
                source.AddHook(m_hwndSourceHook);
            }

            m_WpfWindowHwnd = new WindowInteropHelper(this).Handle;

            if (!NativeMethods.DwmIsCompositionEnabled())
            {
                ShowAeroWarningDialog();
            }

            SetupSwitcherVuXML();

            if (m_SwitcherDisplaySettings != null)
            {
                // The display settings get the native handle as a 64-bit value; OnSaveForExit
                // resets it to 0.
                m_SwitcherDisplaySettings.HwndToUse = m_WpfWindowHwnd.ToInt64();
            }

            // Begin then Pause leaves the rotation started but paused; OnLogoMouseEnter resumes it
            // and OnLogoMouseLeave can pause it again.
            Storyboard storyboard2 = this.FindResource("flarerotate2") as Storyboard;
            storyboard2.Begin();
            storyboard2.Pause();

            SetWindowMode(SessionHandler.GetSessionHandler().GetAttribute("dev_mode") == "on");

            // Handled shortcut states for the Web page
            Thread shortcutStates = new Thread(ShortcutStatesProcessor) { Name = "Modules.UI.ShortcutStatesProcessor", Priority = ThreadPriority.Normal, IsBackground = true };
            shortcutStates.Start();
        }

        private void OnSourcesDropDownOpened(object sender, EventArgs e)
        {
            ExtSourcesMenu itemsControl = sender as ExtSourcesMenu;

            if (itemsControl == null)
                return;

            ExternalInputSourceController vm = itemsControl.DataContext as ExternalInputSourceController;

            if (vm == null)
                return;

            // The source list is refreshed each time the drop-down opens, so it shows the sources
            // present at that moment.
            vm?.RefreshSourceList();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Each size change defers a refresh by 100, as SetWindowMode does.
            DeferRefresh(100);
        }


        #region CustomFrameless
        private void OnCanExecuteSystemCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Every system command routed here is reported as executable.
            e.CanExecute = true;
        }

        private void OnExecutedCloseCommand(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

        /// <summary>
        /// Minimizes the outermost ancestor of this window's handle, found by following GetParent
        /// until it returns zero, so the window that hosts this one is what gets minimized.
        /// </summary>
        private void OnMinimizeButtonClicked(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button == null)
                return;

            IntPtr parent = m_WpfWindowHwnd;
            IntPtr oldParent;
            while ((oldParent = NativeMethods.GetParent(parent)) != IntPtr.Zero)
            {
                parent = oldParent;
            }
            if (parent != IntPtr.Zero)
            {

                // Minimize
                NativeMethods.ShowWindow(parent, NativeMethods.ShowWindowEnum.Minimize);
            }
        }
        #endregion

        /// <summary>
        /// Removes the message hook first so no forwarded mouse message reaches the window during
        /// shutdown, then saves the session, shows the taskbar again and tells the launcher the
        /// window is closing.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Removes the hook.
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            if (m_hwndSourceHook != null && source != null)
            {
                source.RemoveHook(m_hwndSourceHook);
            }

            OnSaveForExit(SessionHandler.GetSessionHandler(), EventArgs.Empty);

            HideTaskBar(false);

            m_App.Controllers.Launcher.Closing();
        }

        private void OnMainWindowDeactivated(object sender, EventArgs e)
        {
            HideTaskBar(false);
        }

        private void OnMainWindowActivated(object sender, EventArgs e)
        {
            HideTaskBar(true);
        }

        /// <summary>
        /// Saves session state on exit. It clears the windows and detaches the display handle
        /// first, then stores each input's video and audio delay under VideoLatencySetting_i and
        /// AudioLatencySetting_i, the preview window settings, the shown workspace indexes and each
        /// grab path under GrabInput_i, and saves the serialized settings last.
        /// </summary>
        private void OnSaveForExit(object sender, EventArgs e)
        {
            if (m_SwitcherDisplaySettings != null)
            {
                ClearWindows();
                m_SwitcherDisplaySettings.HwndToUse = 0;
                m_SwitcherDisplaySettings = null;
            }

            for (int i = 0; i < m_App.ExtInputVideoSourceControllerList.Count; i++)
            {
                m_App.ExtInputVideoSourceControllerList[i].SerializeMediaSources();

                string attribName = "VideoLatencySetting_" + i;
                SessionHandler.GetSessionHandler().SetAttribute("Delay", m_App.ExtInputVideoSourceControllerList[i].VideoDelay.ToString(), attribName, true);
            }

            for (int i = 0; i < m_App.ExtInputAudioSourceControllerList.Count; i++)
            {
                string attribName = "AudioLatencySetting_" + i;
                SessionHandler.GetSessionHandler().SetAttribute("Delay", m_App.ExtInputAudioSourceControllerList[i].AudioDelay.ToString(), attribName, true);
            }

            SerializePreviewWindowSettings();

            if (InputsContainer != null && InputsContainer.Content != null)
            {
                // FindIndex gives -1 when the shown content is not in the list;
                // InitWorkspacesButtons maps that back to the first workspace on the next start.
                SerializedSettings.PrimaryMonitorWorkspace = m_InputWorkspaces.FindIndex(v => v == InputsContainer.Content);
            }
            if (m_VgaScreen != null && m_VgaScreen.Workspace != null)
            {
                SerializedSettings.SecondaryMonitorWorkspace = m_VgaWorkspaces.FindIndex(w => w == m_VgaScreen.Workspace);
            }

            for (int i = 0; i < ExternalInputViewModels.Count; i++)
            {
                string attribName = "GrabInput_" + i;
                SessionHandler.GetSessionHandler().SetAttribute("Path", ExternalInputViewModels[i].GrabFolder, attribName, true);
            }
            
            SerializedSettings.Save();
        }

        #region Help / About / URLs

        private void OnHelpDialogCloseClicked(object sender, RoutedEventArgs e)
        {
            Help_toggle.IsChecked = false;
        }

        private void VisitZennoNiaStore(object sender, RoutedEventArgs e)
        {
            // Opens the link with Process.Start; the same applies to the other link handlers
            // below.
            Process.Start("https://store.vendor.example");
        }
        
        protected void VisitSupport(object sender, RoutedEventArgs e)
        {
            Process.Start("http://vendor.example/help");
        }

        private void VisitZennoNiaHomePage(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.vendor.example/");
        }

        private void VisitNDIWebViewer(object sender, RoutedEventArgs e)
        {
            Process.Start("http://localhost");
        }

        public void OnUrlClicked(object sender, RoutedEventArgs e)
        {
            string url = "http://product.example";

            // A failure to start the browser is caught, and the click then does nothing.
            try
            {
                Process.Start(url);
            }
            catch (Exception)
            {

            }
        }

        #endregion

        #region Fullscreen Preview

        protected void OnMouseTimerTick(object sender, EventArgs e)
        {
            // Hides the cursor when input has been idle for more than 2000 ms, full-frame preview
            // is shown, and the cursor is not already hidden. The m_CursorHidden flag keeps Hide
            // and Show paired, since the Forms cursor keeps a show count.
            if ((NativeMethods.GetIdleTime() > 2000) && (this.ShowFullFramePreview == true) && (this.m_CursorHidden == false))
            {
                System.Windows.Forms.Cursor.Hide();
                m_CursorHidden = true;
            }
        }

        /// <summary>
        /// Shows the cursor again on movement once the idle time is back under 2000 ms, but only if
        /// the timer hid it.
        /// </summary>
        protected void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // if we are auto-hiding the mouse cursor, put it back on mouse-move. 
            if ((NativeMethods.GetIdleTime() < 2000) && (this.m_CursorHidden == true))
            {
                System.Windows.Forms.Cursor.Show();
                m_CursorHidden = false;
            }
        }
        #endregion

        #region WndProc, WM_HANDLING
        /// <summary>
        /// Standard Win32 mouse message identifiers that WndProc passes on.
        /// </summary>
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_LBUTTONDBLCLK = 0x0203;
        private const int WM_RBUTTONDOWN = 0x0204;
        /// <summary>
        /// Values compared against msg and wParam in OnPreviewWindowMouseMessage; the two message
        /// values produce their own events there.
        /// </summary>
        private const int WM_PREVIEW_RBUTTONUP = 3024;
        private const int WM_PREVIEW_LBUTTONUP = 3026;
        private const int MK_PREVIEW_FORWARDED = 0x4000;

        // Translate raw windows messages so they can be handled by
        // normal WPF inputs.
        private IntPtr OnPreviewWindowMouseMessage(int msg, IntPtr wParam, IntPtr lParam, ref bool handled) 
        {
            // Converts one forwarded mouse message into WPF routed events on the preview window
            // under the cursor. The lParam point is divided by dpiScale before hit-testing. When
            // no preview window is under the point, or WPF already has an element directly under
            // the mouse, the message is not routed.
            MainWindow window = ((RemoteCaptureApp)System.Windows.Application.Current).Window as MainWindow;
            if (window == null)
            {
                return IntPtr.Zero;
            }

            double dpiScale = (double)Display.PrimaryDpi / 100;

            Point mousePoint = new Point(NativeMethods.GET_X_LPARAM(lParam)/dpiScale, NativeMethods.GET_Y_LPARAM(lParam)/dpiScale);
            PreviewWindow previewWindow = UiUtils.GetVisualParentFromPoint<PreviewWindow>(window, mousePoint);

            if (msg == WM_MOUSEMOVE)
            {
                // Every move toggles preview storyboards, even when no preview window is under the
                // point and null is passed.
                TogglePreviewWindowStoryboards(previewWindow);
            }

            if (previewWindow == null || (Mouse.DirectlyOver != null))
            {
                // A move whose wParam is at least 0x4000 is marked handled and answered with 1
                // even when nothing is routed; wParam 0x4001 returns 1, while wParam 0x0001
                // returns zero.
                if (msg == WM_MOUSEMOVE && (int)wParam >= MK_PREVIEW_FORWARDED)
                {
                    handled = true;
                    return (IntPtr)1;
                }
                return IntPtr.Zero;
            }

            List<MouseEventArgs> mouseEventArgs = new List<MouseEventArgs>();
            MouseEventArgs    mouseEventArg = null;
            bool                 rerouteMouseFocus = false;
            bool                 mouseInput = true;
            // One tick count is shared by every event built from this message.
            int                  timeFromTick = Environment.TickCount;

            switch (msg)
            {
                // A move becomes a preview-move and move pair; the button-down cases below become
                // a preview-down and down pair and also ask for the focus change.
                case WM_MOUSEMOVE:
                    {
                        mouseEventArgs.Add(new MouseEventArgs(Mouse.PrimaryDevice, timeFromTick)
                        {
                            RoutedEvent = Mouse.PreviewMouseMoveEvent
                        });

                        mouseEventArgs.Add(new MouseEventArgs(Mouse.PrimaryDevice, timeFromTick)
                        {
                            RoutedEvent = Mouse.MouseMoveEvent
                        });
                    }
                    break;
                case WM_LBUTTONDOWN:
                    {
                        rerouteMouseFocus = true;

                        mouseEventArgs.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timeFromTick, MouseButton.Left)
                        {
                            RoutedEvent = Mouse.PreviewMouseDownEvent
                        });

                        mouseEventArgs.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timeFromTick, MouseButton.Left)
                        {
                            RoutedEvent = Mouse.MouseDownEvent
                        });
                    }
                    break;
                case WM_RBUTTONDOWN:
                    {
                        rerouteMouseFocus = true;

                        mouseEventArgs.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timeFromTick, MouseButton.Right)
                        {
                            RoutedEvent = Mouse.PreviewMouseDownEvent
                        });

                        mouseEventArgs.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timeFromTick, MouseButton.Right)
                        {
                            RoutedEvent = Mouse.MouseDownEvent
                        });
                    }
                    break;
                case WM_PREVIEW_LBUTTONUP:
                    {
                        DateTime currentMouseUpTime = DateTime.Now;
                        // The double-click time sets the window: at 500 ms, a left-up 300 ms after
                        // the previous one becomes a double click and one 700 ms later a plain up.
                        // The stored time changes on every left-up, so three ups 300 ms apart give
                        // an up, a double click and a double click.
                        if (currentMouseUpTime.Subtract(window.m_LastWin32MouseDown) < TimeSpan.FromMilliseconds(NativeMethods.GetDoubleClickTime()))
                        {
                            if (window.IsActive == false || window.IsFocused == false)
                            {
                                SetFocusOnConnectWindow(false);
                                Utilities.FrameworkDebugOutput("Focusing this window due to config open", "UIWIND");
                            }

                            // Double clicks are raised directly on the preview window with
                            // RaiseEvent rather than through the input manager, and handled is set
                            // only when an event comes back handled.
                            mouseInput = false;
                            rerouteMouseFocus = true;
                            mouseEventArgs.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timeFromTick, MouseButton.Left)
                            {
                                RoutedEvent = Control.PreviewMouseDoubleClickEvent
                            });

                            mouseEventArgs.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timeFromTick, MouseButton.Left)
                            {
                                RoutedEvent = Control.MouseDoubleClickEvent
                            });
                        }
                        else
                        {
                            mouseEventArgs.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timeFromTick, MouseButton.Left)
                            {
                                RoutedEvent = Mouse.PreviewMouseUpEvent
                            });

                            mouseEventArgs.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timeFromTick, MouseButton.Left)
                            {
                                RoutedEvent = Mouse.MouseUpEvent
                            });
                        }

                        // Despite the field name, this records the time of this left-up, which the
                        // next left-up is measured against.
                        window.m_LastWin32MouseDown = currentMouseUpTime;
                    }
                    break;

                // These messages build no events, so the method returns zero below without
                // routing.
                case WM_LBUTTONUP:
                case WM_LBUTTONDBLCLK:
                case WM_PREVIEW_RBUTTONUP:
                default:
                    break;
            }

            if (mouseEventArgs.Count == 0)
            {
                return IntPtr.Zero;
            }

            // Clicks bring the outermost ancestor window to the foreground unless the preview
            // window already has keyboard focus, following the same GetParent walk as the minimize
            // button.
            if (rerouteMouseFocus)
            {
                // if we are clicking on the preview window, change focus off the interop hwnd so we 
                // behave like our normal window. This does not happen naturally since the operating 
                // system sees it as a child
                if (Keyboard.FocusedElement != previewWindow)
                {
                    IntPtr parent = m_WpfWindowHwnd;
                    IntPtr oldParent;
                    while ((oldParent = NativeMethods.GetParent(parent)) != IntPtr.Zero)
                    {
                        parent = oldParent;
                    }
                    if (parent != IntPtr.Zero)
                    {
                        NativeMethods.SetForegroundWindow(parent);
                    }
                }
            }

            // Each event is sourced from the preview area; in mouse-input mode, handled ends up as
            // the result of the last ProcessInput call.
            for (int i = 0; i < mouseEventArgs.Count; i++)
            {
                mouseEventArg = mouseEventArgs[i];
                mouseEventArg.Source = previewWindow.PreviewArea;

                if (mouseInput)
                {
                    handled = InputManager.Current.ProcessInput(mouseEventArg);
                }
                else
                {
                    previewWindow.RaiseEvent(mouseEventArg);
                    if (mouseEventArg.Handled)
                    {
                        handled = true;
                    }
                }
            }

            if (msg == WM_MOUSEMOVE && (int)wParam >= MK_PREVIEW_FORWARDED)
            {
                handled = true;
                return (IntPtr)1;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Static hook installed in OnLoaded. It reaches the main window through the app, so it
        /// does nothing before the app has a main window or when the app's Window is not a
        /// MainWindow. Only the six listed messages are passed on, and hwnd is not read.
        /// </summary>
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
           handled = false;

            if ((System.Windows.Application.Current == null) || (System.Windows.Application.Current.MainWindow == null))
            {
                return IntPtr.Zero;
            }

            MainWindow window = ((RemoteCaptureApp)System.Windows.Application.Current).Window as MainWindow;
            if (window == null)
            {
                return IntPtr.Zero;
            }

            if (msg == WM_MOUSEMOVE || msg == WM_LBUTTONDOWN || msg == WM_PREVIEW_LBUTTONUP || 
                msg == WM_LBUTTONDBLCLK || msg == WM_RBUTTONDOWN || msg == WM_PREVIEW_RBUTTONUP)
            {
                return window.OnPreviewWindowMouseMessage(msg, wParam, lParam, ref handled);
            }

            return IntPtr.Zero;
        }
        #endregion

        /// <summary>
        /// Starts the flare-off animation and pauses flare-on, returning early if either resource
        /// is missing. About 1200 ms later, back on the UI thread through Dispatcher.Invoke because
        /// the continuation runs off it, all three storyboards are paused if the flare image has
        /// faded below 0.001 opacity.
        /// </summary>
        public virtual void OnLogoMouseLeave(object sender, MouseEventArgs e)
        {
            Storyboard flareoffSb = this.FindResource("flareoff") as Storyboard;
            if (flareoffSb == null)
                return;

            flareoffSb.Begin();

            Storyboard flareonSb = this.FindResource("flareon") as Storyboard;
            if (flareonSb == null)
                return;

            flareonSb.Pause();

            Task.Delay(1200).ContinueWith(_ =>
            {
                Dispatcher.Invoke(() =>
                {
                    if (flareimage.Opacity < 0.001)
                    {
                        Storyboard st = this.FindResource("flarerotate2") as Storyboard;
                        st?.Pause();
                        flareoffSb.Pause();
                        flareonSb.Pause();
                    }
                }
                );
            });
        }

        /// <summary>
        /// Resumes the rotation paused in OnLoaded and starts the flare-on animation; a missing
        /// resource is skipped.
        /// </summary>
        public virtual void OnLogoMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Storyboard st = this.FindResource("flarerotate2") as Storyboard;
            st?.Resume();
            Storyboard flareonSb = this.FindResource("flareon") as Storyboard;
            flareonSb?.Begin();
        }

        /// <summary>
        /// Only a current source whose runtime type is exactly ExternalInputModel counts as a
        /// hardware input when adjusting quality; derived types count as not. A null or
        /// non-ExternalSourceModel source returns before the base handler runs.
        /// </summary>
        protected override void ProcessVideoSourceChanged(ExternalInputSourceController controller)
        {
            int switcherIn = controller.SwitcherIn;
            ExternalSourceModel sourceModel = controller.CurrentExternalSource as ExternalSourceModel;

            if (sourceModel == null)
                return;

            AdjustQualityForHardwareInputs(switcherIn, sourceModel.GetType() == typeof(ExternalInputModel));

            base.ProcessVideoSourceChanged(controller);
        }

        /// <summary>
        /// The preview's Tag gives the switcher number, which indexes both the video and the audio
        /// controller lists before the base handler runs; an empty Tag or a sender that is not a
        /// NetInputVideoPreview skips everything.
        /// </summary>
        public override void OnNetProgramInputLoaded(object sender, RoutedEventArgs e)
        {
            NetInputVideoPreview netInputVideoPreview = sender as NetInputVideoPreview;
            if (netInputVideoPreview == null)
            {
                return;
            }

            string switcherInNumTag = netInputVideoPreview.Tag as string;
            if (string.IsNullOrEmpty(switcherInNumTag))
            {
                return;
            }

            int switcherInNum = netInputVideoPreview.GetSwitcherPreviewNum(switcherInNumTag);

            netInputVideoPreview.NetInputVideoSourceController = m_App.ExtInputVideoSourceControllerList[switcherInNum];
            netInputVideoPreview.NetInputAudioSourceController = m_App.ExtInputAudioSourceControllerList[switcherInNum];

            base.OnNetProgramInputLoaded(sender, e);
        }
        
        /// <summary>
        /// First-in, first-out queue filled by OnUpdateStateWebPage and drained only by the
        /// ShortcutStatesProcessor thread.
        /// </summary>
        private BlockingCollection<Components.UI.Shortcuts.FeedbackEventArgs> _ShortcutStatesFc4Queue = new BlockingCollection<Components.UI.Shortcuts.FeedbackEventArgs>(new ConcurrentQueue<Components.UI.Shortcuts.FeedbackEventArgs>());
        /// <summary>
        /// Receives both the per-shortcut "state." entries and the whole shortcut_states page.
        /// </summary>
        private PageDictionary m_shortcut_pgDic = new PageDictionary();
        /// <summary>
        /// Guards the lazy creation of the shortcut state configuration and the edits to it.
        /// </summary>
        private object _ShortcutStatesFc4Lock = new object();
        /// <summary>
        /// Created on the first processed state update and reused afterwards.
        /// </summary>
        private ShortcutStateConfiguration _shortcutStateConfiguration;
    }
}
