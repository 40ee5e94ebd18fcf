using System.ComponentModel;
using Modules2.Replay.WPF.Controls;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// One playback output: what it plays (clips, a playlist or live), its analog connection and
	/// its preview monitor.
	/// </summary>
	public class OutputModel : INotifyPropertyChanged
	{
		public enum Mode
		{
			eClips,
			ePlaylist,
			eLive
		}

		public enum ConnectionType
		{
			eComponent,
			eYC
		}

		private Mode m_active_mode = Mode.eClips;
		private ConnectionType m_analog_type = ConnectionType.eComponent;
		// Held as object so the model loads without the WPF assemblies (the preview is a WPF control).
		private object m_current_output;

		public OutputModel(int index)
		{
			Index = index;
		}

		public int Index { get; }

		public Mode ActiveMode
		{
			get => m_active_mode;
			set { if (m_active_mode != value) { m_active_mode = value; NotifyPropertyChanged(nameof(ActiveMode)); } }
		}

		public ConnectionType AnalogType
		{
			get => m_analog_type;
			set { if (m_analog_type != value) { m_analog_type = value; NotifyPropertyChanged(nameof(AnalogType)); } }
		}

		/// <summary>
		/// The preview monitor showing this output, once loaded.
		/// </summary>
		public OutputVideoPreview CurrentOutput
		{
			get => (OutputVideoPreview)m_current_output;
			set { m_current_output = value; NotifyPropertyChanged(nameof(CurrentOutput)); }
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}
}
