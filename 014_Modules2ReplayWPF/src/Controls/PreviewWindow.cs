using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Framework.UI.Video;

namespace Modules2.Replay.WPF.Controls
{
	/// <summary>
	/// What a preview monitor shows: its output or input and whether its HUD is up.
	/// </summary>
	public class PreviewWindowModel : INotifyPropertyChanged
	{
		private bool m_is_hud_visible = true;

		public PreviewWindowModel(int index)
		{
			Index = index;
		}

		/// <summary>
		/// The output (or input) the monitor shows.
		/// </summary>
		public int Index { get; }

		public bool IsHudVisible
		{
			get => m_is_hud_visible;
			set { m_is_hud_visible = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsHudVisible))); }
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}

	/// <summary>
	/// The models behind a preview's overlays.
	/// </summary>
	public class PreviewModels
	{
		public HeadsUpDisplayModel Hud { get; } = new HeadsUpDisplayModel();
	}

	/// <summary>
	/// A video monitor; the engine draws the video, the control holds its HUD and its
	/// configuration popup. Its transparent background takes the mouse over the whole monitor.
	/// </summary>
	public class PreviewWindow : UserControl
	{
		public static readonly DependencyProperty IndexProperty = DependencyProperty.Register("Index", typeof(int), typeof(PreviewWindow),
			new PropertyMetadata(0, (d, e) => ((PreviewWindow)d).Model = new PreviewWindowModel((int)e.NewValue)));

		public PreviewWindow()
		{
			Background = Brushes.Transparent;
			HudGrid = new Grid { VerticalAlignment = VerticalAlignment.Bottom, Height = 24 };
			Content = new Grid { Children = { HudGrid } };
		}

		/// <summary>
		/// The output or input shown (0 based).
		/// </summary>
		public int Index
		{
			get => (int)GetValue(IndexProperty);
			set => SetValue(IndexProperty, value);
		}

		public PreviewWindowModel Model { get; private set; } = new PreviewWindowModel(0);
		public PreviewModels Models { get; } = new PreviewModels();

		/// <summary>
		/// The strip at the bottom holding the HUD.
		/// </summary>
		public Grid HudGrid { get; }

		public Popup ConfigurationPopup { get; set; }

		/// <summary>
		/// This monitor has no mouse-over storyboards to run or keep still.
		/// </summary>
		public void ToggleMouseStoryboards(bool enable)
		{
		}

		/// <summary>
		/// Opens (or closes) the configuration popup for target at the given placement, showing the
		/// settings of target's input.
		/// </summary>
		public void OpenConfigurationPopup(bool open, PreviewWindow target, PlacementMode placement)
		{
			if (ConfigurationPopup == null)
				return;
			if (open)
			{
				(Application.Current.MainWindow as MainWindow)?.SetupInputConfigPopupDataContext(ConfigurationPopup, target.Index);
				ConfigurationPopup.PlacementTarget = target;
				ConfigurationPopup.Placement = placement;
			}
			ConfigurationPopup.IsOpen = open;
		}
	}

	/// <summary>
	/// A monitor of one input.
	/// </summary>
	public class InputVideoPreview : PreviewWindow
	{
	}

	/// <summary>
	/// The previews of the window, each marked when it is a main (not a VGA) preview.
	/// </summary>
	public class PreviewWindowHandler : IEnumerable<PreviewWindowHandler.PreviewWindowData>
	{
		public class PreviewWindowData
		{
			public PreviewWindow preview;
			public bool main;
		}

		private readonly List<PreviewWindowData> m_items = new List<PreviewWindowData>();

		/// <summary>
		/// Adds preview once; a second add only updates its main flag.
		/// </summary>
		public void Add(PreviewWindow preview, bool main)
		{
			PreviewWindowData data = m_items.Find(d => d.preview == preview);
			if (data == null)
				m_items.Add(new PreviewWindowData { preview = preview, main = main });
			else
				data.main = main;
		}

		public IEnumerator<PreviewWindowData> GetEnumerator()
		{
			return m_items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
