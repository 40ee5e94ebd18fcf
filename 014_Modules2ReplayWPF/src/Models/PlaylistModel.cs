using System.Collections.Generic;
using System.Collections.ObjectModel;
using Modules2.Replay.WPF.UndoRedo;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// The music bed of a playlist.
	/// </summary>
	public class MusicTrackModel
	{
		public string FilePath { get; set; }
		public double AudioLevel { get; set; }
	}

	/// <summary>
	/// An ordered playlist. Each item knows its playlist and where it ends in it.
	/// </summary>
	public class PlaylistModel : ObservableCollection<PlayListItem>
	{
		public string Name { get; set; } = "";
		public MusicTrackModel MusicTrack { get; set; }
		public Stack<IUndoRedo> UndoStack { get; } = new Stack<IUndoRedo>();
		public Stack<IUndoRedo> RedoStack { get; } = new Stack<IUndoRedo>();

		/// <summary>
		/// The end of the last item, that is the played length of the whole list.
		/// </summary>
		public double GetDuration()
		{
			return Count > 0 ? this[Count - 1].EndTime : 0;
		}

		/// <summary>
		/// Recomputes the end times from index on.
		/// </summary>
		public void UpdateEndsAt(int index)
		{
			if (index < 0)
				index = 0;
			double end = index > 0 ? this[index - 1].EndTime : 0;
			for (int i = index; i < Count; i++)
			{
				end += this[i].GetDuration();
				this[i].EndTime = end;
			}
		}

		protected override void InsertItem(int index, PlayListItem item)
		{
			item.Parent = this;
			base.InsertItem(index, item);
			UpdateEndsAt(index);
		}

		protected override void RemoveItem(int index)
		{
			this[index].Parent = null;
			base.RemoveItem(index);
			UpdateEndsAt(index);
		}

		protected override void MoveItem(int oldIndex, int newIndex)
		{
			base.MoveItem(oldIndex, newIndex);
			UpdateEndsAt(System.Math.Min(oldIndex, newIndex));
		}
	}
}
