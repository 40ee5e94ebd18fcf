// Stand-in for the switcher library's video source (a bus, a column, an output to follow or a named source) (outside code).
using System.Windows;
using Components.UI.Services.Interfaces.Constants;
using Components.UI.Services.Interfaces.Entities;

namespace Components.UI.Switcher
{
    public class Source : DependencyObject, ISource
    {
        public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.Register("DisplayName", typeof(string), typeof(Source));

        public Source(Bus bus, string displayName, bool clean = false)
        {
            Bus = bus;
            DisplayName = displayName;
            Clean = clean;
            InternalName = bus?.InternalName;
        }

        public Source(Column column, string displayName)
        {
            Column = column;
            DisplayName = displayName;
            InternalName = column?.Id;
        }

        public Source(string internalName)
        {
            InternalName = internalName;
            DisplayName = internalName;
        }

        public Source(string title, SourceCategory category, SourceUsage usage)
        {
            InternalName = title;
            DisplayName = title;
            SourceCategory = category;
            SourceUsage = usage;
        }

        public Bus Bus { get; }
        public Column Column { get; }
        public bool Clean { get; }
        public string InternalName { get; }
        public bool Enabled { get; set; } = true;
        /// <summary>The output it follows; null when it follows none.</summary>
        public int? OutputIndex { get; set; }

        public string DisplayName
        {
            get { return (string)GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }

        public string Title => DisplayName;
        public SourceCategory SourceCategory { get; }
        public SourceUsage SourceUsage { get; }
    }
}
