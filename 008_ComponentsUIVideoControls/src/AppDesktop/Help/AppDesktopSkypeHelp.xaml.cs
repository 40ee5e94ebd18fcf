/*
 * A help page built on HelpControl and registered with a help target string through
 * HelpTargetAttribute.
 */
using System.Windows; 
using System.Windows.Controls;

namespace Components.UI.VideoControls.AppDesktop.Help
{
	/// <summary>
	/// Interaction logic for AppDesktopSkypeHelp.xaml
	/// </summary>
	[HelpTarget("skypetx")]
	public partial class AppDesktopSkypeHelp : HelpControl
	{
		/// <summary>
		/// InitializeComponent loads the XAML resources, which HelpControl scans on Loaded for
		/// Slide storyboards.
		/// </summary>
		public AppDesktopSkypeHelp()
		{
			this.InitializeComponent();
		}
	}
}
