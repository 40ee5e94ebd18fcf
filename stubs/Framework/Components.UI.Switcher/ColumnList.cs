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

        /// <summary>The column with the id, ignoring case (the surfaces name sources in lower case); null when there is none.</summary>
        public Column GetColumnById(string id)
        {
            return Columns.FirstOrDefault(x => string.Equals(x.Id, id, System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The column whose id is the name; null when there is none.</summary>
        public Column GetColumnByName(string name)
        {
            return GetColumnById(name);
        }

        /// <summary>The column at the column index; null when there is none.</summary>
        public Column GetColumn(int columnIndex)
        {
            return Columns.FirstOrDefault(x => x.ColumnIndex == columnIndex);
        }

        public IEnumerator<Column> GetEnumerator() { return Columns.GetEnumerator(); }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    
        /// <summary>The colors the switcher gives its inputs automatically.</summary>
        public static AutoColorConfiguration AutoColorConfig { get; } = new AutoColorConfiguration();

        /// <summary>Raised when the automatic colors changed.</summary>
        public static event System.EventHandler AutoColorUpdated;

        /// <summary>The columns of the type.</summary>
        public static IEnumerable<Column> GetColumnList(Components.UI.Switcher.Interfaces.Constants.ColumnType type)
        {
            return s_Instance.GetColumnByType(type);
        }

        public int Count => Columns.Count;

        public Column this[int index] => Columns[index];

        public int IndexOf(Column column) => Columns.IndexOf(column);

        public IEnumerable<Column> GetColumnByType(Components.UI.Switcher.Interfaces.Constants.ColumnType type)
        {
            return Columns.Where(c => c != null && c.Type == type).ToList();
        }

        public int CountOfType(Components.UI.Switcher.Interfaces.Constants.ColumnType type)
        {
            return Columns.Count(c => c != null && c.Type == type);
        }

        /// <summary>The column with the column index; null when there is none.</summary>
        public Column GetColumnByColumnIndex(int columnIndex)
        {
            return Columns.FirstOrDefault(c => c != null && c.ColumnIndex == columnIndex);
        }

        /// <summary>The tee source of the switcher input with the number (an input of the video tee).</summary>
        public static TeeSource GetTeeSourceBySwitcherNumber(int switcherNumber)
        {
            return new TeeSource(TeeSourceKind.Input, switcherNumber);
        }

        /// <summary>The kinds of tee source the column list gives.</summary>
        public enum TeeSourceKind
        {
            Input
        }

        public class AutoColorConfiguration
        {
            public List<Framework.UI.Video.AutoColor.InputAutoColorConfig> InputConfigs { get; } = new List<Framework.UI.Video.AutoColor.InputAutoColorConfig>();
        }
}
}
