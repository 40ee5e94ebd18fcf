// Stand-in for the switcher library's column list (outside code): plain state of this process.
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using Framework.UI.Video;

namespace Components.UI.Switcher
{
    public class ColumnList : System.Collections.Generic.IEnumerable<Column>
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

        /// <summary>The column whose id is the name, ignoring case; null when there is none.</summary>
        public Column GetColumnByName(string name)
        {
            return Columns.FirstOrDefault(x => string.Equals(x.Id, name, System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The column at the column index; null when there is none.</summary>
        public Column GetColumn(int columnIndex)
        {
            return Columns.FirstOrDefault(x => x.ColumnIndex == columnIndex);
        }

        public IEnumerator<Column> GetEnumerator() { return Columns.GetEnumerator(); }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
