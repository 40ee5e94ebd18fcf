// Stand-in for the windowed controls' message dialog (outside code): a title, a message and two buttons;
// a button closes the dialog, Button_1 with DialogResult true.
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.WindowedControls
{
    public class CustomizableDialog : Window
    {
        private readonly Border m_Border = new Border { BorderBrush = System.Windows.Media.Brushes.Gray, BorderThickness = new Thickness(1), Padding = new Thickness(10) };

        public CustomizableDialog()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            Button_1.Click += (s, e) => DialogResult = true;
            Button_2.Click += (s, e) => DialogResult = false;
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Children = { Button_1, Button_2 } };
            var panel = new DockPanel();
            DockPanel.SetDock(Dialog_Title, Dock.Top);
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(Dialog_Title);
            panel.Children.Add(buttons);
            panel.Children.Add(Dialog_Message);
            m_Border.Child = panel;
            Content = m_Border;
        }

        public Label Dialog_Title { get; } = new Label();
        public TextBlock Dialog_Message { get; } = new TextBlock();
        public Button Button_1 { get; } = new Button { MinWidth = 80, Margin = new Thickness(4) };
        public Button Button_2 { get; } = new Button { MinWidth = 80, Margin = new Thickness(4) };

        public Visibility BorderVisibility
        {
            get { return m_Border.BorderThickness.Left > 0 ? Visibility.Visible : Visibility.Collapsed; }
            set { m_Border.BorderThickness = new Thickness(value == Visibility.Visible ? 1 : 0); }
        }

        public HorizontalAlignment DialogAlignment
        {
            get { return Dialog_Message.HorizontalAlignment; }
            set { Dialog_Message.HorizontalAlignment = value; }
        }
    }
}
