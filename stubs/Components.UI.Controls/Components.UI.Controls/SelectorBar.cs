// Stand-in for the outside controls library's selector bar: a labelled list to pick an item from (outside code).
using System.Windows.Controls;

namespace Components.UI.Controls
{
    public class SelectorBar : ContentControl
    {
        public SelectorBar()
        {
            var panel = new StackPanel();
            panel.Children.Add(_label);
            panel.Children.Add(SelectorBarListView);
            Content = panel;
        }

        private readonly TextBlock _label = new TextBlock();

        public ListView SelectorBarListView { get; } = new ListView();

        public string SelectorBarLabel
        {
            get { return _label.Text; }
            set { _label.Text = value; }
        }

        public int CurrentItemIndex
        {
            get { return SelectorBarListView.SelectedIndex; }
            set { SelectorBarListView.SelectedIndex = value; }
        }

        public bool IsLoading { get; set; }
    }
}
