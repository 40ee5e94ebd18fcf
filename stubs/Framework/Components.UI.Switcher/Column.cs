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
        public SourceCategory SourceCategory { get; set; }
        public SourceUsage SourceUsage { get; set; }
        public string CustomLongName { get; set; }
        public string Title => CustomLongName;

        /// <summary>The input settings of the column's physical input; null for other columns.</summary>
        public Framework.UI.Video.IInput Input { get; set; }
        public int? SwitcherInputNumber { get; set; }
        public string SwitcherModuleId { get; set; }
        public bool IsUserDdr { get; set; }
        /// <summary>The physical inputs a DDR column plays through; null when none.</summary>
        public int? DdrSourceA { get; set; }
        public int? DdrSourceB { get; set; }
        /// <summary>What a frame buffer column holds; null when empty.</summary>
        public BufferItem BufferDataItem { get; set; }

        /// <summary>What a frame buffer holds.</summary>
        public class BufferItem
        {
            /// <summary>Whether the item has settings of its own (a title).</summary>
            public bool HasConfigure { get; set; }
        }
    
        private string m_CustomShortName;

        /// <summary>The short name shown on buttons; the id until one is set. Setting it raises ShortNameChanged.</summary>
        public string CustomShortName
        {
            get { return m_CustomShortName ?? Id; }
            set
            {
                m_CustomShortName = value;
                ShortNameChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }

        public event System.EventHandler ShortNameChanged;

        /// <summary>Whether the column shows a network (IP) source.</summary>
        public bool IsIPSource { get; set; }

        /// <summary>The kind of switcher the column belongs to.</summary>
        public SwitcherType SwitcherType { get; set; }

        /// <summary>Whether the column's source is also sent as a network (NDI) output.</summary>
        public bool IsNDIOutputEnabled { get; private set; }

        public void EnableNDIOutput()
        {
            IsNDIOutputEnabled = true;
        }
}
}
