using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// One tag button.
	/// </summary>
	public class Tag : INotifyPropertyChanged
	{
		private string m_name;

		public string Name
		{
			get => m_name;
			set { m_name = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name))); }
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}

	/// <summary>
	/// A named set of MaxTags tags, shown NO_TAGS_ROW to a row.
	/// </summary>
	public class Tags : ObservableCollection<Tag>
	{
		public const int MaxTags = 32;
		public const int NO_TAGS_ROW = 8;

		public Tags(string name)
		{
			Name = name;
			for (int i = 0; i < MaxTags; i++)
				Add(new Tag());
		}

		public string Name { get; set; }
	}
}
