// Stand-in for the switcher library's column list (outside code): plain state of this process.
using System.Collections.ObjectModel;
using System.Linq;
using Framework.UI.Video;

namespace Components.UI.Switcher
{
    public class ColumnList
    {
        private static readonly ColumnList s_Instance = new ColumnList();

        /// <summary>The switcher's input settings, shared by the whole program.</summary>
        public static CombInputSettings InputSettings { get; } = new CombInputSettings("Switcher.input_settings", "Switcher.input_settings.UI");

        public static ColumnList GetColumnList()
        {
            return s_Instance;
        }

        /// <summary>The switcher's columns (its sources).</summary>
        public ObservableCollection<Column> Columns { get; } = new ObservableCollection<Column>();

        public Column this[string id] => GetColumnById(id);

        /// <summary>The column with the id; null when there is none.</summary>
        public Column GetColumnById(string id)
        {
            return Columns.FirstOrDefault(x => x.Id == id);
        }
    }
}
