using System.Windows;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// The replay program: creates the model, the controller and the main window.
	/// </summary>
	public partial class App : Application
	{
		public MainModel Model { get; private set; }
		public MainController Controller { get; private set; }

		private void OnStartup(object sender, StartupEventArgs e)
		{
			Model = new MainModel();
			Controller = new MainController(Model);
			MainWindow window = new MainWindow(Model, Controller);
			MainWindow = window;
			window.Show();
		}
	}
}
