using System;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// One pan-and-zoom keyframe of a clip angle or playlist item.
	/// </summary>
	public class PtzKeyframe
	{
		public double Pan { get; set; }
		public double Tilt { get; set; }
		public double Zoom { get; set; }
		public double Timecode { get; set; }
		public string RealTimecode { get; set; } = "0";
		public int Angle { get; set; }
		public bool IsEnabled { get; set; } = true;
	}

	/// <summary>
	/// A change of an item's parameter; Scrubbing asks the player to seek to the changed point.
	/// </summary>
	public class UIChangedParamEventArgs : EventArgs
	{
		public UIChangedParamEventArgs(string paramName, bool scrubbing)
		{
			ParamName = paramName;
			Scrubbing = scrubbing;
		}

		public string ParamName { get; }
		public bool Scrubbing { get; }
	}
}
