/*
 * Window shown during a long operation; WaitingMessage defaults to "Please Wait..." and callers
 * replace it, e.g. with "Updating Firmware...".
 */
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.SurfaceCommManager
{
    /// <summary>
    /// Interaction logic for WaitingPanel.xaml
    /// </summary>
    public partial class WaitingPanel : Window
    {
        public string WaitingMessage
        {
            get { return (string)GetValue(WaitingMessageProperty); }
            set { SetValue(WaitingMessageProperty, value); }
        }

        /// <summary>
        /// As a dependency property the message can be bound, and the default applies until it is
        /// set.
        /// </summary>
        public static readonly DependencyProperty WaitingMessageProperty =
        DependencyProperty.Register("WaitingMessage", typeof(string), typeof(WaitingPanel), new PropertyMetadata("Please Wait..."));

        public WaitingPanel()
        {
            this.InitializeComponent();
        }
    }
}
