/*
 * Partial window class that checks the display refresh rate, publishes shortcut and tally state to
 * monitored web pages, shuts the application down in a fixed order, and wires the audio mixer to
 * the output, record, streaming and preview controls. A background loop started elsewhere runs
 * UpdatePageThreadProc, taking queued items from _tallyCollections and turning them into page
 * updates and entries in a shared state configuration guarded by _ShortcutStatesFc4Lock.
 * CleanUpForExit is the shared shutdown path for CloseWindowWithoutPrompt and ForceLiveExit.
 * SetUpAudiomixer builds external audio output controllers from the active mixer preset and
 * subscribes handlers that keep preview audio sliders in step with mixer levels.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using FrameWork.Communication3.CLR;
using System.Xml;
using System.Security;


using FrameWork.Debug.CLR;
using FrameWork.Display.CLR;
using FrameWork.Versions.CLR;
using Components.UI.Switcher;
using Components.UI.Controls;
using Components.UI.Ext;
using Components.UI.VideoControls;
using Components.UI.Macros;
using Components.UI.Config;
using Components.UI.AudioMixer;
using Framework.UI.Admin;
using Framework.UI;
using System.Management;
using Framework.UI.Video;
using Components.UI.RemoteStreaming;
using Microsoft.Win32;
using FrameWork.Win32Utilities.CLR;
using Framework.UI.Video.WebServer;
using System.Runtime.CompilerServices;
using Framework.UI.Graphics;
using System.Xml;
using System.Collections;
using Components.UI.Styles;
using System.Xml.Serialization;
using System.Data;
using Components.UI.WindowedControls;
using FrameWork.Data;
using Framework.Versions;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Services;

namespace Modules.UI
{
    /// <summary>
    /// The Live Control app window.
    /// </summary>
    public partial class TCHDLive
    {
        #region 'outer ring' code 1) Hwnd and Windows Message processing; 2) core methods and eventhandlers 3) 'deeper' methods 4) Switcher functionality

        #region 1) Hwnd and Windows Message processing

        /// <summary>
        /// Compares every active display's refresh rate with the session frame rate and either
        /// warns or offers to change it. For example, a 59.94 frame rate rounds to a 60Hz target; a
        /// 50Hz display differs by 10 and has a ratio of about 0.83, so it fails; a 120Hz display
        /// has a ratio of 2.0, so it passes as a multiple; a 58Hz display differs by exactly 2 and
        /// fails.
        /// </summary>
        private void validateFreq()
        {
            int targetFreq = (int)Math.Round(Components.UI.Config.SwitcherProperties.Framerate);

            // The query is lazy LINQ, so it is evaluated again by each Any() and by the foreach,
            // reading the displays' current modes each time. A display fails only when it is off
            // by 2Hz or more and is not close to double the target or higher.
            IEnumerable<Display> displaysThatDontMatch = DisplayManager.ActiveDisplays.Where(x => Math.Abs(x.CurrentDisplayMode.Frequency - targetFreq) >= 2 && ((float)x.CurrentDisplayMode.Frequency / (float)targetFreq) < 1.95);

            // When the warning is turned off, a mismatch only produces a notification and no
            // dialog is shown.
            if (showFrequencyWarning() == false)
            {
                if (displaysThatDontMatch.Any())
                    NotificationSystem.Instance.AddMessage(string.Format("One or more display frequencies do not match the session's target frequency of {0}Hz.", targetFreq), PriorityLevel.High);
                return;
            }

            if (displaysThatDontMatch.Any())
            {
                IntPtr parent = (IntPtr)_TcModel.DisplaySettings.SwitcherWindows.HwndPreviews;
                OkCancelDialogLong dialog = new OkCancelDialogLong(string.Empty, "Display Frequency Validation", string.Format("One or more display frequencies do not match the session's target frequency of {0}Hz. This means that video playback will likely not look smooth.", targetFreq), string.Format("Would you like to change your monitor refresh rate to {0}Hz?", targetFreq), true, "Yes", "No");
                // The dialog is parented to the previews window handle from the display settings.
                DialogModel model = DialogModel.OpenDialog(dialog, null, ClickAwayMode.Default, null, true, parent);

                if (model.DialogResult.HasValue && model.DialogResult.Value)
                {
                    // Each failing display keeps its width and height and only its frequency is
                    // changed; a display that refuses gets its own notification showing its
                    // current frequency.
                    foreach(var displayThatDoesntMatch in displaysThatDontMatch)
                        if (displayThatDoesntMatch.SetResolutionAndFrequency(displayThatDoesntMatch.CurrentDisplayMode.Width, displayThatDoesntMatch.CurrentDisplayMode.Height, targetFreq) == false)
                            NotificationSystem.Instance.AddMessage(string.Format("Unable to adjust the display's frequency ({0}Hz) to match the session's target frequency ({1}Hz).", displayThatDoesntMatch.CurrentDisplayMode.Frequency, targetFreq), PriorityLevel.High);
                }
                else
                {
                    NotificationSystem.Instance.AddMessage(string.Format("One or more display frequencies do not match the session's target frequency of {0}Hz.", targetFreq), PriorityLevel.High);
                }

                // The opt-out box is read whatever the user answered, so choosing No and ticking
                // it still turns off later dialogs.
                if (((OkCancelDialogLong)model).DontBotherMe)
                {
                    disableFrequencyWarning();
                }
            }
        }

        private void OnRenderCapabilityTierChanged(object sender, EventArgs e)
        {
            // WPF keeps the rendering tier in the high word of RenderCapability.Tier, so shifting
            // by 16 gives 0, 1 or 2. Anything below 2, or a process forced to software rendering,
            // raises a critical notification.
            int tier = RenderCapability.Tier >> 16;
            if (tier < 2 || RenderOptions.ProcessRenderMode == RenderMode.SoftwareOnly)
            {
                NotificationSystem.Instance.AddMessage("Graphics card performance insufficient.", PriorityLevel.Critical);
            }
        }

        /// <summary>
        /// Brings the main window to the front. With evilly false, forcing is skipped when the
        /// active window is already the main window or the handle from GetParentHwnd; with evilly
        /// true it always forces. Activate and Focus run in both cases.
        /// </summary>
        private void FocusTriCasterWindow(bool evilly = false)
        {
            // Without an application or main window there is no handle to bring forward, so the
            // method does nothing.
            if (Application.Current == null || Application.Current.MainWindow == null)
                return;

            IntPtr activeApp = NativeMethods.GetActiveWindow();

            if (activeApp != IntPtr.Zero)
            {
                int length = NativeMethods.GetWindowTextLength(activeApp);
                StringBuilder str = new StringBuilder(length + 1);
                NativeMethods.GetWindowText(activeApp, str, str.Capacity);
            }

            IntPtr liveHandle = new WindowInteropHelper(Application.Current.MainWindow).Handle;

            bool checkState = evilly || ((activeApp != liveHandle) && (activeApp != GetParentHwnd()));
            if (checkState)
            {
                FrameWork.Display.CLR.Utilities.SetForegroundWindowEvil(liveHandle);
            }

            Activate();
            Focus();
        }

        /// <summary>
        /// Runs until m_ShuttingDown is set. Each pass is wrapped by the exception logger so a
        /// failing update is logged and the loop keeps going. The flag is only checked between
        /// passes, so a pass that is waiting for input keeps waiting until an item arrives.
        /// </summary>
        private void UpdatePageThreadProc()
        {
            while (!m_ShuttingDown)
            {
                Components.UI.Config.ExceptionLogger.PerformActionAndLogExceptions(UpdatePageProcessor);
            }
        }

        private void UpdatePageProcessor()
        {
            object parm;
            // TakeFromAny blocks until any of the collections in _tallyCollections has an item and
            // removes that one item.
            BlockingCollection<object>.TakeFromAny(_tallyCollections, out parm);

            // Feedback arguments become shortcut state updates, a string replaces the whole
            // "tally" page, and any other item type is dropped without effect.
            if (parm is Components.UI.Shortcuts.FeedbackEventArgs)
            {
                ProcessUpdateStateWebPage((Components.UI.Shortcuts.FeedbackEventArgs)parm);
            }
            else if (parm is string)
            {
                _pgDict.UpdatePage("tally", (string)parm);
            }
        }

        /// <summary>
        /// Public entry for replacing a monitored page's content directly, bypassing the queue.
        /// </summary>
        public void UpdatePage(string url, string content)
        {
            _pgDict.UpdatePage(url, content);
        }

        /// <summary>
        /// Trigger monitored web page update.
        /// </summary>
        /// <param name="sender">The update sender.</param>
        /// <param name="fargs">Update page information.</param>
        private void OnUpdateStateWebPage(object sender, Components.UI.Shortcuts.FeedbackEventArgs fargs)
        {
            // Only adds the arguments to _ShortcutStatesFc4Queue. The page and configuration work
            // happens later in ProcessUpdateStateWebPage, which runs when a FeedbackEventArgs is
            // taken by UpdatePageProcessor, so the thread that raised the event does none of it.
            _ShortcutStatesFc4Queue.Add(fargs);
        }

        /// <summary>
        /// Publishes one shortcut's state as the page "state.&lt;shortcut name&gt;" and records it
        /// in the shortcut state configuration. For example, ShortcutName "record" with an int
        /// Value of 1 stores Type "System.Int32" and Value "1"; a null Value stores empty strings
        /// for both, and a null sender is stored as the text "null".
        /// </summary>
        private void ProcessUpdateStateWebPage(Components.UI.Shortcuts.FeedbackEventArgs fargs)
        {
            _pgDict.UpdatePage("state." + fargs.ShortcutName, Components.UI.Shortcuts.ShortcutsServer.GenerateShortcutStateTag(fargs));

            // The lock covers both the lazy creation of the configuration and the edit, so two
            // callers cannot each create one or interleave their changes.
            lock (_ShortcutStatesFc4Lock)
            {
                if (_shortcutStateConfiguration == null)
                    _shortcutStateConfiguration = new Components.UI.Shortcuts.ShortcutStateConfiguration("ShortcutState.configuration");

                // The edit runs inside a change block and repeats until ChangedAndSync reports
                // success. The entry lookup sits inside the loop so each retry searches the
                // entries again instead of reusing an item from an attempt that did not sync.
                using (RootViewModel.ChangeBlock change = new RootViewModel.ChangeBlock(_shortcutStateConfiguration))
                {
                    do
                    {
                        // ToList takes a snapshot of the entries before filtering. Entries with a
                        // null name are skipped, and the match on the shortcut name is an exact,
                        // case-sensitive one.
                        var item = _shortcutStateConfiguration.Entries.ToList().Where(entry => entry != null && entry.Name != null && entry.Name.Equals(fargs.ShortcutName)).FirstOrDefault();

                        if (item == null)
                        {
                            // When no entry exists yet, a default item is appended and the last
                            // entry is taken as the new one.
                            _shortcutStateConfiguration.AddDefaultItemToList("Entries");
                            item = _shortcutStateConfiguration.Entries.Last();
                        }

                        item.Name = fargs.ShortcutName;
                        item.Sender = ((fargs.SenderName == null) ? "null" : fargs.SenderName);
                        item.Type = ((fargs.Value == null) ? "" : fargs.Value.GetType().ToString());
                        item.Value = ((fargs.Value == null) ? "" : fargs.Value.ToString());

                        TCHDLive.logger_state_set_trace.Trace(fargs.ShortcutName, fargs.ShortcutName + ":" + item.Sender, 1);
                    }
                    while (!_shortcutStateConfiguration.Owner.ChangedAndSync(change));
                }
            }
        }

        /// <summary>
        /// Coalesces full state changes into a single rebuild of the "shortcut_states" page. The
        /// timer is created once on the calling thread's dispatcher. It stops itself on its first
        /// tick, so changes that arrive while it is pending lead to one rebuild instead of many.
        /// </summary>
        private void OnFullStateChanged(object sender, EventArgs e)
        {
            if (_UpdateStateTimer == null)
            {
                _UpdateStateTimer = new DispatcherTimer();
                _UpdateStateTimer.Interval = TimeSpan.FromMilliseconds(1000);
                _UpdateStateTimer.Tick += (send, args) =>
                {
                    _UpdateStateTimer.Stop();
                    // The state dump is built and sent on the thread pool so the dispatcher thread
                    // is not held up by it.
                    Task.Run(() =>
                    {
                        _pgDict.UpdatePage("shortcut_states", Components.UI.Shortcuts.Shortcuts.GetShortcuts().GetShortcutStatesInfo().ToString());
                    });
                };
            }

            _UpdateStateTimer.Start();
        }

        #endregion 1) Hwnd and Windows Message processing

        #region 2) core methods and eventhandlers

        /// <summary>
        /// Clean up for exit. For the Live app, this includes stopping background processes and shutting down internal TriCaster systems.
        /// </summary>
        private void CleanUpForExit()
        {
            // exit monitoring macro
            using (Xml xml = new Xml("<exit />"))
            {
                // Sends an exit element to the configuration macro listener, ending macro
                // monitoring before anything else is torn down.
                xml.Send("Macro|listener:Configuration");
            }

            DisplayManager.DisplaySettingChanged -= OnDisplaySettingsChanged;

            // stop recording, if it is on.
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("record_toggle", new Components.UI.Shortcuts.ShortcutEventArgs { ShortcutName = "record_toggle", Value = 0 }, Components.UI.Shortcuts.ShortcutProcessing.BypassValidation);

            // stop stream, if it is anable.
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("streaming_toggle", new Components.UI.Shortcuts.ShortcutEventArgs { ShortcutName = "streaming_toggle", Value = 0 }, Components.UI.Shortcuts.ShortcutProcessing.BypassValidation);

            Components.UI.Shortcuts.Shortcuts.GetShortcuts().Shutdown();

            if (m_LEDControl != null) m_LEDControl.Shutdown();

            TopBarControl.ClipToPrimary(false);

            // The wait cursor stays set through the rest of shutdown; ForceLiveExit clears it
            // afterwards.
            Mouse.OverrideCursor = Cursors.Wait;

            _TcWndProc.CleanUpForExit();

            // Pane layout and scope settings are written with a final argument of false, before
            // the session is saved for exit.
            Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute("media_pane_height", MediaPane.Height.ToString(), false);
            Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute("me_pane_collapsed", (MePane.Visibility == Visibility.Collapsed).ToString(), false);
            Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute("scopes_waveform_brightness", _TcModel.DisplaySettings.Scopes.Waveform.Brightness.ToString(), false);
            Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute("scopes_waveform_show_source_video_colors", _TcModel.DisplaySettings.Scopes.Waveform.ShowSourceVideoColors.ToString(), false);
            Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute("scopes_waveform_color_r", _TcModel.DisplaySettings.Scopes.Waveform.Color.Red.ToString(), false);
            Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute("scopes_waveform_color_g", _TcModel.DisplaySettings.Scopes.Waveform.Color.Green.ToString(), false);
            Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute("scopes_waveform_color_b", _TcModel.DisplaySettings.Scopes.Waveform.Color.Blue.ToString(), false);
            Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute("scopes_vectorscope_brightness", _TcModel.DisplaySettings.Scopes.Vectorscope.Brightness.ToString(), false);
            Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute("scopes_vectorscope_show_source_video_colors", _TcModel.DisplaySettings.Scopes.Vectorscope.ShowSourceVideoColors.ToString(), false);
            Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute("scopes_vectorscope_color_r", _TcModel.DisplaySettings.Scopes.Vectorscope.Color.Red.ToString(), false);
            Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute("scopes_vectorscope_color_g", _TcModel.DisplaySettings.Scopes.Vectorscope.Color.Green.ToString(), false);
            Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute("scopes_vectorscope_color_b", _TcModel.DisplaySettings.Scopes.Vectorscope.Color.Blue.ToString(), false);
            Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute("scopes_row_number", _TcModel.DisplaySettings.Scopes.ScopesRowNumber.ToString(), false);
            Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute("scopes_source_type", _TcModel.DisplaySettings.Scopes.ScopesType.ToString(), false);
            Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute("scopes_output_num", _TcModel.DisplaySettings.Scopes.OutputNum.ToString(), false);

            // Cleared before Hide and the exit saves, so that later steps do not serialize again
            // on exit.
            _serializeOnExit = false;

            Hide();

            Components.UI.Config.SessionHandler.GetSessionHandler().TriggerSaveForExit();
            Components.UI.Config.UserHandler.GetUserHandler().TriggerSaveForExit();

            // Each external input's video delay is stored under its own key by position, such as
            // "VideoLatencySetting_0", "VideoLatencySetting_1" and so on; audio delays follow the
            // same pattern with "AudioLatencySetting_".
            for (int i = 0; i < ExtInputVideoSourceControllerList.Count; ++i)
            {
                string videoAppPrefKey = "VideoLatencySetting_" + i;
                Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute("Delay",
                   ExtInputVideoSourceControllerList[i].VideoDelay.ToString(), videoAppPrefKey, true);
            }

            for (int i = 0; i < ExtInputAudioSourceControllerList.Count; ++i)
            {
                string audioAppPrefKey = "AudioLatencySetting_" + i;
                Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute("Delay", ExtInputAudioSourceControllerList[i].AudioDelay.ToString(), audioAppPrefKey, true);
            }

            if (m_TitleEditor != null)
            {
                m_TitleEditor.Close();
            }

            // Signals the native hide event handle.
            NativeMethods.SetEvent(m_HideEvent);

            // The switcher is shut down before the cut to black, and the log is closed last so the
            // earlier steps can still log.
            Components.UI.Switcher.Switcher.SwitcherExit();

            Components.UI.Switcher.Switcher.CutToBlack();

            Log.Close();

            // Marks that cleanup has completed.
            m_HasCleanedUp = true;
        }

#endregion 2) core methods and eventhandlers

        #region 3) 'deeper' methods

        /// <summary>
        /// Sets the shutdown flag first, so the page update loop stops at its next check, then runs
        /// the full cleanup before closing the window.
        /// </summary>
        public void CloseWindowWithoutPrompt()
        {
            m_ShuttingDown = true;
            CleanUpForExit();
            Close();
        }

        /// <summary>
        /// Stores the process and optional arguments in fields; a null exitArgs is kept as null.
        /// </summary>
        public void SetProcessToLaunchOnExit(string processToLaunchOnExit, string exitArgs = null)
        {
            m_ProcessToLaunchOnExit = processToLaunchOnExit;
            m_ExitProcessArgs = exitArgs;
        }

        /// <summary>
        /// Runs the shared cleanup, then starts sp on the thread pool without awaiting it, and
        /// clears the wait cursor that CleanUpForExit set.
        /// </summary>
        private void ForceLiveExit()
        {
            CleanUpForExit();

            Task.Run( () => sp() );

            Mouse.OverrideCursor = null;
        }

        #endregion 3) 'deeper' methods

        #region 4) Switcher functionality

        /// <summary>
        /// Sets up the audio model
        /// </summary>
        private void SetUpAudiomixer()
        {
            // The Closed handler is removed before being added, so raising this request several
            // times still leaves only one subscription.
            AudioMixer.RequestHardwareConfigPopup += (sender, e) =>
            {
                if (TheOutputConfigPopup != null)
                {
                    TheOutputConfigPopup.IsOpen = true;
                    TheOutputConfigPopup.Closed -= FocusTriCasterWindowOnPopupClose;
                    TheOutputConfigPopup.Closed += FocusTriCasterWindowOnPopupClose;
                }
            };

            // Settings are compared with an exact, case-sensitive "true", so any other text counts
            // as off.
            if (FrameWork.Versions.CLR.Access.Setting("/audio/uses_mobo_out_as_phones").Equals("true"))
            {
                // Set up external output on motherboard output
                m_ExternalOutputPhoneController = new ExternalOutputPhoneController(this);
            }

            // Input controllers are built when either setting is on; output controllers are added
            // further down only when the outputs setting is on.
            if (FrameWork.Versions.CLR.Access.Setting("/features/audio_inputs_out_to_ext").Equals("true") || FrameWork.Versions.CLR.Access.Setting("/features/audio_outputs_out_to_ext").Equals("true"))
            {
                foreach (var inp in AudioMixer.AudioMixerConfig.ActivePreset.Inputs)
                {
                    if (inp.InputType == (FrameWork.Data.AudioMixer.ui_configuration.Types.input_type)FrameWork.Data.AudioMixer.constants.InputStreamType.INPUT_EXTERNAL)
                    {
                        // External inputs take the current list count as their index and copy the
                        // mixer input's index into TeeIndex.
                        int index = m_ExtOutputAudioSourceControllerList.Count;
                        var extSourceController = new ExternalOutputSourceController(this, index, inp.Id.ToLower(), ExternalOutputSourceController.ExtOutModelType.LiveAudio, false, true, true, inp.Id.ToLower()/*because id is category_[index]*/);
                        extSourceController.TeeIndex = inp.Index;
                        m_ExtOutputAudioSourceControllerList.Add(extSourceController);
                    }
                    else if (inp.InputType == (FrameWork.Data.AudioMixer.ui_configuration.Types.input_type)FrameWork.Data.AudioMixer.constants.InputStreamType.INPUT_TRICASTER)
                    {
                        // Inputs from the switcher's own sources are only added when their id
                        // starts with sound, effects or ddr, ignoring case; any other id is
                        // skipped.
                        int index = m_ExtOutputAudioSourceControllerList.Count + 1;

                        // this "sound" type apparently covers both the stage and 4 derivatives of the local stage (taken or non-existent), but is mis-named upstream (or so it seems)
                        if (inp.Id.StartsWith("sound", StringComparison.OrdinalIgnoreCase))
                        {
                            m_ExtOutputAudioSourceControllerList.Add(new ExternalOutputSourceController(this, index, inp.Id.ToLower(), ExternalOutputSourceController.ExtOutModelType.LiveAudio, false, true, true, inp.Id.ToLower()/*because id is category_[index]*/));
                        }
                        else if (inp.Id.StartsWith("effects", StringComparison.OrdinalIgnoreCase))
                        {
                            m_ExtOutputAudioSourceControllerList.Add(new ExternalOutputSourceController(this, index, inp.Id.ToLower(), ExternalOutputSourceController.ExtOutModelType.LiveAudio, false, true, true, inp.Id.ToLower()/*because id is category_[index]*/));
                        }
                        else if (inp.Id.StartsWith("ddr", StringComparison.OrdinalIgnoreCase))
                        {
                            // The number after "ddr" is 1-based, so it is decremented: "ddr2"
                            // gives "2", then 1 as TeeIndex. An id whose remainder does not parse
                            // as a number gets no controller.
                            string s = ControlsHelper.RemoveStrFromBeginning(inp.Id.ToLower(), "ddr");
                            int i = 0;

                            if (int.TryParse(s, out i))
                            {
                                i--;
                                var extsc = new ExternalOutputSourceController(this, index, inp.Id.ToLower(), ExternalOutputSourceController.ExtOutModelType.LiveAudio, false, true, true, inp.Id.ToLower()/*because id is category_[index]*/);
                                extsc.TeeIndex = i; // The ddr index should correspond to the source indexing scheme.
                                m_ExtOutputAudioSourceControllerList.Add(extsc);
                            }
                        }
                    }
                }
                if (FrameWork.Versions.CLR.Access.Setting("/features/audio_outputs_out_to_ext").Equals("true"))
                {
                    foreach (var outp in AudioMixer.AudioMixerConfig.ActivePreset.Outputs)
                    {
                        int index = m_ExtOutputAudioSourceControllerList.Count + 1;
                        m_ExtOutputAudioSourceControllerList.Add(new ExternalOutputSourceController(this, index, outp.Id.ToLower(), ExternalOutputSourceController.ExtOutModelType.LiveAudio, false, true, true, outp.Id.ToLower()/*because id is category_[index]*/));
                    }
                }

                // Runs once after the list is fully built from the active preset.
                HandleExtOutputAudioSourceChanges();

            }

            // OutputConfigPanel
            AudioMixer.DisplayNamesChanged += (ss, ee) =>
                {
                    for (int i = 0; i < AudioMixer.InputNames.Count(); i ++)
                        TheOutputConfigPanel.SetAudioInputName(i, AudioMixer.InputNames[i]);
                };

            for (int i = 0; i < AudioMixer.InputNames.Count(); i ++)
                TheOutputConfigPanel.SetAudioInputName(i, AudioMixer.InputNames[i]);

            // set the audiomixer to be bound to the talent VU meter
            m_LowerTabPane.AudioMixer = this.AudioMixer;

            // TeeManager - tell the Audiomixer where its TeeManager is, so it can appropriately handle passthrough
            AudioMixer.TeeManager = m_TeeConfig.MainTeeMgr;

            // TCHD needs to tell the TheOutputConfigPanel where its audiomixer is, so AmLed shortcuts can find it
            TheOutputConfigPanel.AudioOutputMgr = AudioMixer;
            TheOutputConfigPanel.AudioMixer = AudioMixer;
            // Runs only after the output config panel has been given its mixer.
            CreateProcessAutoPlayIfNecessary();

            // TCHD needs to inform its Record UI element who their record configuration panel is,
            // so that it can find it and receive capacity notifications during record.
            if (TopBarControl.RecordConfig != null)
            {
                ZennoNiaTopBar.RecordConfig.AudioMixer = AudioMixer;
                ZennoNiaTopBar.RecordConfig.OutputConfigPanel = TheOutputConfigPanel;
            }

            // TCHD needs to tell its streaming button UI instance (if it has one) where its audiomixer is, 
            // so that it can bind to the audio mixer TVU meter
            if (TopBarControl.StreamingButton != null)
            {
                TopBarControl.StreamingButton.AudioMixer = AudioMixer;
            }

            TopBarControl.Audiomixer = AudioMixer;
            // Autoplay on the M/Es is marked disabled whenever the top bar's menu option for it is
            // not set.
            processAutoPlay.IsOptionEnableAutoplayOutOnMEsDisabled = !TopBarControl.GetOption(MenuOption.EnableMeAutoplayOut);

            if (m_LEDControl != null) m_LEDControl.AudioMixer = this.AudioMixer;

            int verticalConfigColumnsCount = Components.UI.Switcher.Switcher.TheColumnList.CountOfType(Components.UI.Switcher.Interfaces.Constants.ColumnType.VerticalConfiguration);

            var audioManager = new SDIAudioManager(m_ColumnList.CountOfType(Components.UI.Switcher.Interfaces.Constants.ColumnType.VerticalConfiguration));

            audioManager.AudioMixer = AudioMixer;

            // Each handler captures its own loop variable, so every lambda compares against the
            // index of the input it was attached to.
            foreach (var input in AudioMixer.AudioMixerConfig.ActivePreset.Inputs)
            {
                input.ConfigRequest += OnAudioConfigRequest;
                input.InputChanged += (sender, args) =>
                {
                    // Only pre-mute and pre-fader level changes update the sliders. Previews whose
                    // audio comes from a player-type source and whose audio row equals this
                    // input's index get the input's fader level in dB.
                    if (args.Type == AudioConfigChangedEventArgs.ChangedType.PreMute
                        || args.Type == AudioConfigChangedEventArgs.ChangedType.PreFaderLevel)
                    {
                        foreach (OpenGLPreview video in m_PreviewRECTS)
                        {
                            if (video.VideoSource != null)
                            {
                                bool found = video.VideoSource.AudioType == FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum.SOURCE_PLAYER
                                    || video.VideoSource.AudioType == FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum.SOURCE_DDR_VIDEOPLAYER_EVICTABLE_WITH_AUDIO
                                    || video.VideoSource.AudioType == FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum.SOURCE_DDR_VIDEOPLAYER_UNEVICTABLE_WITH_AUDIO
                                    || video.VideoSource.AudioType == FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum.SOURCE_MEDIA_PLAYER
                                    || video.VideoSource.AudioType == FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum.SOURCE_LIVEBLANK;

                                if (found && video.VideoSource.AudioRowNum == input.Index)
                                {
                                    video.VideoSource.WindowSettings.UpdateAudioSliderDbVisual(input.FaderLevelDb);
                                }
                            }
                        }
                    }
                };

                // A ddr input such as "DDR1" attaches OnDDRAudioSlider to the shortcut
                // "ddr1_audio_delay".
                if (input.Id.ToLower().StartsWith("ddr"))
                {
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(input.Id.ToLower() + "_audio_delay", OnDDRAudioSlider);
                }
            }

            foreach (var output in AudioMixer.AudioMixerConfig.ActivePreset.Outputs)
            {
                // For previews fed from external inputs, DDRs, the recorder or keyers, the row is
                // mapped to a logical output id. A match on both id and changed index uses the
                // output's level; otherwise an input with that id and index is tried instead.
                output.OutputChanged += (sender, args) =>
                {
                    if (args.Type == AudioConfigChangedEventArgs.ChangedType.PreMute
                        || args.Type == AudioConfigChangedEventArgs.ChangedType.PreFaderLevel)
                    {
                        foreach (OpenGLPreview video in m_PreviewRECTS)
                        {
                            bool found = video.VideoSource.AudioType == FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum.SOURCE_DDR
                                      || video.VideoSource.AudioType == FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum.SOURCE_EXTERNAL_INPUT
                                      || video.VideoSource.AudioType == FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum.SOURCE_RECORDER
                                      || video.VideoSource.AudioType == FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum.SOURCE_EXTERNAL_INPUT_2
                                      || video.VideoSource.AudioType == FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum.SOURCE_SPORTS2_KEYER
                                      || video.VideoSource.AudioType == FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum.SOURCE_SPORTS2_KEYER_2;

                            if (found)
                            {
                                string outputId = AudioMixer.GetLogicalOutput(video.VideoSource.AudioRowNum);

                                var o = AudioMixer.AudioMixerConfig.ActivePreset.Outputs.Where(outp => outp.Id == outputId).FirstOrDefault();
                                if (o != null && o.Index == args.Index)
                                    video.VideoSource.WindowSettings.UpdateAudioSliderDbVisual(o.FaderLevelDb);
                                else
                                {
                                    var i = AudioMixer.AudioMixerConfig.ActivePreset.Inputs.Where(inp => inp.Id == outputId).FirstOrDefault();
                                    if (i != null && i.Index == args.Index)
                                        video.VideoSource.WindowSettings.UpdateAudioSliderDbVisual(i.FaderLevelDb);
                                }
                            }
                        }
                    }
                };
            }

            // Sets every preview slider from the mixer's current levels once, since the handlers
            // above only react to later changes.
            foreach (var video in m_PreviewRECTS)
                UpdateAudioSliderFromMixer(video);
        }

        /// <summary>
        /// Applies a DDR audio delay shortcut. Only double values are handled; other types are
        /// ignored. DDRs come from the lower tab pane, or an empty list when it or its list is
        /// missing.
        /// </summary>
        private void OnDDRAudioSlider(object sender, Components.UI.Shortcuts.ShortcutEventArgs e)
        {
            object v = e.Value;
            if (v is double)
            {
                double dv = (double)v;

                var ddrs = (m_LowerTabPane != null && m_LowerTabPane.DdrList != null) ? m_LowerTabPane.DdrList.Select(x => x.Ddr).ToList() : new List<Components.UI.DDR.DDR>();

                foreach (var ddr in ddrs)
                {
                    // A DDR is chosen when the shortcut name begins with its shortcut prefix, so
                    // for a prefix of "ddr1" the shortcut "ddr1_audio_delay" matches.
                    if (ddr.Model != null && e != null && ddr.Model != null && e.ShortcutName.StartsWith(ddr.Model.ShortcutPrefix))
                    {
                        object r = e.Value;
                        if (r is double)
                        {
                            double rv = (double)r;

                            // Sends the delay to the DDR, then stores the same value as the
                            // shortcut's state so the state reflects what was applied.
                            ddr.Model.NLESendAudioDelay(rv);
                            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState(e.ShortcutName, rv);
                        }
                    }
                }
            }
        }

        #endregion 4) Switcher functionality

        #endregion
    }
}
