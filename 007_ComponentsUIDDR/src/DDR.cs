using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.DDR.Models;
using Components.UI.VideoControls.PresetDock;

namespace Components.UI.DDR
{
    /// <summary>
    /// The media player panel: its playlist as clip tiles, its timecode display and the shared
    /// playlists menu. Its timecode mode and delays are saved with the session at exit (eg) under
    /// the panel's Name, and restored when it is first loaded.
    /// </summary>
    public partial class DDR
    {
        public DDR()
        {
            Model = new DDRModel();
            InitializeComponent();
            DataContext = Model;
            SharedPlaylistAccess.PopulateMenu(SharedPlaylistsMenu, OnSharedPlaylistClick);
            SessionHandler.GetSessionHandler().SaveForExit += eg;
            Loaded += OnFirstLoaded;
        }

        public DDRModel Model { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnFirstLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnFirstLoaded;
            var session = SessionHandler.GetSessionHandler();
            bool isCountdown;
            double delay;
            if (bool.TryParse(session.GetAttribute(Name.ToLower() + "_is_countdown"), out isCountdown))
                TheTimeCodeDisplay.IsCountdown = isCountdown;
            if (double.TryParse(session.GetAttribute(Name.ToLower() + "_video_delay"), out delay))
                Model.NLESendVideoDelay(delay);
            if (double.TryParse(session.GetAttribute(Name.ToLower() + "_audio_delay"), out delay))
                Model.NLESendAudioDelay(delay);
        }

        public void RefreshListView()
        {
            TheListView.Items.Refresh();
        }

        private void OnSharedPlaylistsOpened(object sender, RoutedEventArgs e)
        {
            // Only the root's own opening rebuilds it; a host's submenu opening bubbles up here too.
            if (e.OriginalSource == SharedPlaylistsMenu)
                SharedPlaylistAccess.PopulateMenu(SharedPlaylistsMenu, OnSharedPlaylistClick);
        }

        private void OnSharedPlaylistClick(object sender, RoutedEventArgs e)
        {
            var ident = (sender as MenuItem)?.Tag as string;
            var clips = ident == null ? null : SharedPlaylistAccess.GetPlaylistContents(ident);
            if (clips != null)
                Model.AddSharedPlaylist(clips);
        }

        #region IHasDeck
        public void DeckPrevClip() { Model.StepClip(-1); }
        public void DeckNextClip() { Model.StepClip(1); }
        public void DeckStop() { Model.IsPlaying = false; }
        public void DeckPlay() { Model.IsPlaying = Model.CurrentClip != null; }

        public bool HasPlayback { get { return Model.Clips.Count > 0; } }

        /// <summary>The current clip's range and frame rate; 0 without a clip.</summary>
        public double Maximum { get { return Model.CurrentClip?.ClipOut ?? 0; } }
        public double Minimum { get { return Model.CurrentClip?.ClipIn ?? 0; } }
        public double FrameRate { get { return Model.CurrentClip?.Framerate ?? 0; } }

        public Brush WarningColor { get { return Brushes.Red; } }

        public TimeCodeDisplay MasterTimeCodeDisplay { get { return TheTimeCodeDisplay; } }

        public string ShortcutsPrefix
        {
            get { return Model.ShortcutPrefix; }
            set { Model.ShortcutPrefix = value; }
        }

        /// <summary>The current clip's thumbnail, null when it has none.</summary>
        public ImageSource Thumbnail
        {
            get
            {
                string path = Model.CurrentClip?.ThumbnailPath;
                return File.Exists(path) ? new BitmapImage(new Uri(Path.GetFullPath(path))) : null;
            }
        }
        #endregion IHasDeck

        #region I_TabWithPresets
        /// <summary>The playlists saved to presets in this session, by preset.</summary>
        private static readonly Dictionary<Preset, PresetDataObject> s_Presets = new Dictionary<Preset, PresetDataObject>();

        public partial class PresetDataObject
        {
            public List<ClipDataObject> Clips { get; set; }
        }

        public string[] AcceptableTags { get { return new[] { "ddr" }; } }

        /// <summary>The playlist is kept as clip objects, not as preset XML.</summary>
        public bool IsPresetXml { get { return false; } }

        /// <summary>A preset carries no thumbnail to set.</summary>
        public void GenerateThumbnailForPreset(Preset pli) { }

        public void SaveToPreset(Preset pli)
        {
            lock (s_Presets)
                s_Presets[pli] = new PresetDataObject { Clips = Model.Clips.Select(c => new ClipDataObject(c, true)).ToList() };
        }

        /// <summary>Replaces the playlist with the preset's; false when nothing was saved to it.</summary>
        public bool LoadFromPreset(Preset pli)
        {
            PresetDataObject data;
            lock (s_Presets)
                if (pli == null || !s_Presets.TryGetValue(pli, out data))
                    return false;
            Model.Clips.Clear();
            foreach (var saved in data.Clips)
            {
                var clip = new ClipModel();
                saved.SetToClip(clip);
                Model.Clips.Add(clip);
            }
            return true;
        }
        #endregion I_TabWithPresets
    }
}
