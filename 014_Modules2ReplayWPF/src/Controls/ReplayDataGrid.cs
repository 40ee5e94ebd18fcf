using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// The clips or playlist grid: knows when a cell is being edited and drags its selected rows
	/// to other grids and tabs.
	/// </summary>
	public class ReplayDataGrid : DataGrid
	{
		/// <summary>
		/// What a drag from a grid carries.
		/// </summary>
		public class DragDropData
		{
			public const string Name = "Modules2.Replay.WPF.ReplayDataGrid.DragDropData";

			public DragDropData(ReplayDataGrid source, List<object> items)
			{
				Source = source;
				Items = items;
			}

			public ReplayDataGrid Source { get; }
			public List<object> Items { get; }

			/// <summary>
			/// False once the drag is over (dropped or cancelled).
			/// </summary>
			public bool DragDrop { get; set; } = true;
		}

		public static readonly DependencyProperty IsPlaylistProperty = DependencyProperty.Register("IsPlaylist", typeof(bool), typeof(ReplayDataGrid), new PropertyMetadata(false));

		private Point? m_drag_start;

		public ReplayDataGrid()
		{
			BeginningEdit += (s, e) => IsEditing = true;
			CellEditEnding += (s, e) => IsEditing = false;
		}

		public bool IsPlaylist
		{
			get => (bool)GetValue(IsPlaylistProperty);
			set => SetValue(IsPlaylistProperty, value);
		}

		public bool IsEditing { get; private set; }

		protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			m_drag_start = e.GetPosition(this);
			base.OnPreviewMouseLeftButtonDown(e);
		}

		protected override void OnPreviewMouseMove(MouseEventArgs e)
		{
			base.OnPreviewMouseMove(e);
			if (IsEditing || e.LeftButton != MouseButtonState.Pressed || m_drag_start == null)
				return;
			Vector moved = e.GetPosition(this) - m_drag_start.Value;
			if (System.Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && System.Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
				return;
			m_drag_start = null;
			List<object> items = SelectedCells.Select(c => c.Item).Distinct().ToList();
			if (items.Count == 0)
				return;
			DragDropData data = new DragDropData(this, items);
			System.Windows.DragDrop.DoDragDrop(this, new DataObject(DragDropData.Name, data), DragDropEffects.Copy | DragDropEffects.Move);
			data.DragDrop = false;
		}

		/// <summary>
		/// Sets e.Effects: Copy for grid rows dropped on another list, None for anything else.
		/// </summary>
		public void CheckDropTarget(object target, DragEventArgs e)
		{
			DragDropData data = e.Data.GetDataPresent(DragDropData.Name) ? e.Data.GetData(DragDropData.Name) as DragDropData : null;
			e.Effects = data != null && data.Items.Count > 0 ? DragDropEffects.Copy : DragDropEffects.None;
		}

		/// <summary>
		/// Copies the dragged rows into targetModel (a ClipsModel or a PlaylistModel), before
		/// targetItem when given, else at the end; move removes them from their list.
		/// </summary>
		public void TransferData(DragDropData data, object targetItem, object targetModel, bool move)
		{
			if (data == null)
				return;
			if (targetModel is PlaylistModel playlist)
			{
				int index = targetItem is PlayListItem before ? playlist.IndexOf(before) : -1;
				foreach (object item in data.Items)
				{
					PlayListItem copy = DataGridUtils.ToPlayListItem(item, playlist.Count + 1);
					if (copy == null)
						continue;
					if (index < 0)
						playlist.Add(copy);
					else
						playlist.Insert(index++, copy);
				}
			}
			else if (targetModel is ClipsModel clips)
			{
				foreach (Clip clip in data.Items.OfType<Clip>())
				{
					if (!clips.Contains(clip))
						clips.Add(clip);
				}
			}
			else
			{
				return;
			}

			if (move && data.Source?.ItemsSource is System.Collections.IList source && source != targetModel)
			{
				foreach (object item in data.Items)
					source.Remove(item);
			}
		}
	}
}
