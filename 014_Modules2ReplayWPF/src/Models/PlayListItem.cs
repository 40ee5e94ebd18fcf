namespace Modules2.Replay.WPF
{
	/// <summary>
	/// One entry of a playlist: a file or a recorded angle, with speed, transition and audio.
	/// </summary>
	public class PlayListItem : KeyframeItem
	{
		private double m_in_tc;
		private double m_out_tc;
		private double m_speed = 100;
		private double m_end_time;

		public PlayListItem(string id, string filePath, double inTc, double outTc)
		{
			ID = id;
			FilePath = filePath;
			m_in_tc = inTc;
			m_out_tc = outTc;
		}

		public string ID { get; private set; }
		public string Name { get; set; }
		public string FilePath { get; }
		public PlaylistModel Parent { get; internal set; }
		public TrackNo_InputNo_Pair RecordedDesc;

		public bool IsNative => string.IsNullOrEmpty(FilePath);

		public double InTimecode => m_in_tc;
		public double OutTimecode => m_out_tc;

		/// <summary>
		/// Speed in percent; 50 plays at half speed.
		/// </summary>
		public double Speed
		{
			get => m_speed;
			set { m_speed = value; NotifyPropertyChanged(nameof(Speed)); Parent?.UpdateEndsAt(Parent.IndexOf(this)); RaiseUIChangedParam(nameof(Speed), false); }
		}

		/// <summary>
		/// Where this item ends in the whole playlist, kept by PlaylistModel.UpdateEndsAt.
		/// </summary>
		public double EndTime
		{
			get => m_end_time;
			internal set { m_end_time = value; NotifyPropertyChanged(nameof(EndTime)); }
		}

		public bool AudioEnabled { get; set; } = true;
		public double AudioVolume { get; set; }
		public bool UseTransition { get; set; }
		public double TransitionDuration { get; set; }
		public string TransitionEffectPath { get; set; }
		public bool TransitionAudioEnabled { get; set; }
		public double TransitionAudioLevel { get; set; }
		public string EffectAudioFilePath { get; set; }

		public static int GetMediaMissingMask()
		{
			return 1 << 8;
		}

		/// <summary>
		/// Played length at the item's speed.
		/// </summary>
		public double GetDuration()
		{
			return (m_out_tc - m_in_tc) * 100.0 / m_speed;
		}

		public void UpdateMulticlipAngle(int angle, string id)
		{
			RecordedDesc.m_input_no = angle;
			ID = id;
			NotifyPropertyChanged(nameof(ID));
		}

		public void UpdateIn(double in_tc, bool from_player)
		{
			m_in_tc = in_tc;
			NotifyPropertyChanged(nameof(InTimecode));
			if (!from_player)
				RaiseUIChangedParam("In", false);
		}

		public void UpdateOut(double out_tc, bool from_player)
		{
			m_out_tc = out_tc;
			NotifyPropertyChanged(nameof(OutTimecode));
			if (!from_player)
				RaiseUIChangedParam("Out", false);
		}
	}
}
