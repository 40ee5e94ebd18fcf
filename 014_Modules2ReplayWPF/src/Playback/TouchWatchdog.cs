using System;
using System.Timers;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// Raises Elapsed once when not restarted within its interval.
	/// </summary>
	public sealed class TouchWatchdog
	{
		private readonly Timer m_timer;

		public TouchWatchdog(double intervalMs)
		{
			m_timer = new Timer(intervalMs) { AutoReset = false };
			m_timer.Elapsed += (s, e) => Elapsed?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler Elapsed;

		/// <summary>
		/// Starts, or restarts, the countdown.
		/// </summary>
		public void Start()
		{
			m_timer.Stop();
			m_timer.Start();
		}
	}
}
