/*
 * Shows a small tool window with the target path, a 0-to-1 progress bar and a Cancel button, and
 * renders the active output's project to that path once the window has loaded. The player's
 * progress and finish events are moved onto the UI thread. Finishing stores the exit code and
 * closes the window. Closing detaches both handlers and cancels any render still running.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Modules2.Replay.WPF.Controls;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// Renders the current playlist of the active output to a file and shows the progress. ExitCode
	/// is non-zero when the file was written.
	/// </summary>
	public class RenderFileProgressDialog : Window
	{
		private readonly PlaybackController m_playa;
		private readonly string m_path;
		private readonly CustomProgressBar m_progress = new CustomProgressBar { Height = 16, Minimum = 0, Maximum = 1 };

		public RenderFileProgressDialog(MainModel model, MainController controller, string path)
		{
			// The player is taken once, here, so a later change of the active output does not move
			// the dialog to another player.
			m_playa = controller.GetActivePlaya();
			m_path = path;

			Title = Path.GetFileName(path);
			Width = 400;
			SizeToContent = SizeToContent.Height;
			WindowStyle = WindowStyle.ToolWindow;
			ResizeMode = ResizeMode.NoResize;

			Button cancel = new Button { Content = "Cancel", IsCancel = true, Margin = new Thickness(0, 8, 0, 0), HorizontalAlignment = HorizontalAlignment.Right, Width = 80 };
			cancel.Click += (s, e) => m_playa?.CancelRender();
			Content = new StackPanel { Margin = new Thickness(10), Children = { new TextBlock { Text = path }, m_progress, cancel } };

			Loaded += OnLoaded;
			Closed += OnClosed;
		}

		public int ExitCode { get; private set; }

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// With nothing to render, the window closes at once and ExitCode stays 0.
			if (m_playa == null || m_playa.Project == null)
			{
				Close();
				return;
			}
			// The handlers are attached before RenderToFile starts, so no early event is missed.
			m_playa.RenderProgress += OnRenderProgress;
			m_playa.RenderFinished += OnRenderFinished;
			m_playa.RenderToFile(m_path);
		}

		private void OnRenderProgress(double value)
		{
			Dispatcher.BeginInvoke(new Action(() => m_progress.Value = value));
		}

		private void OnRenderFinished(int exitCode)
		{
			Dispatcher.BeginInvoke(new Action(() =>
			{
				ExitCode = exitCode;
				Close();
			}));
		}

		private void OnClosed(object sender, EventArgs e)
		{
			if (m_playa == null)
				return;
			m_playa.RenderProgress -= OnRenderProgress;
			m_playa.RenderFinished -= OnRenderFinished;
			if (m_playa.IsRenderingToFile)
				m_playa.CancelRender();
		}
	}
}
