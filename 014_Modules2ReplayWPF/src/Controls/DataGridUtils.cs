using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// A clip selected in the grid with the angles (media columns) selected in its row.
	/// </summary>
	public class SelectedClip
	{
		public SelectedClip(Clip clip)
		{
			Clip = clip;
		}

		public Clip Clip { get; }
		public List<int> Angles { get; } = new List<int>();
	}

	public static class DataGridUtils
	{
		public static List<PlayListItem> GetSelectedPlaylistItems(ReplayDataGrid dg)
		{
			return dg.SelectedCells.Select(c => c.Item).OfType<PlayListItem>().Distinct().ToList();
		}

		/// <summary>
		/// The selected clips, each with the angles of its selected cells: the media column at
		/// display index mediaOffset is angle 0.
		/// </summary>
		public static List<SelectedClip> GetSelectedClips(ReplayDataGrid dg, int mediaOffset)
		{
			List<SelectedClip> result = new List<SelectedClip>();
			foreach (var cell in dg.SelectedCells)
			{
				Clip clip = cell.Item as Clip;
				if (clip == null)
					continue;
				SelectedClip selected = result.Find(s => s.Clip == clip);
				if (selected == null)
					result.Add(selected = new SelectedClip(clip));
				int angle = cell.Column == null ? -1 : cell.Column.DisplayIndex - mediaOffset;
				if (angle >= 0 && !selected.Angles.Contains(angle))
					selected.Angles.Add(angle);
			}
			return result;
		}

		/// <summary>
		/// A playlist entry for a clip (its first angle when native) or a copy of a playlist item.
		/// </summary>
		public static PlayListItem ToPlayListItem(object item, int number)
		{
			if (item is Clip clip)
			{
				PlayListItem pli = new PlayListItem(clip.IsNative ? clip.ID + "-1" : number.ToString(), clip.FilePath, clip.InTC, clip.OutTC);
				pli.RecordedDesc.m_track_no = clip.TrackNo;
				pli.AudioEnabled = clip.AudioEnabled;
				pli.AudioVolume = clip.AudioLevel;
				return pli;
			}
			if (item is PlayListItem src)
			{
				PlayListItem pli = new PlayListItem(src.ID, src.FilePath, src.InTimecode, src.OutTimecode) { Name = src.Name, Speed = src.Speed, AudioEnabled = src.AudioEnabled, AudioVolume = src.AudioVolume };
				pli.RecordedDesc = src.RecordedDesc;
				return pli;
			}
			return null;
		}
	}

	/// <summary>
	/// Shows an event's ID from its parent's and its own: "parent-id".
	/// </summary>
	public class EventIDConverter : IMultiValueConverter
	{
		public static readonly EventIDConverter Inst = new EventIDConverter();

		public object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
		{
			if (values == null || values.Length < 2)
				return "";
			return string.Format(CultureInfo.InvariantCulture, "{0}-{1}", values[0], values[1]);
		}

		public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new System.NotSupportedException();
		}
	}
}
