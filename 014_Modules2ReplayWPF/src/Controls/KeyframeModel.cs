using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Modules2.Replay.WPF.Controls
{
	/// <summary>
	/// Places one keyframe marker on a timeline renderer and tracks its visible and selected state.
	/// </summary>
	public sealed class KeyframeModel
	{
		private static readonly Color ENABLED_COLOR = Colors.WhiteSmoke;
		private static readonly Color SELECTED_COLOR = Colors.WhiteSmoke;

		private int loc;
		private readonly KeyframeRenderer view;
		public readonly OutputVideoPreview parent;
		public readonly PtzKeyframe Keyframe;
		public readonly IKeyframeCollection ParentItem;
		public bool Selected { get; private set; }
		public bool Visible { get; private set; } = true;

		public KeyframeModel(
			OutputVideoPreview parent,
			IKeyframeCollection parentItem,
			ref PtzKeyframe keyframe,
			KeyframeRenderer view,
			double totalTime,
			KeyTarget objInf)
		{
			this.ParentItem = parentItem;
			this.view = view;
			this.Keyframe = keyframe;
			this.parent = parent;

			// Truncate intime since clip duration (inframe - outframe) is truncated when setting inframe,
			// which results in error by 1 millisecond.
			double InTime = Math.Truncate(1000 * objInf.InTime) / 1000;

			double KeyFrameTime = keyframe.Timecode - InTime;
			bool beyondInTime = KeyFrameTime < 0.0;

			// Position as a fraction of total time, e.g. a keyframe 2 s after in time with total
			// 10 s gives 0.2.
			double curLoc = KeyFrameTime / totalTime;
			if (parentItem is PlayListItem)
			{
				// NOTE:
				// For PlayList we need to treat currently not active clips in a different way:
				// timecodes of their KFs should be based not only on their duration but on total
				// position and speed of a clip in the whole PLL. We also scale them using follwoing
				// formula instead of InFrame, OutFrame, totalTime

				var pllItem = parentItem as PlayListItem;
				double prevClipsDuration = 0;
				int pllIndex = pllItem.Parent.IndexOf(pllItem);
				// Speed is stored as a percentage, so 50 means half speed and stretches the
				// keyframe offset twofold.
				double speed = pllItem.Speed / 100.0;
				if (pllIndex != 0)
				{
					prevClipsDuration = pllItem.Parent[pllIndex - 1].EndTime;
				}
				curLoc = (prevClipsDuration + KeyFrameTime / speed) / totalTime;
			}

			// Example: width 200 and fraction 0.2 give pixel 40, which the normalization below
			// shifts to 39.
			loc = (int)(view.Width * curLoc);

			// Display normalization
			if (loc == 0) { loc = 1; }
			else if (loc == view.Width) { loc = loc - 2; }
			else if (loc == view.Width - 1) { loc = loc - 2; }
			else loc = loc - 1;

			// Hidden keyframes are also disabled on the keyframe itself and the preview is
			// refreshed.
			if (beyondInTime || loc < 0 || curLoc > 1 || loc >= view.Width)
			{
				this.Visible = false;
				Keyframe.IsEnabled = false;
				parent.Refresh();
			}
			else
			{
				this.Visible = true;
				Keyframe.IsEnabled = true;
				if (double.IsNaN(curLoc) || double.IsNegativeInfinity(curLoc))
					loc = 0;
				view.SetKf(loc, ENABLED_COLOR, 8);
			}
		}

		public void Remove()
		{
			view.ClearKf(loc);
		}

		/// <summary>
		/// Highlights without changing Selected, so PseudoUnselect restores only markers that are
		/// not truly selected.
		/// </summary>
		public void PseudoSelect()
		{
			if (!Visible) return;

			view.SetKf(loc, SELECTED_COLOR, 12);
		}

		public void PseudoUnselect()
		{
			if (!Visible) return;

			if (!Selected)
			{
				view.SetKf(loc, ENABLED_COLOR, 8);
			}
		}

		public void Select()
		{
			if (!Visible) return;

			Selected = true;
			view.SetKf(loc, SELECTED_COLOR, 12);
		}

		public void Unselect()
		{
			if (!Visible) return;

			Selected = false;
			view.SetKf(loc, ENABLED_COLOR, 8);
		}
	}
}
