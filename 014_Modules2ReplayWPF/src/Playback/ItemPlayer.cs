using System;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// Settings for one description of a project to the engine.
	/// </summary>
	public class PlayerParams
	{
		/// <summary>
		/// Seconds played past the out point when the media has them.
		/// </summary>
		public double OutpointPadding { get; set; }
		public bool PreviewThumbnails { get; set; }
		public int OutputThumbnail { get; set; } = -1;
	}

	/// <summary>
	/// Describes one clip or playlist item to the engine. Each player gets a process-wide ID, which
	/// the engine reports back for the item on air.
	/// </summary>
	public abstract class ItemPlayer
	{
		private static int ms_next_id = 1;

		protected ItemPlayer()
		{
			ID = ms_next_id++;
		}

		public int ID { get; }

		/// <summary>
		/// The clip or playlist item played.
		/// </summary>
		public object WrappedObj { get; protected set; }

		/// <summary>
		/// Raised with the timecode to seek to while the item's points are scrubbed.
		/// </summary>
		public event Action<ItemPlayer, double> SeekEvent;

		/// <summary>
		/// Raised when a parameter changed and the item must be described to the engine again.
		/// </summary>
		public event Action<ItemPlayer> CommandParamSetEvent;

		protected void SignalSeekEvent(double tc)
		{
			SeekEvent?.Invoke(this, tc);
		}

		protected void SignalCommandParamSet()
		{
			CommandParamSetEvent?.Invoke(this);
		}

		public virtual void Detach()
		{
			SeekEvent = null;
			CommandParamSetEvent = null;
		}

		public abstract double GetDuration();
		public abstract double GetInPoint();
		public abstract double GetOutPoint();
		public abstract void OnOutput(int output, bool b_media_missing);
		public abstract void OffOutput(int output);
		public abstract int GetCameraAngle();
		public abstract void UpdateCameraAngle(int angle);
		public abstract void UpdateIn(double in_tc);
		public abstract void UpdateOut(double out_tc);
		public abstract string ToXMLString(PlayerParams playParams);
		public abstract string ToHUDString();
	}
}
