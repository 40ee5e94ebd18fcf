namespace PrisaDex.NdiSourceManager
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// The source dialog's view, shown for every IpCameraModel: the shared fields, the fields of
    /// the model's own kind, and OK/Cancel setting the model's DialogResult.
    /// </summary>
    public partial class SourceDialogView : UserControl
    {
        public SourceDialogView()
        {
            this.InitializeComponent();
        }

        private void OnOkClicked(object sender, RoutedEventArgs e)
        {
            this.CloseWith(true);
        }

        private void OnCancelClicked(object sender, RoutedEventArgs e)
        {
            this.CloseWith(false);
        }

        private void CloseWith(bool result)
        {
            IpCameraModel model = this.DataContext as IpCameraModel;
            if (model != null)
            {
                model.DialogResult = result;
                model.Close();
            }
        }
    }
}
