namespace Modules2.Replay.WPF
{
	/// <summary>
	/// A recorded event: either a file (FilePath) or a native recording on TrackNo with one angle
	/// per recorded input.
	/// </summary>
	public class Clip : KeyframeItem
	{
		public const int MaxAngles = 8;

		private double m_in_tc;
		private double m_out_tc;
		private double m_audio_level;
		private bool m_audio_enabled = true;

		public Clip(int parentId, int id, string filePath, double inTc, double outTc, double endTc)
		{
			ParentID = parentId;
			ID = id;
			FilePath = filePath;
			m_in_tc = inTc;
			m_out_tc = outTc;
			EndTC = endTc;
		}

		public int ParentID { get; }
		public int ID { get; }
		public string FilePath { get; }
		public int TrackNo { get; set; } = -1;
		public string[] Aliases { get; } = new string[MaxAngles];

		/// <summary>
		/// A native clip is a recording addressed by track and camera, not a file.
		/// </summary>
		public bool IsNative => string.IsNullOrEmpty(FilePath);

		public double InTC => m_in_tc;
		public double OutTC => m_out_tc;
		public double EndTC { get; set; }
		public double Duration => m_out_tc - m_in_tc;

		public bool AudioEnabled
		{
			get => m_audio_enabled;
			set { m_audio_enabled = value; NotifyPropertyChanged(nameof(AudioEnabled)); RaiseUIChangedParam(nameof(AudioEnabled), false); }
		}

		public double AudioLevel
		{
			get => m_audio_level;
			set { m_audio_level = value; NotifyPropertyChanged(nameof(AudioLevel)); RaiseUIChangedParam(nameof(AudioLevel), false); }
		}

		public static int GetFileMissingMask()
		{
			return 1 << 8;
		}

		public static int GetInputMissingMask(int input_no)
		{
			return 1 << (9 + input_no);
		}

		/// <summary>
		/// Gives the out point to play and the end of the media. Returns false while the out point
		/// is still open (the recording grows).
		/// </summary>
		public bool RefreshOutsForPlayback(out double outForPlayback, out double endOfMedia)
		{
			outForPlayback = m_out_tc;
			endOfMedia = EndTC;
			return m_out_tc != double.MaxValue;
		}

		/// <summary>
		/// from_player is true when the change comes from the player, which then needs no notice.
		/// </summary>
		public void UpdateIn(double in_tc, bool from_player)
		{
			m_in_tc = in_tc;
			NotifyPropertyChanged(nameof(InTC));
			NotifyPropertyChanged(nameof(Duration));
			if (!from_player)
				RaiseUIChangedParam("In", false);
		}

		public void UpdateOut(double out_tc, bool from_player)
		{
			m_out_tc = out_tc;
			NotifyPropertyChanged(nameof(OutTC));
			NotifyPropertyChanged(nameof(Duration));
			if (!from_player)
				RaiseUIChangedParam("Out", false);
		}

		public void ClearAllKeyFrames(int angle)
		{
			if (m_keyframes.RemoveAll(x => x.Angle == angle) > 0)
				OnKeyframesChanged();
		}
	}
}
