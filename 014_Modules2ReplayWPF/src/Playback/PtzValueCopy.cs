using Components.UI.DDR;

namespace Modules2.Replay.WPF
{
	internal static class PtzValueCopy
	{
		/// <summary>
		/// A new PtzValue holding the same values.
		/// </summary>
		public static PtzValue Copy(this PtzValue value)
		{
			return new PtzValue { Pan = value.Pan, Tilt = value.Tilt, Zoom = value.Zoom, Timecode = value.Timecode, RealTimecode = value.RealTimecode };
		}
	}
}
