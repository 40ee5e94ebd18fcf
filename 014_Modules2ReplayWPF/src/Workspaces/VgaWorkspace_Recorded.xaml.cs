/*
 * Recorded-playback VGA workspace that loads its XAML on top of the base wiring and reports that
 * it holds no clip-angle previews.
 */
using System.Windows;
using System.Windows.Controls;
using Modules2.Replay.WPF.Utilities;

namespace Modules2.Replay.WPF.Workspaces
{
	public partial class VgaWorkspace_Recorded : WorkspaceBase
	{
		public VgaWorkspace_Recorded(MainWindow parentWindow, string textName)
			: base(parentWindow, textName)
		{
			this.InitializeComponent();
		}

		public override bool ContainsClipAnglePreviews()
		{
			return false;
		}
	}
}
