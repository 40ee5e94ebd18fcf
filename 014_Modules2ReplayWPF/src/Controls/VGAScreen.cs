using System.ComponentModel;
using System.Windows;
using Modules2.Replay.WPF.Workspaces;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// A borderless window filling a secondary display with a workspace.
	/// </summary>
	public class VGAScreen : Window, INotifyPropertyChanged
	{
		private WorkspaceBase m_workspace;

		public VGAScreen()
		{
			WindowStyle = WindowStyle.None;
			ResizeMode = ResizeMode.NoResize;
			ShowInTaskbar = false;
		}

		public WorkspaceBase Workspace
		{
			get => m_workspace;
			set
			{
				m_workspace = value;
				Content = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Workspace)));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ContainsClipAnglePreviews)));
			}
		}

		/// <summary>
		/// Whether the shown workspace has clip angle previews, for binding.
		/// </summary>
		public bool ContainsClipAnglePreviews => m_workspace != null && m_workspace.ContainsClipAnglePreviews();

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
