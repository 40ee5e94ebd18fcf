using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Modules2.Replay.WPF.UndoRedo;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// One clips tab: the clips of an event list.
	/// </summary>
	public class ClipsModel : ObservableCollection<Clip>
	{
		public ClipsModel(int id, string name)
		{
			ID = id;
			Name = name;
		}

		public int ID { get; }
		public string Name { get; set; }
		public Stack<IUndoRedo> UndoStack { get; } = new Stack<IUndoRedo>();
		public Stack<IUndoRedo> RedoStack { get; } = new Stack<IUndoRedo>();

		/// <summary>
		/// Adds one file clip per existing file, from 0 with its out point open until the engine
		/// marks the media's end once the clip is loaded. no_prompt also adds files already in the list.
		/// </summary>
		public void import_clips(ArrayList files, bool no_prompt)
		{
			foreach (string file in files)
			{
				if (string.IsNullOrEmpty(file) || !File.Exists(file))
					continue;
				if (!no_prompt && this.Any(c => c.FilePath == file))
					continue;
				int id = Count == 0 ? 1 : this.Max(c => c.ID) + 1;
				Add(new Clip(ID, id, file, 0, double.MaxValue, double.MaxValue));
			}
		}
	}
}
