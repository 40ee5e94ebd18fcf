using System.Windows;

namespace Framework.UI.Admin
{
    /// <summary>
    /// Tells of a licence lease problem. OK and Retry accept (true), Exit refuses (false).
    /// </summary>
    public partial class LicenseFailureDialog : Window
    {
        public LicenseFailureDialog()
        {
            InitializeComponent();
        }

        private void OnOkay(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnRetry(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnExit(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
