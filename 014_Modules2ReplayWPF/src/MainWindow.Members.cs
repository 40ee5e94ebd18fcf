/*
 * Holds the window's state and wires its controls to the model and the controller. The constructor
 * subscribes to every output's mode changes and to the playlist tab, so that an output in playlist
 * mode gets the chosen playlist. It then builds the workspaces, the VGA resolution menu, the
 * timecode configs and the shortcuts. Most handlers act on the model's active output: they take
 * its player from the controller and choose a grid by its mode. Each preview registers itself in
 * m_PreviewHandler when it loads. UpdatePreviewMonitors then sends the screen rectangles of the
 * shown previews to the engine as XML. Grid edits, drops and shares reach the macros as shortcut
 * events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Macros;
using Components.UI.Shortcuts;
using Framework.UI.Graphics;
using Framework.UI.Video;
using Framework.UI.Video.WebServer;
using Microsoft.Win32;
using Modules2.Replay.WPF.Controls;
using Modules2.Replay.WPF.Utilities;
using Modules2.Replay.WPF.Workspaces;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// The window's state and the members its handlers call.
	/// </summary>
	public partial class MainWindow
	{
		/// <summary>
		/// The timecode settings as the dashboard shows them: the LTC offset and the 12 h subtract.
		/// </summary>
		private class TimecodeSettings
		{
			/// <summary>
			/// The window is kept rather than its values, so each read reflects the slider and
			/// checkbox as they are at that moment.
			/// </summary>
			private readonly MainWindow m_window;

			public TimecodeSettings(MainWindow window)
			{
				m_window = window;
			}

			public double TimecodeConfig_LTCOffset => m_window.LTCOffsetSlider.Value;
			/// <summary>
			/// An unset (null) IsChecked counts as false.
			/// </summary>
			public bool TimecodeConfig_IsOffset => m_window.TimeCodeSubtract.IsChecked == true;
		}

		private readonly MainModel m_main_model;
		private readonly MainController m_controller_main;
		private readonly TimecodeSettings m_TimecodeSettings;
		private readonly ProductionClockModel m_ProductionClockModel = new ProductionClockModel();
		private readonly PreviewWindowHandler m_PreviewHandler = new PreviewWindowHandler();
		private readonly ReplayDataGrid[] m_clip_spreadsheets;
		private readonly ReplayDataGrid[] m_playlist_spreadsheets;
		private readonly List<WorkspaceBase> m_InputWorkspaces = new List<WorkspaceBase>();
		private readonly List<MenuItem> m_InputWorkspacesMenus = new List<MenuItem>();
		private readonly Dictionary<int, List<WorkspaceBase>> m_VgaWorkspacesDictionary = new Dictionary<int, List<WorkspaceBase>>();
		private readonly Dictionary<int, List<MenuItem>> m_VgaWorkspacesMenuDictionary = new Dictionary<int, List<MenuItem>>();
		private readonly List<VGAScreen> m_VgaScreenList = new List<VGAScreen>();
		/// <summary>
		/// This is filled by SetupTimecodeInputConfigs and is null until then;
		/// SetupInputConfigPopupDataContext falls back when it is missing.
		/// </summary>
		private List<TimecodeInputConfig> m_TimecodeInputConfigList;
		internal Popup m_InputConfigPopup;
		private TriggerBase m_cached_trigger_hide_dashboard;
		private TriggerBase m_cached_trigger_show_dashboard;
		private MediaBrowser m_MediaBrowser;
		private MacrosSupport m_MacrosSupport;
		private Action m_MacroStateChangedAction;
		private Storyboard m_MacroAnimatedStoryboard;
		private Border m_MacroPlayingBorder;
		private Border m_MacroRecordingBorder;
		private Border m_Animation_Rectangle;
		private bool m_IsMacrosCurrentlyPlaying;
		private bool m_IsMacrosCurrentlyRecording;
		private PageDictionary m_shortcut_pgDic;
		private XElement m_shortcut_states_xml;
		/// <summary>
		/// This is the tab GotoLastActiveClipsTab returns to; an index outside the tab list is
		/// ignored there.
		/// </summary>
		private int m_LastActiveClipsTab;
		/// <summary>
		/// -1 means no tag is selected, as with a WPF selector's SelectedIndex.
		/// </summary>
		private int m_TagsSelectedIndex = -1;
		private Tags m_CurrentTag;

		/// <summary>
		/// Display index of the first media (angle) column of the clips grid.
		/// </summary>
		private readonly int m_clip_column_offset_media = 4;
		private readonly int m_no_inputs = Modules2.Replay.WPF.Clip.MaxAngles + 1;

		public MainWindow(MainModel model, MainController controller)
		{
			m_main_model = model;
			m_controller_main = controller;
			m_TimecodeSettings = new TimecodeSettings(this);
			// Only the exact string "true" turns the feature on. The property is get-only and
			// raises no change notification, so it is fixed for the window's life.
			EnablePanAndScan = "true" == FrameWork.Versions.CLR.Access.Setting("/features/pan_and_scan");

			InitializeComponent();
			// The XAML binds to this window's own properties; NotifyPropertyChanged tells those
			// bindings about changes.
			DataContext = this;

			// Both arrays are indexed by the active output. Each slot holds the same grid, so
			// outputs 0 and 1 share one clips grid and one playlist grid.
			m_clip_spreadsheets = new[] { ClipsGrid, ClipsGrid };
			m_playlist_spreadsheets = new[] { PlaylistGrid, PlaylistGrid };
			m_InputConfigPopup = InputConfig_popup;
			// The triggers are taken by position: the first shows the dashboard and the second
			// hides it. Either is null when the window has fewer triggers.
			m_cached_trigger_show_dashboard = Triggers.Count > 0 ? Triggers[0] : null;
			m_cached_trigger_hide_dashboard = Triggers.Count > 1 ? Triggers[1] : null;
			CurrentTag = m_main_model.TagsCollection.FirstOrDefault();

			// Switching an output to playlist mode must load the current playlist on it; see
			// OnOutputModelPropertyChanged.
			foreach (OutputModel output in m_main_model.OutputModels)
				output.PropertyChanged += OnOutputModelPropertyChanged;
			PlaylistsTab.SelectionChanged += (s, e) =>
			{
				// SelectionChanged bubbles up from selectors nested in the tab's content. Checking
				// OriginalSource keeps those nested changes from reloading the playlist.
				if (e.OriginalSource == PlaylistsTab && GetCurrentOutputActiveMode() == OutputModel.Mode.ePlaylist)
					m_controller_main.LoadPlaylist(m_main_model.ActiveOutput, GetCurrentPlaylistModel());
			};

			// These run after InitializeComponent because they use named controls from the XAML.
			SetupWorkspaces();
			SetupVgaResolutions();
			SetupTimecodeInputConfigs();
			// The production clock chosen is the source the inputs' timecode configs follow.
			ProductionClockSource.SelectionChanged += (s, e) => m_ProductionClockModel.ClockType = ProductionClockSource.SelectedItem as string;
			SetupHeadPhonesVolume();
			AttachShortcuts();
			SetupRenderClipAnglePreviewsBinding();
			SetSaveKeyframeBtnState(false);
			LogVersion();

			// The layout is sent once the window is in the visual tree, since
			// UpdatePreviewMonitors skips every preview that has no presentation source yet.
			Loaded += (s, e) => { PtzController.Init(); UpdatePreviewMonitors(true, false); };
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public void NotifyPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		public MainModel Model => m_main_model;

		/// <summary>
		/// Pan-and-scan keyframing is offered (setting /features/pan_and_scan).
		/// </summary>
		public bool EnablePanAndScan { get; }

		public double HeadPhoneVolume { get; set; }

		public int TagsSelectedIndex
		{
			get => m_TagsSelectedIndex;
			set { m_TagsSelectedIndex = value; NotifyPropertyChanged(nameof(TagsSelectedIndex)); }
		}

		public Tags CurrentTag
		{
			get => m_CurrentTag;
			set { m_CurrentTag = value; NotifyPropertyChanged(nameof(CurrentTag)); }
		}

		public string SessionName => SessionHandler.GetSessionHandler().GetSessionTag();

		private void AttachShortcuts()
		{
			Shortcuts sc = Shortcuts.GetShortcuts();
			// The program's key file: the first shortcuts.xml found in the shortcut folders.
			string keyFile = DirectoryProperties.GetDirectories(DirectoryProperties.ShortcutType.Shortcut).Select(dir => dir + "shortcuts.xml").FirstOrDefault(System.IO.File.Exists);
			if (keyFile != null)
				sc.InitShortcuts("shortcuts:response", "shortcuts:command", keyFile);
			sc.AttachToShortcut("find", OnFindTriggered);
			sc.AttachToShortcut("goto_timecode", OnGotoTimecodeTriggered);
			sc.AttachToShortcut("import_media", OnImportMediaTriggered);
			sc.AttachToShortcut("window_mode", OnWindowModeTriggered);
			sc.AttachToShortcut("show_angle_preview", OnShowAnglePreviewTriggered);
			sc.AttachToShortcut("import-tags", OnImportShortcutTriggered);
			sc.AttachToShortcut("export-tags", OnExportShortcutTriggered);
			sc.AttachToShortcut("add_cloud", OnAddCloudExecuted);
			sc.AttachToShortcut("change_main_workspace", OnSelectWorkspaceShortcutTriggered);
			sc.AttachToShortcut("change_vga_workspace", OnSelectWorkspaceShortcutTriggered);
			// Shortcut callbacks are run through Dispatcher.Invoke, so they touch the controls on
			// the UI thread and the caller waits until they finish.
			sc.AttachToShortcut("keyframe_toggle", (s, e) => Dispatcher.Invoke(ToggleKeyframe));
			sc.AttachToShortcut("keyframe_next", (s, e) => Dispatcher.Invoke(NextKeyframe));
			sc.AttachToShortcut("keyframe_previous", (s, e) => Dispatcher.Invoke(PrevKeyframe));
			sc.AttachToShortcut("keyframe_save", (s, e) => Dispatcher.Invoke(SaveKeyframes));
			sc.AttachToShortcut("keyframe_delete_all", (s, e) => Dispatcher.Invoke(() => DeleteAllKeyframes()));
			sc.AttachToShortcut("keyframe_reset", (s, e) => Dispatcher.Invoke(ResetPtz));
			sc.AttachToShortcut("play", (s, e) => Dispatcher.Invoke(() => m_controller_main.GetActivePlaya().Play(false)));
			sc.AttachToShortcut("stop", (s, e) => Dispatcher.Invoke(() => m_controller_main.GetActivePlaya().Stop()));
			// The states published on the web page "shortcut_states".
			m_shortcut_states_xml = new XElement("shortcut_states", new XElement("shortcut", new XAttribute("name", "macro_state"), new XAttribute("value", "")));
			sc.AttachToStateChange("macro_state", OnShortcutStateChanged);

			m_MacrosSupport = new MacrosSupport();
			ConfigurationManager.StateChanged += OnMacrosStateChanged;
			// Both handlers run on every state change; only this second one is marshalled onto the
			// UI thread.
			ConfigurationManager.StateChanged += (s, e) => Dispatcher.Invoke(OnMacroRecorded);
		}

		/// <summary>
		/// A click on an output's monitor makes it the output that plays, seeks and keyframes.
		/// </summary>
		private void OnOutputPreviewClicked(object sender, MouseButtonEventArgs e)
		{
			// This handler must be attached only to output previews, because any other sender
			// throws on the cast.
			m_main_model.ActiveOutput = ((OutputVideoPreview)sender).Index;
		}

		private void OnPlayClicked(object sender, RoutedEventArgs e)
		{
			Play_toggle.IsChecked = true;
			m_controller_main.GetActivePlaya().Play(false);
		}

		private void OnStopClicked(object sender, RoutedEventArgs e)
		{
			// The chained assignment clears both toggles before the stop.
			Play_toggle.IsChecked = Stop_toggle.IsChecked = false;
			m_controller_main.GetActivePlaya().Stop();
		}

		/// <summary>
		/// The live/replay switch of the active output; a playing output keeps its mode.
		/// </summary>
		private void OnLiveModeClicked(object sender, RoutedEventArgs e)
		{
			SetCurrentActiveMode(LiveMode_toggle.IsChecked == true ? OutputModel.Mode.eLive : OutputModel.Mode.eClips);
			// The toggle is read back from the model, so it shows the mode the output really has
			// when the switch was refused.
			LiveMode_toggle.IsChecked = GetCurrentOutputActiveMode() == OutputModel.Mode.eLive;
		}

		private void mainWindow_KeyUp(object sender, KeyEventArgs e)
		{
			// WPF reports Alt combinations as Key.System and puts the real key in SystemKey.
			Shortcuts.GetShortcuts().ProcessKeyUp(e.Key == Key.System ? e.SystemKey : e.Key, Keyboard.Modifiers);
		}

		private void OnOutputModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OutputModel output = sender as OutputModel;
			if (output == null || e.PropertyName != nameof(OutputModel.ActiveMode))
				return;
			// Only changes to ActiveMode matter; an output entering playlist mode gets the
			// playlist of the selected tab.
			if (output.ActiveMode == OutputModel.Mode.ePlaylist)
				m_controller_main.LoadPlaylist(output.Index, GetCurrentPlaylistModel());
		}

		private OutputModel.Mode GetCurrentOutputActiveMode()
		{
			return m_main_model.Output(m_main_model.ActiveOutput).ActiveMode;
		}

		public ClipsModel GetCurrentClipsModel()
		{
			// The first clips list is used when the tab's selection is not a clips list; the
			// result is null when there are no lists.
			return ClipsTab.SelectedItem as ClipsModel ?? m_main_model.Clips.FirstOrDefault();
		}

		public PlaylistModel GetCurrentPlaylistModel()
		{
			return PlaylistsTab.SelectedItem as PlaylistModel ?? m_main_model.Playlists.FirstOrDefault();
		}

		private ReplayDataGrid GetActiveDataGrid()
		{
			return GetCurrentOutputActiveMode() == OutputModel.Mode.ePlaylist ? m_playlist_spreadsheets[m_main_model.ActiveOutput] : m_clip_spreadsheets[m_main_model.ActiveOutput];
		}

		private void GotoLastActiveClipsTab()
		{
			// The tab is restored only when its index is still valid, and the clips grid is raised
			// in either case.
			if (m_LastActiveClipsTab >= 0 && m_LastActiveClipsTab < ClipsTab.Items.Count)
				ClipsTab.SelectedIndex = m_LastActiveClipsTab;
			SetDatagridZIndex(false);
		}

		/// <summary>
		/// Raises the grid of the shown kind (clips or playlist) above the other.
		/// </summary>
		private void SetDatagridZIndex(bool showPlaylist)
		{
			Panel.SetZIndex(ClipsGrid, showPlaylist ? 0 : 1);
			Panel.SetZIndex(PlaylistGrid, showPlaylist ? 1 : 0);
			// Hidden, rather than Collapsed, keeps the hidden grid in the layout, so the two
			// stacked grids keep their size when swapped.
			ClipsGrid.Visibility = showPlaylist ? Visibility.Hidden : Visibility.Visible;
			PlaylistGrid.Visibility = showPlaylist ? Visibility.Visible : Visibility.Hidden;
		}

		/// <summary>
		/// Lets the user pick media files with the Windows dialog and imports them into the clips,
		/// or into the playlist.
		/// </summary>
		private void ShowWindowsFileBrowser(bool playlist = false)
		{
			OpenFileDialog dialog = new OpenFileDialog { Multiselect = true };
			if (dialog.ShowDialog(this) != true)
				return;
			ShortcutEventArgs args = new ShortcutEventArgs();
			// The chosen paths travel as one delimited value, and the import itself is done by
			// whatever handles the triggered shortcut.
			args.Value = m_controller_main.Ops.JoinStringWithDelimiter(dialog.FileNames);
			Shortcuts.GetShortcuts().TriggerShortcut(playlist ? "import_file_playlist" : "import_file_clipslist", args);
		}

		/// <summary>
		/// Loads clip on playa, on the angle of the clicked media column (a file clip, or a click
		/// left of the media columns, plays angle 0 of a native clip).
		/// </summary>
		private void RenderGridClip(PlaybackController playa, Clip clip, ReplayDataGrid dataGrid, int displayIndex)
		{
			int angle = -1;
			// With offset 4, a click in display column 6 gives angle 2, and a click in column 2
			// gives angle 0; a file clip keeps -1.
			if (clip.IsNative)
				angle = displayIndex >= m_clip_column_offset_media ? displayIndex - m_clip_column_offset_media : 0;
			m_controller_main.LoadClip(playa.Output, clip, angle);
		}

		/// <summary>
		/// Tells the macros that a grid item's property changed, as if edited in its cell.
		/// </summary>
		private void SpoofDataGridItemShortcut(object item, int column, string propertyName)
		{
			ShortcutEventArgs args = new ShortcutEventArgs();
			args.ShortcutName = "datagrid_item_changed";
			// A clip is identified as "parent-id", so parent 3 with id 12 gives "3-12". A playlist
			// item sends its own ID, and any other item sends no id.
			if (item is Clip clip)
				args.SetValue("id", EventIDConverter.Inst.Convert(new object[] { clip.ParentID, clip.ID }, typeof(string), null, null));
			else if (item is PlayListItem pli)
				args.SetValue("id", pli.ID);
			args.SetValue("column", column);
			args.SetValue("property", propertyName);
			// The value is read by reflection; it is null when the item is null or has no such
			// property.
			args.SetValue("value", item?.GetType().GetProperty(propertyName)?.GetValue(item));
			Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
		}

		/// <summary>
		/// After an edit of a grid, players showing the changed items describe them again.
		/// </summary>
		private void OnCliplistDataGridCellEditEnded(ReplayDataGrid dataGrid, bool status_change)
		{
			// The edit is committed first, so the items already hold the new value when the
			// players are told.
			dataGrid.CommitEdit();
			if (!status_change)
				return;
			// The loop stops at the first output whose player is null, so only outputs numbered
			// contiguously from 0 resend their project.
			for (int i = 0; m_controller_main.Playa(i) != null; i++)
				m_controller_main.Playa(i).SendProject();
		}

		private int OutputIndexFromPreviewWindowModel(PreviewWindowModel model)
		{
			return model.Index;
		}

		/// <summary>
		/// Tells the macros which rows were dropped on which tab.
		/// </summary>
		private void AddClipsToTabShortcut(int tabIndex, bool isPlaylist, ReplayDataGrid.DragDropData data)
		{
			ShortcutEventArgs args = new ShortcutEventArgs();
			args.ShortcutName = isPlaylist ? "add_to_playlist_tab" : "add_to_clips_tab";
			args.SetValue("tab", tabIndex);
			args.SetValue("count", data.Items.Count);
			Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
		}

		/// <summary>
		/// The scroll buttons of the grids: Tag "Up" scrolls the shown grid up a line, else down.
		/// </summary>
		private void OnRepeatButtonClick(object sender, RoutedEventArgs e)
		{
			RepeatButton button = sender as RepeatButton;
			ScrollViewer viewer = UiUtils.GetVisualChild<ScrollViewer>(GetActiveDataGrid());
			if (button == null || viewer == null)
				return;
			if ((button.Tag as string) == "Up")
				viewer.LineUp();
			else
				viewer.LineDown();
		}

		private void ShowAnglePreviews()
		{
			AnglePreviewStrip.Visibility = ShowAnglePreview.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
			UpdatePreviewMonitors(true, false);
		}

		private void SetDualDisplayMode()
		{
			bool dual = DualModeView.IsChecked;
			OutputB_Column.Width = dual ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
			UpdatePreviewMonitors(true, false);
		}

		/// <summary>
		/// Shows the settings of input inputIndex in popup.
		/// </summary>
		internal void SetupInputConfigPopupDataContext(Popup popup, int inputIndex)
		{
			// When the list is missing or the index is out of range, the bare index becomes the
			// DataContext instead.
			popup.DataContext = m_TimecodeInputConfigList != null && inputIndex >= 0 && inputIndex < m_TimecodeInputConfigList.Count
				? (object)m_TimecodeInputConfigList[inputIndex] : inputIndex;
		}

		private void UpdateDSKPreviews(int outputIndex)
		{
			UpdatePreviewMonitors(true, false);
		}

		private void ShowSearchResults(bool show)
		{
			Search_popup.IsOpen = show;
			if (show)
				SearchBox.Focus();
		}

		/// <summary>
		/// Lists the clips of the current list whose ID, file name or angle names hold the text.
		/// </summary>
		private void OnSearchTextChanged(object sender, TextChangedEventArgs e)
		{
			SearchResults.Items.Clear();
			string text = SearchBox.Text.Trim();
			// Empty or blank text leaves the result list empty.
			if (text.Length == 0)
				return;
			foreach (Clip clip in GetCurrentClipsModel() ?? Enumerable.Empty<Clip>())
			{
				// For parent 3, id 12, file "C:\media\b.mov" and aliases "Cam1" and "", the label
				// is "3-12 b.mov Cam1". The match is a case-insensitive substring test on that
				// label.
				string label = string.Join(" ", new[] { clip.ParentID + "-" + clip.ID, System.IO.Path.GetFileName(clip.FilePath ?? "") }.Concat(clip.Aliases.Where(a => !string.IsNullOrEmpty(a))));
				if (label.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
					SearchResults.Items.Add(new ListBoxItem { Content = label, Tag = clip });
			}
		}

		/// <summary>
		/// Loads the chosen clip on the active output, as a go to timecode does.
		/// </summary>
		private void OnSearchResultChosen(object sender, MouseButtonEventArgs e)
		{
			// This returns when nothing is selected or the selected item's Tag is not a clip.
			if (!((SearchResults.SelectedItem as ListBoxItem)?.Tag is Clip clip))
				return;
			PlaybackController playa = m_controller_main.GetActivePlaya();
			// The player is stopped before the mode switch and the load, as in GoToTimeCode.
			playa.Stop();
			m_main_model.Output(playa.Output).ActiveMode = OutputModel.Mode.eClips;
			// Native clips open at angle 0 and file clips with -1 (no angle), matching
			// RenderGridClip.
			m_controller_main.LoadClip(playa.Output, clip, clip.IsNative ? 0 : -1);
			ShowSearchResults(false);
		}

		/// <summary>
		/// Plays, on output (-1: the active one), the clip of the current list that holds the
		/// timecode (hh:mm:ss[.fff], or seconds), from that time.
		/// </summary>
		private void GoToTimeCode(string timecode, int output)
		{
			double seconds;
			// The text is tried as a TimeSpan first, so "01:30" reads as hh:mm, which is 5400 s.
			// Only text TimeSpan rejects is then read as a plain number of seconds.
			if (TimeSpan.TryParse(timecode, CultureInfo.InvariantCulture, out TimeSpan ts))
				seconds = ts.TotalSeconds;
			else if (!double.TryParse(timecode, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
				return;

			// The first clip whose in and out points enclose the time wins, with both ends
			// inclusive.
			Clip clip = GetCurrentClipsModel()?.FirstOrDefault(c => c.InTC <= seconds && seconds <= c.OutTC);
			PlaybackController playa = output < 0 ? m_controller_main.GetActivePlaya() : m_controller_main.Playa(output);
			if (clip == null || playa == null)
				return;
			playa.Stop();
			m_main_model.Output(playa.Output).ActiveMode = OutputModel.Mode.eClips;
			m_controller_main.LoadClip(playa.Output, clip, clip.IsNative ? 0 : -1);
			// The seek goes to the current item, or to the project's first item when none is
			// current.
			playa.SeekItem(playa.Project.GetCurrentItem() ?? playa.Project[0], seconds);
		}

		/// <summary>
		/// Sends the headphone volume to the audio engine; 0 puts every output at its default gain.
		/// </summary>
		private void SetExtOutAudioLevels()
		{
			// Every output gets the same gain. The invariant culture keeps the decimal point a '.'
			// whatever the machine's locale.
			XElement levels = new XElement("output_levels",
				m_main_model.OutputModels.Select(o => new XElement("output", new XAttribute("index", o.Index),
					new XAttribute("gain", (HeadPhoneVolume == 0 ? _DefaultOutputGaindB : HeadPhoneVolume).ToString(CultureInfo.InvariantCulture)))));
			// The using block releases the message after it is sent; the same pattern is used in
			// UpdatePreviewMonitors.
			using (var msg = new FrameWork.Communication3.CLR.Xml(levels.ToString()))
			{
				msg.Send("audiomixer:command");
			}
		}

		/// <summary>
		/// Windowed unless maximized to fill its display.
		/// </summary>
		private bool IsInWindowMode()
		{
			return WindowState != WindowState.Maximized;
		}

		/// <summary>
		/// Opens the control-surface alert unless the user turned it off (show_webcs_alert 0).
		/// </summary>
		private void ShowWebCSAlert()
		{
			try
			{
				// A missing key or value counts as 1, so the alert shows. Any exception while
				// reading, such as a value that is not numeric, is swallowed and the alert shows
				// as well.
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\ZennoNia\Version"))
				{
					if (key != null && Convert.ToInt32(key.GetValue("show_webcs_alert", 1)) == 0)
						return;
				}
			}
			catch { }
			ControlSurfaceAlert_popup.IsOpen = true;
		}

		/// <summary>
		/// Tells the engine where each shown preview sits on the screen (hideAll: none shows).
		/// </summary>
		public void UpdatePreviewMonitors(bool force, bool hideAll)
		{
			// Before the window has loaded, only forced calls go through.
			if (!IsLoaded && !force)
				return;
			XElement layout = new XElement("ntk_preview_layout");
			foreach (PreviewWindowHandler.PreviewWindowData data in m_PreviewHandler)
			{
				PreviewWindow preview = data.preview;
				// PointToScreen throws for a visual with no presentation source, so such previews,
				// along with hidden ones, are left out of the layout.
				if (hideAll || !preview.IsVisible || PresentationSource.FromVisual(preview) == null)
					continue;
				Point topLeft = preview.PointToScreen(new Point(0, 0));
				// Each shown preview becomes one element, for example an output element with index
				// 0, main 1, x 100, y 50, width 640 and height 360. Coordinates are truncated to
				// whole numbers.
				layout.Add(new XElement(preview is OutputVideoPreview ? "output" : "input",
					new XAttribute("index", preview.Index), new XAttribute("main", data.main ? 1 : 0),
					new XAttribute("x", (int)topLeft.X), new XAttribute("y", (int)topLeft.Y),
					new XAttribute("width", (int)preview.ActualWidth), new XAttribute("height", (int)preview.ActualHeight)));
			}
			using (var msg = new FrameWork.Communication3.CLR.Xml(layout.ToString()))
			{
				msg.Send(PlaybackController.EngineName);
			}
		}

		public void InputPreviewLoaded(object sender, RoutedEventArgs e, bool primary)
		{
			if (sender is PreviewWindow preview)
				m_PreviewHandler.Add(preview, primary);
			UpdatePreviewMonitors(true, false);
		}

		/// <summary>
		/// A main output preview becomes its output's current monitor.
		/// </summary>
		public void OutputPreviewLoaded(object sender, RoutedEventArgs e, bool main)
		{
			if (!(sender is OutputVideoPreview preview))
				return;
			m_PreviewHandler.Add(preview, main);
			// The index is checked so that a preview numbered past the last output model is not
			// assigned.
			if (main && preview.Index < m_main_model.OutputModels.Count)
				m_main_model.Output(preview.Index).CurrentOutput = preview;
			UpdatePreviewMonitors(true, false);
		}

		public void PlaybackPreviewLoaded(object sender, RoutedEventArgs e, bool main, bool vga)
		{
			if (sender is PreviewWindow preview)
				m_PreviewHandler.Add(preview, main && !vga);
			UpdatePreviewMonitors(true, false);
		}

		public void VgaPlaybackPreviewLoaded(object sender, RoutedEventArgs e)
		{
			PlaybackPreviewLoaded(sender, e, false, true);
		}

		public void DskInputPreviewLoaded(object sender, RoutedEventArgs e, bool main)
		{
			InputPreviewLoaded(sender, e, main);
		}

		private void OnMainOutputPreviewLoaded(object sender, RoutedEventArgs e)
		{
			OutputPreviewLoaded(sender, e, true);
		}

		/// <summary>
		/// The input workspaces and the VGA workspaces, with their menus.
		/// </summary>
		private void SetupWorkspaces()
		{
			// Separate instances are made for the main window and the VGA screen, because a WPF
			// element can be the content of only one parent.
			WorkspaceBase recorded = new VgaWorkspace_Recorded(this, "Recorded");
			m_InputWorkspaces.Add(recorded);
			m_InputWorkspacesMenus.Add(AddWorkspaceMenu(WorkspacesMenu, recorded));
			InputsContainer.Content = recorded;

			WorkspaceBase vga = new VgaWorkspace_Recorded(this, "Recorded");
			m_VgaWorkspacesDictionary[0] = new List<WorkspaceBase> { vga };
			m_VgaWorkspacesMenuDictionary[0] = new List<MenuItem> { AddWorkspaceMenu(VgaWorkspacesMenu, vga) };

			VGAScreen screen = null;
			if (DisplayManager.SecondaryDisplay != null && DisplayManager.SecondaryDisplay.IsAttached)
			{
				var area = DisplayManager.SecondaryDisplay.WorkingArea;
				screen = new VGAScreen { Left = area.Left, Top = area.Top, Width = area.Width, Height = area.Height, Workspace = vga };
				screen.Show();
			}
			// When no secondary display is attached, null is added, so slot 0 exists either way;
			// code that reads this list must check for null.
			m_VgaScreenList.Add(screen);
		}

		private MenuItem AddWorkspaceMenu(MenuItem parent, WorkspaceBase workspace)
		{
			// The first item added to a menu starts checked.
			MenuItem item = new MenuItem { Header = workspace.TextName, Tag = workspace, IsCheckable = true, IsChecked = parent.Items.Count == 0 };
			item.Click += OnSelectWorkspace;
			parent.Items.Add(item);
			return item;
		}

		private void SetupVgaResolutions()
		{
			DisplayHelper helper = new DisplayHelper();
			foreach (DisplayMode mode in helper.GetDisplayModes(DisplayManager.SecondaryDisplay))
			{
				MenuItem item = new MenuItem { Header = helper.GetResolutionDisplayName(mode), Tag = mode, IsCheckable = true };
				item.Click += OnSelectVgaResolution;
				VgaResolutionMenu.Items.Add(item);
			}
		}

		private void OnKeyframeUpdateExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// CurrentOutput is set by OutputPreviewLoaded for main previews, and nothing happens
			// while it is null.
			m_main_model.Output(m_main_model.ActiveOutput).CurrentOutput?.RequestKeyframeRendererUpdate();
		}

		/// <summary>
		/// Offers the selected clips for sharing, through the macros.
		/// </summary>
		private void OnAddToSocialMediaExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// The grid passed as the command parameter is used, or else the active grid.
			ReplayDataGrid dg = e.Parameter as ReplayDataGrid ?? GetActiveDataGrid();
			ShortcutEventArgs args = new ShortcutEventArgs();
			args.ShortcutName = "add_to_social_media";
			// GetSelectedClips lists each clip once, so selecting several cells of one row still
			// sends its id a single time, as in "3-12,3-13".
			args.SetValue("ids", string.Join(",", DataGridUtils.GetSelectedClips(dg, m_clip_column_offset_media).Select(s => EventIDConverter.Inst.Convert(new object[] { s.Clip.ParentID, s.Clip.ID }, typeof(string), null, null))));
			Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
		}
	}
}
