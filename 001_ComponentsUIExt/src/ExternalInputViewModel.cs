/*
 * Keeps one thread-safe observable list of input sources for the UI: external video and audio
 * inputs taken from an input settings object, followed by network NDI sources found at run time.
 * InitExtInputSources hooks the settings and fills in external inputs, and the fill runs again
 * whenever the settings change. InitRemoteIdentifySources creates the native NDI finder once. Each
 * RefreshSourceList call then merges the finder's current sources into the list, skipping those
 * IsMyAddress reports as local outputs. Changes are announced through events, refreshed NDI lists
 * are published as XML under "ndi_sources" in the page dictionary, and Dispose or the finalizer
 * destroys the finder handle.
 */
using Components.UI.Config;
using FrameWork.Win32Utilities;
using Framework.UI;
using Framework.UI.Video;
using Framework.UI.Video.External;
using Framework.UI.Video.Network;
using Framework.UI.Video.Network.Output;
using Framework.UI.Video.WebServer;
using FrameWork.Versions.CLR;
using static NewTek.NDIlib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Components.UI.Ext
{
    public class ExternalInputViewModel : IDisposable
    {
        #region DEV_TEST
        /// <summary>
        /// Read once, when the type is initialised, with a case-insensitive match on "true"; when
        /// set, IsMyAddress never reports a source as local, so this machine's own outputs show up
        /// in the list too.
        /// </summary>
        public static bool EnableLocalNdiOutputs = Access.Setting("/features/enable_all_local_ndi_outputs").Equals("true", StringComparison.OrdinalIgnoreCase);
        #endregion

        /// <summary>
        /// Shared result list: entries present at InitRemoteIdentifySources and the external/media
        /// sources come first, and RefreshSourceList inserts NDI sources after them.
        /// </summary>
        private ThreadSafeObservableCollection<ExternalSourceModel> m_ExtInSourceList;
        private InputSettings m_ExtInputSettings;
        /// <summary>
        /// Snapshot of the list count taken at the latest InitRemoteIdentifySources call;
        /// RefreshSourceList adds it into the index where NDI sources start.
        /// </summary>
        private int m_NumInputsAlwaysOnline;
        /// <summary>
        /// Serialises RefreshSourceList so two refreshes never edit the list or the deserialized
        /// names at once.
        /// </summary>
        private readonly object m_RemoteSourcesChangedLock = new object();
        /// <summary>
        /// Native finder handle; zero means not created or already destroyed, and both release
        /// paths reset it so find_destroy runs at most once.
        /// </summary>
        private IntPtr _NdiFind = IntPtr.Zero;
        protected PageDictionary m_PageDictionary = new PageDictionary();
        private IExtApp m_App;
        private bool _Disposed = false;
        /// <summary>
        /// Stores the app whose NetworkOutputConfiguration IsMyAddress reads; no settings or NDI
        /// work happens until the Init methods are called.
        /// </summary>
        public ExternalInputViewModel(IExtApp app)
        {
            m_App = app;
            m_ExtInSourceList = new ThreadSafeObservableCollection<ExternalSourceModel>();
            NDISourceOffline?.Invoke(this, new NDISourceOfflineArgs());
        }

        public void InitRemoteIdentifySources()
        {
            // Retaken on every call, even when the finder already exists.
            m_NumInputsAlwaysOnline = m_ExtInSourceList.Count();
            // No group filter and local sources included, so sources from this machine are found
            // too and must be filtered later by IsMyAddress.
            var findData = new find_create_t { p_groups = IntPtr.Zero, show_local_sources = true };

			if (_NdiFind == IntPtr.Zero)
			{
                _NdiFind = find_create_v2(ref findData);
                // Publishes an empty ndi_list page on the thread pool so the page exists before
                // any refresh finds sources.
                Task.Run(() => m_PageDictionary.UpdatePage("ndi_sources", new XElement("ndi_list").ToString()));
            }
        }

        public void InitExtInputSources()
        {
            // Settings are created and subscribed only once, so repeated calls never add a second
            // DataChanged handler; later calls just repopulate.
            if (m_ExtInputSettings == null)
            {
                m_ExtInputSettings = new InputSettings("ext.input");
                m_ExtInputSettings.DataChanged += OnExtInputSettingsDataChanged;
            }
            PopulateExtInputSourcesIfNecessary();
        }
        
        /// <summary>
        /// Releases the finder handle when Dispose was never called; Dispose suppresses this
        /// finalizer.
        /// </summary>
        ~ExternalInputViewModel()
        {
            if (_NdiFind != IntPtr.Zero)
            {
                find_destroy(_NdiFind);
                _NdiFind = IntPtr.Zero;
            }
        }

        public ThreadSafeObservableCollection<ExternalSourceModel> ExtInSourceList
        {
            get { return m_ExtInSourceList; }
        }

        public InputSettings ExtInputSettings
        {
            get { return m_ExtInputSettings; }
        }

        public int NumInputsAlwaysOnline
        {
            get { return m_NumInputsAlwaysOnline; }
        }

        /// <summary>
        /// Static, so every instance reads and writes the same list; RefreshSourceList removes
        /// names from it in place as matching sources come online.
        /// </summary>
        private static List<string> m_DeserializedNDISources = null;
        /// <summary>
        /// Offline NDI sources that are used by other channels
        /// </summary>
        public List<string> DeserializedNDISources
        {
            get { return m_DeserializedNDISources; }
            set
            {
                if (m_DeserializedNDISources == value)
                    return;

                m_DeserializedNDISources = value;
            }
        }
        public PageDictionary PageDictionary
        {
            get { return m_PageDictionary; }
        }

        #region EVENTS
        public event EventHandler<EventArgs> NDISourceListUpdated;
        public event EventHandler<EventArgs> ExtInputSourceUpdated;
        public event EventHandler<NDISourceAppearedArgs> NDISourceAppearedEvent;
        public event EventHandler<NDISourceOfflineArgs> NDISourceOffline;

        /// <summary>
        /// Splits a name of the form "NAME (SUB)": name is the trimmed text before the first "("
        /// and subName the untrimmed text up to the final ")". Example: "STUDIO (Cam 1)" gives
        /// "STUDIO" and "Cam 1". A string with no "(" or not ending in ")" comes back whole as name
        /// with an empty subName; a null input throws inside the try and yields two empty strings.
        /// </summary>
        private void ParseNDISourceName(string ndiName, out string name, out string subName)
        {
            name = subName = string.Empty;
            try
            {
                int openBracketIdx = ndiName.IndexOf("(");
                // The closing bracket counts only as the very last character, so "A (B) x" is left
                // unsplit.
                int closeBracketIdx = ndiName.EndsWith(")") ? ndiName.Length - 1 : -1;
                if (openBracketIdx < 0 || closeBracketIdx < 0 || closeBracketIdx < openBracketIdx)
                    name = ndiName;
                else
                {
                    name = ndiName.Substring(0, openBracketIdx).Trim();
                    subName = ndiName.Substring(openBracketIdx + 1, closeBracketIdx - openBracketIdx - 1);
                }
            }
            catch
            {
                name = subName = string.Empty;
            }
        }
        /// <summary>
        /// Merges the finder's current sources into the list in discovery order, keeps existing
        /// entries whose URL and label still match, removes NDI entries no longer reported, and
        /// raises events when anything changed; it does nothing until InitRemoteIdentifySources has
        /// created the finder.
        /// </summary>
        public void RefreshSourceList()
        {
            lock (m_RemoteSourcesChangedLock)
            {
                if (_NdiFind != IntPtr.Zero)
                {
                    uint nbSources = 0;
                    var sizeOfSource = Marshal.SizeOf(typeof(source_t));
                    // The finder fills nbSources and returns a pointer to that many source_t
                    // structures, read one by one below.
                    IntPtr p = find_get_current_sources(_NdiFind, ref nbSources);

                    // Start of the NDI block. Example: 2 inputs counted at init, 3 non-follow
                    // external sources and 1 non-follow media source put the first new NDI source
                    // at index 6.
                    int remoteIdx = m_NumInputsAlwaysOnline;
                    remoteIdx += m_ExtInSourceList.Where(x => x != null && x.InputSourceType == InputSourceType.ExtSource && !x.IsFollow).ToList().Count;
                    remoteIdx += m_ExtInSourceList.Where(x => x != null && x.InputSourceType == InputSourceType.MediaSource && !x.IsFollow).ToList().Count;

                    bool changesFound = false;
                    List<ExternalSourceModel> sourcesFoundInNewList = new List<ExternalSourceModel>();
                    int currInputIdx = remoteIdx;
                    for (int i = 0; i < (long)nbSources; i++)
                    {
                        var oNdiInSourceSettings = (NDISourceModel)null;
                        // Element i lies i * sizeOfSource bytes past the start of the returned
                        // array.
                        var source = (source_t)Marshal.PtrToStructure(IntPtr.Add(p, i * sizeOfSource), typeof(source_t));
                        var sourceName = Utf8.Utf8ToString(source.p_ndi_name, default);
                        var sourceAddress = Utf8.Utf8ToString(source.p_url_address, default);
                        // If the address cannot be parsed, IsMyAddress gets null and returns
                        // false, so the source is kept.
                        var ndiInEndPoint = NetUtilities.CreateIPEndPoint(sourceAddress);
                        if (!(IsMyAddress(ndiInEndPoint, sourceName)))
						{
                            // A match needs both URL and label equal, ignoring case; a source that
                            // changes either is added as new, and its old entry is removed further
                            // down.
                            var ndiInSettings = m_ExtInSourceList.Where(src => src is NDISourceModel && string.Equals((src as NDISourceModel).URL, sourceAddress, StringComparison.OrdinalIgnoreCase) && string.Equals((src as NDISourceModel).Label, sourceName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                            if (ndiInSettings == null)
                            {
                                oNdiInSourceSettings = new NDISourceModel(sourceName, sourceAddress);

                                // Parse to get NDI tags, clean label
                                string ndiTag = string.Empty, ndiSubTag = string.Empty;
                                ParseNDISourceName(oNdiInSourceSettings.Label, out ndiTag, out ndiSubTag);

                                //Success We have everything we need? Dislay as normal
                                if (!string.IsNullOrEmpty(ndiTag) && !string.IsNullOrEmpty(ndiSubTag))
                                {
                                    oNdiInSourceSettings.DisplayCategory = ndiTag;
                                    ndiTag = ndiSubTag;

                                    ParseNDISourceName(ndiTag, out ndiTag, out ndiSubTag);
                                    if (!string.IsNullOrEmpty(ndiTag) && !string.IsNullOrEmpty(ndiSubTag))
                                    {
                                        oNdiInSourceSettings.SubDisplayCategory = ndiTag;
                                        oNdiInSourceSettings.DisplayItemLabel = ndiSubTag;
                                    }
                                    else
										oNdiInSourceSettings.DisplayItemLabel = !string.IsNullOrEmpty(ndiTag) ? ndiTag : string.Empty;
                                }
                                else
                                {
                                    // Source Category Pattern
                                    // eg. "RECORDER (AVPLAYER)" -> "RECORDER" , "AVPLAYER"
                                    // eg. [RECORDER]"Hallo_deep" -> "RECORDER", "Hallo_deep"
                                    // eg. "PLAYER"'G_APPLE_Mb_003.WAV' -> "PLAYER", "G_APPLE_Mb_003.WAV"
                                    // eg. "G_APPLE_Mb_001.WAV" -> "G_APPLE_Mb_001.WAV"

                                    string pattern = "(\\[.*\\])|(\".*\")|('.*')|(\\(.*\\))";
                                    // The greedy pattern removes every bracketed or quoted run,
                                    // each reaching from its first opener to the last closer of
                                    // the same kind, and the rest becomes the category. Example:
                                    // "CAM [Left]" gives "CAM".
                                    oNdiInSourceSettings.DisplayCategory = Regex.Replace(oNdiInSourceSettings.Label, pattern, "").Trim();
                                    // The item label is only the first match with square and round
                                    // brackets removed, so "CAM [Left]" gives "Left", and a name
                                    // with no match gets an empty label.
                                    oNdiInSourceSettings.DisplayItemLabel = Regex.Match(oNdiInSourceSettings.Label, pattern).Value.Replace("[", "").Replace("]", "").Replace("(", "").Replace(")", "");
                                }

                                // New sources are inserted one after another at the running index,
                                // which keeps them in the finder's order; once the index passes
                                // the end they are appended.
                                if (currInputIdx < m_ExtInSourceList.Count)
                                {
                                    m_ExtInSourceList.Insert(currInputIdx, oNdiInSourceSettings);
                                    currInputIdx++;
                                }
                                else
                                {
                                    m_ExtInSourceList.Add(oNdiInSourceSettings);
                                    currInputIdx = m_ExtInSourceList.Count();
                                }
                                sourcesFoundInNewList.Add(oNdiInSourceSettings);
                            }
                            else
                            {
                                // The next new source goes right after this existing entry, so new
                                // entries follow the finder's order around the ones already
                                // present.
                                currInputIdx = m_ExtInSourceList.IndexOf(ndiInSettings) + 1;
                                sourcesFoundInNewList.Add(ndiInSettings);
                            }
                            
                            // Only sources created in this pass are checked against the
                            // deserialized names; existing entries are never matched again.
                            if (m_DeserializedNDISources != null && oNdiInSourceSettings != null)
                            {
                                // find serialized version of the channel input and remove it from the serialized input list
                                int iDeserializedSources = 0;
                                // The index moves on only when nothing is removed, because
                                // RemoveAt shifts the next name into the current slot; each
                                // matching copy of a name is removed and raises its own event.
                                while (iDeserializedSources < m_DeserializedNDISources.Count)
                                {
                                    // Label match is exact and case-sensitive, and the new source
                                    // must report Online.
                                    if (oNdiInSourceSettings.Label == m_DeserializedNDISources[iDeserializedSources] && oNdiInSourceSettings.Online)
                                    {
                                        var deserializedSource = m_DeserializedNDISources[iDeserializedSources];
                                        m_DeserializedNDISources.RemoveAt(iDeserializedSources);

                                        // fire an event that the source has been properly deserialized
                                        if(NDISourceAppearedEvent != null)
                                            NDISourceAppearedEvent(this, new NDISourceAppearedArgs(deserializedSource, oNdiInSourceSettings));
                                    }
                                    else
                                        iDeserializedSources++;
                                }
                            }
                            remoteIdx++;

                            // Only a source new in this pass changes the list.
                            changesFound |= oNdiInSourceSettings != null;
                        }
                    }
                    // Every NDI entry not reported in this pass is a removal candidate, except the
                    // Disconnect and Silence types skipped below.
                    var ndisourcesToRemove = m_ExtInSourceList.Where(src => src is NDISourceModel && !sourcesFoundInNewList.Contains(src)).ToList();
                    foreach (var src in ndisourcesToRemove)
                    {
                        if (src.Type.Equals(ExternalSourceModel.TypeEnum.Disconnect) || src.Type.Equals(ExternalSourceModel.TypeEnum.Silence))
                            continue;

                        m_ExtInSourceList.Remove(src);
                        changesFound = true;
                    }
                    // Without a subscriber to NDISourceListUpdated neither the event nor the web
                    // page update happens, even when the list changed.
                    if (changesFound && NDISourceListUpdated != null)
                    {
                        Utilities.FrameworkDebugOutput("The RSID has triggered", "RSID");
                        NDISourceListUpdated(this, EventArgs.Empty);

                        // update the web service to report the ndi sources list
                        List<ExternalSourceModel> ndiSourceList = m_ExtInSourceList.ToList();
                        // The list was copied beforehand, so later edits to the live list do not
                        // affect the XML built on the thread pool.
                        Task.Run(() =>
                        {
                            try
                            {
                                var ndiSourceElem = new XElement("ndi_list"); 
                                foreach (var src in ndiSourceList)
                                {
                                    if (src is NDISourceModel ndiSrc)
                                    {
                                        var ndiSrcElem = ndiSrc.ToXml();
                                        if (ndiSrcElem != null)
                                            ndiSourceElem.Add(ndiSrcElem);
                                    }
                                }
                                m_PageDictionary.UpdatePage("ndi_sources", ndiSourceElem.ToString());
                            }
                            catch (Exception ex)
                            {
                                // Failures while building or publishing the page become
                                // trace-level notifications instead of escaping the background
                                // task.
                                NotificationSystem.Instance.AddMessage(ex.Message, Config.PriorityLevel.Trace);
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// True only when the endpoint's address is one of this host's IPv4 addresses, an enabled
        /// network output uses the same port, the name lacks "MIX" (case-sensitive) and
        /// EnableLocalNdiOutputs is off. It resolves the host name on every call, so once per
        /// source per refresh.
        /// </summary>
        private bool IsMyAddress(IPEndPoint endPoint, string sourceName)
		{
            if (endPoint == null)
                return false;
            var networkOutputConfiguration = m_App.NetworkOutputConfiguration;
            foreach (var ip in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork && endPoint.Address.Equals(ip))
                {
                    if (networkOutputConfiguration.Outputs.Any(x => x != null && x.IsEnabled && x.PortNum == endPoint.Port))
                    {
                        if (!sourceName.Contains("MIX") && !EnableLocalNdiOutputs)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the repopulation on the thread pool, so ExtInputSourceUpdated from it is raised on
        /// a pool thread.
        /// </summary>
        private void OnExtInputSettingsDataChanged(object sender, EventArgs e)
        {
            // Called off the UI thread so just kick it back onto a thread pool thread
            Task.Run(() =>
            {
                PopulateExtInputSourcesIfNecessary();
            });
        }

        /// <summary>
        /// Adds each available video input, then each available audio input, that no non-follow
        /// external-source entry already wraps (compared by reference); entries are never removed.
        /// InitExtInputSources must run first, since the settings object is used without a null
        /// check.
        /// </summary>
        public void PopulateExtInputSourcesIfNecessary()
        {
            bool changed = false;
            for (var i = 0; i < m_ExtInputSettings.VideoInputs.Count; i++)
            {
                if ( ( (from x in m_ExtInSourceList
                        where
                            x != null &&
                            x.InputSourceType == InputSourceType.ExtSource &&
                            x.IsFollow == false &&
                            object.ReferenceEquals((x as ExternalInputModel).ExtInput, (((m_ExtInputSettings.VideoInputs)[i])))
                        select x).ToList().Count == 0) 
                    && m_ExtInputSettings.VideoInputs[i].Available)
                {
                    // The add goes through NetUtilities.InvokeIfNecessary, and changed is set
                    // inside that delegate, so ExtInputSourceUpdated depends on the delegate
                    // having run.
                    NetUtilities.InvokeIfNecessary(() =>
                    {
                        m_ExtInSourceList.Add(new ExternalInputModel(m_ExtInputSettings.VideoInputs[i].Name,
                                      m_ExtInputSettings.VideoInputs[i].Name,
                                      true,
                                      m_ExtInputSettings.VideoInputs[i])
                        { IsVideoSource = true });
                        changed = true;
                    });
                }
            }

            // Maps a lowercased device-name setting to its level; if mic and line-in names are
            // equal, the line-in level overwrites the mic level.
            Dictionary<string, int> devicesWithLevels = new Dictionary<string, int>();

            // Microphone device (if specified) goes first.
            var micName = Access.Setting("/audio/mic_device").ToLower();
            var micLevel = Access.Setting("/audio/mic_device_level").ToLower();
            var micClipLevel = Access.Setting("/audio/mic_clipping_warning_level").ToLower();
            // Stays -1 unless mic name, mic level and clipping setting all parse; only a positive
            // value is applied later.
            double clipLevel = -1;
            if (!string.IsNullOrEmpty(micName) &&
                !string.IsNullOrEmpty(micLevel))
            {
                int iLevel = 0;
                if (Int32.TryParse(micLevel, out iLevel))
                {
                    devicesWithLevels[micName] = iLevel;

                    double dClipLevel;
                    if (!string.IsNullOrEmpty(micClipLevel) &&
                        double.TryParse(micClipLevel, out dClipLevel))
                    {
                        clipLevel = dClipLevel;
                    }
                }
            }

            // Line-in device (if configured) goes second
            var lineInName = Access.Setting("/audio/line_in_device").ToLower();
            var lineInLevel = Access.Setting("/audio/line_in_device_level").ToLower();
            if (!string.IsNullOrEmpty(lineInName) &&
                !string.IsNullOrEmpty(lineInLevel))
            {
                int iLevel = 0;
                if (Int32.TryParse(lineInLevel, out iLevel))
                {
                    devicesWithLevels[lineInName] = iLevel;
                }
            }

            for (var i = 0; i < m_ExtInputSettings.AudioInputs.Count; i++)
            {
                if ((from x in m_ExtInSourceList
                     where
                         x != null &&
                         x.InputSourceType == InputSourceType.ExtSource &&
                         x.IsFollow == false &&
                         object.ReferenceEquals((x as ExternalInputModel).ExtInput, (((m_ExtInputSettings.AudioInputs)[i])))
                     select x).ToList().Count == 0
                    && m_ExtInputSettings.AudioInputs[i].Available)
                {
                    
                    string displayName = m_ExtInputSettings.AudioInputs[i].Name;
                    {
                        var found = string.Empty;
                        foreach (var devWithLevel in devicesWithLevels)
                        {
                            // A key may hold several fragments split on "|", and every fragment
                            // must occur in the lowercased input name. Example: "usb|mic" matches
                            // "USB Audio Mic".
                            string[] namesContains = devWithLevel.Key.ToLower().Split('|');
                            if (namesContains.Length > 0 && namesContains.All(m_ExtInputSettings.AudioInputs[i].Name.ToLower().Contains))
                            {
                                // A matched input gets the configured level and its mic gain set
                                // to zero.
                                m_ExtInputSettings.AudioInputs[i].WindowsDeviceLevel = devWithLevel.Value;
                                m_ExtInputSettings.AudioInputs[i].WindowsDeviceMicGain = 0;

                                // The key equals micName only for the microphone entry; any other
                                // match came from the line-in setting.
                                if (string.Compare(devWithLevel.Key, micName) == 0)
                                {
                                    displayName = "Microphone";
                                    Utilities.FrameworkDebugOutput(string.Format("Using {0} as mic_device: {1} Level: {2}", m_ExtInputSettings.AudioInputs[i].Name, devWithLevel.Key, devWithLevel.Value), "CUIEXT");

                                    if (clipLevel > 0)
                                    {
                                        Utilities.FrameworkDebugOutput(string.Format("Mic clipping level override for {0} set to {1}", m_ExtInputSettings.AudioInputs[i].Name, clipLevel), "CUIEXT");
                                        m_ExtInputSettings.AudioInputs[i].ClippingLevelOverride = clipLevel;
                                    }
                                }
                                else
                                {
                                    Utilities.FrameworkDebugOutput(string.Format("Using {0} as line_in_device: {1} Level: {2}", m_ExtInputSettings.AudioInputs[i].Name, devWithLevel.Key, devWithLevel.Value), "CUIEXT");
                                    displayName = "Line In";
                                }

                                found = devWithLevel.Key;
                                break;
                            }
                        }
                        // A used setting is dropped, so each configured device claims only the
                        // first audio input it matches in this pass.
                        if (!string.IsNullOrEmpty(found))
                            devicesWithLevels.Remove(found);
                    }

                    NetUtilities.InvokeIfNecessary(() =>
                        {
                            m_ExtInSourceList.Add(new ExternalInputModel(m_ExtInputSettings.AudioInputs[i].Name,
                                                displayName,
                                                false,
                                                m_ExtInputSettings.AudioInputs[i])
                            {IsVideoSource = false});
                            changed = true;
                        });
                }
            }
            if (changed && ExtInputSourceUpdated != null)
            {
                ExtInputSourceUpdated(this, EventArgs.Empty);
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Standard dispose pattern: managed cleanup plus handle release, after which the finalizer
        /// is suppressed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(Boolean disposing)
        {
            if (!_Disposed)
            {
                if (disposing)
                {
                    // The page dictionary is disposed only on an explicit Dispose, never from the
                    // finalizer path.
                    if(m_PageDictionary != null)
                    {
                        m_PageDictionary.Dispose();
                        m_PageDictionary = null;
                    }
                }
                // The native finder is released on both the Dispose and finalizer paths.
                if (_NdiFind != IntPtr.Zero)
                {
                    find_destroy(_NdiFind);
                    _NdiFind = IntPtr.Zero;
                }
            }
            _Disposed = true;
        }
        #endregion
    }
}
