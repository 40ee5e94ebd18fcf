using System.Windows;

namespace PrisaDex.Updater
{
    public partial class UpdaterProgressWindow
    {
        private void DisplayWarningDialog(string message)
        {
            MessageBox.Show(message, "Update failed", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
