/*
 * Wires up the main window once it has loaded. OnTCHDLoaded runs a single time, guarded by
 * m_Loaded. It sorts the columns into frame-buffer, media-player and IP-source lists and ties
 * their short names to the netout input entries and shortcut names. It then restores pane layout
 * and scope settings from session attributes and attaches shortcut, keyboard, application-exit and
 * timer handlers. Switcher_SwitcherViewModelsCreated hooks per-switcher pane-mode and undo/redo
 * handlers and sets express mode, and SetupDelegateManager registers the switcher view models with
 * DelegateManager. CreateMacroConfigurationEditor builds the macro editor at most once and shares
 * the m_MacrosInitialized flag with InitMacrosWindow.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using Components.UI.Config;
using Components.UI.Controls.ControlsHelper;
using Components.UI.Macros;
using Components.UI.RemoteStreaming;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.VideoControls;
using Framework.UI;
using Framework.UI.Admin;
using FrameWork.Versions.CLR;
using FrameWork.Win32Utilities;
using Timer = System.Timers.Timer;

namespace Modules.UI
{
    public partial class TCHDLive
    {
        #region Event Handling Methods

        // Invoked after MainWindow has Loaded
        public void OnTCHDLoaded(object sender, EventArgs e)
        {
            // m_Loaded is set only near the end of this method, so a later Loaded event after a
            // full run returns here and does not attach every handler a second time.
            if (m_Loaded) { return; }
            // In the designer none of the runtime services exist, so setup is skipped entirely.
            if (DesignerProperties.GetIsInDesignMode(this)) { return; }

            Utilities.FrameworkDebugOutput("SETUP OnTCHDLoaded Started", "STARTUP");

            // The SDK sets up the keyboard editor if using legacy keyboard manager
            if (Access.Setting("/features/use_legacykeyboard_manager") != "true") { InitMacrosWindow(); };


            // GetColumnList may return null; that case is logged below and treated as an empty
            // list by the foreach, so the three column lists simply stay empty.
            ColumnList columnList = ColumnList.GetColumnList();
            Components.UI.Shortcuts.Shortcuts shortcuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();
            // Supercede the generic XamlFrame display behavior:
            shortcuts.AttachToShortcut("surface_connected", OnSurfaceConnected);
            shortcuts.AttachToShortcut("surface_disconnected", OnSurfaceDisconnected);
            shortcuts.AttachToShortcut("display_version", OnDisplayVersion);
            shortcuts.AttachToShortcut("display_hardware_version", OnDisplayHardwareVersion);
            // The generic "ext" shortcut and, further down, the per-input "netN", "netpvw" and
            // "gpi" shortcuts all share ProcessExtShortcut.
            shortcuts.AttachToShortcut("ext", ProcessExtShortcut);

            List<Column> frameBufferColumns = new List<Column>();
            List<Column> ddrColumns = new List<Column>();
            List<Column> inputColumns = new List<Column>();

            if (columnList == null)
            {
                Utilities.FrameworkDebugOutput("OnTCHDLoaded() has a null columnList", "STARTUP");
            }
            else
            {
                Utilities.FrameworkDebugOutput($"OnTCHDLoaded() has {columnList.Count} columns", "STARTUP");
            }
            // The three checks are independent, so one column can land in more than one list, for
            // example a media-player column that is also an IP source. Null entries fail every
            // check and are dropped.
            foreach (Column col in columnList ?? Enumerable.Empty<Column>())
            {
                if (col?.Type == ColumnType.FrameBuffer)
                    frameBufferColumns.Add(col);
                if (col?.Type == ColumnType.MediaPlayer)
                    ddrColumns.Add(col);
                if (col?.IsIPSource == true)
                    inputColumns.Add(col);
            }
            Utilities.FrameworkDebugOutput($"OnTCHDLoaded() has {frameBufferColumns.Count} buffer columns", "STARTUP");
            Utilities.FrameworkDebugOutput($"OnTCHDLoaded() has {ddrColumns.Count} ddr columns", "STARTUP");
            Utilities.FrameworkDebugOutput($"OnTCHDLoaded() has {inputColumns.Count} input columns", "STARTUP");
            // Frame-buffer columns are matched to NetoutBfrInputs by position: the i-th buffer
            // column names the i-th netout entry. Columns beyond the end of that list still get
            // the rename handler but set no Id.
            for (var i = 0; i < frameBufferColumns.Count; i++)
            {
                // Copying i into a per-iteration local gives each handler its own position;
                // capturing i directly would leave every handler with the loop's final count.
                var index = i;
                var frameBufferCol = frameBufferColumns[index];
                if (NetoutBfrInputs != null && index < NetoutBfrInputs.Count) NetoutBfrInputs[index].Id = frameBufferCol.CustomShortName;
                frameBufferCol.ShortNameChanged += (anonSender, anonArgs) => OnBfrInputStreamChanged(index, frameBufferCol, anonSender, anonArgs);
            }
            // DDR columns follow the same positional pairing, with NetoutDdrInputs and
            // OnDdrInputStreamChanged in place of the buffer list and handler.
            for (var i = 0; i < ddrColumns.Count; i++)
            {
                var index = i;
                var ddrCol = ddrColumns[index];
                if (NetoutDdrInputs != null && index < NetoutDdrInputs.Count) NetoutDdrInputs[index].Id = ddrCol.CustomShortName;
                ddrCol.ShortNameChanged += (anonSender, anonArgs) => OnDdrInputStreamChanged(index, ddrCol, anonSender, anonArgs);
            }
            foreach (var inputCol in inputColumns)
            {
                {
                    // IP-source columns are keyed by their SwitcherInputNumber, not by list
                    // position. The number is zero-based while the shortcut name is one-based, so
                    // input 0 gets "net1" and input 2 gets "net3". The shortcut is created
                    // dynamically before the handler is attached to it.
                    var index = (int)inputCol.SwitcherInputNumber;
                    string shortcutName = $"net{index + 1}";
                    shortcuts.AddDynamicShortcut(shortcutName);
                    shortcuts.AttachToShortcut(shortcutName, ProcessExtShortcut);

                    // The NetoutHwInputs entry is named only when that input number falls inside
                    // the list; the rename handler is attached either way.
                    if (NetoutHwInputs != null && NetoutHwInputs.Count > index) NetoutHwInputs[index].Id = inputCol.CustomShortName;
                    inputCol.ShortNameChanged += (anonSender, anonArgs) => OnHwInputStreamChanged(index, inputCol, anonSender, anonArgs);
                }
            }
            // These fixed shortcuts are attached after the dynamic netN ones; http_request and
            // streaming_toggle get their own handlers.
            shortcuts.AttachToShortcut("netpvw", ProcessExtShortcut);
            shortcuts.AttachToShortcut("gpi", ProcessExtShortcut);
            shortcuts.AttachToShortcut("http_request", ProcessHttpRequestShortcut);
            shortcuts.AttachToShortcut("streaming_toggle", OnStreamingToggle);
            launchExeAgent = new LaunchExeAgent();
            // Products that import media start the import queue and offer the menu's import entry.
            if (ProductConfigRetriever.GetProductConfig()?.UsesImportMedia == true)
            {
                Importing.ImportConfiguration.Initialize();
                ImportMediaMenu.Visibility = Visibility.Visible;
            }

            // Prefill the startup focused DDR
            DelegateManager.DdrKeyboardFocusFilter.CurrentFocusedDdr = m_LowerTabPane.CurrentSelectedDdr;
            // Runs after the focused DDR is prefilled, and registers the switcher view models and
            // surface menus with DelegateManager.
            SetupDelegateManager();

            // We must recreate the previews since the SDK creates these too late for us to use for general use.
            m_MePreviewManager = new MePreviewManager(Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.Cast<ISwitcherViewModel>().ToList());
            // Set record source for presets at startup
            if (TopBarControl.RecordConfig != null) TopBarControl.RecordConfig.AttachHandlersToShortcuts();

            // Initialize the shortcut serive
            var _shortcutsService = new Components.UI.Services.Services.ShortcutsService(Components.UI.Shortcuts.Shortcuts.GetShortcuts());
            // The service is registered with ServiceResolver so other code can resolve
            // IShortcutsService, and this window then registers itself with it as a shortcut
            // provider.
            ServiceResolver.Register<IShortcutsService>(_shortcutsService);
            _shortcutsService.RegisterProvider(this, true);

            //Media Pane Resize
            string mediaPaneHeight = SessionHandler.GetSessionHandler().GetAttribute("media_pane_height");
            string mediaPaneCollapsed = SessionHandler.GetSessionHandler().GetAttribute("media_pane_collapsed");
            string mePaneCollapsed = SessionHandler.GetSessionHandler().GetAttribute("me_pane_collapsed");
            // These are parse targets only. The collapsed flags are overwritten by TryParse
            // whenever their attribute is non-empty.
            double value = 0;
            bool mePaneIsCollapsed = true;
            bool mediaPaneIsCollapsed = true;
            // A stored height is applied only if it parses and is smaller than TCXDLiveTab's
            // current height. For example, a stored 400 with a tab height of 900 sets the pane to
            // 400. A stored 1200 keeps the pane's height and writes that height back to the
            // session instead.
            if (!string.IsNullOrEmpty(mediaPaneHeight) && FixedConvert.ToDoubleTry(mediaPaneHeight, ref value))
            {
                if (value < TCXDLiveTab.ActualHeight)
                    this.MediaPane.Height = value;
                else
                    //It's greater, so re-await the proper value
                    SessionHandler.GetSessionHandler().SetAttribute("media_pane_height", this.MediaPane.Height.ToString(), true);
            }

            // On _isHLC100 the ME pane and all four pane toggle buttons are hidden, and the ME
            // pane is taken out of UI_Dockpanel. The stored collapsed flags are ignored on this
            // branch.
            if (_isHLC100)
            {
                // Hide Showing ME Pane on HLC100
                ME_Pane_Expander_Button.Visibility = Visibility.Collapsed;
                ME_Pane_Collapser_Button.Visibility = Visibility.Collapsed;

                // Hide Showing Media Pane on HLC100
                MEDIA_Pane_Collapser_Button.Visibility = Visibility.Collapsed;
                MEDIA_Pane_Expander_Button.Visibility = Visibility.Collapsed;

                MePane.Visibility = Visibility.Collapsed;

                UI_Dockpanel.Children.Remove(MePane);
            }
            else
            {
                //Swit
                if (!string.IsNullOrEmpty(mePaneCollapsed) && bool.TryParse(mePaneCollapsed, out mePaneIsCollapsed))
                {
                    // The pane and its collapser button follow the stored flag, and the expander
                    // takes the opposite state, so exactly one of the two buttons is visible.
                    MePane.Visibility = mePaneIsCollapsed ? Visibility.Collapsed : Visibility.Visible;
                    ME_Pane_Collapser_Button.Visibility = mePaneIsCollapsed ? Visibility.Collapsed : Visibility.Visible;
                    ME_Pane_Expander_Button.Visibility = mePaneIsCollapsed ? Visibility.Visible : Visibility.Collapsed;
                }
                //Media
                if (!string.IsNullOrEmpty(mediaPaneCollapsed) && bool.TryParse(mediaPaneCollapsed, out mediaPaneIsCollapsed))
                {
                    // When Media_grid is not inside MEPane_Tabs_grid, the stored flag chooses
                    // between HideMediaPane and ShowMediaPane. When it is inside and no
                    // tcs_tab_selection is stored, the switcher area is hidden and Simple_Tab is
                    // deselected instead.
                    if (!MEPane_Tabs_grid.Children.Contains(Media_grid))
                    {
                        if (mediaPaneIsCollapsed)
                            HideMediaPane();
                        else
                            ShowMediaPane();
                    }
                    else if (string.IsNullOrEmpty(SessionHandler.GetSessionHandler().GetAttribute("tcs_tab_selection")))
                    {
                        Main_Switcher_Area.Visibility = Visibility.Collapsed;
                        Simple_Tab.IsSelected = false;
                    }
                }
                else
                {
                    // A missing or unparsable media flag hides the pane. The switcher area is also
                    // collapsed when Media_grid sits in the tabs grid.
                    HideMediaPane();
                    if (MEPane_Tabs_grid.Children.Contains(Media_grid))
                    {
                        Main_Switcher_Area.Visibility = Visibility.Collapsed;
                        Simple_Tab.IsSelected = false;
                    }
                }
            }

            //Waveform
            string waveformBrightness = SessionHandler.GetSessionHandler().GetAttribute("scopes_waveform_brightness");
            string waveformShowSourceVideoColors = SessionHandler.GetSessionHandler().GetAttribute("scopes_waveform_show_source_video_colors");
            string waveformColorRed = SessionHandler.GetSessionHandler().GetAttribute("scopes_waveform_color_r");
            string waveformColorGreen = SessionHandler.GetSessionHandler().GetAttribute("scopes_waveform_color_g");
            string waveformColorBlue = SessionHandler.GetSessionHandler().GetAttribute("scopes_waveform_color_b");
            //Vectorscope
            string vectorscopeBrightness = SessionHandler.GetSessionHandler().GetAttribute("scopes_vectorscope_brightness");
            string vectorscopeShowSourceVideoColors = SessionHandler.GetSessionHandler().GetAttribute("scopes_vectorscope_show_source_video_colors");
            string vectorscopeColorRed = SessionHandler.GetSessionHandler().GetAttribute("scopes_vectorscope_color_r");
            string vectorscopeColorGreen = SessionHandler.GetSessionHandler().GetAttribute("scopes_vectorscope_color_g");
            string vectorscopeColorBlue = SessionHandler.GetSessionHandler().GetAttribute("scopes_vectorscope_color_b");
            //Row Porch Level
            string scopesRowNumber = SessionHandler.GetSessionHandler().GetAttribute("scopes_row_number");

            //Scopes Type
            string scopesTypeStr = SessionHandler.GetSessionHandler().GetAttribute("scopes_source_type");

            // Output Num
            string scopedOutputNumStr = SessionHandler.GetSessionHandler().GetAttribute("scopes_output_num");

            //WAVEFORM
            float waveformBrightnessF;
            // Each scope setting is written to the model only when its session string parses.
            // float.TryParse uses the current culture, and a missing or malformed attribute leaves
            // the model's existing value unchanged.
            if (float.TryParse(waveformBrightness, out waveformBrightnessF)) _TcModel.DisplaySettings.Scopes.Waveform.Brightness = waveformBrightnessF;
            bool waveformVideoColorBool;
            if (bool.TryParse(waveformShowSourceVideoColors, out waveformVideoColorBool)) _TcModel.DisplaySettings.Scopes.Waveform.ShowSourceVideoColors = waveformVideoColorBool;
            float waveformRedF;
            if (float.TryParse(waveformColorRed, out waveformRedF)) _TcModel.DisplaySettings.Scopes.Waveform.Color.Red = waveformRedF;
            float waveformGreenF;
            if (float.TryParse(waveformColorGreen, out waveformGreenF)) _TcModel.DisplaySettings.Scopes.Waveform.Color.Green = waveformGreenF;
            float waveformBlueF;
            if (float.TryParse(waveformColorBlue, out waveformBlueF)) _TcModel.DisplaySettings.Scopes.Waveform.Color.Blue = waveformBlueF;
            //VECTORSCOPE
            float vectorscopeBrightnessF;
            if (float.TryParse(vectorscopeBrightness, out vectorscopeBrightnessF)) _TcModel.DisplaySettings.Scopes.Vectorscope.Brightness = vectorscopeBrightnessF;
            bool vectorscopeVideoColorBool;
            if (bool.TryParse(vectorscopeShowSourceVideoColors, out vectorscopeVideoColorBool)) _TcModel.DisplaySettings.Scopes.Vectorscope.ShowSourceVideoColors = vectorscopeVideoColorBool;
            float vectorscopeRedF;
            if (float.TryParse(vectorscopeColorRed, out vectorscopeRedF)) _TcModel.DisplaySettings.Scopes.Vectorscope.Color.Red = vectorscopeRedF;
            float vectorscopeGreenF;
            if (float.TryParse(vectorscopeColorGreen, out vectorscopeGreenF)) _TcModel.DisplaySettings.Scopes.Vectorscope.Color.Green = vectorscopeGreenF;
            float vectorscopeBlueF;
            if (float.TryParse(vectorscopeColorBlue, out vectorscopeBlueF)) _TcModel.DisplaySettings.Scopes.Vectorscope.Color.Blue = vectorscopeBlueF;

            //Row Porch Level
            int rowPorchInt;
            // The row number and output number follow the same rule: they are written to the model
            // only on a successful integer parse.
            if (int.TryParse(scopesRowNumber, out rowPorchInt)) _TcModel.DisplaySettings.Scopes.ScopesRowNumber = rowPorchInt;

            int outputNum;
            if (int.TryParse(scopedOutputNumStr, out outputNum)) _TcModel.DisplaySettings.Scopes.OutputNum = outputNum;

            //Scopes Type
            FrameWork.Data.Switcher.display_settings.Types.scopes_visual_type.Types.scopes_source_enum tempScopeType;
            // The enum parse ignores case, so a stored source name in any letter case selects the
            // same scope type.
            if (Enum.TryParse(scopesTypeStr, true, out tempScopeType)) _TcModel.DisplaySettings.Scopes.ScopesType = tempScopeType;

            // Both the ME and web preview index shortcuts are routed to the same handler.
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut("me_preview_index", OnMEIndexChanged);
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut("web_preview_index", OnMEIndexChanged);


            // Keyboard hook setup
            if (WindowsLock.ShouldKeyboardHookBeDisabled())
            {
                // When WindowsLock reports that the hook should be disabled, keys are handled
                // through the window's own preview-key-down, lost-focus and key-up events.
                PreviewKeyDown += OnPreviewKeyDown;
                LostKeyboardFocus += OnLostKeyboardFocus;
                KeyUp += OnTriCasterKeyUp;
            }
            else
            {
                // Otherwise a global KeyboardHook receives key down and up through its callbacks,
                // and only a separate KeyUp handler is added on the window itself.
                _KeyboardHook = new Framework.UI.KeyboardHook(OnKeyboardHookKeyDown, OnKeyboardHookKeyUp);
                KeyUp += OnTriCasterKeyUpForKeyboardHook;
            }

            // Shut down OnSaveForExit
            SessionHandler sh = SessionHandler.GetSessionHandler();
            UserHandler uh = UserHandler.GetUserHandler();
            //GetSessionHandler() returns an existing SessionHandler (or a new one if not existing)
            //Order of event list is arbitrary
            System.Windows.Application.Current.Exit += new ExitEventHandler(OnApplicationExit);
            Framework.UI.Graphics.DisplayManager.DisplaySettingChanged += OnDisplaySettingsChanged;
            System.Windows.Media.RenderCapability.TierChanged += OnRenderCapabilityTierChanged;
            sh.SaveForExit += OnSaveForExit;
            Monitors_Grid.SizeChanged += new SizeChangedEventHandler(MonitorsPanel_SizeChanged);

            // Hold on to the switcher events server
            TopBarControl.SwitEventServer = m_SwitcherEventsServer;

            // The setting must equal "true" exactly. The top bar is cast with as, so a top bar of
            // any other type skips the tally watermark control, menu handler and toggle shortcut.
            if (Access.Setting("/features/enable_mext_skype_sources").Equals("true"))
            {
                ZennoniaTopBar zennoniaTopBar = ZennoNiaTopBar as ZennoniaTopBar;
                // Enable access to skype-specific controls.
                if (zennoniaTopBar != null)
                {
                    zennoniaTopBar.TallyWatermarkSwitching.Visibility = Visibility.Visible;
                    ZennoNiaTopBar.MenuController.TcMenuOptionChanged += OnTcMenuOptionChanged;
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut("skype_tally_onair_toggle", OnToggleTallyWatermark);
                }
            }

            // The output clones are assigned only while unset, so an existing collection is kept.
            if (TheOutputConfigPanel != null && TheOutputConfigPanel.NetoutOutputClones == null) TheOutputConfigPanel.NetoutOutputClones = _TcModel.NetOutOutputClones;
            // If either input clone list is unset, both are replaced together from the model.
            if (TheConfigPanel != null && (TheConfigPanel.NetoutInputClones == null || TheConfigPanel.NetoutDDRClones == null))
            {
                TheConfigPanel.NetoutInputClones = _TcModel.NetoutHwInputs;
                TheConfigPanel.NetoutDDRClones = _TcModel.NetoutDdrInputs;
            }



            if (TopBarControl.StreamingButton != null) TopBarControl.StreamingButton.RequestStreamSourceSetup += OnRequestOutputConfigReceived;

            // If the audio mixer does not exist yet, setup is deferred to the OnAudiomixerCreated
            // event through OnAnonReceiveLocalAdminRequest; otherwise it is set up immediately.
            if (AudioMixer == null)
            {
                m_TCHDCommand.OnAudiomixerCreated += OnAnonReceiveLocalAdminRequest;
            }
            else
            {
                SetUpAudiomixer();
            }
            if (!_isHLC100)
            {
                AttachMeGhostButtons();
            }


            // The guard flag is raised here, after the handlers above are attached. The remaining
            // steps still run within this same call.
            m_Loaded = true;


            //Attach Swit45 and VirualInputs to onKey SelectionChanged event.
            foreach (Components.UI.Shortcuts.Delegate @delegate in DelegateManager.DelegateList)
            {
                // Only the VirtualInputs, Swit45 and Tcs delegates forward their SelectionChanged
                // events to VirtualInputsDelegateSelectionChanged.
                if ((@delegate is VirtualInputsDelegate || @delegate is Swit45Delegate || @delegate is TcsDelegate))
                {
                    @delegate.SelectionChanged += VirtualInputsDelegateSelectionChanged;
                }
            }

            // FileList's shortcut attachment runs on a thread-pool task, so loading continues
            // without waiting for it and it may finish after this method returns.
            Task.Run(() =>
            {
                FileList.AttachToShortcut();
            });


            // The System.Timers.Timer fires every 2000 ms and, with its default AutoReset, keeps
            // firing until stopped. Elapsed is raised on a thread-pool thread, and the timer
            // itself is passed to the handler so the handler can act on it.
            Timer timer = new Timer( 2000 );
            timer.Elapsed += (s, args) => OnTimerOwnerElapsed(timer, s, args);

            timer.Start();




            // Whenever an ISourceService becomes available through the resolver, it is marked as
            // load-completed.
            ServiceResolver.AddServiceNotifier<ISourceService>(service =>
            {
                service.LoadCompleted = true;
            });



            // Post-load handlers and workspaces are initialized last, after every step above has
            // run.
            initHandlersAfterLoad();
            InitWorkspaces();

            Utilities.FrameworkDebugOutput("SETUP OnTCHDLoaded Completed", "STARTUP");
        }

        private void OnPreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicks anywhere in the window are forwarded to the LED control when one exists.
            if (m_LEDControl != null)
                m_LEDControl.UserClick();
        }

        void OnPreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The position is taken relative to the application's main window before it is passed
            // to the LED control.
            System.Windows.Point point = e.GetPosition(Application.Current.MainWindow);
            if (m_LEDControl != null)
                m_LEDControl.MouseMove(point);
        }

        /// <summary>
        /// Raised once the switcher view models exist. Each model gets a handler that updates the
        /// ISO monitors on pane-mode changes, and another that mirrors undo/redo availability onto
        /// the Undo and Redo buttons.
        /// </summary>
        private void Switcher_SwitcherViewModelsCreated(object sender, EventArgs e)
        {
            // I'm setting this up here BECAUSE the swit45delegate uses an isopreview event to execute an iso.  If the switmodel doesn't exist at that time and
            // the swit45delegate exists, it errors.



            Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.ForEach(switModel => switModel.SwitcherPaneModeChanged += (ss, ee) => { UpdateIsoMonitors(ee); });


            //Update Undo/Redo buttons per switcher connection
            Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.ForEach(switMod => switMod.UndoRedoChanged += (s, ee) =>
            {
                // Undo/redo events are acted on only after the switcher has finished loading and
                // only from the model connected to the switcher view. BeginInvokeIfNecessary moves
                // the button updates onto the UI thread.
                if (Components.UI.Switcher.Switcher.bFinishedLoading && switMod.ConnectedToSwitcherView)
                    NetUtilities.BeginInvokeIfNecessary(() =>
                    {
                        // None disables both buttons, Redo enables only Redo, Undo enables only
                        // Undo, and Both enables both. Each IsEnabled is written only when it
                        // differs from the target state.
                        if (ee.URA == UndoRedoChangedEventArgs.UndoRedoAction.None)
                        {
                            if (Undo.IsEnabled) Undo.IsEnabled = false;
                            if (Redo.IsEnabled) Redo.IsEnabled = false;
                        }
                        else if (ee.URA == UndoRedoChangedEventArgs.UndoRedoAction.Redo)
                        {
                            if (Undo.IsEnabled) Undo.IsEnabled = false;
                            if (!Redo.IsEnabled) Redo.IsEnabled = true;
                        }
                        else if (ee.URA == UndoRedoChangedEventArgs.UndoRedoAction.Undo)
                        {
                            if (!Undo.IsEnabled) Undo.IsEnabled = true;
                            if (Redo.IsEnabled) Redo.IsEnabled = false;
                        }
                        else if (ee.URA == UndoRedoChangedEventArgs.UndoRedoAction.Both)
                        {
                            if (!Undo.IsEnabled) Undo.IsEnabled = true;
                            if (!Redo.IsEnabled) Redo.IsEnabled = true;
                        }
                    });
            });

            // Express mode is decided from the first view model: it is true when
            // Main_Switcher_Area holds no SwitcherPaneView child, and false otherwise.
            var switViewModel = Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.First();
            if (switViewModel == null) { return; }
            var switViews = Main_Switcher_Area.Children.OfType<SwitcherPaneView>();
            //If no swit view is found, then Swit's in Express mode
            if (switViews.FirstOrDefault() != null) switViewModel.TheSwitcherPaneData.IsExpressMode = false;
            else switViewModel.TheSwitcherPaneData.IsExpressMode = true;
        }

        internal void SetupDelegateManager()
        {
            // With no switcher view models, nothing is added to DelegateManager. The PREVIZ model
            // is added only when it is non-null.
            if (Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.Count != 0)
            {
                DelegateManager.AddSwitcher(Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.First());
                //Initialize delegates in switcher.
                foreach (var switMod in Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels)
                    DelegateManager.AddSwitcher(switMod);
                //Initialize delegates on for PreViz Switchers if the switcher is connected.
                if (Components.UI.Switcher.Switcher.PREVIZSwitcherVIewModel != null) DelegateManager.AddSwitcher(Components.UI.Switcher.Switcher.PREVIZSwitcherVIewModel);
            }

            if (DelegateManager.SurfaceMenu != null)
            {
                // Every audio menu on the surface shares the same external-input audio controller
                // list, and every video menu shares the video list.
                foreach (AudioMenu audioMenu in DelegateManager.SurfaceMenu.Menus.OfType<AudioMenu>())
                    audioMenu.AudioSourceControllers = ExtInputAudioSourceControllerList;
                foreach (VideoMenu videoMenu in DelegateManager.SurfaceMenu.Menus.OfType<VideoMenu>())
                    videoMenu.VideoSourceControllers = ExtInputVideoSourceControllerList;
            }
        }

        void InitMacrosWindow()
        {
            if (m_MacrosInitialized) { return; }
        }


        public bool CreateMacroConfigurationEditor()
        {
            // The flag is set before the setting check, so after the first call every later call
            // returns false, even when that first call created no editor.
            if (m_MacrosInitialized) { return false; }

            bool bReturn = false;

            m_MacrosInitialized = true;

            if (Access.Setting("/features/use_legacykeyboard_manager") != "true")
            {
                // True is returned only on this path, where the legacy keyboard manager setting is
                // not "true" and a new MacrosExplorer is created.
                bReturn = true;

                m_Editor = new Components.UI.Macros.MacrosExplorer();

                // Telling this macro editor window to have the same owner as this main TCHDLive window prevents this
                // TCHD from staying on top of the rest of the editor window.
                // In W7 6.2 TCHD covered the keyboard editor window without this line.
                IntPtr ownerWindowHwnd = (IntPtr)_TcModel.DisplaySettings.SwitcherWindows.HwndPreviews;
                // The owner handle comes from the display settings' HwndPreviews value. When it is
                // non-zero, reflection writes it into Window's non-public _ownerHandle field on
                // the editor. When it is zero, the editor keeps no owner.
                if (ownerWindowHwnd != IntPtr.Zero)
                {
                    typeof(Window).InvokeMember("_ownerHandle",
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetField,
                        null, m_Editor, new object[] { ownerWindowHwnd });
                }
            }

            // False here means either the editor was already initialized or the legacy keyboard
            // manager is in use.
            return bReturn;
        }

        #endregion Macro-related details

    }
}
