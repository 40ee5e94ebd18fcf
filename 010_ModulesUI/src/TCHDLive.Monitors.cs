/*
 * Runs the live switcher window's setup after load and the handlers that keep its monitors,
 * previews, audio sliders and network-output names in step with configuration. Setup reads the
 * supported encoder-session count and sizes the streaming profiles and controllers to it. Iso
 * monitor and preview updates walk the output configuration rows and push each row's source to the
 * layout. Audio handlers copy fader levels between the mixer's active preset and a preview slider
 * in both directions, on the UI thread. A timer handler waits for the window to be parented before
 * refreshing the DDR list views.
 */
namespace Modules.UI
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Timers;
	using System.Windows;
	using System.Windows.Controls;
	using Components.UI.AudioMixer;
	using Components.UI.Config;
	using Components.UI.Ext;
	using Components.UI.IsoMonitors;
	using Components.UI.Macros;
	using Components.UI.RemoteStreaming;
	using Components.UI.RemoteStreaming.ViewModels;
	using Components.UI.Services.Interfaces.Entities;
	using Components.UI.Services.Interfaces.Services;
	using Components.UI.Styles;
	using Components.UI.Switcher;
	using Components.UI.Switcher.Interfaces.Constants;
	using Components.UI.VideoControls;
	using Modules.UI.OutputConfig;

	/// <summary>
	/// The live switcher window.
	/// </summary>
	public partial class TCHDLive
	{
        /// <summary>
        /// Must run after the window has loaded and before update checks can do anything, since it
        /// assigns UpdaterInstance. Compares the encoder-session count with the configured encoder
        /// totals, then makes sure there are at least that many custom streaming profiles and binds
        /// the first three to controllers 0 to 2.
        /// </summary>
        public void initHandlersAfterLoad()
        {
		    int NNC = FrameWork.CheckNVENC.CLR.NVenc.CheckNVencSupport();
		    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Max encoder sessions detected: " + NNC.ToString(), "STREAMING");
		    int NumberOfNonConfigurableEncoders = 0;
		    int NumberOfConfigurableEncoders = 0;

		    // A missing or non-numeric setting makes TryParse leave the count at 0, so it adds
		    // nothing to the total checked below.
		    String NumberOfNonConfigurableEncodersStr = FrameWork.Versions.CLR.Access.Setting("/streaming/num_non_configurable_encoders");
		    Int32.TryParse(NumberOfNonConfigurableEncodersStr, out NumberOfNonConfigurableEncoders);
		    String NumberOfConfigurableEncodersStr = FrameWork.Versions.CLR.Access.Setting("/streaming/num_configurable_encoders");
		    Int32.TryParse(NumberOfConfigurableEncodersStr, out NumberOfConfigurableEncoders);

		    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Non-configurable encoders: " + NumberOfNonConfigurableEncoders.ToString(), "STREAMING");
		    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Configurable encoders: " + NumberOfConfigurableEncoders.ToString(), "STREAMING");
		    // For example, 2 sessions with settings of 1 and 2 gives 2 < 3, so a warning is
		    // posted; setup still goes on with the detected count.
		    if (NNC < (NumberOfNonConfigurableEncoders + NumberOfConfigurableEncoders))
		    {
			    Components.UI.Config.NotificationSystem.Instance.AddMessage("The installed GPU or it's drivers does not support the number of encoders configured.", PriorityLevel.SUPER);
		    }

		    StreamingConfiguration.Initialize(NNC);

            // Adds default profiles until the custom count reaches the session count; a count of
            // zero or less adds none. Starting from no custom profiles with a count of 3, this
            // names them "Main Profile", "Aux 1 Profile" and "Aux 2 Profile".
            while (StreamingConfiguration.StreamingProfileCollection.Where(item => item.IsCustom).Count() < NNC)
			{
				StreamingProfile profile = new StreamingProfile();
				profile.SetToDefaults();

				// Counted again each pass, because every pass adds one profile to the collection.
				int CountOfCustomProfiles = StreamingConfiguration.StreamingProfileCollection.Where(item => item.IsCustom).Count();
				if( CountOfCustomProfiles < 1 )
					profile.DisplayName = "Main Profile";
				else if( CountOfCustomProfiles < NNC )
					profile.DisplayName = string.Format("Aux {0} Profile", CountOfCustomProfiles);
				else
					profile.DisplayName = "Aux Profile";

				StreamingConfiguration.StreamingProfileCollection.Add(profile);
			}

			var CCPfiles = StreamingConfiguration.StreamingProfileCollection.Where(item => item.IsCustom);
			// Each controller index is set only if it exists and a custom profile at the same
			// position exists, so missing controllers or fewer profiles are skipped.
			if( CCPfiles.ToList().Count > 0 && StreamingConfiguration.GetControllerFromIndex(0) != null )
				StreamingConfiguration.GetControllerFromIndex(0).SelectedProfile = CCPfiles.ToList()[0];
			if( CCPfiles.ToList().Count > 1 && StreamingConfiguration.GetControllerFromIndex(1) != null )
				StreamingConfiguration.GetControllerFromIndex(1).SelectedProfile = CCPfiles.ToList()[1];
			if( CCPfiles.ToList().Count > 2 && StreamingConfiguration.GetControllerFromIndex(2) != null )
				StreamingConfiguration.GetControllerFromIndex(2).SelectedProfile = CCPfiles.ToList()[2];

            UpdaterInstance = Components.UI.StreamUpdate.Updater.Instance;

		    UpdaterInstance.PluginVersionURL = "http://plugins.example/TCStreamPlugin";
		    UpdaterInstance.GetVersionInfo();
        }

		/// <summary>
		/// Called when the plugin updater asks for a new version check.
		/// </summary>
		private void OnCheckUpdateRequired(object sndr, EventArgs ee)
		{
			// Does nothing until initHandlersAfterLoad has assigned the updater.
			if (UpdaterInstance != null)
			{
				UpdaterInstance.PluginVersionURL = "http://plugins.example/TCStreamPlugin";
				UpdaterInstance.GetVersionInfo();
			}
		}

		/// <summary>
		/// Opens the media pane and re-selects the double-clicked tab. The event is marked handled
		/// so it does not bubble further.
		/// </summary>
		private void TabItem_MouseDoubleClick(Tuple<StackPanel, List<OnyxLowerTabItem>, TabControl> ghostTuple, OnyxLowerTabItem tabItem, object sender, RoutedEventArgs args)
		{
			ShowMediaPane();

			// Selection is cleared synchronously on the UI thread, then set back 50 ms later.
			// Setting it straight back to the same item would not count as a change, so clearing
			// it first makes the re-selection register.
			Task.Run(() =>
			{
				Dispatcher.Invoke(() => 
				{ 
					ghostTuple.Item3.SelectedItem = null;
				});
				System.Threading.Thread.Sleep(50);

				Dispatcher.BeginInvoke((Action)(() => { ghostTuple.Item3.SelectedItem = tabItem; }));
			});

			args.Handled = true;
		}

		#region Iso Monitor Outputs

		/// <summary>
		/// Feeds every configured output to the iso monitor layout and its OpenGL preview.
		/// </summary>
		private void UpdateIsoMonitorOutputs(IsoMonitorLayout instance)
		{
			// Rows with no output index are skipped. Each remaining row updates both the layout's
			// output and its OpenGL preview.
			foreach (OutputConfigRow row in TheOutputConfigPanel.Rows)
			{
				if (row.OutputIndex.HasValue)
				{
					instance.ProcessOutputChanged(row.OutputIndex.Value, TheOutputConfigPanel.GetVideoSource(row));
					ProcessOutputsForOpenGlPreview(row, instance.OpenGLPreview);
				}
			}
		}

		private void OnIsoMonitorOutputsChanged(IsoMonitorLayout instance, object s, EventArgs args)
		{
			UpdateIsoMonitorOutputs(instance);
		}

		/// <summary>
		/// Feeds every configured output to an iso monitor layout hosted in a workspace.
		/// </summary>
		private void UpdateWorkspaceIsoMonitorOutputs(IsoMonitorLayout instance)
		{
			// Same walk as UpdateIsoMonitorOutputs, for layouts hosted in a workspace.
			foreach (OutputConfigRow row in TheOutputConfigPanel.Rows)
			{
				if (row.OutputIndex.HasValue)
				{
					instance.ProcessOutputChanged(row.OutputIndex.Value, TheOutputConfigPanel?.GetVideoSource(row));
					ProcessOutputsForOpenGlPreview(row, instance.OpenGLPreview);
				}
			}
		}

		private void OnWorkspaceIsoMonitorOutputsChanged(IsoMonitorLayout instance, object s, EventArgs args)
		{
			UpdateWorkspaceIsoMonitorOutputs(instance);
		}

		/// <summary>
		/// True only when the parent is the very same object as the workspace's container. A parent
		/// that is not an ItemsControl becomes null here, so it matches only if Container is also
		/// null.
		/// </summary>
		private static bool IsParentWorkspace(DependencyObject parent, WorkspaceManager ws)
		{
			return ReferenceEquals(ws.Container, parent as ItemsControl);
		}

		/// <summary>
		/// Feeds every configured output to the iso monitor layout only.
		/// </summary>
		private void UpdateIsoMonitorOutputsWithoutPreview(IsoMonitorLayout instance)
		{
			// Updates the layout's outputs but leaves its OpenGL preview untouched.
			foreach (OutputConfigRow row in TheOutputConfigPanel.Rows)
			{
				if (row.OutputIndex.HasValue)
					instance.ProcessOutputChanged(row.OutputIndex.Value, TheOutputConfigPanel.GetVideoSource(row));
			}
		}

		private void OnIsoMonitorOutputsWithoutPreviewChanged(IsoMonitorLayout instance, object s, EventArgs args)
		{
			UpdateIsoMonitorOutputsWithoutPreview(instance);
		}

		/// <summary>
		/// Matches a display of one type to one of the other by comparing the name against the
		/// device name; a null first display gives false. The overload below does the same with the
		/// types swapped.
		/// </summary>
		private static bool IsSameDisplay(Framework.UI.Graphics.Display x, Framework.UI.UnifiedDisplayManager.Display disp)
		{
			return x?.DisplayName.Equals(disp.DeviceName) ?? false;
		}

		private static bool IsSameDisplay(Framework.UI.UnifiedDisplayManager.Display x, Framework.UI.Graphics.Display disp)
		{
			return x?.DeviceName.Equals(disp.DisplayName) ?? false;
		}

		#endregion

		#region OpenGL Preview Audio

		private void OnAudioRowChanged(OpenGLPreview prevControl, object audioRowChangedSender, EventArgs audioRowChangedArgs)
		{
			// Marshals the update so the slider is touched from the UI thread.
			Framework.UI.NetUtilities.BeginInvokeIfNecessary(new Action(() => UpdateAudioSliderFromMixer(prevControl)));
		}

		/// <summary>
		/// Shows the mixer fader level on the preview's audio slider.
		/// </summary>
		private void UpdateAudioSliderFromMixer(OpenGLPreview prevControl)
		{
			// Refreshes the slider's type from the preset's input count before reading it, so the
			// branch below sees the current type.
			prevControl.UpdateSupportsAudioSlider(AudioMixer.AudioMixerConfig.ActivePreset.Inputs.Count());
			if (prevControl.VideoSource.WindowSettings.SupportsAudioSlider == Framework.UI.Video.Switcher.DisplaySettings.WindowSettings.AudioSliderType.Input)
			{
				// For an input slider, the audio row number is used directly as an index into the
				// preset's inputs.
				prevControl.VideoSource.WindowSettings.UpdateAudioSliderDbVisual(AudioMixer.AudioMixerConfig.ActivePreset.Inputs[prevControl.VideoSource.AudioRowNum].FaderLevelDb);
			}
			else if (prevControl.VideoSource.WindowSettings.SupportsAudioSlider == Framework.UI.Video.Switcher.DisplaySettings.WindowSettings.AudioSliderType.Output)
			{
				// For an output slider, the row is mapped to a logical id. The first output with
				// that id is used; if none has it, the first input with that id is used; if
				// neither does, the slider is left as it is.
				string outputId = AudioMixer.GetLogicalOutput(prevControl.VideoSource.AudioRowNum);
				OutputStream output = AudioMixer.AudioMixerConfig.ActivePreset.Outputs.Where(outp => outp.Id == outputId).FirstOrDefault();
				if (output != null)
				{
					prevControl.VideoSource.WindowSettings.UpdateAudioSliderDbVisual(output.FaderLevelDb);
				}
				else
				{
					InputStream input = AudioMixer.AudioMixerConfig.ActivePreset.Inputs.Where(inp => inp.Id == outputId).FirstOrDefault();
					if (input != null)
						prevControl.VideoSource.WindowSettings.UpdateAudioSliderDbVisual(input.FaderLevelDb);
				}
			}
		}

		private void OnMonitorSliderChanged(OpenGLPreview prevControl, object monitorSliderChangedSender, EventArgs monitorSliderChangedArgs)
		{
			Framework.UI.NetUtilities.BeginInvokeIfNecessary(new Action(() => UpdateMixerFromAudioSlider(prevControl)));
		}

		/// <summary>
		/// Applies the preview's audio slider level to the mixer fader.
		/// </summary>
		private void UpdateMixerFromAudioSlider(OpenGLPreview prevControl)
		{
			prevControl.UpdateSupportsAudioSlider(AudioMixer.AudioMixerConfig.ActivePreset.Inputs.Count());
			if (prevControl.VideoSource.WindowSettings.SupportsAudioSlider == Framework.UI.Video.Switcher.DisplaySettings.WindowSettings.AudioSliderType.Input)
			{
				AudioMixer.AudioMixerConfig.ActivePreset.Inputs[prevControl.VideoSource.AudioRowNum].FaderLevelDb = prevControl.VideoSource.WindowSettings.AudioSliderDb;
			}
			else if (prevControl.VideoSource.WindowSettings.SupportsAudioSlider == Framework.UI.Video.Switcher.DisplaySettings.WindowSettings.AudioSliderType.Output)
			{
				string outputId = AudioMixer.GetLogicalOutput(prevControl.VideoSource.AudioRowNum);
				OutputStream output = AudioMixer.AudioMixerConfig.ActivePreset.Outputs.Where(outp => outp.Id == outputId).FirstOrDefault();
				if (output != null)
				{
					output.FaderLevelDb = prevControl.VideoSource.WindowSettings.AudioSliderDb;
				}
				else
				{
					InputStream input = AudioMixer.AudioMixerConfig.ActivePreset.Inputs.Where(inp => inp.Id == outputId).FirstOrDefault();
					if (input != null)
						input.FaderLevelDb = prevControl.VideoSource.WindowSettings.AudioSliderDb;
				}
			}
		}

		private void UpdateOpenGlPreviewOutputs(OpenGLPreview prevControl)
		{
			// Skips the update when the panel or its rows are not yet available.
			if (TheOutputConfigPanel != null && TheOutputConfigPanel.Rows != null)
			{
				foreach (OutputConfigRow row in TheOutputConfigPanel.Rows)
					ProcessOutputsForOpenGlPreview(row, prevControl);
			}
		}

		private void OnOpenGlPreviewOutputsChanged(OpenGLPreview prevControl, object s, EventArgs args)
		{
			UpdateOpenGlPreviewOutputs(prevControl);
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Called when the output configuration is requested; opens the requested tab of the output configuration panel.
		/// </summary>
		/// <param name="localSender">object sender</param>
		/// <param name="localArgs">event args</param>
		private void OnRequestOutputConfigReceived(object localSender, EventArgs localArgs)
		{
			// Opens the output configuration first, then picks the tab. The tab defaults to
			// Outputs. A name parsed case-insensitively replaces it, so "outputs" selects Outputs;
			// unknown names, or args of another type, keep the default.
			OnRequestOutputConfig(localSender, localArgs);
			StreamSourceSetupEventArgs streamSourceSetupEventArgs = localArgs as StreamSourceSetupEventArgs;
			OutputConfigPanel.OutputTabType tabType = OutputConfigPanel.OutputTabType.Outputs;
			if (streamSourceSetupEventArgs != null)
			{
				OutputConfigPanel.OutputTabType type;
				if (Enum.TryParse(streamSourceSetupEventArgs.TabTypeName, true, out type))
					tabType = type;
			}

			TheOutputConfigPanel.SelectTab(tabType);
		}

		/// <summary>
		/// Set up audioMixer
		/// </summary>
		/// <param name="anonSender">object sender</param>
		/// <param name="anonArgs">event args</param>
		private void OnAnonReceiveLocalAdminRequest(object anonSender, EventArgs anonArgs)
		{
            SetUpAudiomixer();
		}

		/// <summary>
		/// Runs on a timer thread, so the parent window handle is fetched synchronously through the
		/// dispatcher.
		/// </summary>
		private void OnTimerOwnerElapsed(System.Timers.Timer timer, object s, ElapsedEventArgs args)
		{
            IntPtr currentParent = IntPtr.Zero;
			Dispatcher.Invoke(delegate()
			{
				currentParent = GetParentHwnd();
			});

			bool changedParent = false;
			// A parent change counts only when both the previous and the current handle are
			// non-zero and differ. The first tick therefore never reports a change.
			if( _LastParentWindow != IntPtr.Zero && currentParent != IntPtr.Zero && _LastParentWindow != currentParent )
			{
				changedParent = true;
			}

			IntPtr hWndPreview = (IntPtr)_TcModel.DisplaySettings.SwitcherWindows.HwndPreviews;
			FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Entering timer to Wait until the switcher window has parented us", "STARTUP");
			// The timer stops once the parent has changed or the preview window handle exists.
			// Three seconds later, each DDR list view is refreshed in order on the continuation's
			// thread.
			if( changedParent || hWndPreview != IntPtr.Zero )
			{
				timer.Stop();
				
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP timer STOPPED", "STARTUP");

				 Task.Delay(3000).ContinueWith
				 (
							x =>
							{
								foreach (var audioComponent in m_LowerTabPane.DdrList.Select((j, i) => new { Value = j, Index = i }))
								{
                                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("DDR" + audioComponent.Index + " ListView Started", "OWNER");
                                    audioComponent.Value.Ddr.RefreshListView();
									FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("DDR" + audioComponent.Index + " Refresh ListView Completed", "STARTUP");
								}
							}
				 );
			}

			// Remembered so the next tick can detect a change of parent.
			_LastParentWindow = currentParent;

            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(currentParent + " Switcher wind is: " + hWndPreview, "OWNER");
		}

		/// <summary>
		/// Copies the buffer column's short name onto the network-output input at the same index; a
		/// null list or an index past its end is ignored. The DDR and hardware handlers below do
		/// the same for their lists.
		/// </summary>
		private void OnBfrInputStreamChanged(int index, Components.UI.Switcher.Column frameBufferCol, object anonSender, EventArgs anonArgs)
			{
				if (NetoutBfrInputs != null && index < NetoutBfrInputs.Count)
					NetoutBfrInputs[index].Id = frameBufferCol.CustomShortName;
			}
		
		private void OnDdrInputStreamChanged(int index, Components.UI.Switcher.Column ddrCol, object anonSender, EventArgs anonArgs)
			{
				if (NetoutDdrInputs != null && index < NetoutDdrInputs.Count)
					NetoutDdrInputs[index].Id = ddrCol.CustomShortName;
			}
		
		private void OnHwInputStreamChanged(int index, Components.UI.Switcher.Column inputCol, object anonSender, EventArgs anonArgs)
				{
					if (NetoutHwInputs != null && NetoutHwInputs.Count > index)
						NetoutHwInputs[index].Id = inputCol.CustomShortName;
				}

		#endregion

		#region Custom Inputs

		/// <summary>
		/// The key is a column index; true only when that column exists and is an input column.
		/// </summary>
		private bool IsHardwareColumn(KeyValuePair<int, SourceActive> KV)
		{
			return m_ColumnList.GetColumn(KV.Key) != null && m_ColumnList.GetColumn(KV.Key).Type == ColumnType.Input;
		}

		/// <summary>
		/// Compares the entry at position i of Processed with the hardware index; i must be within
		/// the list.
		/// </summary>
		private static bool IsProcessedHw(List<int> Processed, int hwIndex, int i)
		{
			return Processed[i] == hwIndex;
		}

		/// <summary>
		/// Records the hardware index in the group and ORs its source flags into src through the
		/// reference. Hw must be a key of dictSources, or the lookup throws.
		/// </summary>
		private static void AddToSourceGroup(HashSet<int> hash, ref SourceActive src, Dictionary<int, SourceActive> dictSources, int Hw)
		{
			hash.Add(Hw);
			src |= dictSources[Hw];
		}

		private static bool IsHwInput(int HW, int hwInputRealIndex)
		{
			return HW == hwInputRealIndex;
		}

		/// <summary>
		/// True when the group's index set holds the given hardware input.
		/// </summary>
		private static bool GroupContainsHwInput(KeyValuePair<HashSet<int>, SourceActive> dict, int hwInputIndex)
		{
			return dict.Key.Contains(hwInputIndex);
		}

		#endregion
	}
}
