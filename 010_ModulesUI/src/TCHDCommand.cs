/*
 * Receives XML messages on a named communication point and applies them to the running WPF
 * application. An "exit" message closes the parent window on the UI thread and then shuts down the
 * dispatcher and application. A "config" message is read section by section into static
 * configuration components and into the parent TCHDLive object's collections and view models.
 * Steps that build UI-bound objects are queued onto the dispatcher and may run after ProcessXml
 * returns, while the rest runs on the calling thread. When a config message is done,
 * HasFinishedProcessing becomes true, OnConfigProcessed fires and the directories-set notification
 * follows.
 */
using FrameWork.Communication3.CLR;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;

using Components.UI.Switcher;
using FW = global::FrameWork;
using vidcon = Components.UI.VideoControls;
using aar = Components.UI.AudioMixer;
using io = System.IO;

using KeyboardShortcuts = Components.UI.Shortcuts.Shortcuts;
using Components.UI.Shortcuts;

namespace Modules.UI
{
    /// <summary>
    /// Handler attached to one communication point; the ProcessXml override is where each incoming
    /// message arrives.
    /// </summary>
    public class TCHDCommand : CommunicationsServerInterface
    {
        /// <summary>
        /// Stays false until a "config" message has been processed to the end; an "exit" message
        /// never sets it.
        /// </summary>
        public bool HasFinishedProcessing
        {
            get
            {
                return m_hasFinishedProcessing;
            }
        }

        #region Data Link State

        /// <summary>
        /// Returns the instance fetched once from GetDataLinkStateData when this object is
        /// constructed.
        /// </summary>
        public Framework.UI.Video.DataLink.DataLinkStateData DataLinkState { get { return _DataLinkState; } }
        /// <summary> Indicates the current state of the status feedback returned by hardware or software components in use behind the GUI this represents. </summary>
        private Framework.UI.Video.DataLink.DataLinkStateData _DataLinkState = Framework.UI.Video.DataLink.DataLinkStateData.GetDataLinkStateData();

        #endregion Data Link State

        #region App Start/Stop Event

        /// <summary> Notifies subscribers when the TC2 engine has completed configuration applications. </summary>
        public event EventHandler OnConfigProcessed;

        /// <summary>
        /// Raised on the UI thread with the newly built audio mixer as sender, once for each
        /// audiomixer_config element in a config message.
        /// </summary>
        public event EventHandler OnAudiomixerCreated;

        #endregion App Start/Stop Event

        /// <summary>
        /// Created in the constructor with this object as its handler, which is how ProcessXml
        /// receives messages.
        /// </summary>
        private FrameWork.Communication3.CLR.Server m_server = null;
        /// <summary>
        /// Parent whose windows, collections and view models the messages act on; every config step
        /// dereferences it.
        /// </summary>
        private TCHDLive m_par = null;
        /// <summary>
        /// Set only at the end of the config branch and never reset here.
        /// </summary>
        private bool m_hasFinishedProcessing = false;

        /// <summary>
        /// Binds a server to the named communication point with this object as handler, then keeps
        /// the parent for later messages.
        /// </summary>
        public TCHDCommand(string CommPointName, TCHDLive par)
        {
            m_server = new FrameWork.Communication3.CLR.Server(CommPointName, this);
            m_par = par;
        }

        /// <summary>
        /// Parses the message text and branches on the root element name; any name other than
        /// "exit" or "config" falls through with no effect. The config branch first gathers file
        /// names and directory kinds from several sections into locals, and only resolves them into
        /// files once every section has been read.
        /// </summary>
        public override void ProcessXml(FrameWork.Communication3.CLR.Xml p_msg)
        {
            // Becomes true only when a shortcuts config file is found on disk; it decides between
            // the success log and the message box.
            bool bFound = false;
            string sSeparateVGAHwnd = null;
            // Set on entry to the config branch, so the file-loading block guarded by it always
            // runs for a config message.
            bool hasConfig = false;
            // respCmd and cmdCmd come from shortcuts_config children; the filename locals come
            // from the "filename" attribute of their sections and stay null when that attribute is
            // absent.
            string respCmd = null, cmdCmd = null,
             ShortcutsConfigFilename = null,
             kybd_filename = null,
             ext_filename = null,
             filebrowser_filename =  null,
            product_surface_filename = null;

            // Each directory kind starts as NONE and changes only when its section carries a "dir"
            // attribute.
            Components.UI.Config.DirectoryProperties.ShortcutType c_shortcutType = Components.UI.Config.DirectoryProperties.ShortcutType.NONE;
            Components.UI.Config.DirectoryProperties.ShortcutType kybd_shortcutType = Components.UI.Config.DirectoryProperties.ShortcutType.NONE;
            Components.UI.Config.DirectoryProperties.ShortcutType ext_shortcutType = Components.UI.Config.DirectoryProperties.ShortcutType.NONE;
            Components.UI.Config.DirectoryProperties.ShortcutType filebrowser_shortcutType = Components.UI.Config.DirectoryProperties.ShortcutType.NONE;
            Components.UI.Config.DirectoryProperties.ShortcutType pb_surface_shortcutType = Components.UI.Config.DirectoryProperties.ShortcutType.NONE;

            // XElement.Parse throws on malformed text, and nothing here catches it, so the
            // exception leaves ProcessXml.
            XElement msg = XElement.Parse(p_msg.GetDataString());

            // Exit path: close the window, then tear down the dispatcher and the application.
            if (msg.Name == "exit")
            {
                // The window is closed only if a parent exists and has not already cleaned up;
                // Invoke blocks this thread until the close has run on the UI thread.
                if (m_par != null && !m_par.HasCleanedUp)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (m_par != null) m_par.CloseWindowWithoutPrompt();
                    }));
                }

                // The handler is attached before shutdown is requested so it is in place when
                // ShutdownFinished fires; it flags the exit and then shuts down the Application.
                Application.Current.Dispatcher.ShutdownFinished += (object sender, EventArgs args) =>
                {
                    Framework.UI.NetUtilities.ApplicationExited = true;
                    Application.Current.Shutdown();
                };
                // Requests dispatcher shutdown asynchronously at Send priority, so this call
                // returns before shutdown finishes.
                Application.Current.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Send);
            }
            else
            if (msg.Name == "config")
            {
                // Marks that a config message is being handled; see the guarded block near the
                // end.
                hasConfig = true;

                // Stored in application properties near the end, and only when it is non-empty.
                if (msg.HasAttribute("separate_vga_hwnd"))
                    sSeparateVGAHwnd = (string)msg.Attribute("separate_vga_hwnd");

                FW.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Input Config", "STARTUP");
                // Each input_config element is passed together with the first audiomixer_config
                // element; msg.Element gives null when there is none.
                foreach (XElement iConfig in msg.Elements("input_config"))
                {
                    Components.UI.Switcher.InputConfiguration.SetupInputConfig(
                        iConfig, msg.Element("audiomixer_config"));
                    Components.UI.Macros.Input.KeyboardConfiguration.SetInputConfiguration(iConfig);
                }
                FW.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Audio Mixer Config", "STARTUP");
                // Each audiomixer_config element queues its own mixer build, and each build
                // replaces m_par.AudioMixer, so with several elements the last queued one is what
                // remains.
                foreach (XElement iConfig in msg.Elements("audiomixer_config"))
                {
                    // Running it on UI thread is safer, since we have to create an
                    // XCSharpTee object, which will get a CAirframe object via a
                    // static call.  If an app is calling the MessageQueue thread,
                    // this conflicts because AF is already accessed there.

                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        // Built on the UI thread from this element and the parent's external input
                        // and output audio controller lists.
                        m_par.AudioMixer = new aar::AudioMixer4(iConfig,
                            m_par.ExtInputAudioSourceControllerList,
                            m_par.ExtOutputAudioSourceControllerList);

                        // Subscribers receive the mixer itself as sender.
                        if (OnAudiomixerCreated != null)
                            OnAudiomixerCreated(m_par.AudioMixer, EventArgs.Empty);

                        // The mixer is handed to the delegate manager only for this one product
                        // type, and only if the manager already exists when this queued action
                        // runs.
                        if (FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.TC_HD_LIVE
                            && m_par.DelegateManager != null)
                            m_par.DelegateManager.AudioMixer = m_par.AudioMixer;
                    }));
                }
                FW.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Switcher Columns Config", "STARTUP");
                // Button order is applied once for each switcher_column_config element, in
                // document order.
                foreach (XElement switcher_config in msg.Elements("switcher_column_config"))
                {
                    Components.UI.Switcher.InputConfiguration.SetupInputSwitcherBtnOrder(switcher_config);
                }
                FW.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Switcher Cross Point Config", "STARTUP");
                // Cross-point layout is applied once for each element, in document order.
                foreach (XElement switcher_config in msg.Elements("switcher_cross_point_button_layout_config"))
                {
                    Components.UI.Switcher.InputConfiguration.SetupCrossPointInputSwitcherBtnOrder(switcher_config);
                }
                FW.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Mappable Hardware Config", "STARTUP");
                // Each mappable_hardware_config element initializes the shared hardware input list
                // in turn.
                foreach (XElement mappable_config in msg.Elements("mappable_hardware_config"))
                {
                    HwInputList.Instance.InitializeWithConfig(mappable_config);
                }
                // Read after all mappable elements are loaded, so the count reflects every one of
                // them.
                vidcon.AppDesktop.AppModel.SetNumHWInputs(HwInputList.Instance.Count);

                FW.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Network Output Config", "STARTUP");
                // Each network_output_config element fills both the output view model and the
                // record view model, then queues service registration.
                foreach (XElement networkOutputConfig in msg.Elements("network_output_config"))
                {
                    // The setting string is parsed as a bool. "true" or "false" in any case gives
                    // that value, and anything else, including null, leaves showBnc true. For
                    // example, "False" gives false, so no output gets HasBnc or HasHdmi set below.
                    var showHdmi = FW.Versions.CLR.Access.Setting("/output_hw/is_enabled");
                    var showBnc = true;
                    if (!Boolean.TryParse(showHdmi, out showBnc))
                        showBnc = true;

                    // Edits go inside a change block, and the do/while repeats the whole pass
                    // until ChangedAndSync reports success. Repeating is harmless because outputs
                    // are reused by index and every list add is guarded by Contains.
                    using (var outputChangeBlock = new Framework.UI.Video.RootViewModel.ChangeBlock(m_par.NetworkOutputConfiguration))
                    {
                        do
                        {
                            // The index restarts on each pass, so the nth netout element always
                            // maps to Outputs[n].
                            int netoutIdx = 0;
                            foreach (var netoutElem in networkOutputConfig.Elements("netout"))
                            {
                                // Trigger adding a new "page" consisting of the output settings
                                // and the upload settings for that output.
                                while (m_par.NetworkOutputConfiguration.Outputs.Count < netoutIdx + 1)
                                    m_par.NetworkOutputConfiguration.AddDefaultItemToList("Outputs", null);
                                // The loop above guarantees Count is at least netoutIdx + 1, so
                                // this index is valid. For example, 3 netout elements and 1
                                // existing output add 2 defaults over the first three iterations.
                                var output = m_par.NetworkOutputConfiguration.Outputs[netoutIdx];
                                // Takes the label attribute, or "(i)" when it is missing.
                                output.Id = (string)netoutElem.Attribute("label") ?? "(i)";

                                // BNC wins over HDMI when both are "true", and both need showBnc.
                                // These flags are only ever set to true here, never cleared.
                                var has_bnc = (string)netoutElem.Attribute("has_bnc");
                                var has_hdmi = (string)netoutElem.Attribute("has_hdmi");
                                if (String.Equals(has_bnc, "true", StringComparison.OrdinalIgnoreCase) && showBnc)
                                    output.HasBnc = true;
                                else if (String.Equals(has_hdmi, "true", StringComparison.OrdinalIgnoreCase) && showBnc)
                                    output.HasHdmi = true;

                                // Hardware-input outputs are listed once in NetoutHwInputs and
                                // disabled, and every other type is enabled.
                                if ("hardware_input".Equals((string)netoutElem.Attribute("type"),
                                                                StringComparison.OrdinalIgnoreCase))
                                {
                                    if (!m_par.NetoutHwInputs.Contains(output))
                                        m_par.NetoutHwInputs.Add(output);
                                    output.IsEnabled = false;
                                }
                                else
                                { // for the desktop app
                                    output.IsEnabled = true;
                                }

                                // A netout has a single "type" attribute, so at most one of the
                                // following lists receives it; Contains keeps repeated passes or
                                // messages from adding duplicates.
                                if ("output_clone".Equals((string)netoutElem.Attribute("type"),
                                                                StringComparison.OrdinalIgnoreCase))
                                {
                                    if (!m_par.NetoutOutputClones.Contains(output))
                                        m_par.NetoutOutputClones.Add(output);
                                }
                                //else if desktop app does contain ddr and buffer inputs "ddr" and "buffer"
                                if ("ddr".Equals((string)netoutElem.Attribute("type"),
                                                    StringComparison.OrdinalIgnoreCase))
                                {
                                    // Collected for the ddr type.
                                    if (!m_par.NetoutDdrInputs.Contains(output))
                                        m_par.NetoutDdrInputs.Add(output);
                                }
                                if ("buffer".Equals((string)netoutElem.Attribute("type"),
                                                    StringComparison.OrdinalIgnoreCase))
                                {
                                    // Collected for the buffer type.
                                    if (!m_par.NetoutBfrInputs.Contains(output))
                                        m_par.NetoutBfrInputs.Add(output);
                                }

                                // Advances only after the element is fully applied, keeping
                                // element and list index aligned.
                                ++netoutIdx;
                            }
                        } while (!m_par.NetworkOutputConfiguration.Owner.ChangedAndSync(outputChangeBlock))
                            ;

                    }
                    // Same index mapping for recorders, inside its own change block and retry
                    // loop; only hardware_input and output_clone are sorted into lists.
                    using (var recordChangeBlock = new Framework.UI.Video.RootViewModel.ChangeBlock(m_par.RecordConfiguration))
                    {
                        do
                        {
                            int netoutIdx = 0;
                            foreach (var netoutElem in networkOutputConfig.Elements("netout"))
                            {
                                // Grows Recorders with default items until index netoutIdx exists.
                                while (m_par.RecordConfiguration.Recorders.Count < netoutIdx + 1)
                                    m_par.RecordConfiguration.AddDefaultItemToList("Recorders", null);
                                // Recorder n pairs with netout element n, just as Outputs[n] does
                                // above.
                                var recorder = m_par.RecordConfiguration.Recorders[netoutIdx];

                                if ("hardware_input".Equals((string)netoutElem.Attribute("type"),
                                                                StringComparison.OrdinalIgnoreCase))
                                {
                                    // Listed once; this list's size later becomes
                                    // NumberOfHardwareInputs.
                                    if (!m_par.RecorderHwInputs.Contains(recorder))
                                        m_par.RecorderHwInputs.Add(recorder);
                                }
                                if ("output_clone".Equals((string)netoutElem.Attribute("type"),
                                                                StringComparison.OrdinalIgnoreCase))
                                {
                                    // Listed once; the record service below takes only a leading
                                    // subset of these.
                                    if (!m_par.RecorderOutputClones.Contains(recorder))
                                        m_par.RecorderOutputClones.Add(recorder);
                                }
                                // Kept in step with the output pass so both view models index the
                                // same elements.
                                ++netoutIdx;
                            }
                        } while (!m_par.RecordConfiguration.Owner.ChangedAndSync(recordChangeBlock));
                    }
                    //NumberOfHardwareInputs should be net_config.Hardware (2), but because this happens too early,
                    //it gets set by counting the elements of the netout tag -- The default is 2
                    Components.UI.Config.SwitcherProperties.NumberOfHardwareInputs = m_par.RecorderHwInputs.Count;
                    // Initialize the specific NetOutput services.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        // The notifier reads the parent's lists when an IRecordService becomes
                        // available, not at registration. Output clones are cut to the first
                        // NumberOfNetworkOutputs entries, and hardware inputs are passed in full.
                        Components.UI.Services.Interfaces.Services.ServiceResolver.AddServiceNotifier(
                            (Components.UI.Services.Interfaces.Services.IRecordService service) =>
                            {
                                service.NetworkOutputRecorders = m_par.RecorderOutputClones
                                                                    .Take(Components.UI.VideoControls.Interfaces.Constants.NumberOfNetworkOutputs)
                                                                    .ToArray();
                                service.NetworkInputRecorders = m_par.RecorderHwInputs.ToArray();
                                service.OutputRecordViewModel = m_par.RecordConfiguration;
                            });

                        // Registered with array snapshots of the lists as they are when this
                        // queued action runs.
                        Components.UI.Record.GrabConfigurationData.RegisterNetworkOutputs(
                            m_par.NetoutOutputClones.ToArray(),
                            m_par.NetoutHwInputs.ToArray());

                        // Called last in the queued action, after the notifier and the
                        // registration.
                        Components.UI.Switcher.Switcher.OnNetworkRecorderInitialized();
                    }));
                }

                // Only "settings" children of each output_format element are read, and each valid
                // one overwrites the switcher properties set by the one before it.
                FW.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Output Formats Config", "STARTUP");
                foreach (XElement iFormat in msg.Elements("output_format"))
                {
                    foreach (XElement iConfig in iFormat.Elements())
                    {
                        if (iConfig.Name == "settings")
                        {
                            // Numeric fields default to 0; the check further down skips the
                            // element if the required ones stay at 0.
                            int xres = 0;
                            int yres = 0;
                            int framerate_n = 0;
                            int framerate_d = 0;
                            bool interlaced = false;
                            int aspectRatio_n = 0;
                            int aspectRatio_d = 0;
                            bool isPAL = false;
                            bool vectorScope75satIsEnabled = true;
                            bool waveFormPedestalIsEnabled = true;

                            // Convert.ToInt32 throws on a non-numeric attribute, and nothing
                            // around these calls catches it.
                            if (iConfig.HasAttribute("xres"))
                                xres = Convert.ToInt32((string)iConfig.Attribute("xres"));
                            if (iConfig.HasAttribute("yres"))
                                yres = Convert.ToInt32((string)iConfig.Attribute("yres"));
                            if (iConfig.HasAttribute("frame_rate_numerator"))
                                framerate_n = Convert.ToInt32((string)iConfig.Attribute("frame_rate_numerator"));
                            if (iConfig.HasAttribute("frame_rate_denominator"))
                                framerate_d = Convert.ToInt32((string)iConfig.Attribute("frame_rate_denominator"));
                            if (iConfig.HasAttribute("aspect_ratio_numerator"))
                                aspectRatio_n = Convert.ToInt32((string)iConfig.Attribute("aspect_ratio_numerator"));
                            if (iConfig.HasAttribute("aspect_ratio_denominator"))
                                aspectRatio_d = Convert.ToInt32((string)iConfig.Attribute("aspect_ratio_denominator"));
                            if (iConfig.HasAttribute("encoding_system"))
                            {
                                // Compared lower-cased. NTSC keeps both scope options on, the
                                // NTSC-J spellings turn the pedestal off, and PAL turns both off
                                // and sets isPAL. An unknown value keeps the defaults: not PAL and
                                // both options on.
                                var encodingSystem = ((string)iConfig.Attribute("encoding_system")).ToLower();
                                if (encodingSystem == "ntsc")
                                {
                                    isPAL = false;
                                    vectorScope75satIsEnabled = true;
                                    waveFormPedestalIsEnabled = true;
                                }
                                if (encodingSystem == "ntscj" || encodingSystem == "ntsc-j" || encodingSystem == "ntsc_j")
                                {
                                    isPAL = false;
                                    vectorScope75satIsEnabled = true;
                                    waveFormPedestalIsEnabled = false;
                                }
                                if (encodingSystem == "pal")
                                {
                                    isPAL = true;
                                    vectorScope75satIsEnabled = false;
                                    waveFormPedestalIsEnabled = false;
                                }
                            }
                            // Read after the encoding system, so explicit attributes override the
                            // values that system implied.
                            if (iConfig.HasAttribute("vectorscope_75_sat"))
                                vectorScope75satIsEnabled = Convert.ToBoolean((string)iConfig.Attribute("vectorscope_75_sat"));
                            if (iConfig.HasAttribute("waveform_pedestal"))
                                waveFormPedestalIsEnabled = Convert.ToBoolean((string)iConfig.Attribute("waveform_pedestal"));

                            // A combined value such as "16:9" overrides the separate numerator and
                            // denominator attributes; a value without a colon is ignored.
                            if (iConfig.HasAttribute("aspect_ratio"))
                            {
                                string aspect_ratio = (string)iConfig.Attribute("aspect_ratio");
                                if (aspect_ratio.Contains(":"))
                                {
                                    aspectRatio_n = Convert.ToInt32(aspect_ratio.Split(':')[0]);
                                    aspectRatio_d = Convert.ToInt32(aspect_ratio.Split(':')[1]);
                                }
                            }

                            if (iConfig.HasAttribute("interlaced"))
                                interlaced = Convert.ToBoolean((string)iConfig.Attribute("interlaced"));

                            // Needs positive width, height and frame rate denominator; the
                            // numerator may be 0. If any check fails, nothing from this settings
                            // element is applied or logged.
                            if (xres > 0 && yres > 0 && framerate_d > 0)
                            {
                                // When either aspect part is missing or 0, both are derived from
                                // the resolution through Simplify.
                                if (aspectRatio_d == 0 || aspectRatio_n == 0)
                                {
                                    Tuple<int, int> simplified =
                                        Framework.UI.MathUtilities.Simplify(new Tuple<int, int>(xres, yres));

                                    aspectRatio_n = simplified.Item1;
                                    aspectRatio_d = simplified.Item2;
                                }

                                // Frame rate, size, scan mode, aspect, broadcast system and scope
                                // flags are pushed to the shared switcher properties in one call.
                                Components.UI.Config.SwitcherProperties.SetProperties(framerate_n, framerate_d, xres, yres,
                                                             interlaced, aspectRatio_n, aspectRatio_d, 0,
                                                             isPAL, waveFormPedestalIsEnabled, vectorScope75satIsEnabled);

                                // Set on the UI thread as a double so fractional rates survive.
                                // For example, 30000 over 1001 gives about 29.97; the denominator
                                // is known to be positive here.
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                                {
                                    Framework.UI.Video.MasterTimecode.CurrentMasterTimecode.Framerate =
                                            (double)framerate_n / framerate_d;
                                }));

                                // Logging only. A failure in the registration or product queries
                                // is caught so it cannot stop the rest of the config.
                                try
                                {
                                    // Record configuration settings in the debug output
                                    if (FW.Versions.Base.CLR.Registration.GetRegistrationObject().IsAvTestMode())
                                    {
                                        FW.Win32Utilities.Utilities.FrameworkDebugOutput("AV Test Mode.", "TCXDINFO");
                                    }
                                    FW.Win32Utilities.Utilities.FrameworkDebugOutput("Product: " + FW.Versions.CLR.Access.ProductName(), "TCXDINFO");
                                    FW.Win32Utilities.Utilities.FrameworkDebugOutput("XRes: " + xres.ToString(), "TCXDINFO");
                                    FW.Win32Utilities.Utilities.FrameworkDebugOutput("YRes: " + yres.ToString(), "TCXDINFO");
                                    // Logs the rate as SwitcherProperties now reports it, after
                                    // SetProperties.
                                    FW.Win32Utilities.Utilities.FrameworkDebugOutput("Framerate: " + Components.UI.Config.SwitcherProperties.Framerate.ToString(), "TCXDINFO");
                                    FW.Win32Utilities.Utilities.FrameworkDebugOutput("Interlaced: " + interlaced.ToString(), "TCXDINFO");
                                    FW.Win32Utilities.Utilities.FrameworkDebugOutput("BroadcastFormat: " + (isPAL ? "PAL" : "NTSC"), "TCXDINFO");
                                    FW.Win32Utilities.Utilities.FrameworkDebugOutput("Aspect: " + aspectRatio_n.ToString() + "x" + aspectRatio_d.ToString(), "TCXDINFO");
                                    FW.Win32Utilities.Utilities.FrameworkDebugOutput("Serial: " + FW.Versions.Base.CLR.Registration.GetRegistrationObject().SerialNumber(), "TCXDINFO");
                                    FW.Win32Utilities.Utilities.FrameworkDebugOutput("HardwareId: " + FW.Versions.Base.CLR.Registration.GetRegistrationObject().HardwareId(), "TCXDINFO");
                                }
                                catch (Exception e)
                                {
                                    FW.Win32Utilities.Utilities.FrameworkDebugOutput(e.GetType().ToString() + " Exception when printing TCXDINFO.", "TCXDINFO");
                                }
                            }
                        }
                    }
                }

                FW.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Audio Formats Config", "STARTUP");
                // Missing attributes fall back to 48000 Hz and 4 channels, and each settings
                // element overwrites the audio properties set before it.
                foreach (XElement iFormat in msg.Elements("audio_format"))
                {
                    foreach (XElement iConfig in iFormat.Elements())
                    {
                        if (iConfig.Name == "settings")
                        {
                            int sample_rate = 48000;
                            int no_channels = 4;

                            if (iConfig.HasAttribute("sample_rate"))
                                sample_rate = Convert.ToInt32((string)iConfig.Attribute("sample_rate"));
                            if (iConfig.HasAttribute("no_channels"))
                                no_channels = Convert.ToInt32((string)iConfig.Attribute("no_channels"));

                            Components.UI.Config.AudioProperties.SetProperties(sample_rate, no_channels);
                        }
                    }
                }
                FW.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Surface Config", "STARTUP");
                foreach (XElement surf_config in msg.Elements("surface_config"))
                {
                    // True only when the setting string is exactly "true"; the comparison is
                    // case-sensitive.
                    Components.UI.Config.SurfaceConfiguration.AreAllSurfacesSupported = FW.Versions.CLR.Access.Setting("/features/advanced_audio_configuration").Equals("true");
                    XElement surfs = surf_config;

                    if (surfs != null)
                    {
                        // Collects non-empty surface names from supported_surfaces and replaces
                        // the supported list with them; the list may be empty.
                        XElement suppSurfs = surfs.Element("supported_surfaces");
                        if (suppSurfs != null)
                        {
                            List<string> newSurfs = new List<string>();
                            foreach (XElement surf in suppSurfs.Elements("surface"))
                            {
                                if (!string.IsNullOrEmpty((string)surf.Attribute("name")))
                                {
                                    newSurfs.Add((string)surf.Attribute("name"));
                                }
                            }
                            Components.UI.Config.SurfaceConfiguration.SetSupportedSurfaces(newSurfs);
                        }
                    }

                    // Aged surfaces are looked up only when this setting is exactly "true".
                    bool supportAged = FW.Versions.CLR.Access.Setting("/features/allow_aged_cses").Equals("true");

                    if (supportAged)
                    {
                        FW.Versions.Base.CLR.ProductType productType = FW.Versions.CLR.Access.ProductType();
                        // The brand and product type decide the folder names. When the brand
                        // matches and the type name ends in "_SW", that suffix is removed, so a
                        // type named "X_SW" gives "X"; in all other branded cases the name is
                        // empty.
                        bool isSelroto = FW.Versions.CLR.Access.Setting("/product/brand").ToLower().Contains("selroto");
                        string vsw = isSelroto && productType.ToString().EndsWith("_SW") ?
                            productType.ToString().Replace("_SW", "") : string.Empty;
                        string productMembership = isSelroto ? vsw : "TriCaster";
                        string organization = isSelroto ? "Selroto" : "ZennoNia";
                        //look for the aged surfaces in the destination config folder
                        var shortcutFolders = Components.UI.Config.DirectoryProperties.GetDirectories(pb_surface_shortcutType);

                        // The path is built under the user's LOCALAPPDATA folder from the
                        // organization, the product name and a fixed relative file path.
                        string pd = Environment.GetEnvironmentVariable("LOCALAPPDATA");
                        string path = System.IO.Path.Combine(pd, organization, productMembership, "Configuration\\Emeritus\\additional_css.xml");
                        // When the file exists, its surfaces are loaded and their non-empty names
                        // are registered. The break then leaves the surface_config loop, so later
                        // surface_config elements are not processed.
                        if (System.IO.File.Exists(path))
                        {
                            // XElement.Load throws if the file cannot be read or parsed.
                            XElement csesAdditionalSupp = XElement.Load(path);
                            if (csesAdditionalSupp != null)
                            {
                                Components.UI.Switcher.SupportedAgedSurfaces.LoadAgedSurfaces(csesAdditionalSupp);

                                List<string> additionalSurfs = new List<string>();
                                foreach (XElement surf in csesAdditionalSupp.Elements("surface"))
                                {
                                    if (!string.IsNullOrEmpty((string)surf.Attribute("name")))
                                    {
                                        additionalSurfs.Add((string)surf.Attribute("name"));
                                    }
                                }
                                Components.UI.Config.SurfaceConfiguration.SetAdditionalSupportedSurfaces(additionalSurfs);
                            }
                            break;
                        }
                    }
                }

                FW.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Keyboard Config", "STARTUP");
                // If several keyboard_config elements are present, the last one that has each
                // attribute provides that value.
                foreach (XElement kybd_config in msg.Elements("keyboard_config"))
                {
                    //Config for where this reads and writes the configuration property file.
                    if (kybd_config.HasAttribute("filename"))
                        kybd_filename = (string)kybd_config.Attribute("filename");
                    if (kybd_config.HasAttribute("dir"))
                        kybd_shortcutType =
                            Components.UI.Config.DirectoryProperties.GetShortcutType((string)kybd_config.Attribute("dir"));
                }

                FW.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Filename Extensions Config", "STARTUP");
                // Same last-one-wins rule for the extensions file name and its directory kind.
                foreach (XElement ext_config in msg.Elements("extensions"))
                {
                    if (ext_config.HasAttribute("filename"))
                        ext_filename = (string)ext_config.Attribute("filename");
                    if (ext_config.HasAttribute("dir"))
                        ext_shortcutType =
                            Components.UI.Config.DirectoryProperties.GetShortcutType((string)ext_config.Attribute("dir"));
                }

                FW.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Filebrowser Config", "STARTUP");
                // Same last-one-wins rule for the file browser file name and its directory kind.
                foreach (XElement fb_config in msg.Elements("filebrowser"))
                {
                    if (fb_config.HasAttribute("filename"))
                        filebrowser_filename = (string)fb_config.Attribute("filename");
                    if (fb_config.HasAttribute("dir"))
                        filebrowser_shortcutType =
                            Components.UI.Config.DirectoryProperties.GetShortcutType((string)fb_config.Attribute("dir"));
                }
                
                FW.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Product Surface Config", "STARTUP");
                // Same last-one-wins rule; the file itself is resolved only in the guarded block
                // below.
                foreach (XElement surf_config in msg.Elements("product_surface_config"))
                {
                    if (surf_config.HasAttribute("filename"))
                        product_surface_filename = (string)surf_config.Attribute("filename");
                    if (surf_config.HasAttribute("dir"))
                        pb_surface_shortcutType =
                            Components.UI.Config.DirectoryProperties.GetShortcutType((string)surf_config.Attribute("dir"));
                }
                FW.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Shortcuts Config", "STARTUP");
                // Besides the file name and directory kind, the children name the response and
                // command identifiers used to start the shortcuts system.
                foreach (XElement shortcut_config in msg.Elements("shortcuts_config"))
                {
                    //Figure out what folder
                    if (shortcut_config.HasAttribute("filename"))
                        ShortcutsConfigFilename= (string)shortcut_config.Attribute("filename");
                    if (shortcut_config.HasAttribute("dir"))
                        c_shortcutType = Components.UI.Config.DirectoryProperties.GetShortcutType((string)shortcut_config.Attribute("dir"));
                    // A ui_input with type "response" sets respCmd, and a ui_output with type
                    // "command" sets cmdCmd. The last match wins, and a missing name attribute
                    // stores null, which blocks shortcut setup below.
                    foreach (XElement elem in shortcut_config.Elements())
                    {
                        if (elem.Name == "ui_input")
                        {
                            bool is_response_cmd = false;
                            string name = null;
                            if (elem.HasAttribute("type") && ("response".Equals((string)elem.Attribute("type"))))
                                is_response_cmd = true;
                            if (elem.HasAttribute("name"))
                                name = (string)elem.Attribute("name");

                            if (is_response_cmd)
                                respCmd = name;
                        }

                        if (elem.Name == "ui_output")
                        {
                            bool is_command_cmd = false;
                            string name = null;
                            if (elem.HasAttribute("type") && ("command".Equals((string)elem.Attribute("type"))))
                                is_command_cmd = true;
                            if (elem.HasAttribute("name"))
                                name = (string)elem.Attribute("name");

                            if (is_command_cmd)
                                cmdCmd = name;
                        }
                    }
                }
                FW.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Tee Mappings Config", "STARTUP");
                // Receives the first tee_mappings element, or null when there is none.
                Components.UI.VideoControls.TeeManager.SetMappings(msg.Element("tee_mappings"));

                if (!string.IsNullOrEmpty(sSeparateVGAHwnd))
                {
                    // Kept in application properties under a fixed key for other parts of the
                    // application to read.
                    Application.Current.Properties["SeparateVGAHwnd"] = sSeparateVGAHwnd;
                }

                if (hasConfig)
                {
                    // All three values are required; if any is missing, no folder is searched and
                    // the not-found branch runs.
                    if (!string.IsNullOrEmpty(ShortcutsConfigFilename) && !string.IsNullOrEmpty(respCmd) && !string.IsNullOrEmpty(cmdCmd))
                    {
                        //Get the directories for this CONFIG TYPE!!!
                        var folders = Components.UI.Config.DirectoryProperties.GetDirectories(c_shortcutType)
                                            .Select(dir => dir + ShortcutsConfigFilename);

                        //For Each directories that is for this CONFIG TYPE!!!
                        foreach (var this_config_folder in folders)
                        {
                            //If the shortcuts config file exists.
                            if (io.File.Exists(this_config_folder))
                            {
                                // The first directory in which the file exists is used. Paths are
                                // built by plain string concatenation, so each directory must
                                // already end with a separator.
                                bFound = true;
                                // Shortcuts are started on this thread. The synchronous Invoke
                                // then attaches the virtual input handler and creates the delegate
                                // manager on the UI thread before the file is reloaded and passed
                                // to the page.
                                KeyboardShortcuts.GetShortcuts().InitShortcuts(respCmd, cmdCmd, this_config_folder);
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    KeyboardShortcuts.GetShortcuts().AttachToShortcut("virtualinputs_delegate_flags", m_par.HandleVirtualInputDelegateShortcut);
                                    m_par.DelegateManager = XDDelegateManager.InitXDDelegateManager(); //need to know if a config was found first
                                }));
                                XElement results_xml = XElement.Load(this_config_folder);
                                m_par.UpdatePage("shortcuts_config", results_xml.ToString());
                                break;
                            }
                        }
                    }

                    if (bFound == true)
                    {
                        FW.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Shortcut Config Found", "STARTUP");
                    }
                    else
                    {
                        FW.Win32Utilities.Utilities.FrameworkDebugOutput("Shortcuts config not found", "WPF");
                        // Shown from the message-handling thread; MessageBox.Show blocks this
                        // thread until the box is dismissed.
                        MessageBox.Show("Shortcuts config not found");
                    }

                    FW.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Macros Keyboard Config", "STARTUP");
                    // Overrides the keyboard configuration file name only when one was given.
                    if (!string.IsNullOrEmpty(kybd_filename))
                        Components.UI.Macros.Input.KeyboardConfiguration.KeyboardCfgFilename = kybd_filename;

                    //Get the directories for the Tricaster Extensions Config
                    if (!string.IsNullOrEmpty(ext_filename))
                    {
                        // Parses the first existing extensions file found across the directories
                        // for its kind.
                        var shortcutFolders = Components.UI.Config.DirectoryProperties.GetDirectories(ext_shortcutType);
                        foreach (var this_extensions_folder in shortcutFolders)
                        {
                            string Extension_Path = this_extensions_folder + ext_filename;
                            if (io.File.Exists(Extension_Path))
                            {
                                Components.UI.Config.ExtensionHandler.GetExtensionHandler().ParseExtensionsXML(Extension_Path);
                                break;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(filebrowser_filename))
                    {
                        // Parses the first existing file browser file found across the directories
                        // for its kind.
                        var shortcutFolders = Components.UI.Config.DirectoryProperties.GetDirectories(filebrowser_shortcutType);
                        foreach (var this_filebrowser_folder in shortcutFolders)
                        {
                            string Extension_Path = this_filebrowser_folder + filebrowser_filename;
                            if (io.File.Exists(Extension_Path))
                            {
                                Components.UI.Config.FileBrowserHandler.GetFileBrowserHandler().ParseExtensionsXML(Extension_Path);
                                break;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(product_surface_filename)) 
                    {
                        //Get the directories for the surface config
                        var shortcutFolders = Components.UI.Config.DirectoryProperties.GetDirectories(pb_surface_shortcutType);

                        //Attempt to read from the different configuration folders
                        foreach (var this_folder in shortcutFolders)
                        {
                            // Uses the first existing file. It reads the delegate manager that the
                            // shortcuts step creates, and skips initialization when that manager
                            // has no surface delegate.
                            string LookupDictionaryPath = this_folder + product_surface_filename;
                            if (io.File.Exists(LookupDictionaryPath))
                            {
                                ProductSurfaceDelegate surfaceDelegate = m_par.DelegateManager.ProductSurfaceDelegate;
                                if (surfaceDelegate != null)
                                {
                                    surfaceDelegate.InitLookupDictionary(LookupDictionaryPath);
                                }
                                break;
                            }
                        }
                    }
                }
                // Set even when the shortcuts file was not found, so this flag means the config
                // message was handled, not that it succeeded.
                m_hasFinishedProcessing = true;
                // Raised synchronously on the thread that received the message.
                if (OnConfigProcessed != null)
                    OnConfigProcessed(this, EventArgs.Empty);

                // Runs after OnConfigProcessed, so the directories-set listeners are notified
                // last.
                Components.UI.Config.DirectoryProperties.InvokeDirectoriesSet(this);
            }
        }
    }
}
