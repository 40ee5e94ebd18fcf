/*
 * Handles the keyframe, pan-and-scan and shortcut side of the main window: keyframe commands act
 * on the preview of the active output (`m_main_model.ActiveOutput`), and clip or playlist edits
 * act on the selected grid rows. Most toolbar clicks run the action and then forward a named
 * shortcut through `SendShortcutToMacro`, so the same action can be replayed as a macro. Keyframe
 * edits are staged in `KeyframeController`'s cache. `SaveKeyframes` commits them with `DumpCache`,
 * while ESC and `DiscardKeyframes` roll them back with `RestoreCache`. Mouse input on the output
 * drives `PtzController`, and `OnMacroRecorded` keeps the macro title-bar indicator in step with
 * `ConfigurationManager`'s recording and playing flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Linq;
using Components.UI.Controls;
using Components.UI.Macros;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.VideoControls;
using Framework.UI.Converters;
using Framework.UI.Video;
using Modules2.Replay.WPF;
using Modules2.Replay.WPF.Controls;

namespace Modules2.Replay.WPF
{
	public partial class MainWindow
	{


		public static RoutedCommand AddToSocialMediaCommand = new RoutedCommand();
		/// <summary>
		/// Executed with a null parameter and this window as target after keyframes are deleted or
		/// discarded, so command handlers refresh their keyframe display.
		/// </summary>
		public static RoutedCommand KeyframeUpdateCommand = new RoutedCommand();
		private static float _DefaultOutputGaindB = 20f;
		/// <summary>
		/// Border sizes are scaled by eight, and the height also adds the caption bar; for example,
		/// a 2x2 border and a 23-pixel caption give 16 wide and 39 high.
		/// </summary>
		private static readonly int DEVMODE_WINDOWBORDER_WIDTH = System.Windows.Forms.SystemInformation.Border3DSize.Width * 8;
		private static readonly int DEVMODE_WINDOWBORDER_HEIGHT = (System.Windows.Forms.SystemInformation.Border3DSize.Height * 8) + System.Windows.Forms.SystemInformation.CaptionHeight;
		/// <summary>
		/// Read once when the type initialises; any casing of "true" enables the feature, and every
		/// other value disables it.
		/// </summary>
		private static readonly bool _supportsExcelTags = FrameWork.Versions.CLR.Access.Setting("/features/tags_excel").Equals("true", StringComparison.OrdinalIgnoreCase);
		public static readonly DependencyProperty HasTagsExportProperty = DependencyProperty.Register(
			nameof(HasTagsExport),
			typeof(bool),
			typeof(MainWindow),
			new PropertyMetadata(false));

		private void OnFindTriggered(object sender, ShortcutEventArgs e)
		{
			ShowSearchResults(true);
		}

		private void OnGotoTimecodeTriggered(object sender, ShortcutEventArgs e)
		{
			// Only a string value is used as the timecode; null or any non-string value becomes an
			// empty string.
			string timecode = (e.Value == null) ? string.Empty : (e.Value is string ? e.Value.ToString() : string.Empty);
			GoToTimeCode(timecode, -1);
		}

		/// <summary>
		/// `m_MediaBrowser` doubles as a re-entrancy guard while the browser is showing.
		/// </summary>
		private void OnImportMediaTriggered(object sender, ShortcutEventArgs e)
		{
			//Only allow one instance
			if (m_MediaBrowser != null)
				return;

			m_MediaBrowser = new MediaBrowser(this);
			m_MediaBrowser.AllowMultiple = true;
			m_MediaBrowser.Clips = true;
			m_MediaBrowser.Stills = true;
			if (m_MediaBrowser.Show())
			{
				// The selected clips are joined into one delimited string and handed to the
				// "import_file_clipslist" shortcut rather than imported here.
				string multipleFiles = m_controller_main.Ops.JoinStringWithDelimiter(m_MediaBrowser.SelectedClips);

				ShortcutEventArgs importArgs = new ShortcutEventArgs();
				importArgs.Value = multipleFiles;
				Shortcuts.GetShortcuts().TriggerShortcut("import_file_clipslist", importArgs);
			}

			// Cleared whether or not the user confirmed, so the next trigger can open a new
			// browser.
			m_MediaBrowser = null;
		}

		private void OnWindowModeTriggered(object sender, ShortcutEventArgs e)
		{
		}

		/// <summary>
		/// Toggles the check box only when it exists and the switcher config enables thumbnail
		/// previews, then re-applies the preview display.
		/// </summary>
		private void OnShowAnglePreviewTriggered(object sender, ShortcutEventArgs e)
		{
			var anglePreview = ShowAnglePreview;
			if (anglePreview == null)
				return;

			var config = m_controller_main.GetSwitcherConfig();
			if (!config.ThumbsPreviewFeature)
				return;

			anglePreview.IsChecked = !anglePreview.IsChecked;
			ShowAnglePreviews();
		}

		public bool HasTagsExport
		{
			get => (bool)GetValue(HasTagsExportProperty);
			set => SetValue(HasTagsExportProperty, value);
		}

		public bool RenderClipAnglePreviews
		{
			get => (bool)GetValue(RenderClipAnglePreviewsProperty);
			set => SetValue(RenderClipAnglePreviewsProperty, value);
		}

		/// <summary>
		/// Builds `RenderClipAnglePreviews` once from the check box and the first VGA screen,
		/// combined by `MultibindingOrConverter`; screens added later are not observed.
		/// </summary>
		void SetupRenderClipAnglePreviewsBinding()
		{
			MultiBinding multiBinding = new MultiBinding();
			multiBinding.Converter = new MultibindingOrConverter();
			multiBinding.Mode = BindingMode.OneWay;

			Binding showAnglePreviewsBinding = new Binding(nameof(ShowAnglePreview.IsChecked));
			showAnglePreviewsBinding.Mode = BindingMode.OneWay;
			showAnglePreviewsBinding.Source = ShowAnglePreview;
			showAnglePreviewsBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
			multiBinding.Bindings.Add(showAnglePreviewsBinding);

			Binding clipPreviewRenderingBinding = new Binding(nameof(VGAScreen.ContainsClipAnglePreviews));
			clipPreviewRenderingBinding.Mode = BindingMode.OneWay;
			// With no VGA screens the second binding gets a null source.
			clipPreviewRenderingBinding.Source = m_VgaScreenList.Count > 0 ? m_VgaScreenList[0] : null;
			clipPreviewRenderingBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
			multiBinding.Bindings.Add(clipPreviewRenderingBinding);

			BindingOperations.SetBinding(this, RenderClipAnglePreviewsProperty, multiBinding);
		}

		private void ProductionClockSourceSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBox comboBox = sender as ComboBox;
			if (comboBox == null || comboBox.SelectedItem == null)
				return;

			// The combo box text is mapped back to the enum by its description; the system clock
			// sends "system_time", and any other source sends "embedded_input" together with its
			// numeric enum value.
			ClockSourceType source = ProductionClockModel.GetValueFromDescription<ClockSourceType>(comboBox.SelectedItem.ToString());

			int value = (int)source;
			string command = source == ClockSourceType.eSystemclock ? "system_time" : "embedded_input";

			XElement clockConfig = new XElement("master_clock_update");
			clockConfig.Add(new XAttribute("source", command), new XAttribute("source_num", value));

			// Without a current master timecode the change is dropped silently.
			if (MasterTimecode.CurrentMasterTimecode != null)
			{
				MasterTimecode.CurrentMasterTimecode.SendXmlString(
					"UI:command", clockConfig.ToString());
			}
		}

		private void TimecodeReferenceCheckboxClick(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Ignored while the active playback controller is rendering to file, so keyframe selection
		/// cannot shift during an export.
		/// </summary>
		public void PrevKeyframe()
		{
			PlaybackController playa = m_controller_main.GetActivePlaya();
			if (playa != null && playa.IsRenderingToFile)
				return;

			OutputVideoPreview preview = m_main_model.Output(m_main_model.ActiveOutput).CurrentOutput;
			if (preview != null)
				preview.SelectPreviousKeyframe();
		}

		public void NextKeyframe()
		{
			PlaybackController playa = m_controller_main.GetActivePlaya();
			if (playa != null && playa.IsRenderingToFile)
				return;

			OutputVideoPreview preview = m_main_model.Output(m_main_model.ActiveOutput).CurrentOutput;
			if (preview != null)
				preview.SelectNextKeyframe();
		}

		private void PrevKeyframeButton_Click(object sender, RoutedEventArgs e)
		{
			PrevKeyframe();

			ShortcutEventArgs args = new ShortcutEventArgs();
			args.ShortcutName = "keyframe_previous";
			Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
		}

		private void NextKeyframeButton_Click(object sender, RoutedEventArgs e)
		{
			NextKeyframe();
			
			ShortcutEventArgs args = new ShortcutEventArgs();
			args.ShortcutName = "keyframe_next";
			Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
		}

		/// <summary>
		/// Does nothing in live mode; otherwise it removes the selected keyframe or sets a new one,
		/// and keeps the toggle button checked only while a keyframe exists at that point.
		/// </summary>
		public void ToggleKeyframe()
		{
			if (this.GetMainModel?.Output(this.GetMainModel.ActiveOutput).ActiveMode == OutputModel.Mode.eLive)
				return;

			OutputVideoPreview preview = m_main_model.Output(m_main_model.ActiveOutput).CurrentOutput;
			if (preview == null)
				return;

			if (preview.IsKeyframeSelected())
			{
				preview.RemoveKeyframe();
				SetRemoveKeyframeBtnState(false);
			}
			else
			{
				preview.SetKeyframe();
				SetRemoveKeyframeBtnState(true);
			}
		}

		/// <summary>
		/// Without an explicit grid, acts on the active one. Playlist rows lose all keyframes,
		/// native clips lose keyframes only on the selected angles, and other clips lose all of
		/// theirs.
		/// </summary>
		public void DeleteAllKeyframes(ReplayDataGrid dg = null)
		{
			if (dg == null)
				dg = GetActiveDataGrid();

			if (dg == null)
				return;

			if (dg.IsPlaylist)
			{
				List<PlayListItem> items = DataGridUtils.GetSelectedPlaylistItems(dg);
				if (items != null && items.Count > 0)
				{
					items.ForEach(x => x.ClearAllKeyFrames());
				}
			}
			else
			{
				var selectedClips = DataGridUtils.GetSelectedClips(dg, m_clip_column_offset_media);
				foreach(SelectedClip selectedClip in selectedClips)
				{
					Clip clip = selectedClip.Clip;
					
					if (clip.IsNative)
					{
						foreach (int angle in selectedClip.Angles)
							clip.ClearAllKeyFrames(angle);
					}
					else
					{
						clip.ClearAllKeyFrames();
					}
				}
			}
			KeyframeUpdateCommand.Execute(null, this);
		}

		public void ResetPtz()
		{
			if (m_main_model.Output(m_main_model.ActiveOutput).CurrentOutput == null)
				return;
			
			PtzController.CenterPtz();
		}
		
		public void SetRemoveKeyframeBtnState(bool value)
		{
			KeyframeToggleButton.IsChecked = value;
		}

		/// <summary>
		/// Needs an active collection and pan-and-scan enabled; commits the cached keyframes, stops
		/// the save button prompting and ends the current PTZ operation.
		/// </summary>
		public void SaveKeyframes()
		{
			IKeyframeCollection kcollection = GetActiveCollection();
			if (kcollection == null || !EnablePanAndScan)
				return;

			KeyframeController.DumpCache(kcollection);
			SetSaveKeyframeBtnState(false);
			PtzController.PTZComplete();
		}

		/// <summary>
		/// Unlike saving, discarding does not depend on `EnablePanAndScan`.
		/// </summary>
		public void DiscardKeyframes()
		{
			IKeyframeCollection kcollection = GetActiveCollection();
			if (kcollection == null)
				return;

			// ESC goes through here; the -2 is passed to RestoreCache unchanged.
			KeyframeController.RestoreCache(kcollection, KeyframeController.AllAngles);
			SetSaveKeyframeBtnState(false);
			KeyframeUpdateCommand.Execute(null, this);
		}

		public MainModel GetMainModel => m_main_model;

		private void KeyframeButton_Click(object sender, RoutedEventArgs e)
		{
			string keyframeShortcut = string.Empty;

			ToggleKeyframe();
			keyframeShortcut = "keyframe_toggle";
			
			ShortcutEventArgs args = new ShortcutEventArgs();
			args.ShortcutName = keyframeShortcut;
			Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
		}

		/// <summary>
		/// ESC is not marked handled. Any other key is passed to the shortcut table, with
		/// Key.System replaced by SystemKey so Alt combinations resolve to the real key; Handled is
		/// set from `ProcessKeyDown`'s result.
		/// </summary>
		private void mainWindow_KeyDown(object sender, KeyEventArgs e)
		{
			//Discard Keyframes when ESC is pressed
			if (e.Key == Key.Escape)
			{
				DiscardKeyframes();

				//Reset Tagging to Nothing
				this.TagsSelectedIndex = -1;
				this.CurrentTag = m_main_model.TagsCollection[0];
				this.NotifyPropertyChanged("CurrentTag");
			}
			else
				e.Handled = Shortcuts.GetShortcuts().ProcessKeyDown(e.Key == Key.System ? e.SystemKey : e.Key, Keyboard.Modifiers);
		}

		public void SetKeyframeToggle(bool isChecked)
		{
			SetRemoveKeyframeBtnState(isChecked);
		}

		/// <summary>
		/// Animation and clickability move together, so the save button accepts clicks only while
		/// it is prompting.
		/// </summary>
		public void SetSaveKeyframeBtnState(bool value)
		{
			SaveKeyFramesButton.Animate = value;
			SaveKeyFramesButton.IsHitTestVisible = value;
		}

		/// <summary>
		/// Returns the first clip on the active output and falls back to the first playlist item;
		/// clips always take precedence, and null means nothing is on that output.
		/// </summary>
		private IKeyframeCollection GetActiveCollection()
		{
			List<Clip> clips = GetCurrentClipsModel().Where(x => x.IsOnOutput(m_main_model.ActiveOutput)).ToList();
			List<PlayListItem> items = GetCurrentPlaylistModel().Where(x => x.IsOnOutput(m_main_model.ActiveOutput)).ToList();
			
			if (clips.Any())
				return clips[0];

			if (items.Any())
				return items[0];

			return null;
		}

		/// <summary>
		/// The macro shortcut is sent only when pan-and-scan is enabled, matching the guard in
		/// `SaveKeyframes`.
		/// </summary>
		private void SaveKeyFramesButton_Click(object sender, RoutedEventArgs e)
		{
			if (!EnablePanAndScan)
				return;

			SaveKeyframes();
			ShortcutEventArgs args = new ShortcutEventArgs();
			args.ShortcutName = "keyframe_save";
			Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
		}

		void Play_toggle_Checked(object sender, RoutedEventArgs e)
		{
			PtzController.PTZComplete();
		}

		/// <summary>
		/// Ends any PTZ operation first, then, outside live mode, asks the preview to redraw its
		/// keyframe renderer.
		/// </summary>
		void Stop_toggle_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			PtzController.PTZComplete();

			if (this.GetMainModel?.Output(this.GetMainModel.ActiveOutput).ActiveMode == OutputModel.Mode.eLive)
				return;
			
			OutputVideoPreview preview = this.GetMainModel?.Output(this.GetMainModel.ActiveOutput).CurrentOutput;
			if (preview != null)
				preview.RequestKeyframeRendererUpdate();
		}

		/// <summary>
		/// Deletes keyframes in the grid that opened the context menu, not the active grid, and
		/// stops if the menu was not placed on a `ReplayDataGrid`.
		/// </summary>
		private void DeleteAllKfs_Click(object sender, RoutedEventArgs e)
		{
			MenuItem item = sender as MenuItem;
			if (item == null)
				return;
			
			ContextMenu menu = UiUtils.GetLogicalParent<ContextMenu>(item);
			if (menu == null || menu.PlacementTarget == null)
				return;
			
			ReplayDataGrid dg = menu.PlacementTarget as ReplayDataGrid;
			if (dg == null)
				return;
			
			DeleteAllKeyframes(dg);
			ShortcutEventArgs args = new ShortcutEventArgs();
			args.ShortcutName = "keyframe_delete_all";
			Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
		}

		/// <summary>
		/// Returns `IntPtr.Zero` when there is no model or no switcher window set.
		/// </summary>
		public IntPtr GetSwitcherHandle()
		{
			if (m_main_model == null || m_main_model.SwitcherDisplaySettings.SwitcherWindows == null)
				return IntPtr.Zero;
			return (IntPtr)m_main_model.SwitcherDisplaySettings.SwitcherWindows.HwndPreviews;
		}

		private void ControlSurfaceAlert_popup_LostFocus(object sender, RoutedEventArgs e)
		{
			if (this.ControlSurfaceAlert_popup != null)
			{
				this.ControlSurfaceAlert_popup.IsOpen = false;
			}
		}

		private void Output_MouseMove(object sender, MouseEventArgs e)
		{
			PtzController.Update(false, new Point(), new Point());
		}

		/// <summary>
		/// The PAN_SCAN mode set here lasts only while the left button is held; button up resets it
		/// to NONE.
		/// </summary>
		private void Output_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			PtzController._ControlMode = PtzControlMode.PAN_SCAN;
		}

		private void Output_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			PtzController._ControlMode = PtzControlMode.NONE;
		}

		private void Output_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			// Only the sign of the wheel delta is used: +120 and +360 both zoom by one step, and
			// -120 zooms back by one.
			PtzController.Zoom(Math.Sign(e.Delta), 0.05); // range that increment is applied
		}

		public IntPtr GetContainerHandle()
		{
			if (m_main_model == null || m_main_model.SwitcherDisplaySettings.SwitcherWindows == null)
				return IntPtr.Zero;
			return (IntPtr)m_main_model.SwitcherDisplaySettings.SwitcherWindows.HwndContainer;
		}
		private void OnSpreadSheetTabMouseLeftButtonUp(object sender, RoutedEventArgs e)
		{
			// Reattaches file list shortcuts before the SDI outputs are configured.
			Components.UI.VideoControls.FileList.AttachToShortcut();

			//Configure Matrox Outputs 
			if (m_controller_main != null)
			{
				m_controller_main.ConfigureMatroxSDIOutputs();
			}
		}

		private void OnAddCloudExecuted(object sender, ShortcutEventArgs e)
		{
			ShowWebCSAlert();
		}

		/// <summary>
		/// Finds the template parts and storyboard the first time it runs after loading, caching
		/// them in fields, and skips all work before the window is loaded.
		/// </summary>
		void OnMacroRecorded()
		{
			if (!IsLoaded)
				return;

			if (m_MacroAnimatedStoryboard == null)
			{

				// Scans the style setters for the Template setter and stops at the first one
				// found.
				foreach (SetterBase stb in Macro_Toggle.Style.Setters)
				{
					if (stb is Setter)
					{
						Setter st = (Setter)stb;

						if (st.Property.Name == "Template")
						{
							ControlTemplate template = (ControlTemplate)st.Value;
							m_MacroPlayingBorder = (Border)template.FindName("IsPlaying", Macro_Toggle);
							m_MacroRecordingBorder = (Border)template.FindName("Recording", Macro_Toggle);

							m_Animation_Rectangle = (Border)template.FindName("Animation_Rect", Macro_Toggle);

							m_MacroAnimatedStoryboard = (Storyboard)Macro_Toggle.FindResource("AnimateMacroBar");
							break;
						}
					}
				}
			}

			if (m_MacroAnimatedStoryboard != null)
			{
				bool isRecording = ConfigurationManager.IsRecording;
				bool isPlaying = ConfigurationManager.IsPlaying;

				if (isPlaying || isRecording)
				{
					// The bar animation starts only on the change from idle to active, so repeated
					// notifications do not restart it.
					if (!m_IsMacrosCurrentlyPlaying && !m_IsMacrosCurrentlyRecording)
						m_MacroAnimatedStoryboard.Begin(m_Animation_Rectangle, true);

					m_IsMacrosCurrentlyRecording = isRecording;
					// Recording wins over playing: with both flags true, the recording border is
					// shown and the playing border is collapsed.
					m_IsMacrosCurrentlyPlaying = !isRecording && isPlaying;

				}
				else
				{
					m_IsMacrosCurrentlyPlaying = false;
					m_IsMacrosCurrentlyRecording = false;
					m_MacroAnimatedStoryboard.Stop(m_Animation_Rectangle);
				}

				m_MacroPlayingBorder.Visibility = m_IsMacrosCurrentlyPlaying ? Visibility.Visible : Visibility.Collapsed;
				m_MacroRecordingBorder.Visibility = m_IsMacrosCurrentlyRecording ? Visibility.Visible : Visibility.Collapsed;
				m_Animation_Rectangle.Visibility = m_IsMacrosCurrentlyPlaying || m_IsMacrosCurrentlyRecording ? Visibility.Visible : Visibility.Collapsed;

				if (m_IsMacrosCurrentlyRecording)
				{
					m_Animation_Rectangle.Background = FindResource("TitleBarButtonHiRed") as Brush;
				}
				else if (m_IsMacrosCurrentlyPlaying)
				{
					m_Animation_Rectangle.Background = FindResource("TitleBarButtonHiBlue") as Brush;
				}
				else
				{
					m_Animation_Rectangle.Background = Brushes.HotPink;
				}

				// check rollover state and go with it
				Storyboard rollover_enter = FindResource("Menu_Rollover_Enter") as Storyboard;
				Storyboard rollover_exit = FindResource("Menu_Rollover_Exit") as Storyboard;

				// The rollover storyboards follow only the playing flag, so recording alone plays
				// the exit animation.
				if (isPlaying)
				{
					rollover_exit?.Stop();
					rollover_enter?.Begin();
				}
				else
				{
					rollover_enter?.Stop();
					rollover_exit?.Begin();
				}
			}
		}

		#region DependencyProperties

		public static readonly DependencyProperty RenderClipAnglePreviewsProperty =
			DependencyProperty.Register(nameof(RenderClipAnglePreviews), typeof(bool), typeof(MainWindow), new UIPropertyMetadata(true, OnRenderClipAnglePreviewsChanged));

		/// <summary>
		/// Forwards each new value to the controller, skipping changes that arrive while the window
		/// has no controller.
		/// </summary>
		private static void OnRenderClipAnglePreviewsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (!(d is MainWindow mainWindow) || mainWindow.m_controller_main == null)
				return;

			mainWindow.m_controller_main.EnableClipAnglePreviewRendering(mainWindow.RenderClipAnglePreviews);
		}

		#endregion
	}
}
