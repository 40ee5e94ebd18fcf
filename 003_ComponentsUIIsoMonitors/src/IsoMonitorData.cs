/*
 * Keeps a monitor tile's settings as text attributes in the session, under the tile's id, and
 * reads each session-backed property from the session on every get. Getters and setters go through
 * Get and Set, which use the calling property's name as the attribute name and a type converter
 * for the text. Every set raises PropertyChanged for that property, and ClearData raises it with
 * no name. The LivePanel presets are one static object shared by all tiles and loaded once.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Components.UI.VideoControls.LivePanel;
using SessionHandler = Components.UI.Config.SessionHandler;

namespace Components.UI.IsoMonitors
{
    /// <summary>
    /// What one monitor tile shows and how. Every value is kept in the session under the tile's
    /// id, so a tile with the same id shows the same again on the next start.
    /// </summary>
    public class IsoMonitorData : INotifyPropertyChanged
    {
        /// <summary>
        /// Session element holding the shared LivePanel presets, and also the id they are given
        /// after loading.
        /// </summary>
        private const string LivePanelId = "isomonitor_livepanel";

        public IsoMonitorData(string id)
        {
            Id = id;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get; }

        /// <summary>
        /// The LivePanel presets shared by all monitors, restored from the session.
        /// </summary>
        public static LivePanelData TheLivePanelData => s_LivePanelData ?? (s_LivePanelData = LoadLivePanelData());

        /// <summary>
        /// Filled on the first read of TheLivePanelData and kept for the rest of the process.
        /// </summary>
        private static LivePanelData s_LivePanelData;

        /// <summary>
        /// Held in memory only; unlike the properties below it is not written to the session.
        /// </summary>
        public bool IsFullScreen { get; set; }

        /// <summary>
        /// Each default is what a tile shows when nothing is stored for it, or after ClearData.
        /// </summary>
        public IsoMode IsoMode { get => Get(IsoMode.Switcher); set => Set(value); }
        public IsoSource IsoSource { get => Get(IsoSource.None); set => Set(value); }
        /// <summary>
        /// -1 means no index; SelectSource stores e.g. 1 for "output2".
        /// </summary>
        public int IsoSourceIndex { get => Get(-1); set => Set(value); }
        public IsoType IsoType { get => Get(IsoType.Unknown); set => Set(value); }
        public IsoBus BusFollowing { get => Get(IsoBus.None); set => Set(value); }
        public ScopeType ScopeType { get => Get(ScopeType.None); set => Set(value); }
        public int SwitcherIoIndex { get => Get(-1); set => Set(value); }
        /// <summary>
        /// Setting null stores an empty text, which Get reads back as the null default.
        /// </summary>
        public string ImagePath { get => Get<string>(null); set => Set(value); }
        public string CurrentScopesSource { get => Get(""); set => Set(value); }

        public bool IsIsoMonitorMacroButtons { get => Get(false); set => Set(value); }
        public int LivePanelPresetSelection { get => Get(-1); set => Set(value); }
        public bool IsPtzPresetsPane { get => Get(false); set => Set(value); }
        public bool IsFullScreenTimecode { get => Get(false); set => Set(value); }
        public bool IsFullScreenThumbnail { get => Get(false); set => Set(value); }

        public bool HasTallyBorders { get => Get(true); set => Set(value); }
        public bool HasCheckerboard { get => Get(false); set => Set(value); }
        public bool HasCenterCross { get => Get(false); set => Set(value); }
        public bool ShowsIllegalColors { get => Get(false); set => Set(value); }
        public bool BlueOnly { get => Get(false); set => Set(value); }
        public bool ShowsAlpha { get => Get(false); set => Set(value); }
        public bool Has43Safe { get => Get(false); set => Set(value); }
        public bool HasSquareSafe { get => Get(false); set => Set(value); }
        public bool Has916Safe { get => Get(false); set => Set(value); }
        public bool HasTitleSafe { get => Get(false); set => Set(value); }
        public bool ShowsMesClean { get => Get(false); set => Set(value); }
        public bool IsTrackingVisible { get => Get(false); set => Set(value); }
        public bool AreHotSpotsVisible { get => Get(false); set => Set(value); }
        public bool IsHorizontalFlipped { get => Get(false); set => Set(value); }

        public bool HasNoVU { get => Get(false); set => Set(value); }
        public bool Has2VU { get => Get(false); set => Set(value); }
        public bool HasVuMeters { get => Get(true); set => Set(value); }
        public bool HasExtraChannelsVuMeters { get => Get(false); set => Set(value); }
        public bool Has16VU { get => Get(false); set => Set(value); }

        /// <summary>
        /// Forgets every stored value, so each one reads as its default again.
        /// </summary>
        public void ClearData()
        {
            // Replaces the tile's element, named by XmlName, with an empty one, so every Get finds
            // no text and returns its default.
            SessionHandler.GetSessionHandler().SetXmlElement(new XElement(XmlName), false);
            // A null property name tells listeners that all properties may have changed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }

        /// <summary>
        /// Forgets only what the tile shows (mode, source, bus, scope, image); overlays and meters
        /// stay as they are.
        /// </summary>
        public void ResetSource()
        {
            // Each assignment writes the session and raises its own PropertyChanged, so a reset
            // raises eight events.
            IsoMode = IsoMode.Switcher;
            IsoSource = IsoSource.None;
            IsoSourceIndex = -1;
            IsoType = IsoType.Unknown;
            BusFollowing = IsoBus.None;
            ScopeType = ScopeType.None;
            SwitcherIoIndex = -1;
            ImagePath = null;
        }

        /// <summary>
        /// The tile is gone: nothing listens to this data any more.
        /// </summary>
        public void Cleanup()
        {
            PropertyChanged = null;
        }

        /// <summary>
        /// The id encoded as a valid XML name, e.g. "mon 1" becomes "mon_x0020_1".
        /// </summary>
        private string XmlName => System.Xml.XmlConvert.EncodeLocalName(Id);

        private T Get<T>(T defaultValue, [CallerMemberName] string name = null)
        {
            // CallerMemberName makes name the calling property's own name, e.g. "IsoMode", looked
            // up under the tile's id.
            string saved = SessionHandler.GetSessionHandler().GetAttribute(name, Id);
            // No text or an empty one means the default, which is how ClearData and a null Set
            // read back.
            if (string.IsNullOrEmpty(saved))
                return defaultValue;
            // The converter parses the invariant text back, e.g. "Image" into IsoMode.Image,
            // "True" into true, "-1" into -1.
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(saved);
        }

        /// <summary>
        /// No equality check: every set writes and notifies even when the value is unchanged.
        /// </summary>
        private void Set<T>(T value, [CallerMemberName] string name = null)
        {
            // Invariant conversion keeps the stored text the same whatever the user's culture.
            string text = value == null ? "" : TypeDescriptor.GetConverter(typeof(T)).ConvertToInvariantString(value);
            SessionHandler.GetSessionHandler().SetAttribute(name, text, Id, false);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private static LivePanelData LoadLivePanelData()
        {
            // The presets sit in a LivePanelData child of the isomonitor_livepanel element.
            XElement saved = SessionHandler.GetSessionHandler().GetXmlElement(LivePanelId)?.Element(nameof(LivePanelData));
            if (saved == null)
                return new LivePanelData(LivePanelId);
            LivePanelData data = LivePanelData.DeserializeToClassObject<LivePanelData>(saved.ToString());
            // Set after deserializing, so the shared panel carries this id whatever the saved text
            // held.
            data.Id = LivePanelId;
            return data;
        }
    }
}
