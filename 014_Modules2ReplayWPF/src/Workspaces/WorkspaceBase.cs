/*
 * Abstract base for workspace controls. The parameterised constructor takes the controller and
 * model from the running App, registers the control as "ThisWorkspace" in its own name scope, and
 * refreshes the parent window's preview monitors on every resize. Protected Loaded handlers for
 * preview controls assign an input configuration popup and bind each preview's ContextMenu to
 * PreviewContextMenu. They then report the load to MainWindow, with flags that distinguish
 * primary, output, playback and DSK previews.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using Modules2.Replay.WPF.Controls;
using Framework.UI.Commands;
using Framework.UI.Localization;
using Microsoft.VisualBasic;

namespace Modules2.Replay.WPF.Workspaces
{
	public abstract class WorkspaceBase : UserControl
	{
		public static readonly DependencyProperty TextNameProperty = DependencyProperty.Register("TextName", typeof(string), typeof(WorkspaceBase),
			new PropertyMetadata(string.Empty));
		/// <summary>
		/// Previews bind their ContextMenu one-way to this property, so setting it updates the menu
		/// of every bound preview.
		/// </summary>
		public static readonly DependencyProperty PreviewContextMenuProperty = DependencyProperty.Register("PreviewContextMenu", typeof(ContextMenu),
			typeof(WorkspaceBase), new PropertyMetadata(null));

		protected MainWindow m_ParentWindow;
		protected MainModel m_MainModel;
		protected MainController m_MainController;

		public abstract bool ContainsClipAnglePreviews();

		/// <summary>
		/// With this constructor the window, model and controller fields stay null, and the
		/// handlers that check m_ParentWindow skip their window calls.
		/// </summary>
		public WorkspaceBase()
		{
		}

		public WorkspaceBase(MainWindow parentWindow, string textName)
		{
			// This requires Application.Current to be this program's App, since its Controller and
			// Model are read straight away.
			App app = Application.Current as App;
			m_ParentWindow = parentWindow;
			m_MainController = app.Controller;
			m_MainModel = app.Model;

			// A scope is created only when none exists, so that RegisterName has a place to store
			// the name and XAML can refer to the workspace by ElementName ThisWorkspace.
			if (NameScope.GetNameScope(this) == null)
			{
				NameScope.SetNameScope(this, new NameScope());
			}
			RegisterName("ThisWorkspace", this);

			// Every size change asks the parent window to update its preview monitors.
			SizeChanged += new SizeChangedEventHandler(OnSizeChanged);

			this.TextName = textName;
		}

		protected void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (m_ParentWindow != null)
			{
				m_ParentWindow.UpdatePreviewMonitors(true, false);
			}
		}

		public MainWindow ParentWindow
		{
			get
			{
				return this.m_ParentWindow;
			}
		}

		public object Header
		{
			get
			{
				// The resource is looked up through the usual resource chain. Its DataContext is
				// set to this workspace so the header's bindings resolve against it, and the
				// result is null when no FrameworkElement has the key "Header".
				FrameworkElement element = this.TryFindResource("Header") as FrameworkElement;
				if (element != null)
				{
					element.DataContext = this;
				}
				return element;
			}
		}

		public string TextName
		{
			get
			{
				return (string)GetValue(TextNameProperty);
			}
			set
			{
				SetValue(TextNameProperty, value);
			}
		}

		public ContextMenu PreviewContextMenu
		{
			get
			{
				return (ContextMenu)GetValue(PreviewContextMenuProperty);
			}
			set
			{
				SetValue(PreviewContextMenuProperty, value);
			}
		}

		/// <summary>
		/// This is false unless a derived workspace overrides it.
		/// </summary>
		public virtual bool IsFullScreen
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// This differs from OnInputPreviewLoaded only by passing true as the last argument to
		/// InputPreviewLoaded.
		/// </summary>
		protected void OnPrimaryInputPreviewLoaded(object sender, RoutedEventArgs e)
		{
			SetConfigurationPopup(sender as PreviewWindow);
			BindPreviewContextMenu(sender as PreviewWindow);
			if (m_ParentWindow != null)
			{
				m_ParentWindow.InputPreviewLoaded(sender, e, true);
			}
		}

		protected void OnInputPreviewLoaded(object sender, RoutedEventArgs e)
		{
			SetConfigurationPopup(sender as PreviewWindow);
			BindPreviewContextMenu(sender as PreviewWindow);
			if (m_ParentWindow != null)
			{
				m_ParentWindow.InputPreviewLoaded(sender, e, false);
			}
		}

		protected void OnOutputPreviewLoaded(object sender, RoutedEventArgs e)
		{
			SetConfigurationPopup(sender as PreviewWindow);
			BindPreviewContextMenu(sender as PreviewWindow);
			if (m_ParentWindow != null)
			{
				m_ParentWindow.OutputPreviewLoaded(sender, e, false);
			}
		}

		/// <summary>
		/// Playback previews get no configuration popup or context-menu binding and are only
		/// reported to the window.
		/// </summary>
		protected void OnPlaybackPreviewLoaded(object sender, RoutedEventArgs e)
		{
			if (m_ParentWindow != null)
			{
				m_ParentWindow.PlaybackPreviewLoaded(sender, e, true, false);
			}
		}

		protected void OnVgaPlaybackPreviewLoaded(object sender, RoutedEventArgs e)
		{
			if (m_ParentWindow != null)
			{
				m_ParentWindow.VgaPlaybackPreviewLoaded(sender, e);
			}
		}

		protected void OnDSKPreviewLoaded(object sender, RoutedEventArgs e)
		{
			SetConfigurationPopup(sender as PreviewWindow);
			BindPreviewContextMenu(sender as PreviewWindow);
			if (m_ParentWindow != null)
			{
				m_ParentWindow.DskInputPreviewLoaded(sender, e, false);
			}
		}

		protected void OnInputPreviewClick(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// This opens the preview's configuration popup at the mouse position, and senders that are
		/// not a PreviewWindow are ignored.
		/// </summary>
		protected void OnInputPreviewDoubleClick(object sender, MouseButtonEventArgs e)
		{
			PreviewWindow previewWindow = sender as PreviewWindow;
			if (previewWindow != null)
			{
				previewWindow.OpenConfigurationPopup(true, previewWindow, System.Windows.Controls.Primitives.PlacementMode.Mouse);
			}
		}
		private void SetConfigurationPopup(PreviewWindow preview)
		{
			if (preview == null)
			{
				return;
			}

			// We consider only special cases - all others have NULL as value.
			System.Windows.Controls.Primitives.Popup popup = null;
			// Only input previews receive the window's input configuration popup, and every other
			// preview is set to null, which also clears any popup it had before.
			if (preview is InputVideoPreview)
			{
				popup = ParentWindow.m_InputConfigPopup;
			}
			preview.ConfigurationPopup = popup;
		}

		private void BindPreviewContextMenu(PreviewWindow preview)
		{
			if (preview == null)
			{
				return;
			}

			// Loaded can fire more than once, so an existing binding whose source is this
			// workspace is left in place rather than replaced.
			Binding contextMenuBinding = BindingOperations.GetBinding(preview, PreviewWindow.ContextMenuProperty);
			if ((contextMenuBinding != null) && (contextMenuBinding.Source == this))
			{
				// Preview window has already bound its context menu to our PreviewContextMenu
				return;
			}

			contextMenuBinding = new Binding("PreviewContextMenu");
			contextMenuBinding.Source = this;
			contextMenuBinding.Mode = BindingMode.OneWay;
			preview.SetBinding(PreviewWindow.ContextMenuProperty, contextMenuBinding);
		}
	}
}
