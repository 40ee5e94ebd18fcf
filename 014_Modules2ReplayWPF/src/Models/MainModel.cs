/*
 * Holds the replay program's shared state and starts it with one output model per output index,
 * one clips tab, one playlist and one tag set. The current clips and playlist tabs point at those
 * first entries. The active output, aux analog connection and recording flag raise PropertyChanged
 * on every set, so views bound to this object see each change.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Framework.UI.Video;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// The replay program's state: its outputs, clip lists, playlists and tags.
	/// </summary>
	public class MainModel : INotifyPropertyChanged
	{
		public const int OutputCount = 2;

		/// <summary>
		/// Added to the level of recorded clips (in dB) when they are described to the engine.
		/// </summary>
		public const double RecordedAudioLevelOffset = 0;

		private int m_active_output;
		private bool m_recording;
		private OutputModel.ConnectionType m_aux_analog_connection;

		public MainModel()
		{
			// Builds an OutputModel for each index from 0 to OutputCount - 1, so with 2 outputs
			// Output(0) and Output(1) exist and Output(2) throws.
			OutputModels = Enumerable.Range(0, OutputCount).Select(i => new OutputModel(i)).ToList();
			Clips.Add(new ClipsModel(1, "Clips 1"));
			Playlists.Add(new PlaylistModel { Name = "Playlist 1" });
			TagsCollection.Add(new Tags("Tags 1"));
			// Both current tabs are non-null from construction because they point at the defaults
			// just added.
			CurrentClips = Clips[0];
			CurrentPlaylist = Playlists[0];
		}

		public List<OutputModel> OutputModels { get; }

		public OutputModel Output(int index)
		{
			return OutputModels[index];
		}

		public int ActiveOutput
		{
			get => m_active_output;
			// Notifies even when the value is unchanged, unlike OutputModel's setters, and the
			// value is not checked against OutputCount.
			set { m_active_output = value; NotifyPropertyChanged(nameof(ActiveOutput)); }
		}

		public OutputModel.ConnectionType AuxAnalogConnection
		{
			get => m_aux_analog_connection;
			set { m_aux_analog_connection = value; NotifyPropertyChanged(nameof(AuxAnalogConnection)); }
		}

		public bool Recording
		{
			get => m_recording;
			set { m_recording = value; NotifyPropertyChanged(nameof(Recording)); }
		}

		public ObservableCollection<ClipsModel> Clips { get; } = new ObservableCollection<ClipsModel>();
		public ObservableCollection<PlaylistModel> Playlists { get; } = new ObservableCollection<PlaylistModel>();
		public ObservableCollection<Tags> TagsCollection { get; } = new ObservableCollection<Tags>();

		/// <summary>
		/// The clips tab and the playlist tab shown.
		/// </summary>
		public ClipsModel CurrentClips { get; set; }
		public PlaylistModel CurrentPlaylist { get; set; }

		public SwitcherDisplaySettings SwitcherDisplaySettings { get; } = new SwitcherDisplaySettings();
		public TimecodeConfiguration TimecodeConfiguration { get; } = new TimecodeConfiguration();
		public ExternalInputManager ExternalInputManager { get; } = new ExternalInputManager();

		public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}
}
