// Stand-in for the switcher library's column (one switcher source) (outside code): plain state.
using Components.UI.Services.Interfaces.Constants;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Interfaces.Entities;

namespace Components.UI.Switcher
{
    public class Column : IColumn
    {
        public Column(string id, int columnIndex, ColumnType type, SourceCategory category)
        {
            Id = id;
            ColumnIndex = columnIndex;
            Type = type;
            SourceCategory = category;
            CustomLongName = id;
        }

        public string Id { get; }
        public int ColumnIndex { get; }
        public ColumnType Type { get; }
        public SourceCategory SourceCategory { get; }
        public SourceUsage SourceUsage { get; set; }
        public string CustomLongName { get; set; }
        public string Title => CustomLongName;
    }
}
