using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;

using Components.UI.Macros;

using Framework.UI;
using Framework.UI.Graphics;
using Framework.UI.Video;
using Framework.Versions;

using Components.UI.Controls;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.VideoControls;

using FrameWork.Win32Utilities.CLR;

using FrameWork.Display.CLR;
using Modules2.Replay.WPF.Controls;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow
	{
		/// <summary>
		/// Set the current active mode and send a shortcut for programmable controllers to react
		/// </summary>
		/// <param name="activeMode"></param>
		private void SetCurrentActiveMode( OutputModel.Mode activeMode )
		{
			// Modes are never switched during playback. The call is silently ignored unless the
			// active player is stopped.
			if ( !m_controller_main.GetActivePlaya().IsStopped() )
				return;

			// The mode is written, and the shortcut sent, only on an actual change, so repeated
			// calls do not flood the macros.
			if ( GetCurrentOutputActiveMode() != activeMode )
			{
				m_main_model.Output( m_main_model.ActiveOutput ).ActiveMode = activeMode;

				ShortcutEventArgs args = new ShortcutEventArgs();
				args.ShortcutName = "mode";
				// Controllers receive 0 for clips mode and 1 for any other mode.
				int valueToSend = activeMode == OutputModel.Mode.eClips ? 0 : 1;
				args.SetValue( valueToSend );
				Shortcuts.GetShortcuts().SendShortcutToMacro( args.ShortcutName, args );
			}
		}

		/// <summary>
		/// Speed up import process
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnDataGridDoubleClick( object sender, MouseButtonEventArgs e)
		{
			// Do not process this evennt if the DataGrid is already in edit mode.
			ReplayDataGrid dataGrid = sender as ReplayDataGrid;
			if ( dataGrid == null || dataGrid.IsEditing )
				return;

			// Retrieve what the mouse clicked on. This was also determined to monkey with the focus of the DataGrid etc.
			DataGridCell dataGridCell = UiUtils.GetVisualParentFromPoint<DataGridCell>( this, e.GetPosition( this ) ); 

			// Check if the mouse click actually did click a cell. Apparently this clears the focus of the DataGrid as well.
			if ( dataGridCell == null || dataGridCell.DataContext == null )
			{
				// A click that landed on no row only opens an import when it hit empty space,
				// meaning nothing at all or the grid's scroll viewer. Any other element, such as a
				// header, leaves the event alone.
				IInputElement inputElement = e.MouseDevice.DirectlyOver;
				if ( inputElement != null && !(inputElement is ScrollViewer) )
					return;

				e.Handled = true;

				// The import is started after a short delay on a worker, then marshalled back to
				// the UI thread. This lets the double-click finish routing before a tab switch or
				// dialog takes focus. Modifier keys are read when the callback runs, not when the
				// click happened.
				System.Threading.Tasks.Task.Run( delegate ()
				{
					System.Threading.Thread.Sleep( 10 );

					Application.Current.Dispatcher.Invoke( delegate
					{
						GotoLastActiveClipsTab();

						// Holding Shift or Control opens the Windows file browser instead of the
						// normal import dialog.
						if ( ( Keyboard.Modifiers & ModifierKeys.Shift ) == ModifierKeys.Shift || ( Keyboard.Modifiers & ModifierKeys.Control ) == ModifierKeys.Control )
						{
							ShowWindowsFileBrowser();
						}
						else
						{
							OnImportMediaTriggered( sender, null );
						}
					});
				});

				return;
			}

			// Do not handle the mouse click if there is a slider since it needs to receive this.
			TextSlider slider = UiUtils.GetVisualChild<TextSlider>( dataGridCell );
			// Cells that contain a slider are left to the slider so that dragging or
			// double-clicking a level still works.
			if ( slider != null )
				return;

			if ( dataGrid.IsPlaylist )
			{
				// The active player is stopped before its mode changes or it seeks, because
				// SetCurrentActiveMode and the other mode changes expect a stopped player.
				m_controller_main.GetActivePlaya().Stop();

				if ( GetCurrentOutputActiveMode() != OutputModel.Mode.ePlaylist )
				{
					m_main_model.Output( m_main_model.ActiveOutput ).ActiveMode = OutputModel.Mode.ePlaylist;
				}

				PlayListItem playlistItem = dataGridCell.DataContext as PlayListItem;
				PlaylistModel playlistModel = GetCurrentPlaylistModel();
				if ( playlistModel == null )
					return;

				// If the item is not found in the current playlist, IndexOf returns -1, and that
				// value is passed straight to SeekToPlaylistItem.
				int index = playlistModel.IndexOf( playlistItem );
				
				PlaybackController playa = m_controller_main.GetActivePlaya();
				playa.SeekToPlaylistItem( index );
				playa.Play( true );
			}
			else
			{
				if ( GetCurrentOutputActiveMode() != OutputModel.Mode.eClips )
				{
					// Do not let the user reset the activity to clip mode IF they are attempting an audio/level change.
					// Accomplished by ensuring the column clicked is greater than the media player columns.
					if ( dataGridCell.Column.DisplayIndex < m_clip_column_offset_media )
						return;

					m_controller_main.GetActivePlaya().Stop();
					
					m_main_model.Output( m_main_model.ActiveOutput ).ActiveMode = OutputModel.Mode.eClips;
				}
				else
				{
					m_controller_main.GetActivePlaya().Stop();
				}
			
				Clip clip = dataGridCell.DataContext as Clip; 

				if ( clip == null )
					return;

				RenderGridClip( m_controller_main.GetActivePlaya(), clip, dataGrid, dataGridCell.Column.DisplayIndex );
				m_controller_main.GetActivePlaya().Play( true );

				ShortcutEventArgs args = new ShortcutEventArgs();
				args.ShortcutName = "play-clip-with-id";
				args.SetValue( "id", EventIDConverter.Inst.Convert( new object[] { clip.ParentID, clip.ID }, typeof(string), null, null ) );
				// A camera is reported only for media columns, as an index that starts at zero
				// from the first media column. For example, with an offset of 4, display index 6
				// sends camera 2.
				if ( dataGridCell.Column.DisplayIndex >= m_clip_column_offset_media )
					args.SetValue( "camera", dataGridCell.Column.DisplayIndex - m_clip_column_offset_media );

				Shortcuts.GetShortcuts().SendShortcutToMacro( args.ShortcutName, args );
			}
		}

		/// <summary>
		/// The timecode will be placed into the DataContext object represented by the tag.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnStartTimeCodeChanged(object sender, RoutedEventArgs e)
		{
			CheckBox checkBox = sender as CheckBox;
			if ( checkBox == null || ( checkBox.Tag == null || checkBox.Tag.GetType() != typeof(string) || string.IsNullOrEmpty((string)checkBox.Tag) ) )
				return;
			
			string timePickerName = checkBox.Tag as string;

			TimePicker timePicker = FindName( timePickerName ) as TimePicker;
			if ( timePicker == null )
				return;
			
			// An unchecked box stores TimeSpan.MinValue rather than zero, so a real start time of
			// 00:00:00 stays distinct from "no start time".
			TimeSpan timeCode = checkBox.IsChecked.GetValueOrDefault() ? timePicker.Time : TimeSpan.MinValue;

			MasterTimecode.CurrentMasterTimecode.StartTime = timeCode;
		}
		
		/// <summary>
		/// The timecode will be placed into the DataContext object represented by the tag.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnEndTimeCodeChanged(object sender, RoutedEventArgs e)
		{
			CheckBox checkBox = sender as CheckBox;
			if ( checkBox == null || ( checkBox.Tag == null || checkBox.Tag.GetType() != typeof(string) || string.IsNullOrEmpty((string)checkBox.Tag) ) )
				return;

			string timePickerName = checkBox.Tag as string;

			TimePicker timePicker = FindName( timePickerName ) as TimePicker;
			if ( timePicker == null )
				return;
			
			// Like the start time, an unchecked box stores TimeSpan.MinValue as the "no end time"
			// value.
			TimeSpan timeCode = checkBox.IsChecked.GetValueOrDefault() ? timePicker.Time : TimeSpan.MinValue;
			
			MasterTimecode.CurrentMasterTimecode.EndTime = timeCode;
		}

		/// <summary>
		/// Handles if the clock should subtract an LTC offset when generating a time from the clock
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnTimeCodeSubtractChanged( object sender, RoutedEventArgs e)
		{
			CheckBox checkBox = sender as CheckBox;
			if ( checkBox == null )
				return;

			bool subtractMe = checkBox.IsChecked.GetValueOrDefault();

			// The offset is 12 hours when subtracting is enabled, plus the configured LTC offset
			// in seconds. For example, with subtracting on and an offset of 5 the result is
			// 12:00:05; with it off, 00:00:05.
			if ( m_controller_main.TimecodeController != null )
				m_controller_main.TimecodeController.TimeCodeOffset = (subtractMe ?  TimeSpan.FromHours( 12 ) : TimeSpan.Zero ) + TimeSpan.FromSeconds( m_TimecodeSettings.TimecodeConfig_LTCOffset );
		}
		
		/// <summary>
		/// Handle user driven actions on the LTC offset
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnTimecodeLTCOffsetSetByUser( object sender, EventArgs e)
		{
			TimeCodeSlider slider = sender as TimeCodeSlider;
			if ( slider == null )
				return;

			double ltcOffset = slider.Value;

			// This mirrors the subtract checkbox handler in reverse. The slider supplies the
			// seconds and the stored IsOffset flag decides whether the 12 hours are added, so both
			// handlers produce the same sum.
			if ( m_controller_main.TimecodeController != null )
				m_controller_main.TimecodeController.TimeCodeOffset = TimeSpan.FromSeconds( ltcOffset ) + ( m_TimecodeSettings.TimecodeConfig_IsOffset ? TimeSpan.FromHours( 12 ) : TimeSpan.Zero );
		}
		
		/// <summary>
		/// Common method for timecode setting changes
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnTimeCodeSettingChanged( object sender, EventArgs e )
		{
			TimePicker timePicker = sender as TimePicker;
			if ( timePicker == null )
				return;

			CheckBox checkBox = null;

			if ( timePicker.Name == "StartTimeCodePicker" )
			{
				checkBox = StartTimeCodeEnabled;
			}
			else if ( timePicker.Name == "EndTimeCodePicker" )
			{
				checkBox = EndTimeCodeEnabled;
			}

			// Picker edits only reach the master timecode while the matching checkbox is checked.
			// An unchecked range keeps its MinValue until the box is checked again.
			if ( checkBox == null || !checkBox.IsChecked.GetValueOrDefault() )
				return;

			if ( timePicker.Name == "StartTimeCodePicker" )
			{
				MasterTimecode.CurrentMasterTimecode.StartTime = timePicker.Time;
			}
			else
			{
				MasterTimecode.CurrentMasterTimecode.EndTime = timePicker.Time;
			}
		}

		/// <summary>
		/// Respond to user actions to selecting/deselecting the dashboard lock button.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnToggleClick_LockDashboard( object sender, RoutedEventArgs e )
		{
			ToggleButton toggle = sender as ToggleButton;
			if ( toggle == null )
				return;

			if ( toggle.IsChecked.Value == true )
			{
				// A locked dashboard removes the cached show and hide triggers so it stays where
				// it is. Unlocking re-adds both, but only when the hide trigger is missing, so
				// triggers are never added twice.
				this.Triggers.Remove( m_cached_trigger_hide_dashboard );
				this.Triggers.Remove( m_cached_trigger_show_dashboard );
			}
			else
			{
				if ( !this.Triggers.Contains( m_cached_trigger_hide_dashboard ) )
				{
					this.Triggers.Add( m_cached_trigger_hide_dashboard );
					this.Triggers.Add( m_cached_trigger_show_dashboard );
				}
			}
		}

		/// <summary>
		/// Changes Composite and Component video for Auxiliary A OutputModel
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnAuxOutputTypeChanged( object sender, SelectionChangedEventArgs e)
		{
			ComboBox comboBox = sender as ComboBox;
			if ( comboBox == null || string.IsNullOrEmpty( comboBox.Name ) )
				return;

			// Selection index 0 maps to component and 1 maps to YC. Any other index, including -1
			// for no selection, leaves the setting unchanged.
			switch ( comboBox.SelectedIndex )
			{
				case 0:
				{
					m_main_model.AuxAnalogConnection = OutputModel.ConnectionType.eComponent;
					break;
				}
				case 1:
				{
					m_main_model.AuxAnalogConnection = OutputModel.ConnectionType.eYC;
					break;
				}
			}
		}

		/// <summary>
		/// Changes Composite and Component video for outputs A -> B
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnOutputTypeChanged( object sender, SelectionChangedEventArgs e)
		{
			ComboBox comboBox = sender as ComboBox;
			if ( comboBox == null || string.IsNullOrEmpty( comboBox.Name ) )
				return;

			int outputSelected = -1;
			// The output is taken from the last letter of the control's name: A gives 0, B gives
			// 1, and any other name is ignored.
			outputSelected = comboBox.Name.EndsWith( "A" ) ? 0 : outputSelected;
			outputSelected = comboBox.Name.EndsWith( "B" ) ? 1 : outputSelected;

			if ( outputSelected == -1 )
				return;

			switch ( comboBox.SelectedIndex )
			{
				case 0:
				{
					m_main_model.Output(outputSelected).AnalogType = OutputModel.ConnectionType.eComponent;
					break;
				}
				case 1:
				{
					m_main_model.Output(outputSelected).AnalogType = OutputModel.ConnectionType.eYC;
					break;
				}
			}
		}

		/// <summary>
		/// Keep sliders inside the data grids out of the tab order.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnDataGridSliderLoaded( object sender, RoutedEventArgs e)
		{
			Control control = sender as Control;
			if ( control == null )
				return;

			control.IsTabStop = false;
		}

		/// <summary>
		/// Handle a request to render the contents of a playlist.  Output of render is a .mov file
		/// in the My PlayLists. 
		///
		/// Special case: If the user has opened up outputs as StaticVirtualScreens, they need to close due to the SwitcherConfig
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnRenderPlaylist(object sender, RoutedEventArgs e)
		{
			//Forget about anything if there are no items in the playlist.
			PlaylistModel playlist = GetCurrentPlaylistModel();
			if ( playlist == null ) 
				return;
			// Rendering an empty playlist is refused silently, with no message.
			if ( playlist.Count < 1 )
				return;
		
			if ( m_main_model.Recording )
			{
                this.MessageBox( "txt_StopRecordingToRender" );
				return;
			}

			//Pop-up: "Please stop playback to render."
			if( false == (m_controller_main.GetActivePlaya().IsStopped()))
			{
                this.MessageBox( "txt_StopPlaybackToRender" ); 
				return;
			}

			// Every player must be stopped, not just the active one. Playa(n) is queried with n
			// increasing until it returns null.
			int nPlayaCount = 0;
			PlaybackController pPlaya = m_controller_main.Playa( nPlayaCount++ );
			while ( pPlaya != null )
			{
			if( false == ( pPlaya.IsStopped()))
			{
                this.MessageBox( "txt_StopPlaybackToRender" );
				return;
				}
				pPlaya = m_controller_main.Playa( nPlayaCount++ );
			}

			//Pop-up: "Please wait, unable to render during a bus swap."
			if( false == ( m_controller_main.HasPushToProgramCompleted()) ) 
			{
                this.MessageBox( "txt_WaitOnBusSwapForRender" );
				return;
			}

			//Pop-up: "Please enter a name for playlist."
			string sPlaylistName = playlist.Name.Trim();
			if ( sPlaylistName.Length == 0 ) 
			{
                this.MessageBox( "txt_EnterPlaylistName" );
				return;
			}

			//Pop-up: "Please remove invalid characters from playlist name."
			if (-1 < sPlaylistName.IndexOfAny(Path.GetInvalidFileNameChars())) 
			{
                this.MessageBox( "txt_PlaylistNameHasInvalids" );
				return;
				}

			//Make directories if the don't exist.
			string sImportDirectory = Components.UI.Config.DirectoryProperties.GetFirstDirectory( Components.UI.Config.DirectoryProperties.ShortcutType.ImportedPlaylists );
			sImportDirectory = Path.Combine( sImportDirectory, SessionName );
			Directory.CreateDirectory( sImportDirectory );

			//Get file name.
			string sExtension = ".mov";
			string sFilePath = Path.Combine( sImportDirectory, sPlaylistName + sExtension );
			int nCopy = 1;
			// An existing file is never overwritten. A counter suffix is tried starting at 1, for
			// example "Name(1).mov", then "Name(2).mov".
			while (File.Exists(sFilePath))
			{
				sFilePath = Path.Combine(sImportDirectory, sPlaylistName + "(" + nCopy + ")" + sExtension);
				nCopy++;
			}

			// Clean out the system
			if ( OutputModel.Mode.ePlaylist != GetCurrentOutputActiveMode() )
				m_main_model.Output( m_main_model.ActiveOutput ).ActiveMode = OutputModel.Mode.ePlaylist;

			SwitcherConfig switcherConfig = m_controller_main.GetSwitcherConfig();
			AudioMixer audioMixer = m_controller_main.GetAudioMixer();
			if ( switcherConfig != null && audioMixer != null )
			{
				// While rendering, the active output is duplicated on all outputs for both video
				// and audio. This is undone with -1 after the dialog closes, and only when both
				// objects were obtained.
				switcherConfig.DuplicateOutputOnAll( m_main_model.ActiveOutput );
				audioMixer.DuplicateOutputOnAll( m_main_model.ActiveOutput );
			}
			
			// Determine if we need to close outputs
			List<OutputVideoPreview> pOutputsToClose = new List<OutputVideoPreview>();
			// Main output previews for other outputs that have their HUD visible are hidden for
			// the render and remembered in pOutputsToClose, so only those are restored afterwards.
			foreach ( PreviewWindowHandler.PreviewWindowData data in m_PreviewHandler )
			{
				if ( data.preview is OutputVideoPreview && data.main == true )
				{
					OutputVideoPreview video = data.preview as OutputVideoPreview;
					if ( video != null )
					{
						if ( video.Model != null )
						{
							if ( OutputIndexFromPreviewWindowModel(video.Model) != m_main_model.ActiveOutput )
							{
								if ( video.Model.IsHudVisible )
								{
									pOutputsToClose.Add( video );
									video.Model.IsHudVisible = false;
								}
							}
						}
					}
				}
			}

			//Render.
			RenderFileProgressDialog pProgress = new RenderFileProgressDialog(m_main_model, m_controller_main, sFilePath);
			pProgress.Owner = this;
			UiUtils.CenterWindowOnPrimary( pProgress );
			// ShowDialog blocks until the render dialog closes, so the restore steps below run
			// only after the render has ended.
			pProgress.ShowDialog();

			if ( switcherConfig != null && audioMixer != null )
			{
				switcherConfig.DuplicateOutputOnAll( -1 );
				audioMixer.DuplicateOutputOnAll( -1 );
			}

			foreach ( OutputVideoPreview preview in pOutputsToClose )
			{
				if ( preview.Model != null )
					preview.Model.IsHudVisible = true;
			}

			//Import new file (Don't prompt after render.)
			if ( pProgress.ExitCode != 0 )
			{
				ClipsModel clipsModel = GetCurrentClipsModel();
				// Guard: Failure of programmer.
				if ( clipsModel != null )
				{
					ArrayList files = new ArrayList();
					files.Add( sFilePath );
					clipsModel.import_clips( files, true );
				}
			}
		}

		/// <summary>
		/// Handle a grab still event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnGrabStill(object sender, RoutedEventArgs e)
		{
			Shortcuts.GetShortcuts().TriggerShortcut( "grab_still" );
		}

		/// <summary>
		/// Window activation needs no extra handling.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnActivated(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Assist in the typical window focus hunk of crap that Windows has.
		/// </summary>
		/// <param name="evilly"></param>
		public void SetFocusOnWindow(bool evilly = false) // to put this window in focus
		{
			var activeHwnd = NativeMethods.GetActiveWindow(); // Get the active Hwnd
			var sb3 = new StringBuilder(NativeMethods.GetWindowTextLength(activeHwnd) + 1);
			NativeMethods.GetWindowText(activeHwnd, sb3, sb3.Capacity);
			FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput( sb3.ToString(), "UIWIND" );

			IntPtr mainWindowHandle = new WindowInteropHelper( Application.Current.MainWindow ).Handle;
			// The forced foreground call is used when the caller asks for it, or when neither the
			// main window nor the topmost owner of this window is active.
			bool bDoEvil = evilly || activeHwnd != mainWindowHandle && activeHwnd != GetParentHwnd();
			if( bDoEvil ) 
			{
				try
				{				
					FrameWork.Display.CLR.Utilities.SetForegroundWindowEvil( mainWindowHandle );
				}
				catch ( FileNotFoundException ) {}
			}

			Activate();
			Focus();

			FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput( "Called FocusTriCasterWindow(). Evilly = " + bDoEvil, "UIWIND" );
		}

		/// <summary>
		/// Gets a handle to the window that owns this one.
		/// </summary>
		/// <returns></returns>
		protected System.IntPtr GetParentHwnd()
		{
			IntPtr parentWindowHandle = new WindowInteropHelper( this ).Handle;

			// For some reason GetParent doesn't always return the first window, so let's go up the line until we get a return of zero.
			IntPtr tryAgain = Framework.UI.WpfUtilities.GetParent( parentWindowHandle );
			while( tryAgain != IntPtr.Zero )
			{
				parentWindowHandle = tryAgain;
				tryAgain = Framework.UI.WpfUtilities.GetParent( parentWindowHandle );
			}

			return parentWindowHandle;
		}

		/// <summary>
		/// Adjust the view menu, check if this is clips or playlist
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnPlaylistContextMenuOpened(object sender, RoutedEventArgs e)
		{
			ContextMenu menu = sender as ContextMenu;
			if ( menu == null || menu.PlacementTarget == null )
				return;

			MenuItem deleteAllKeyframesMenuItem	= null;
			foreach ( var item in menu.Items )
			{
				MenuItem menuItem = item as MenuItem;
				if ( menuItem != null && menuItem.Name == "PlaylistDeleteAllKF" )
				{
					deleteAllKeyframesMenuItem = menuItem;
					deleteAllKeyframesMenuItem.Visibility = this.EnablePanAndScan ? Visibility.Visible : Visibility.Collapsed;
					break;
				}
			}

			if ( deleteAllKeyframesMenuItem == null )
				return;

			ReplayDataGrid dataGrid	= menu.PlacementTarget as ReplayDataGrid;
			if ( dataGrid == null )
				return;

			// Selected cells are collapsed to distinct row items, so several cells in one row
			// count as a single selection.
			HashSet<object>	selectedItems = new HashSet<object>();

			foreach ( var item in dataGrid.SelectedCells )
			{
				selectedItems.Add( item.Item );
			}

			// With no rows selected, the keyframe item is shown disabled and the remaining checks
			// are skipped.
			deleteAllKeyframesMenuItem.IsEnabled = selectedItems.Count > 0;
			if ( deleteAllKeyframesMenuItem.IsEnabled == false )
				return;

			object current = null;
			DataGridCellInfo cell = dataGrid.CurrentCell;
			if ( dataGrid.CurrentCell.IsValid )
			{
				current = dataGrid.CurrentCell.Item;
			}
			else if ( selectedItems.Count > 0 )
			{
				current = dataGrid.SelectedCells[ dataGrid.SelectedCells.Count - 1 ].Item;
			}

			if ( current != null && selectedItems.Count == 1 )
			{
				if ( dataGrid.IsPlaylist )
					deleteAllKeyframesMenuItem.IsEnabled = (current as PlayListItem).HasKeyframes;
			}
			else if ( selectedItems.Count > 1 )
			{
				// With several rows selected, deleting all keyframes is enabled if any of those
				// rows has keyframes.
				deleteAllKeyframesMenuItem.IsEnabled = selectedItems.Where( x => ( x != null && ( x as PlayListItem ).HasKeyframes ) ).Any();
			}
		}

		/// <summary>
		/// Adjust the context menu for audio levels, find out if audio is enabled and the level.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnClipsContextMenuOpened(object sender, RoutedEventArgs e)
		{
			ContextMenu menu = sender as ContextMenu;
			if ( menu == null || menu.PlacementTarget == null )
				return;

			MenuItem audioMenu 					= null;
			MenuItem deleteAllKeyframesMenuItem	= null;

			foreach ( var item in menu.Items )
			{
				MenuItem menuItem = item as MenuItem;
				if ( menuItem != null )
				{
					if ( menuItem.Name == "AudioLevelsMenu" )
					{
						audioMenu = menuItem;
					}
					else if ( menuItem.Name == "ClipDeleteAllKF" )
					{
						deleteAllKeyframesMenuItem = menuItem;
						deleteAllKeyframesMenuItem.Visibility = this.EnablePanAndScan ? Visibility.Visible : Visibility.Collapsed;
					}
				}
			}

			if ( audioMenu == null || deleteAllKeyframesMenuItem == null )
				return;

			ReplayDataGrid dataGrid	= menu.PlacementTarget as ReplayDataGrid;
			if ( dataGrid == null )
				return;

			HashSet<object>	selectedItems = new HashSet<object>();

			foreach ( var item in dataGrid.SelectedCells )
			{
				selectedItems.Add( item.Item );
			}

			audioMenu.IsEnabled = deleteAllKeyframesMenuItem.IsEnabled = selectedItems.Count > 0;
			if ( audioMenu.IsEnabled == false )
				return;

			object current = null;
			DataGridCellInfo cell = dataGrid.CurrentCell;
			if ( dataGrid.CurrentCell.IsValid )
			{
				current = dataGrid.CurrentCell.Item;
			}
			else if ( selectedItems.Count > 0 )
			{
				current = dataGrid.SelectedCells[ dataGrid.SelectedCells.Count - 1 ].Item;
			}
			
			// These defaults mean "audio enabled, level unknown". double.MaxValue matches no
			// preset level, so with several rows selected and nothing found, no level is checked.
			bool		foundEnableSetting			= true;
			double		foundLevelSetting			= double.MaxValue;

			if ( current != null && selectedItems.Count == 1 )
			{
				if ( !dataGrid.IsPlaylist )
				{
					foundEnableSetting				= (current as Clip).AudioEnabled;
					foundLevelSetting				= (current as Clip).AudioLevel;

					deleteAllKeyframesMenuItem.IsEnabled = (current as Clip).HasKeyframes;
				}
			}
			else if ( selectedItems.Count > 1 )
			{
				deleteAllKeyframesMenuItem.IsEnabled = selectedItems.Where( x => ( x != null && (x as Clip).HasKeyframes ) ).Any();

				// With several rows selected, the values come from the last row in set order that
				// is not the current row.
				foreach ( var item in selectedItems )
				{
					if ( item != current )
					{
						foundEnableSetting	= (item as Clip).AudioEnabled;
						foundLevelSetting	= (item as Clip).AudioLevel;
					}
				}
			}

			foreach ( var item in audioMenu.Items )
			{
				MenuItem menuItem = item as MenuItem;
				if ( menuItem != null )
				{
					menuItem.IsChecked = false;
					if ( !String.IsNullOrEmpty( menuItem.Tag as string ) )
					{
						double level = FixedConvert.ToDouble( menuItem.Tag as string );
						// A disabled clip is shown by checking every preset below -59.8, which is
						// the mute entry.
						if ( foundEnableSetting == false && level < -59.8 )
						{
							menuItem.IsChecked = true;
						}
						else if ( foundEnableSetting == true && level == foundLevelSetting )
						{
							menuItem.IsChecked = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Handle user selection of a preset audio level. Update the UI an datagrid item.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnAudioLevelMenuClicked(object sender, RoutedEventArgs e)
		{
			MenuItem menu = sender as MenuItem;
			if ( menu == null || menu.Tag == null || menu.Tag.GetType() != typeof(string) )
				return;

			double level = FixedConvert.ToDouble( menu.Tag as string );

			ContextMenu parent = UiUtils.GetLogicalParent<ContextMenu>( menu );
			if ( parent == null || parent.PlacementTarget == null )
				return;

			ReplayDataGrid dataGrid	= parent.PlacementTarget as ReplayDataGrid;
			if ( dataGrid == null )
				return;

			object current = null;
			DataGridCellInfo cell = dataGrid.CurrentCell;
			if ( dataGrid.CurrentCell.IsValid )
			{
				current = dataGrid.CurrentCell.Item;
			}
			else if ( dataGrid.SelectedCells.Count > 0 )
			{
				current = dataGrid.SelectedCells[ dataGrid.SelectedCells.Count - 1 ].Item;
			}

			if ( current == null )
				return;
			
			if ( !dataGrid.IsPlaylist )
			{
				Clip clip		= current as Clip;
				// Levels below -59.8 mute the clip and keep its previous AudioLevel. Any other
				// level enables audio and stores that level.
				clip.AudioEnabled = ! ( level < -59.8 );
				if ( clip.AudioEnabled == true )
					clip.AudioLevel	= level;

				// The shortcuts are sent before the edit-ended handler so that controllers hear
				// both property changes for the row. The -1 is passed as the column argument.
				SpoofDataGridItemShortcut( clip, -1, "AudioEnabled" );
				SpoofDataGridItemShortcut( clip, -1, "AudioLevel" );

				OnCliplistDataGridCellEditEnded( dataGrid, status_change: true );
			}
		}

		/// <summary>
		/// Upon Shortcut message, modify the UI to look at the appropriate workspace.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSelectWorkspaceShortcutTriggered(object sender, ShortcutEventArgs e)
		{
			if ( e == null || e.Value == null )
				return;

			string workspaceName = e.Value.ToString();

			if ( e.ShortcutName == "change_main_workspace" )
			{
				// Only the first input workspace whose name matches is shown. Names are compared
				// exactly.
				foreach ( var ws in m_InputWorkspaces )
				{
					if ( ws.TextName == workspaceName )
					{
						InputsContainer.Content = ws;
						m_InputWorkspacesMenus.ForEach( mi => { mi.IsChecked = ( mi.Tag == ws ); } );
						break;
					}
				}
			}
			// This implements making a switching workspace event in VGA visible here
			else
			{
				// The search covers every VGA window. The break only leaves that window's list, so
				// each window shows its own workspace with the matching name.
				foreach ( int windowIndex in m_VgaWorkspacesDictionary.Keys )
				{
					foreach ( var ws in m_VgaWorkspacesDictionary[ windowIndex ] )
					{
						if ( ws.TextName == workspaceName )
						{
							// A window with no open screen still has its menu checks updated, so
							// the choice shows up when the screen is opened.
							if ( m_VgaScreenList[ windowIndex ] != null )
							{
								m_VgaScreenList[ windowIndex ].Workspace = ws;
							}

							m_VgaWorkspacesMenuDictionary[ windowIndex ].ForEach( mi => { mi.IsChecked = ( mi.Tag == ws ); } );
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Handle user changes to workspace selection. Update the UI and shortcuts.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSelectWorkspace(object sender, RoutedEventArgs e)
		{
			FrameworkElement element = sender as FrameworkElement;

			if ( element == null || !(element.Tag is Modules2.Replay.WPF.Workspaces.WorkspaceBase) )
				return;

			Modules2.Replay.WPF.Workspaces.WorkspaceBase workspace = element.Tag as Modules2.Replay.WPF.Workspaces.WorkspaceBase;

			// Input workspaces take precedence. A workspace found there is never applied to a VGA
			// window.
			if ( m_InputWorkspaces.Contains(workspace) )
			{
				m_InputWorkspacesMenus.ForEach( mi => { mi.IsChecked = ( mi.Tag == workspace ); } );
				InputsContainer.Content = workspace;
			}
			else
			{
				foreach ( var windowIndex in m_VgaWorkspacesDictionary.Keys )
				{
					if ( m_VgaWorkspacesDictionary[windowIndex].Contains(workspace) )
					{
						m_VgaWorkspacesMenuDictionary[windowIndex].ForEach( mi => { mi.IsChecked = ( mi.Tag == workspace ); } );

						if ( m_VgaScreenList[ windowIndex ] != null )
						{
							m_VgaScreenList[ windowIndex ].Workspace = workspace;
						}
					}
				}
			}
		}

		/// <summary>
		/// Handle user actions to select a resolution for the VGA display.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSelectVgaResolution(object sender, RoutedEventArgs e)
		{
			FrameworkElement element = sender as FrameworkElement;

			if ( element == null || !(element.Tag is DisplayMode) || !DisplayManager.SecondaryDisplay.IsAttached )
				return;

			DisplayMode mode = element.Tag as DisplayMode;

			// Only width and height are compared, so a mode that differs from the current one only
			// in frequency counts as a match and the monitor is not reprogrammed.
			bool resolution_matches = 
				mode.Width == DisplayManager.SecondaryDisplay.CurrentDisplayMode.Width &&
				mode.Height == DisplayManager.SecondaryDisplay.CurrentDisplayMode.Height;

			MenuItem menuItem = element as MenuItem;
			if ( menuItem != null && menuItem.IsCheckable )
			{
				menuItem.IsChecked = resolution_matches;
			}

			ComboBoxItem comboBoxItem = element as ComboBoxItem;
			if ( comboBoxItem != null )
			{
				comboBoxItem.IsSelected = true;
			}

			// The monitor is only switched when the size actually changes and the application is
			// not running windowed; the menu check and combo selection above are still updated in
			// every case.
			if ( !resolution_matches && !IsInWindowMode() )
				ScreenUtilities.SetMonitorFrequencyAndResolution( DisplayManager.SecondaryDisplay, mode.Width, mode.Height, mode.Frequency );
		}

		/// <summary>
		/// This method is used to disable/enable the images that are bound to mouse-over events.  This
		/// is a resolution for Component Video
		/// </summary>
		/// <param name="currentPreview"></param>
		private void TogglePreviewWindowStoryboards(PreviewWindow currentPreview)
		{
			if ( m_PreviewHandler == null )
				return;

			foreach ( PreviewWindowHandler.PreviewWindowData item in m_PreviewHandler )
			{
				PreviewWindow preview = item.preview;
				// Hidden previews are skipped. Each visible one has its mouse storyboards enabled
				// only when it is the preview passed in.
				if ( preview.IsVisible )
				{
					// Only trigger the storyboards of the event if it corresponds to the active preview.
					preview.ToggleMouseStoryboards( (preview == currentPreview) ? true : false );
				}
			}
		}

	}
}
