/*
 * Builds the live window's three lower tabs in its constructor and fills the media players tab
 * once. It adds one DDR panel per media player column, in ColumnIndex order, and records each
 * panel with its column in DdrList. The audio mixer tab lists its panes from whatever mixer is
 * assigned later. The tab helpers find and compare tabs by their Name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Components.UI.DDR;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;

namespace Modules.UI
{
    /// <summary>
    /// The live window's lower tab pane: the media players tab (one DDR panel per media player
    /// column), the buffers tab and the audio mixer tab (an input pane per audio mixer input).
    /// </summary>
    public class LowerTabPane : TabControl
    {
        /// <summary>One media player panel with the column it plays for.</summary>
        public class DdrTab
        {
            public DdrTab(Column column, DDR ddr)
            {
                Column = column;
                Ddr = ddr;
            }

            public Column Column { get; }
            public DDR Ddr { get; }
        }

        private readonly TabItem _ddrsTab = new TabItem { Name = "DDRsTab", Header = "MEDIA PLAYERS" };
        private readonly TabItem _buffersTab = new TabItem { Name = "BuffersTab", Header = "BUFFERS" };
        private readonly TabItem _audiomixerTab = new TabItem { Name = "AudiomixerTab", Header = "AUDIO MIXER" };
        /// <summary>
        /// A single row, so the DDR panels sit side by side with equal widths however many columns
        /// there are.
        /// </summary>
        private readonly UniformGrid _ddrPanels = new UniformGrid { Rows = 1 };
        private readonly ItemsControl _inputPanes = new ItemsControl();
        private Components.UI.AudioMixer.AudioMixer4 _audioMixer;

        public LowerTabPane()
        {
            _ddrsTab.Content = _ddrPanels;
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            var inputPane = new FrameworkElementFactory(typeof(Components.UI.AudioMixer.InputPane));
            // An empty Binding binds each pane's Input to the item itself, which is one entry of
            // the mixer's Inputs.
            inputPane.SetBinding(Components.UI.AudioMixer.InputPane.InputProperty, new System.Windows.Data.Binding());
            // Inputs are laid out left to right in a horizontal StackPanel.
            _inputPanes.ItemsPanel = new ItemsPanelTemplate(panel);
            _inputPanes.ItemTemplate = new DataTemplate { VisualTree = inputPane };
            _audiomixerTab.Content = _inputPanes;
            Items.Add(_ddrsTab);
            Items.Add(_buffersTab);
            Items.Add(_audiomixerTab);

            var columns = ColumnList.GetColumnList();
            // A null column list gives no panels. Null entries and other column types are skipped,
            // and columns with indices 3 and 1 appear as 1 then 3.
            foreach (var column in columns?.Where(c => c != null && c.Type == ColumnType.MediaPlayer).OrderBy(c => c.ColumnIndex) ?? Enumerable.Empty<Column>())
            {
                var ddr = new DDR { Name = column.Id, ShortcutsPrefix = column.Id.ToLower() };
                DdrList.Add(new DdrTab(column, ddr));
                _ddrPanels.Children.Add(ddr);
            }
        }

        public List<DdrTab> DdrList { get; } = new List<DdrTab>();

        /// <summary>The media player whose panel has the keyboard focus, else the first one.</summary>
        public DDR CurrentSelectedDdr
        {
            get
            {
                // Null when there are no panels.
                return DdrList.Select(d => d.Ddr).FirstOrDefault(d => d.IsKeyboardFocusWithin) ?? DdrList.FirstOrDefault()?.Ddr;
            }
        }

        public Components.UI.AudioMixer.AudioMixer4 AudioMixer
        {
            get { return _audioMixer; }
            set
            {
                _audioMixer = value;
                // Assigning null empties the input panes.
                _inputPanes.ItemsSource = value?.Inputs;
            }
        }

        public bool CheckIfTabIsSelected(string tabName)
        {
            // Compares against a tab's Name, such as "DDRsTab", not its header. With nothing
            // selected the result is false.
            return (SelectedItem as TabItem)?.Name == tabName;
        }

        public void OpenTabWithName(string tabName)
        {
            // An unknown name leaves the selection as it was.
            var tab = Items.OfType<TabItem>().FirstOrDefault(t => t.Name == tabName);
            if (tab != null)
                SelectedItem = tab;
        }
    }
}
