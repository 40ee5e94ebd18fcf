/*
 * Hosts the configuration panel for a single audio input stream. The panel shows or hides sections
 * according to feature settings and keeps the stream's follow-source list and a checkable follow
 * menu in step in both directions, detaching the opposite handler during each update so the two
 * never echo each other. It redraws the gain faders on a timer while visible, and turns user
 * changes to source, format, destination, trim and name settings into named shortcut macros built
 * from the stream id. AudioStream drives the bound data context, and AudioMixer drives how the
 * follow menu is filled.
 */
namespace Components.UI.AudioMixer
{
	using System;

	using System.Collections.Generic;

	using System.Collections.Specialized;

	using System.Linq;

	using System.Runtime.CompilerServices;

	using System.Windows;

	using System.Windows.Controls;

	using System.Windows.Controls.Primitives;

	using System.Windows.Data;



	using System.Windows.Threading;

	using Components.UI.Config;

	using Components.UI.Controls;

	using Components.UI.Ext;

	using Components.UI.Ext.Controls;

	using Components.UI.Macros;

	using Components.UI.Services;

	using Components.UI.Services.Helpers;

	using Components.UI.Services.Interfaces.Constants;

	using Components.UI.Services.Interfaces.Entities;

	using Components.UI.Shortcuts;

	using Components.UI.Styles;

	using Components.UI.Switcher;

	using Components.UI.Switcher.Entities;

	using Components.UI.Switcher.Interfaces.Constants;

	using Components.UI.Switcher.Interfaces.Entities;

	using Framework.UI.Video;

	using Framework.UI.Video.External;

	using JetBrains.Annotations;

	/// <summary>
	///     Interaction logic for AudioConfigPanel.xaml
	/// </summary>
	public partial class AudioConfigPanel
	: UserControl
	{
		/// <summary>
		/// Repaint timer for the gain faders. It starts in the constructor and keeps ticking for
		/// the life of the panel, but OnTick only draws while the panel is visible.
		/// </summary>
		private readonly DispatcherTimer _RenderTimer;

		public static readonly DependencyProperty MaskProperty =
		DependencyProperty.Register(
			nameof(Mask), typeof ( MaskedViewModel2d ), typeof ( AudioConfigPanel ), new PropertyMetadata( null ) );

		/// <summary>
		/// Has a change callback, so assigning a mixer re-runs InitFollowCombo.
		/// </summary>
		public static readonly DependencyProperty AudioMixerProperty =
		DependencyProperty.Register(
			nameof(AudioMixer), typeof ( AudioMixer4 ), typeof ( AudioConfigPanel ), new PropertyMetadata( null, OnAudioMixerChanged ) );

		/// <summary>
		/// Has a change callback that moves the follow-source subscription to the new stream and
		/// rebinds LayoutRoot.
		/// </summary>
		public static readonly DependencyProperty AudioStreamProperty =
		DependencyProperty.Register(
			nameof(AudioStream), typeof ( InputStream ), typeof ( AudioConfigPanel ), new PropertyMetadata( null, OnAudioStreamChanged ) );

		/// <summary>
		/// Has no change callback; OnLoaded, the gain handlers and OnSourcesDropDownOpened read it
		/// on demand.
		/// </summary>
		public static readonly DependencyProperty InputSourceControllerProperty =
		DependencyProperty.Register( nameof(InputSourceController), typeof ( ExternalInputSourceController ), typeof ( AudioConfigPanel ),
								   new UIPropertyMetadata( (PropertyChangedCallback) null ) );

		public static readonly DependencyProperty OutputSourceControllerProperty =
		DependencyProperty.Register( nameof(OutputSourceController), typeof ( ExternalOutputSourceController ), typeof ( AudioConfigPanel ),
								   new UIPropertyMetadata( (PropertyChangedCallback) null ) );

		public AudioConfigPanel()
		{
			// Assigned before InitializeComponent, so a value is already in place when the XAML
			// content is built.
			this.Mask = new MaskedViewModel2d();
			this.InitializeComponent();

			this.LayoutRoot.DataContext = this.AudioStream;

			/// setup renderer
			this._RenderTimer          = new DispatcherTimer();
			// 33 ms gives roughly 30 ticks per second (1000 / 33 ≈ 30.3).
			this._RenderTimer.Interval = TimeSpan.FromMilliseconds( 33 );
			this._RenderTimer.Tick    += this.OnTick;
			this._RenderTimer.Start();
			// Feature settings are compared with an exact, case-sensitive Equals. For example,
			// "True" would not show the external output section, while the touch check further
			// down ignores case.
			if ( FrameWork.Versions.CLR.Access.Setting( "/features/audio_inputs_out_to_ext" ).Equals( "true" ) )
			{
				this.ExtOutputContainer.Visibility = Visibility.Visible;
			}

			if ( FrameWork.Versions.CLR.Access.Setting( "/features/audiomixer_gain_knobs" ).Equals( "false" ) )
			{
				this.GainKnobsGrid.Visibility = Visibility.Collapsed;
			}

			if ( FrameWork.Versions.CLR.Access.Setting( "/features/audio_automation" ).Equals( "false" ) )
			{
				this.FocusMacrosStack.Visibility = Visibility.Collapsed;
			}

			if ( FrameWork.Versions.CLR.Access.Setting( "/features/audio_automation" ).Equals( "false" ) )
			{
				this.AutomationInfo.Visibility = Visibility.Collapsed;
			}

			// On touch products, all seven EQ sliders get the same higher mouse sensitivity.
			if ( FrameWork.Versions.CLR.Access.Setting( "/product/touch" ).Equals( "true", StringComparison.OrdinalIgnoreCase ) )
			{
				this.EQSlider_1.MouseSensitivity = 4.35;
				this.EQSlider_2.MouseSensitivity = 4.35;
				this.EQSlider_3.MouseSensitivity = 4.35;
				this.EQSlider_4.MouseSensitivity = 4.35;
				this.EQSlider_5.MouseSensitivity = 4.35;
				this.EQSlider_6.MouseSensitivity = 4.35;
				this.EQSlider_7.MouseSensitivity = 4.35;
			}

			// The index counts every child, not just toggles. With NoChannels = 2 and four
			// toggles, toggles 0 and 1 are bound to IsNeuralVoiceIsolationEnabledChannel[0] and
			// [1], and toggles 2 and 3 are hidden. Because Hidden is used rather than Collapsed,
			// the hidden toggles keep their layout space.
			for ( var i = 0; i < this.NeuralVoiceIsolationChannels.Children.Count; i++ )
			{
				var  toggle = this.NeuralVoiceIsolationChannels.Children[ i ] as OnyxToggleButton;
				if ( toggle != null )
				{
					if ( i < AudioProperties.NoChannels )
					{
						toggle.Visibility = Visibility.Visible;
						var b = new Binding( $"IsNeuralVoiceIsolationEnabledChannel[{i}]" );
						toggle.SetBinding( ToggleButton.IsCheckedProperty, b );
					}
					else
					{
						toggle.Visibility = Visibility.Hidden;
					}
				}
			}
		}

		public MaskedViewModel2d Mask
		{
			get { return (MaskedViewModel2d)this.GetValue( MaskProperty ); }
			set { this.SetValue( MaskProperty, value ); }
		}

		public AudioMixer4 AudioMixer
		{
			get { return (AudioMixer4)this.GetValue( AudioMixerProperty ); }
			set { this.SetValue( AudioMixerProperty, value ); }
		}

		public InputStream AudioStream
		{
			get { return (InputStream)this.GetValue( AudioStreamProperty ); }
			set { this.SetValue( AudioStreamProperty, value ); }
		}

		public ExternalInputSourceController InputSourceController
		{
			get { return (ExternalInputSourceController)this.GetValue( InputSourceControllerProperty ); }
			set { this.SetValue( InputSourceControllerProperty, value ); }
		}

		public ExternalOutputSourceController OutputSourceController
		{
			get { return (ExternalOutputSourceController)this.GetValue( OutputSourceControllerProperty ); }
			set { this.SetValue( OutputSourceControllerProperty, value ); }
		}

		/// <summary>
		/// Runs after AudioStream is set. It moves the CollectionChanged handler from the old
		/// stream's FollowSources to the new one, so only the current stream can update the menu.
		/// It then points LayoutRoot at the new stream (which may be null) and re-syncs the menu
		/// checks from it.
		/// </summary>
		public static void OnAudioStreamChanged( [NotNull]
										  Object sender,
										  [NotNull]
										  DependencyPropertyChangedEventArgs args )
		{
			var v = sender as AudioConfigPanel;
			if ( v is null )
			{
				return;
			}

			if ( args.OldValue is InputStream oldStream )
			{
				oldStream.FollowSources.CollectionChanged -= ( sender as AudioConfigPanel ).OnFollowSourcesChanged;
			}

			if ( args.NewValue is InputStream newStream1 )
			{
				newStream1.FollowSources.CollectionChanged += ( sender as AudioConfigPanel ).OnFollowSourcesChanged;
			}

			v.LayoutRoot.DataContext = args.NewValue;
			v.UpdateFollowUiFromDataContext();
		}

		/// <summary>
		/// Inside this callback, v.AudioMixer already returns the new value. That means
		/// ConfigDataContext is cleared on the newly assigned mixer, and then the follow menu is
		/// rebuilt from it.
		/// </summary>
		public static void OnAudioMixerChanged( [NotNull]
										 Object sender,
										 [NotNull]
										 DependencyPropertyChangedEventArgs args )
		{
			var v = sender as AudioConfigPanel;
			if ( v is null )
			{
				return;
			}

			if ( v.AudioMixer != null )
			{
				v.AudioMixer.ConfigDataContext = null;
			}

			v.InitFollowCombo();
		}

		/// <summary>
		/// Refreshes the external source list. It also makes sure a visible tab is selected,
		/// picking the first visible TabItem if the current selection is missing, is not a
		/// FrameworkElement, or is not visible.
		/// </summary>
		protected void OnLoaded( [NotNull] Object sender, [NotNull] RoutedEventArgs args )
		{
			this.InputSourceController?.RefreshSourceList();

			if ( !( this.TheTabControl.SelectedItem is FrameworkElement f ) ||
				 f.Visibility != Visibility.Visible )
			{
				foreach ( TabItem item in this.TheTabControl.Items )
				{
					if ( item.Visibility == Visibility.Visible )
					{
						this.TheTabControl.SelectedItem = item;
						break;
					}
				}
			}

			if ( this.AudioStream != null )
			{
				if ( this.AudioStream.IsIpSource )
				{
					// Loaded can fire more than once. Removing the handler before adding it keeps
					// a single subscription, so repeated loads do not stack handlers.
					this.AudioStream.DisplayNameGreyedChanged -= this.OnDisplayNameGreyChanged;
					this.AudioStream.DisplayNameGreyedChanged += this.OnDisplayNameGreyChanged;

					if ( this.IsVisible )
					{
						ExternalInputSourceController extInpSrcCtrlr = this.AudioStream.ConfigExternalInputSourceController;
						if ( extInpSrcCtrlr != null )
						{
							// If the external controller already shows "Follow Video Source" when
							// the panel loads, the name box is locked or unlocked from the greyed
							// flag, and video naming is turned on.
							if ( !String.IsNullOrEmpty( extInpSrcCtrlr.SelectedSourceDisplayName ) &&
								 ControlsHelper.FastEquals( extInpSrcCtrlr.SelectedSourceDisplayName, "Follow Video Source" ) )
							{
								this.ProcessInputStreamDisplayName();
								this.AudioStream.EnableUseVideoName = true;
							}

							extInpSrcCtrlr.SelectedSourceChanged -= this.ConfigExtInpSrcCtrlr_SelectedSourceChanged;
							extInpSrcCtrlr.SelectedSourceChanged += this.ConfigExtInpSrcCtrlr_SelectedSourceChanged;
						}
					}
				}

				// The id is lowercased before the prefix test. For example, "DDR2" or "ddr1" shows
				// the delay section, and any other id collapses it. Visibility is written only
				// when it actually changes.
				if ( this.AudioStream.Id.ToLower().StartsWith( "ddr" ) )
				{
					if ( this.DDR_Delay_Content_Grid.Visibility != Visibility.Visible )
					{
						this.DDR_Delay_Content_Grid.Visibility = Visibility.Visible;
					}
				}
				else
				{
					if ( this.DDR_Delay_Content_Grid.Visibility != Visibility.Collapsed )
					{
						this.DDR_Delay_Content_Grid.Visibility = Visibility.Collapsed;
					}
				}
			}
		}

		/// <summary>
		/// Follows the external controller's selection. "Follow Video Source" hands the name box
		/// over to the greyed flag and turns on video naming. Any other source makes the name box
		/// editable and turns video naming off.
		/// </summary>
		private void ConfigExtInpSrcCtrlr_SelectedSourceChanged( [NotNull] Object sender,
																 [NotNull] DependencyPropertyChangedEventArgs e )
		{
			if ( sender is ExternalInputSourceController extInpSrcCtrlr )
			{
				if ( ControlsHelper.FastEquals( extInpSrcCtrlr.SelectedSourceDisplayName, "Follow Video Source" ) )
				{
					this.ProcessInputStreamDisplayName();
					this.AudioStream.EnableUseVideoName = true;
				}
				else
				{
					this.AudioNameTextBox3.IsReadOnly   = false;
					this.AudioNameTextBox3.IsEnabled    = true;
					this.AudioStream.EnableUseVideoName = false;
				}
			}
		}

		/// <summary>
		/// If the current external source has an AudioInput, that input restores its own gain
		/// defaults. Otherwise the two gain knobs are zeroed directly. In both cases the stream's
		/// gain defaults are restored afterwards, so AudioStream must be set.
		/// </summary>
		protected void OnGainDefaultsResetClick( Object sender, RoutedEventArgs args )
		{
			if ( this.InputSourceController?.CurrentExternalSource is ExternalSourceModel )
			{
				var extSrcModel = (ExternalSourceModel)this.InputSourceController.CurrentExternalSource;
				if ( extSrcModel.CurrentAudioInput is AudioInput )
				{
					( (AudioInput)extSrcModel.CurrentAudioInput ).RestoreGainDefaults();
				}
				else
				{
					this.GainKnob1.Value = 0.0;
					this.GainKnob2.Value = 0.0;
				}
			}
			else
			{
				this.GainKnob1.Value = 0.0;
				this.GainKnob2.Value = 0.0;
			}

			this.AudioStream.RestoreGainDefaults();
		}

		/// <summary>
		/// Nothing is filled until a mixer is assigned. ChecksChanged is detached while the menu is
		/// refilled, so rebuilding the items does not rewrite the stream's FollowSources.
		/// </summary>
		private void InitFollowCombo()
		{
			if ( this.AudioMixer is null )
			{
				return;
			}

			this.FollowCombo.ChecksChanged -= this.OnFollowChecksChanged;

			SourceHelper.FillHierarchicalComboWithSources(
				this.FollowCombo
					.Combo,
				source => {
					var          res = new SourceHelper.FillResult();
					// Because && binds tighter than ||, non-column sources and FencedFramebuffer
					// columns are ignored in every case. UmdFramebuffer columns are ignored only
					// when frame buffers are not supported.
					if ( !( source is IColumn ) ||
						 !Versioning.Supports_FrameBuffers &&
						 ( (Column)source ).Type == ColumnType.kColumnType_UmdFramebuffer ||
						 ( (Column)source ).Type == ColumnType.kColumnType_FencedFramebuffer )
					{
						res.Ignore = true;
					}

					return res;
				},
				category => category.Tag is ColumnType &&
							( (ColumnType)category.Tag ) == ColumnType.kColumnType_FencedFramebuffer,
				source =>
				new Dictionary < DependencyProperty, Binding >
				{
					{
						HeaderedItemsControl.HeaderProperty, new Binding("ColumnList[" + ((Column)source).Id + "].CustomLongName")
						{
							// Each menu header is bound to the column's CustomLongName in
							// ColumnListSource, so renaming a column updates the menu without
							// refilling it.
							Source = AudioMixer.ColumnListSource
						}
					}
				},
				Array.Empty < SourceUsage >()
			);

			this.FollowCombo.ChecksChanged += this.OnFollowChecksChanged;
		}

		private void OnFollowSourcesChanged( Object sender, NotifyCollectionChangedEventArgs e )
		{
			this.UpdateFollowUiFromDataContext();
		}

		/// <summary>
		/// Rebuilds the stream's FollowSources from the checked menu items that carry a Column tag.
		/// The stream's own CollectionChanged handler is detached during the rebuild, so the edits
		/// do not loop back into UpdateFollowUiFromDataContext.
		/// </summary>
		private void OnFollowChecksChanged( Object sender, EventArgs e )
		{
			if ( this.AudioStream != null )
			{
				var audioStream = this.AudioStream;

				audioStream.FollowSources.CollectionChanged -= this.OnFollowSourcesChanged;
				// SendFollowChanges stays false through Clear and every Add except the last. For
				// example, with checked columns at indices 2 and 5, 2 is added with the flag
				// false, and 5 is added after it has been set back to true.
				audioStream.SendFollowChanges                = false;
				audioStream.FollowSources.Clear();

				var follows = new List < MenuItem >();

				foreach ( MenuItem item in this.FollowCombo.Combo.Items )
				{
					if ( item.IsChecked && item.Tag is Column )
					{
						follows.Add( item );
					}
				}

				foreach ( var item in follows )
				{
					if ( item == follows.Last() )
					{
						audioStream.SendFollowChanges = true;
					}

					if ( item.Tag is Column c )
					{
						audioStream.FollowSources.Add( c.ColumnIndex );
					}
				}

				// Also covers the case with nothing checked, where the loop never sets the flag.
				// The list is simply left empty with the flag true.
				audioStream.SendFollowChanges = true;

				audioStream.FollowSources.CollectionChanged += this.OnFollowSourcesChanged;
			}
		}

		/// <summary>
		///     Updates the checking state of the follow menu from the follow sources of the current audio stream
		/// </summary>
		public void UpdateFollowUiFromDataContext()
		{
			if ( this.AudioStream != null )
			{
				// ChecksChanged is detached here so that setting IsChecked does not trigger
				// OnFollowChecksChanged and rebuild the list being read.
				this.FollowCombo.ChecksChanged -= this.OnFollowChecksChanged;

				var stream = this.AudioStream;

				foreach ( MenuItem item in this.FollowCombo.Combo.Items )
				{
					var col  = item.Tag as Column;
					// Items without a Column tag always end up unchecked.
					item.IsChecked = col != null && stream.FollowSources.Contains( col.ColumnIndex );
				}

				this.FollowCombo.ChecksChanged += this.OnFollowChecksChanged;
			}
		}

		/// <summary>
		/// Any change to a compressor value also switches the compressor on. The EQ and noise gate
		/// handlers below do the same for their own sections.
		/// </summary>
		private void OnCompDeltaChanged( Object sender, EventArgs e )
		{
			this.CompressorEnabledCheckbox.IsChecked = true;
		}

		private void OnEqDeltaChanged( Object sender, EventArgs e )
		{
			this.EqEnabledCheckbox.IsChecked = true;
		}

		private void OnNoiseGateDeltaChanged( Object sender, EventArgs e )
		{
			this.NoiseGateCheckbox.IsChecked = true;
		}

		private void OnThresholdChanged( object sender, EventArgs e )
		{

		}

		private void OnHwGearClicked( object sender, EventArgs e )
		{
			AudioMixer.OpenHardwareConfig();
		}

		/// <summary>
		/// Only runs when the current external source has an AudioInput. It sends that input's left
		/// gain in dB to the macro named after the stream id, which is not lowercased here. For
		/// example, id "Input1" gives "Input1_audio_trim_left".
		/// </summary>
		private void OnGainLeftDeltaChanged( object sender, EventArgs e )
		{
			if ( this.InputSourceController?.CurrentExternalSource is ExternalSourceModel )
			{
				var          esm   = this.InputSourceController.CurrentExternalSource as ExternalSourceModel;
				var          input = esm.CurrentAudioInput;
				if ( input is AudioInput )
				{
					var          trimLevel             = ( input as AudioInput ).AudioGainDbLeft;
					Shortcuts.GetShortcuts()
							 .SendShortcutToMacro( this.AudioStream.Id + "_audio_trim_left", trimLevel );
				}
			}
		}

		/// <summary>
		/// Works like the left-gain handler, but sends the right gain as
		/// "&lt;id&gt;_audio_trim_right".
		/// </summary>
		private void OnGainRightDeltaChanged( object sender, EventArgs e )
		{
			if ( this.InputSourceController?.CurrentExternalSource is ExternalSourceModel )
			{
				var          esm   = this.InputSourceController.CurrentExternalSource as ExternalSourceModel;

				var          input = esm.CurrentAudioInput;
				if ( input is AudioInput )
				{
					var          trimLevel             = ( input as AudioInput ).AudioGainDbRight;
					Shortcuts.GetShortcuts()
							 .SendShortcutToMacro( this.AudioStream.Id + "_audio_trim_right", trimLevel );
				}
			}
		}

		/// <summary>
		/// The timer is stopped while the faders draw and restarted afterwards, so a slow redraw
		/// cannot pile up further ticks. The last four faders are drawn only when the mixer has
		/// more than four channels.
		/// </summary>
		private void OnTick( object sender, EventArgs e )
		{
			if ( this.IsVisible )
			{
				this._RenderTimer.Stop();
				this.Gain0Fader.UpdateRender();
				this.Gain1Fader.UpdateRender();
				this.Gain2Fader.UpdateRender();
				this.Gain3Fader.UpdateRender();

				if ( AudioMixer4.NumChannels > 4 )
				{
					this.Gain4Fader.UpdateRender();
					this.Gain5Fader.UpdateRender();
					this.Gain6Fader.UpdateRender();
					this.Gain7Fader.UpdateRender();
				}

				this._RenderTimer.Start();
			}
		}

		/// <summary>
		/// Resets pan 0 through the stream's RestoreDefault. Nothing happens when no stream is
		/// bound.
		/// </summary>
		private void RequestPan0Default( object sender, EventArgs e )
		{
			if ( this.AudioStream != null )
			{
				this.AudioStream.RestoreDefault( "Pan0", false );
			}
		}

		private void RequestPan1Default( object sender, EventArgs e )
		{
			if ( this.AudioStream != null )
			{
				this.AudioStream.RestoreDefault( "Pan1", false );
			}
		}

		/// <summary>
		/// The routing row index comes from the digits in the button's name. For example,
		/// "RoutingReset3" gives 3, "Out1Reset2" gives 12, and a name with no digits fails TryParse
		/// and does nothing. Indices outside RoutingMasks are ignored.
		/// </summary>
		protected void OnRoutingResetClicked( object sender, RoutedEventArgs e )
		{
			var senderElement = sender as FrameworkElement;
			if ( senderElement != null && senderElement.Name != null )
			{
				if ( int.TryParse(
						new String(
							senderElement.Name.ToCharArray()
										 .Where( c => Char.IsDigit( c ) )
										 .ToArray() ), out var index ) )
				{
					if ( this.AudioStream != null && index >= 0 && index < this.AudioStream.RoutingMasks.Count )
					{
						this.AudioStream.RoutingMasks[ index ] = AudioMixer4.DefaultRoutingMatrix;
					}
				}
			}
		}

		/// <summary>
		/// Uses the same digit-based indexing as the reset handler, but writes 0 to the mask
		/// instead of the default matrix.
		/// </summary>
		protected void OnRoutingClearClicked( object sender, RoutedEventArgs e )
		{
			var senderElement = sender as FrameworkElement;
			if ( senderElement != null && senderElement.Name != null )
			{
				if ( int.TryParse(
						new String(
							senderElement.Name.ToCharArray()
										 .Where( c => Char.IsDigit( c ) )
										 .ToArray() ), out var index ) )
				{
					if ( this.AudioStream != null && index >= 0 && index < this.AudioStream.RoutingMasks.Count )
					{
						this.AudioStream.RoutingMasks[ index ] = 0;
					}
				}
			}
		}

		[NotNull] public event EventHandler RequestClose;

		/// <summary>
		/// Passes along the clicked element as sender, not this panel.
		/// </summary>
		protected void OnCloseClicked( object sender, RoutedEventArgs e )
		{
			if ( this.RequestClose != null )
			{
				this.RequestClose.Invoke( sender, EventArgs.Empty );
			}
		}

		/// <summary>
		/// Sends the chosen external source's name as "source_name" to the "&lt;lowercased
		/// id&gt;_audio_source" macro. Selections that are not an ExternalSourceModel are ignored.
		/// </summary>
		private void OnAudioSourceChangedByUser( [NotNull] object sender, EventArgs e )
		{
			var combo = sender as ExtSourcesMenu;
			if ( combo is null || combo.SelectedItem is null )
			{
				return;
			}

			var eim = combo.SelectedItem as ExternalSourceModel;
			if ( eim is null )
			{
				return;
			}

			string              id             = this.AudioStream.Id.ToLower();
			string              sn             = $"{id}" + "_audio_source";

			ShortcutEventArgs prms           = new ShortcutEventArgs();
			prms.SetValue( "source_name", eim.Name );

			Shortcuts.GetShortcuts().SendShortcutToMacro( sn, prms );
		}

		/// <summary>
		/// The selected item is passed as a string. A selection of any other type is sent as a null
		/// "format_name".
		/// </summary>
		private void OnAudioFormatChangedByUser( [NotNull] object sender, EventArgs e )
		{
			var combo = sender as ComboBox;
			if ( combo is null || combo.SelectedItem is null )
			{
				return;
			}

			string              id             = this.AudioStream.Id.ToLower();
			string              sn             = $"{id}" + "_audio_format";

			ShortcutEventArgs prms           = new ShortcutEventArgs();
			prms.SetValue( "format_name", combo.SelectedItem as string );

			Shortcuts.GetShortcuts().SendShortcutToMacro( sn, prms );
		}

		/// <summary>
		/// Sends "None" as the destination when the selected item is not an ExternalInputModel.
		/// </summary>
		private void OnAudioRoutingSourceChangedByUser( [NotNull] object sender, EventArgs e )
		{
			var combo = sender as ComboBox;
			if ( combo is null || combo.SelectedItem is null )
			{
				return;
			}

			var          name = "None";
			var eim           = combo.SelectedItem as ExternalInputModel;
			if ( eim != null )
			{
				name = eim.Name;
			}

			string              id             = this.AudioStream.Id.ToLower();
			string              sn             = $"{id}" + "_audio_destination";

			ShortcutEventArgs prms           = new ShortcutEventArgs();
			prms.SetValue( "destination_name", name );

			Shortcuts.GetShortcuts().SendShortcutToMacro( sn, prms );
		}

		/// <summary>
		/// Uses the same "_audio_format" macro as OnAudioFormatChangedByUser, but takes the format
		/// name from the selected ExternalSourceModel.
		/// </summary>
		private void OnAudioRoutingFormatChangedByUser( [NotNull] object sender, EventArgs e )
		{
			var combo = sender as ComboBox;
			if ( combo is null || combo.SelectedItem is null )
			{
				return;
			}

			var eism = combo.SelectedItem as ExternalSourceModel;
			if ( eism is null )
			{
				return;
			}

			string              id             = this.AudioStream.Id.ToLower();
			string              sn             = $"{id}" + "_audio_format";

			ShortcutEventArgs prms           = new ShortcutEventArgs();
			prms.SetValue( "format_name", eism.Name );

			Shortcuts.GetShortcuts().SendShortcutToMacro( sn, prms );
		}

		private void OnSourcesDropDownOpened( object sender, EventArgs e )
		{
			this.InputSourceController?.RefreshSourceList();
		}

		/// <summary>
		/// Only applies while following the video source. When the box text matches the column's
		/// CustomLongName (ignoring case), the name is marked greyed and the box is locked.
		/// Otherwise it is un-greyed and made editable. The flag is written only when its value
		/// changes.
		/// </summary>
		private void AudioDisplayName_TargetUpdated( object                 sender,
													 DataTransferEventArgs  e )
		{
			if ( IsVisible && AudioStream != null && AudioStream.ConfigExternalInputSourceController != null && ControlsHelper.FastEquals( AudioStream.ConfigExternalInputSourceController.SelectedSourceDisplayName, "Follow Video Source" ) )
			{
				TextBox tb = sender as TextBox;
				if ( tb != null )
				{
					var col = ColumnList.GetColumnList().GetColumnById( this.AudioStream.Id );
					if ( col != null )
					{
						if ( col.CustomLongName.Equals( tb.Text, StringComparison.OrdinalIgnoreCase ) )
						{
							if ( !AudioStream.DisplayNameGreyed )
							{
								AudioStream.DisplayNameGreyed = true;
							}

							tb.IsReadOnly = true;
							tb.IsEnabled  = false;
						}
						else
						{
							if ( AudioStream.DisplayNameGreyed )
							{
								AudioStream.DisplayNameGreyed = false;
							}

							tb.IsReadOnly = false;
							tb.IsEnabled  = true;
						}
					}
				}
			}
		}

		void OnDisplayNameGreyChanged(object o, EventArgs e)
		{
			ProcessInputStreamDisplayName();
		}

		/// <summary>
		/// Mirrors DisplayNameGreyed onto the name text box: greyed means read-only and disabled.
		/// It reads AudioStream without a null check, so callers must have a stream bound.
		/// </summary>
		void ProcessInputStreamDisplayName()
		{ 
			if ( this.AudioStream.DisplayNameGreyed )
			{
				this.AudioNameTextBox3.IsReadOnly = true;
				this.AudioNameTextBox3.IsEnabled  = false;
			}
			else
			{
				this.AudioNameTextBox3.IsReadOnly = false;
				this.AudioNameTextBox3.IsEnabled  = true;
			}
		}

		/// <summary>
		/// For IP sources only, this sends true to the "&lt;id&gt;_use_video_name" shortcut, then
		/// has the mixer recompute the display name before the name box lock is refreshed.
		/// </summary>
		private void McCheckBox_Checked( object sender, RoutedEventArgs e )
		{
			if ( this.AudioMixer != null && this.AudioStream != null && this.AudioStream.IsIpSource )
			{
				Shortcuts.GetShortcuts().TriggerShortcut( this.AudioStream.Id + "_use_video_name", true );
				this.AudioMixer.UpdateDisplayName( this.AudioStream, null );
				this.ProcessInputStreamDisplayName();
			}
		}

		/// <summary>
		/// The unchecked counterpart: it sends false to the same shortcut and then runs the same
		/// display-name refresh.
		/// </summary>
		private void McCheckBox_Unchecked( object sender, RoutedEventArgs e )
		{
			if ( this.AudioMixer != null && this.AudioStream != null && this.AudioStream.IsIpSource )
			{
				Shortcuts.GetShortcuts().TriggerShortcut( this.AudioStream.Id + "_use_video_name", false );
				this.AudioMixer.UpdateDisplayName( AudioStream, null );
				this.ProcessInputStreamDisplayName();
			}
		}
	}
}
