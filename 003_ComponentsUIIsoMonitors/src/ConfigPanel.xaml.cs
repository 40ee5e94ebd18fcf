/*
 * A WPF user control that edits the settings of one switcher source. The source is chosen through
 * the Column, Input, IsoType and Positioning dependency properties. The constructor turns feature
 * settings into read-only flags and fills the tracking-source combo. ProcessIsoType then shows or
 * hides the tabs and expanders for the current IsoType, Column and settings. On each load the
 * panel restores the last tab saved in the session for that column, or falls back to a default
 * tab. Property-change callbacks push auto-color and positioning changes into their models, and
 * user actions are sent to the macro engine as shortcuts named from SwitcherIoIndex + 1.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

using Framework.UI.NetMan;

using Components.UI.Services.Interfaces.Services;
using Components.UI.Services.Interfaces.Entities;

using Components.UI.Services.Helpers;

using Components.UI.Styles;
using Components.UI.VideoControls;
using Components.UI.Switcher;
using Components.UI.DDR;
using Components.UI.Controls;
using Components.UI.Config;
using Components.UI.Ext;
using Framework.UI.Converters;

using Components.UI.Shortcuts;
using Components.UI.WindowedControls;
using Components.UI.Switcher.Interfaces.Models;

using System.Diagnostics;
using FrameWork.Versions.Base.CLR;
using System.Text.RegularExpressions;
using Components.UI.Switcher.Interfaces.Entities;
using Components.UI.Switcher.Interfaces.Constants;
using Framework.UI.Video.AutoColor;
using System.Reflection.Emit;
using Framework.UI.Video.Network.Output;
using Framework.UI.Video.Network;
using System.Windows.Automation;
using static Components.UI.Services.Helpers.SourceHelper;
using Components.UI.Switcher.Entities;

namespace Components.UI.IsoMonitors
{
    /// <summary>
    /// Interaction logic for ConfigPanel.xaml
    /// </summary>
    public partial class ConfigPanel : UserControl, INotifyPropertyChanged, IInputConfigPanel
    {
        #region Constructor

        /// <summary>
        /// Holds the format combo's selection, captured when its drop-down opens. On close it is
        /// compared with the new selection to decide whether a shortcut is sent, and it is cleared
        /// to null after every close.
        /// </summary>
        object m_lastComboSelection;
        /// <summary>
        /// The StaysOpen value of the enclosing PopupNonTopmost, saved when a DDR popup opens and
        /// put back when that popup closes.
        /// </summary>
        bool m_PreviousStaysOpenState;
        /// <summary>
        /// While false, AutoColorChanged returns early. This lets LoadAutocolorValues set the three
        /// auto-color properties without writing them into the configs or sending shortcuts.
        /// </summary>
        bool m_ListenForAutocolorChanges = true;
        /// <summary>
        /// Set by EatAMouseUp and consumed by the next OnLoaded, which then captures the mouse and
        /// swallows one mouse-up. OnUnloaded also clears it, so a request left over from an unload
        /// does not carry into a later load.
        /// </summary>
        bool m_EatAMouseUp;

        /// <summary>
        /// The feature flags have no change notification, so they are assigned once here, before
        /// InitializeComponent builds the XAML that may read them.
        /// </summary>
        public ConfigPanel()
        {
            // Check to see if versioning features are available.
            // If the versioning features are not available, they will default to the following settings.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Opt-in flags become true only when the setting is "true" in any letter case.
                // BordersEdgesAndShadows is opt-out: any value except "false" turns it on.
                CompWithKeys = FrameWork.Versions.CLR.Access.Setting("/features/compositions_with_keys").Equals("true", StringComparison.OrdinalIgnoreCase);
                BordersEdgesAndShadows = !(FrameWork.Versions.CLR.Access.Setting("/features/borders_edges_and_shadows").Equals("false", StringComparison.OrdinalIgnoreCase));
                SupportsFeathering = FrameWork.Versions.CLR.Access.Setting("/features/edge_feathering").Equals("true", StringComparison.OrdinalIgnoreCase);
                // Taken from the versioning entity rather than a settings path, and checked again
                // directly in SelectTrackingSource and TrackingSourceChanged.
                InputTracker_Enabled = Switcher.Entities.Versioning.InputTracker_Enabled;
                HasPremultipliedAlphaOption = FrameWork.Versions.CLR.Access.Setting("/features/pre_multiplied_alpha_option").Equals("true", StringComparison.OrdinalIgnoreCase);
                HasAdvancedAspectConfig = FrameWork.Versions.CLR.Access.Setting("/features/advanced_aspect_configuration").Equals("true", StringComparison.OrdinalIgnoreCase);
                // True when either advanced option is on. For example, premultiplied alpha "true"
                // with advanced aspect off still gives true.
                HasAdvancedInputConfig = HasPremultipliedAlphaOption || HasAdvancedAspectConfig;
                // The static string.Equals calls no member on the setting value, and anything
                // other than "false" (a missing value included) leaves the feature on.
                HasVideoDelay = !string.Equals(FrameWork.Versions.CLR.Access.Setting("/features/video_delay"), "false", StringComparison.OrdinalIgnoreCase);
                HasMultiCameraAutocolor = !string.Equals(FrameWork.Versions.CLR.Access.Setting("/features/multicamera_autocolor"), "false", StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                // Designer defaults so the XAML preview shows most sections.
                // HasAdvancedAspectConfig and HasAdvancedInputConfig are not assigned here and
                // stay false.
                CompWithKeys = false;
                BordersEdgesAndShadows = true;
                SupportsFeathering = true;
                InputTracker_Enabled = true;
                HasPremultipliedAlphaOption = true;
                HasVideoDelay = true;
                HasMultiCameraAutocolor = true;
            }

            // Creates the named elements, such as Frame_Sync_Combo and Tracking_Source_Combobox,
            // that the steps below touch, so it must run before them.
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // In the designer, the combo fill, the frame-sync layout change and the
                // record-service hookup below are all skipped.
                return;
            }

            // Unlike the other feature checks, this comparison is case-sensitive, so only the
            // exact text "false" hides the frame-sync controls.
            if (FrameWork.Versions.CLR.Access.Setting("/features/frame_sync_combo").Equals("false"))
            {
                Frame_Sync_Combo.Visibility = Visibility.Collapsed;
                FrameSyncInfo.Visibility = Visibility.Collapsed;
                FrameSyncLabel.Visibility = Visibility.Collapsed;
                // With the frame-sync controls collapsed, the video delay label and slider move
                // into the first two grid columns to take up the freed space.
                Grid.SetColumn(VideoDelayLabel, 0);
                Grid.SetColumn(VideoDelaySlider, 1);
            }

            if (Switcher.Entities.Versioning.InputTracker_Enabled == true)
            {
                // Three delegates shape the combo. The first decides per source whether it is
                // skipped, the second picks out categories tagged srcUserCategory, and the third
                // supplies bindings for each item built from a source.
                SourceHelper.FillHierarchicalComboWithSources(Tracking_Source_Combobox, source =>
                {
                    FillResult result = new FillResult();
                    // Only columns can become tracking sources, and "Black" (matched by title in
                    // any case), ME rows and frame buffers are left out. Anything that is not an
                    // IColumn is skipped before its title or category is read.
                    if (!(source is IColumn) ||
                        source.Title.ToLower().Equals("black") ||
                        source.SourceCategory.Tag.Equals(ColumnType.srcMeRow) ||
                        source.SourceCategory.Tag.Equals(ColumnType.srcFb))
                    {
                        result.Ignore = true;
                    }

                    return result;
                },
                category => category.Tag is ColumnType && (ColumnType)category.Tag == ColumnType.srcUserCategory,
                source =>
                {
                    // The item header is bound by Id into ColumnListSource's ColumnList through an
                    // ObjectDataProvider, so its text comes from the column's CustomLongName there
                    // rather than from a copy taken now.
                    Binding binding = new Binding($"ColumnList[{((Column)source).Id}].CustomLongName")
                    {
                        Source = new ObjectDataProvider()
                        {
                            ObjectType = typeof(ColumnListSource),
                        },
                    };

                    return new Dictionary<DependencyProperty, Binding>()
                    {
                        { HeaderedItemsControl.HeaderProperty, binding },
                    };
                });
            }

            // Through the service resolver's notifier, the IRecordService gets this panel as its
            // InputConfigPanel.
            ServiceResolver.AddServiceNotifier<IRecordService>((IRecordService service) => service.InputConfigPanel = this);
        }

        /// <summary>
        /// The explicit IInputConfigPanel members below return these same list instances as a
        /// non-generic IList, so they are null until a caller assigns them.
        /// </summary>
        public List<Framework.UI.Video.Network.Output.Output> NetoutInputClones { get; set; }

        public List<Framework.UI.Video.Network.Output.Output> NetoutDDRClones { get; set; }

        IList IInputConfigPanel.NetoutInputClones => NetoutInputClones;

        IList IInputConfigPanel.NetoutDDRClones => NetoutDDRClones;

        /// <summary>
        /// Changes the Autocolor values displayed
        /// </summary>
        public void LoadAutocolorValues(bool isEnabled, bool isMulticam, bool isListenOnly)
        {
            // The three assignments only update what the panel shows. With the flag off,
            // AutoColorChanged neither writes the configs nor sends macro shortcuts, and the flag
            // is turned back on afterwards so that later user changes are handled again.
            m_ListenForAutocolorChanges = false;

            AutoColorIsEnabled = isEnabled;
            AutoColorIsMulticam = isMulticam;
            AutoColorIsListenOnly = isListenOnly;

            m_ListenForAutocolorChanges = true;
        }

        public void EatAMouseUp()
        {
            // Only records the request. The capture and the swallowing of the mouse-up happen in
            // the next OnLoaded.
            m_EatAMouseUp = true;
        }
        
        /// <summary>
        /// Shows the Positioning Tab
        /// </summary>
        public void ShowPositioningTab()
        {
            // Selecting the tab raises OnTheTabControlSelectionChanged, which also saves DSKTab as
            // this column's preferred tab when a Column is set.
            TheTabControl.SelectedItem = DSKTab;
        }

        /// <summary>
        /// Shows the PTZ Presets
        /// </summary>
        public void ShowPTZPresets()
        {
            // As with the positioning tab, this selection is saved to the session as the column's
            // preferred tab, and the preset section is opened as well.
            TheTabControl.SelectedItem = PTZTab;
            Preset_Expander.IsExpanded = true;
        }

        #endregion // Constructor

        #region Methods

        //Needed to set the default tabs when a case is picked.
        protected void OnTheTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignore selection changed events due to the user clicking another tab but there is not enough room to show it
            // When these events occur it normalized the tab control so the user can see all of the tabs.
            // This change caused the Config Panel to incorrectly save the state of the Tab control because it was considered an event by the user.
            if (TheTabControl.IsNormalizing)
            {
                // The existing comment covers normalizing. Storing the tab then would overwrite
                // the user's real choice with a layout side effect.
                return;
            }
            // SelectionChanged is a bubbling routed event, so selections in combos or lists inside
            // the tabs also arrive here. Only events whose first added item is a TabItem are
            // treated as tab changes.
            if ((e.AddedItems.Count < 1) || !(e.AddedItems[0] is TabItem))
            {
                return;
            }

            // The tab's element name is stored under a key built from the column Id. OnLoaded
            // resolves that name again with FindName, so a tab with no Name cannot be restored.
            if (Column != null)
            {
                // Save this users selection of tab item so when they open the tab, the panel squenches their tab value of choice.
                SessionHandler.GetSessionHandler().SetAttribute("input_config_tab_selection_" + Column.Id, (e.AddedItems[0] as TabItem).Name, false);
            }

        }

        private void ConfigContinue( object sender, RoutedEventArgs e )
        {
            // The panel does not close itself. It marks the click handled and asks whoever
            // subscribed to RequestClose to close it.
            e.Handled = true;
            if ( RequestClose != null ) {
                RequestClose( this, EventArgs.Empty );
            }
        }

        private void OnUnloaded(object sender, EventArgs e)
        {
            //Release the tab controls SharedSizeScope tag.
            Grid.SetIsSharedSizeScope(TheTabControl, false);
            // Any capture taken by the eat-a-mouse-up path in OnLoaded is dropped, and a pending
            // request is cancelled, so it cannot fire on the next load.
            ReleaseMouseCapture();
            m_EatAMouseUp = false;
        }

        /// <summary>
        /// Each Image that raised a size change is recorded, and the HashSet keeps one entry per
        /// image.
        /// </summary>
        HashSet<Image> m_ImagesLoaded = new HashSet<Image>();
        private void OnImageSizeChanged(object sender, EventArgs e)
        {
            if (!m_ImagesLoaded.Contains(sender as Image))
                m_ImagesLoaded.Add(sender as Image);
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A one-shot handler. It unsubscribes itself, marks the release handled so it does not
            // reach anything else, and releases the capture taken in OnLoaded.
            MouseUp -= OnMouseUp;
            e.Handled = true;
            ReleaseMouseCapture();
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A press before the swallowed release cancels the whole arrangement. Both handlers
            // are removed and capture is released, and the event is left unhandled so the click
            // proceeds normally.
            MouseUp -= OnMouseUp;
            MouseDown -= OnMouseDown;
            ReleaseMouseCapture();
            e.Handled = false;
        }

        /// <summary>
        /// Limits the ProcessIsoType call below to the first load. Restoring the tab and eating a
        /// mouse-up still happen on every load.
        /// </summary>
        private bool m_loaded = false;
        private void OnLoaded(object sender, EventArgs e)
        {
            // The external source list is refreshed every time the panel is shown, and skipped
            // when no controller is set.
            ExternalInputSourceController?.RefreshSourceList();

            // The handler is detached while a tab is chosen in code, so that choice is not saved
            // as the user's preference. It is attached again once the tab is set.
            TheTabControl.SelectionChanged -= new SelectionChangedEventHandler(OnTheTabControlSelectionChanged);
            FrameworkElement last_known_tab = null;
            if (Column != null)
            {
                // FindName gives null for a name never stored or no longer present, and the
                // as-cast turns any non-FrameworkElement result into null, so both cases fall
                // through to the defaults.
                last_known_tab = FindName(SessionHandler.GetSessionHandler().GetAttribute("input_config_tab_selection_" + Column.Id)) as FrameworkElement;
            }
            // A stored tab is used only if it is still visible, since ProcessIsoType may have
            // collapsed it. Column is non-null here because last_known_tab can only be found when
            // it is, and the "Black" column always gets the default tab.
            if (last_known_tab != null && last_known_tab.Visibility == Visibility.Visible && Column.Id.FastNotEquals("Black"))
            {
                TheTabControl.SelectedItem = last_known_tab;
            }
            else
            {
                // Default tabs: DDR opens the playlist tab on the HLCNDI product type and the
                // input tab otherwise. A frame buffer whose buffer item has HasConfigure opens
                // EditTitleTab, and every other type opens InputTab.
                switch (IsoType)
                {
                    case IsoType.DDR:
                        TheTabControl.SelectedItem = IsHLC ? PlaylistTab : InputTab;
                        break;
                    case IsoType.MixeffEffect:
                        TheTabControl.SelectedItem = InputTab;
                        break;
                    case IsoType.FrameBuffer:
                        if (Column != null && Column.BufferDataItem != null && Column.BufferDataItem.HasConfigure)
                        {
                            TheTabControl.SelectedItem = EditTitleTab;
                        }
                        else
                        {
                            TheTabControl.SelectedItem = InputTab;
                        }
                        break;
                    case IsoType.Input:
                    default:
                        TheTabControl.SelectedItem = InputTab;
                        break;
                }
            }
            TheTabControl.SelectionChanged += new SelectionChangedEventHandler(OnTheTabControlSelectionChanged);

            // Each handler is removed before it is added so that repeated loads never subscribe
            // twice. The flag is cleared so the capture happens once per EatAMouseUp call.
            if (m_EatAMouseUp)
            {
                CaptureMouse();
                this.MouseUp -= OnMouseUp;
                this.MouseUp += OnMouseUp;
                this.MouseDown -= OnMouseDown;
                this.MouseDown += OnMouseDown;
                m_EatAMouseUp = false;
            }

            // Later loads stop here. Further IsoType and Column changes still reach ProcessIsoType
            // through their own property callbacks.
            if (m_loaded)
            {
                return;
            }

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // Hide the tab if needed
            ProcessIsoType();

            m_loaded = true;
        }
        /// <summary>
        /// The shortcut name uses a 1-based input number. SwitcherIoIndex 0 gives
        /// "input1_video_source", and the chosen source's Name goes in the "source_name" argument.
        /// </summary>
        private void OnVideoSourceChangedByUser( object sender, EventArgs e )
        {
            // Dispatch shortcut to the macros engine
            Components.UI.Ext.Controls.ExtSourcesMenu extUser = sender as Components.UI.Ext.Controls.ExtSourcesMenu;
            if ( extUser == null || extUser.SelectedItem == null ) {
                return;
            }
            ExternalSourceModel selectedObject = extUser.SelectedItem as ExternalSourceModel;
            if ( selectedObject == null ) {
                return;
            }
            // Pass in the name of the input that we're selecting as video_source
            string shortcut = string.Format( @"input{0}{1}", SwitcherIoIndex + 1, @"_video_source" );
            ShortcutEventArgs args = new ShortcutEventArgs();
            args.SetValue( "source_name", selectedObject.Name );
            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro( shortcut, args );
        }
        private void OnFormatComboBoxDropDownOpened( object sender, EventArgs e )
        {
            ComboBox combo = sender as ComboBox;
            if ( combo == null || combo.SelectedItem == null ) {
                return;
            }
            // The format combo's selection is stored at open so the close handler can tell whether
            // the user picked something new.
            m_lastComboSelection = ExtVideoFormatCombo.SelectedItem;
        }
        private void OnFormatComboBoxDropDownClosed( object sender, EventArgs e )
        {
            ComboBox combo = sender as ComboBox;
            if ( combo == null || combo.SelectedItem == null ) {
                return;
            }
            // The comparison is by reference: opening and closing without a new pick sends
            // nothing. A selected item that is not a string is sent with a null "format_name".
            if ( m_lastComboSelection != combo.SelectedItem && combo.SelectedItem != null ) {
                // Dispatch shortcut to macros engine
                string shortcut = string.Format( @"input{0}{1}", SwitcherIoIndex + 1, @"_video_format" );
                ShortcutEventArgs args = new ShortcutEventArgs();
                args.SetValue( "format_name", combo.SelectedItem as string );
                Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro( shortcut, args );
            }
            // Cleared so the next close compares against the value captured by its own open.
            m_lastComboSelection = null;
        }
        private void OnSourcesDropDownOpened( object sender, EventArgs e )
        {
            // The list is refreshed on each drop-down open so it reflects the sources available at
            // that moment.
            ExternalInputSourceController?.RefreshSourceList();
        }
        private void OnWebRtcConfigureClicked( object sender, RoutedEventArgs e )
        {
            // The panel asks to close before the remote connection manager opens. When the macros
            // feature is on, the action is also sent to the macro engine as
            // "open_remote_connection_manager".
            if ( RequestClose != null ) {
                RequestClose( this, EventArgs.Empty );
            }
            ExternalInputSourceController.OpenRemoteConnectionManager();
            if ( _supportsMacros ) {
                Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro( @"open_remote_connection_manager", (ShortcutEventArgs)null );
            }
        }
        private void OnWebControlClicked( object sender, RoutedEventArgs e )
        {
            FrameworkElement fe = sender as FrameworkElement;
            // Only items whose DataContext is an ExternalSourceModel open a web page. After
            // RequestClose is raised, the URL is read and opened through BeginInvokeIfNecessary,
            // so it reflects the DataContext at that time.
            if ( fe?.DataContext is ExternalSourceModel ) {
                if ( RequestClose != null ) {
                    RequestClose( this, EventArgs.Empty );
                }

                Framework.UI.NetUtilities.BeginInvokeIfNecessary( () => {
                    string url = ( ( fe?.DataContext ) as ExternalSourceModel )?.WebControlUrl;
                    Uri uri;
                    // Only absolute http or https addresses are started. A relative URL, a null
                    // URL or another scheme such as ftp shows the same notification as a failed
                    // Process.Start.
                    if ( Uri.TryCreate( url, UriKind.Absolute, out uri ) && ( uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps ) ) {
                        try {
                            Process.Start( uri.AbsoluteUri );
                        } catch {
                            NotificationSystem.Instance.AddMessage( @"Unable to open address: " + url );
                        }
                    } else {
                        NotificationSystem.Instance.AddMessage( @"Unable to open address: " + url );
                    }
                } );
            }
        }
        private void OnDdrPopupOpening( object sender, EventArgs e )
        {
            // While a DDR popup is open, the enclosing PopupNonTopmost is forced to stay open. Its
            // previous StaysOpen value is kept and then restored by OnDdrPopupClosing.
            PopupNonTopmost popupTop = FindSpecificParent<PopupNonTopmost>( this );
            if ( popupTop == null ) {
                return;
            }
            m_PreviousStaysOpenState = popupTop.StaysOpen;
            popupTop.StaysOpen = true;
        }
        private void OnDdrPopupClosing( object sender, EventArgs e )
        {
            // Both handlers look for the enclosing popup again rather than caching it, and do
            // nothing when the panel is not inside one.
            PopupNonTopmost popupTop = FindSpecificParent<PopupNonTopmost>( this );
            if ( popupTop == null ) {
                return;
            }
            popupTop.StaysOpen = m_PreviousStaysOpenState;
        }
        private void OnExtInputVideoFormatComboSelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            // The dispatching of the format_name shortcut is done when the combo box is closed.
        }

        /// <summary>
        /// Handles changes to all three auto-color properties, telling them apart by property name.
        /// Each change is written into both InputAutoColorConfig and InputAutoColorConfigB, and a
        /// "&lt;column id&gt;_autocolor_..." shortcut is sent with the new value when a Column is
        /// set.
        /// </summary>
        private static void AutoColorChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ConfigPanel panel = o as ConfigPanel;
            if (panel == null && e.NewValue != null)
                return;

            if (!panel.m_ListenForAutocolorChanges)
                return;

            // Holds the new value of whichever bool property changed, and false if that value is
            // not a bool.
            bool isEnabled = e.NewValue is bool && (bool)e.NewValue;
            switch (e.Property.Name)
            {
                case "AutoColorIsEnabled":
                    if (panel?.InputAutoColorConfig != null)
                    {
                        panel.InputAutoColorConfig.IsEnabled = isEnabled;
                        // Turning auto color off also clears Multicam and IsListenOnly on the
                        // config while keeping the panel's own properties. For example, disabling
                        // with AutoColorIsMulticam true writes Multicam false, and re-enabling
                        // writes it back as true.
                        panel.InputAutoColorConfig.Multicam = isEnabled && panel.AutoColorIsMulticam;
                        panel.InputAutoColorConfig.IsListenOnly = isEnabled && panel.AutoColorIsListenOnly;
                    }

                    if (panel?.InputAutoColorConfigB != null)
                    {
                        panel.InputAutoColorConfigB.IsEnabled = isEnabled;
                        panel.InputAutoColorConfigB.Multicam = isEnabled && panel.AutoColorIsMulticam;
                        panel.InputAutoColorConfigB.IsListenOnly = isEnabled && panel.AutoColorIsListenOnly;
                    }

                    if (panel?.Column != null)
                    {
                        string shortcut = panel.Column.Id + @"_autocolor_is_enabled";
                        Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(shortcut, isEnabled);
                    }
                    break;

                case "AutoColorIsMulticam":
                    // A multicam or listen-only change writes only its own flag, whether or not
                    // auto color is enabled.
                    if (panel?.InputAutoColorConfig != null)
                        panel.InputAutoColorConfig.Multicam = isEnabled;
                    if (panel?.InputAutoColorConfigB != null)
                        panel.InputAutoColorConfigB.Multicam = isEnabled;

                    if (panel?.Column != null)
                    {
                        string shortcut = panel.Column.Id + @"_autocolor_multicam_is_enabled";
                        Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(shortcut, isEnabled);
                    }
                    break;

                case "AutoColorIsListenOnly":
                    if (panel?.InputAutoColorConfig != null)
                        panel.InputAutoColorConfig.IsListenOnly = isEnabled;
                    if (panel?.InputAutoColorConfigB != null)
                        panel.InputAutoColorConfigB.IsListenOnly = isEnabled;
                    if (panel?.Column != null)
                    {
                        string shortcut = panel.Column.Id + @"_autocolor_listen_only_is_enabled";
                        Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(shortcut, isEnabled);
                    }
                    break;
            }
        }

        /// <summary>
        /// Every IsoType change recomputes the visible sections, even before the panel has loaded.
        /// </summary>
        private static void IsoTypeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            (o as ConfigPanel)?.ProcessIsoType();
        }

        /// <summary>
        /// PremultipliedAlpha and SelectedRotation are computed from Input, so their bindings are
        /// told to read them again when Input is replaced.
        /// </summary>
        private static void InputChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            (o as ConfigPanel).NotifyPropertyChanged(nameof(PremultipliedAlpha));
            (o as ConfigPanel).NotifyPropertyChanged(nameof(SelectedRotation));
        }

        private void NotifyPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Shared by the Column, ExternalInputSourceController and Positioning properties. A Column
        /// change reruns ProcessIsoType because "Black" detection depends on it, a Positioning
        /// change moves the model subscription, and a controller change takes neither branch.
        /// </summary>
        private static void DP_Changed(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ConfigPanel instance = o as ConfigPanel;
            if (instance == null)
            {
                return;
            }

            if (e.Property == ColumnProperty)
            {
                instance.ProcessIsoType();
            }

            else if (e.Property == PositioningProperty)
            {
                (o as ConfigPanel).SetupPositioning(e.OldValue as IPositioning, e.NewValue as IPositioning);
            }
        }

        /// <summary>
        /// Moves the PropertyChanged subscription from the old model to the new one. It then seeds
        /// IsCropOrPositionEnabled from the new model: crop on with positioning off gives true. A
        /// real change of that value runs OnPositionEnabledChanged, which writes it back to the
        /// model.
        /// </summary>
        void SetupPositioning(IPositioning oldModel, IPositioning newModel)
        {
            if (oldModel != null)
            {
                oldModel.PropertyChanged -= DskModel_PropertyChanged;
            }
            if (newModel != null)
            {
                newModel.PropertyChanged += DskModel_PropertyChanged;
                IsCropOrPositionEnabled = Positioning.IsCropEnabled || Positioning.IsPositioningEnabled;
            }
            // This runs whether or not a new model was given. SelectTrackingSource itself does
            // nothing when Positioning is null.
            SelectTrackingSource();
        }

        private void DskModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A tracking source changed in the model, rather than through the combo, is mirrored
            // back into the combo's selection.
            if (e.PropertyName == nameof(Positioning.TrackingSource))
            {
                SelectTrackingSource();
            }
            else if (e.PropertyName == nameof(Positioning.IsPositioningEnabled) 
                || e.PropertyName == nameof(Positioning.IsCropEnabled))
            {
                // The guard stops the write-back below from starting this handler again, and stops
                // OnPositionEnabledChanged from echoing the value.
                if (!m_PositionEnabledChanging)
                {
                    m_PositionEnabledChanging = true;
                    var isenabled = Positioning.IsPositionAndCropEnabled;
                    Positioning.IsPositionAndCropEnabled = isenabled;
                    // Setting the dependency property runs OnPositionEnabledChanged only when the
                    // value actually changes.
                    IsCropOrPositionEnabled = isenabled;
                    m_PositionEnabledChanging = false;
                }
            }
        }

        /// <summary>
        /// True while the panel itself is writing IsPositionAndCropEnabled, so the model's
        /// resulting notifications about its enabled flags are not handled again by
        /// DskModel_PropertyChanged.
        /// </summary>
        bool m_PositionEnabledChanging = false;
        /// <summary>
        /// Pushes the panel's IsCropOrPositionEnabled into the model's combined flag. It does
        /// nothing while no Positioning model is set, and sets the guard around the write so the
        /// model's notifications do not bounce back.
        /// </summary>
        private static void OnPositionEnabledChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var instance = sender as ConfigPanel;
            if (instance == null || instance.Positioning == null)
            {
                return;
            }
            var isEnabled = instance.IsCropOrPositionEnabled;
            instance.m_PositionEnabledChanging = true;
            instance.Positioning.IsPositionAndCropEnabled = isEnabled;
            instance.m_PositionEnabledChanging = false;
        }

        /// <summary>
        /// Scans the combo items in order for the column whose ColumnIndex equals the model's
        /// TrackingSource. The first match is selected and checked and the scan stops. Earlier
        /// items are unchecked, and with no match, for example -1, every item is unchecked and
        /// SelectedIndex is left as it was.
        /// </summary>
        void SelectTrackingSource()
        {
            if (!Switcher.Entities.Versioning.InputTracker_Enabled)
            {
                return;
            }

            if (Positioning == null)
            {
                return;
            }

            for (int i = 0; i < Tracking_Source_Combobox.Items.Length; i++)
            {
                if (Tracking_Source_Combobox.Items[i].Tag is Column col && col.ColumnIndex == Positioning.TrackingSource)
                {
                    Tracking_Source_Combobox.SelectedIndex = i;
                    Tracking_Source_Combobox.Items[i].IsChecked = true;
                    return;
                }
                Tracking_Source_Combobox.Items[i].IsChecked = false;
            }
        }

        /// <summary>
        /// Raised when the tracking source changed.
        /// </summary>
        private void TrackingSourceChanged(object sender, EventArgs e)
        {
            if (!Switcher.Entities.Versioning.InputTracker_Enabled || Positioning == null)
            {
                return;
            }

            // The combo selection is mapped back to the model: a Column tag stores its
            // ColumnIndex, while no selection or a tag that is not a Column stores -1, the value
            // used here for no source.
            HierarchicalCombo combo = sender as HierarchicalCombo;
            if (combo?.SelectedItem == null)
            {
                Positioning.TrackingSource = -1;
            }
            else
            {
                if (combo.SelectedItem.Tag is Column column)
                {
                    Positioning.TrackingSource = column.ColumnIndex;
                }
                else
                {
                    Positioning.TrackingSource = -1;
                }
            }
        }

        /// <summary>
        /// Recomputes every visibility it manages on each call, so repeated calls from IsoType
        /// changes, Column changes and the first load give the same result. It also sets IsMeRow
        /// and IsBlack.
        /// </summary>
        private void ProcessIsoType()
        {
            // Source tab only for physical inputs
            if (IsoType != IsoType.Input)
            {
                Source_Expander.Visibility = Visibility.Collapsed;
            }
            else
            {
                Source_Expander.Visibility = Visibility.Visible;
            }
            
            // Playlist tab only for playlist configuration
            if (IsoType == IsoType.DDR || IsoType == IsoType.SilentDdr)
            {
                // The playlist tab appears for DDR and SilentDdr only on the HLCNDI product type,
                // while the DDR delay expander below appears for DDR alone.
                PlaylistTab.Visibility = IsHLC ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                PlaylistTab.Visibility = Visibility.Collapsed;
            }

            // DDR delay only for DDR
            if (IsoType == IsoType.DDR)
            {
                DDRDelayExpander.Visibility = Visibility.Visible;
            }
            else
            {
                DDRDelayExpander.Visibility = Visibility.Collapsed;
            }

            IsMeRow = IsoType == IsoType.MixeffEffect;
            
            // LiveMatte tab only for non-ME rows or if reentrancy is enabled
            if (string.Equals(FrameWork.Versions.CLR.Access.Setting("/features/livematte"), "false", StringComparison.OrdinalIgnoreCase) ||
                (IsoType == IsoType.MixeffEffect && string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/reentrancy"), "true") != 0))
            {
                LiveMatte_Expander.Visibility = Visibility.Collapsed;
            }
            else
            {
                LiveMatte_Expander.Visibility = Visibility.Visible;
            }

            // Auto color applies only to physical inputs and DDRs.
            AutoColor_Expander.Visibility = (IsoType == IsoType.Input || IsoType == IsoType.DDR) ? Visibility.Visible : Visibility.Collapsed;

            if (IsoType == IsoType.Other)
            {
                TheTrackerTab.Visibility = Visibility.Collapsed;
            }
            else
            {
                TheTrackerTab.Visibility = Visibility.Visible;
                // The tracker tab stays visible only if at least one of its three expanders is.
                // For example, a frame buffer with tally_automation "true" still shows the tab,
                // holding just the state-change section.
                var areTrackerElementsVisible = false;

                // Don't show InputTracker for FB or MeRow
                if (IsoType == IsoType.FrameBuffer || IsoType == IsoType.MixeffEffect || !string.Equals(FrameWork.Versions.CLR.Access.Setting("/features/input_tracker"), "true", StringComparison.OrdinalIgnoreCase))
                {
                    TrackerChange_Expander.Visibility = Visibility.Collapsed;
                }
                else
                {
                    TrackerChange_Expander.Visibility = Visibility.Visible;
                    areTrackerElementsVisible = true;
                }

                // Don't show HotSpots for FB or MeRow
                if (IsoType == IsoType.FrameBuffer || IsoType == IsoType.MixeffEffect || !string.Equals(FrameWork.Versions.CLR.Access.Setting("/features/livematte_hotspots"), "true", StringComparison.OrdinalIgnoreCase))
                {
                    Hotspots_Expander.Visibility = Visibility.Collapsed;
                }
                else
                {
                    Hotspots_Expander.Visibility = Visibility.Visible;
                    areTrackerElementsVisible = true;
                }

                // State change only when tally automation is turned on
                if (!string.Equals(FrameWork.Versions.CLR.Access.Setting("/features/tally_automation"), "true", StringComparison.OrdinalIgnoreCase))
                {
                    StateChange_Expander.Visibility = Visibility.Collapsed;
                }
                else
                {
                    StateChange_Expander.Visibility = Visibility.Visible;
                    areTrackerElementsVisible = true;
                }

                // If none of the above controls are visible, make the Automation tab not visible. 
                if (!areTrackerElementsVisible)
                {
                    TheTrackerTab.Visibility = Visibility.Collapsed;
                }
                else
                {
                    TheTrackerTab.Visibility = Visibility.Visible;
                }
            }
            
            // Capture  only on inputs
            if (IsoType == IsoType.Other)
            {
                // For IsoType.Other, the "Black" column keeps its input tab and opens the name and
                // comment section. Any other Other column loses the input tab. In the Black
                // branch, InputTab visibility is not changed here.
                CaptureExpander.Visibility = Visibility.Collapsed;

                // Black gets different treatment
                if (Column != null && Column.Id.FastEquals("Black"))
                {
                    IsBlack = true;
                    NameCommentExpander.IsExpanded = true;
                }
                else
                {
                    IsBlack = false;
                    InputTab.Visibility = Visibility.Collapsed;
                }

                ImageTab.Visibility = Visibility.Collapsed;
            }
            else
            {
                // The non-Other branch makes visible again the tabs that an earlier Other pass may
                // have collapsed, since the same panel can be reused for another column.
                IsBlack = false;
                CaptureExpander.Visibility = Visibility.Visible;
                InputTab.Visibility = Visibility.Visible;
                ImageTab.Visibility = Visibility.Visible;
            }
        }

        private void OnActAsAlphaClick(object sender, MouseButtonEventArgs e)
        {
            // The click is marked handled even when nothing can be sent.
            e.Handled = true;
            if (ExternalInputSourceController == null || ExternalInputSourceController.CombineVideoInput == null)
            {
                return;
            }
            
            // Acts as a toggle. ActAsAlphaFor of -1 sends true, and any other value sends false
            // under "input<N>_video_act_as_alpha". This uses TriggerShortcut rather than
            // SendShortcutToMacro.
            if (ExternalInputSourceController.HasActAsAlpha)
            {
                // Handle the 'act_as_alpha' case of 'ExtInputX_Video_Act_As_Alpha'
                bool is_act_as_alpha = ExternalInputSourceController.CombineVideoInput.ActAsAlphaFor == -1;
                string shortcut = $"input{SwitcherIoIndex + 1}_video_act_as_alpha";
                Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(shortcut, is_act_as_alpha);
            }
        }

        private void OnLowBandwidthClick(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if ( checkBox == null ) {
                return;
            }
            
            // Dispatch shortcut to the macros engine
            string shortcut = string.Format( @"input{0}{1}", SwitcherIoIndex + 1, @"_force_low_bandwidth" );
            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro( shortcut, checkBox.IsChecked );
        }

        private void RemoveItem_Click( object sender, RoutedEventArgs e )
        {
            // The clicked element sits inside a combo item. The enclosing ComboBoxItem's content
            // is taken as a DisplayNetItem, and its Item is removed from the net server's IP
            // cameras.
            ComboBoxItem cmb = Framework.UI.WpfUtilities.FindVisualParent<ComboBoxItem>( sender as DependencyObject );
            if ( cmb != null ) {
                NetServer.g_instance.RemoveIPCamera( ( cmb.Content as Components.UI.VideoControls.DisplayNetItem ).Item );
            }
        }

        private void OnActionButtonClicked( object sender, ComboActionEventArgs e )
        {

        }

        private void RestoreTrackerDefaults( object sender, RoutedEventArgs e )
        {
            // Each restore handler resets one sub-model reached through Input, so Input must be
            // set when the button is available.
            Input.ObjectTracking.RestoreDefaults( false );
        }

        private void RestoreTrackerLimitDefaults( object sender, RoutedEventArgs e )
        {
            Input.ObjectTracking.Limit.RestoreDefaults( false );
        }

        private void RestoreCropDefaults( object sender, RoutedEventArgs e )
        {
            Input.Crop.RestoreDefaults( false );
        }

        private void RestoreLiveMatteDefaults( object sender, RoutedEventArgs e )
        {
            // LiveMatte restores are handed to the embedded LiveMatte control along with the
            // original event arguments.
            TheLivematteControl.RestoreDefaults(sender, e);
        }

        private void PlaylistGridInitialized( object sender, EventArgs e )
        {
            // Playlist controls are built only on the HLCNDI product type.
            if ( !IsHLC ) {
                return;
            }

            Grid grid = sender as Grid;
            if ( grid == null ) {
                return;
            }
            
            // Filter ddr's first.
            Column[] ddrs = Switcher.ColumnList.GetColumnList()
                .Where( col => col.IsUserDdr )
                .OrderBy( x => x.SwitcherInputNumber ).Take( 2 ).ToArray();
            if ( ddrs == null ) {
                return;
            }

            // One converter instance serves every binding, and each binding passes its own DDR's
            // ColumnIndex as the parameter.
            var compareToVisibilityConverter = new CompareToBooleanOrVisibilityConverter()
            {
                CompareType = CompareToBooleanOrVisibilityConverter.CompareTypeEnum.Equals,
                ResultType = CompareToBooleanOrVisibilityConverter.ResultTypeEnum.Visibility
            };

            // Create playlist objects.
            for ( int i = 0; i < ddrs.Length; i++ ) {
                // Shortcut prefix and name use the lower-cased column Id. The second DDR (index 1)
                // accepts stills only, while the first also takes clips and audio.
                DDR_HLC ddr_hlc = new DDR_HLC() {
                    ShortcutsPrefix = ddrs[ i ].Id.ToLower(),
                    Tag = ddrs[ i ].SwitcherModuleId,
                    Name = ddrs[ i ].Id.ToLower(),
                    DDRIndex = i,
                    ContentTypes = (i == 1) ? @"Stills" : @"Clips|Stills|Audio"
                };
                ddr_hlc.PopupOpening += OnDdrPopupOpening;
                ddr_hlc.PopupClosing += OnDdrPopupClosing;
                ListOfDDRHLC.Add( ddr_hlc );

                // Each playlist control is visible only when the panel's Column.ColumnIndex equals
                // its DDR's index. For example, DDRs at indexes 5 and 6 with the panel showing
                // column 6 leave only the second one visible.
                ddr_hlc.SetBinding(VisibilityProperty, new Binding("Column.ColumnIndex")
                {
                    ElementName = "TheConfigPanel",
                    Converter = compareToVisibilityConverter,
                    ConverterParameter = ddrs[i].ColumnIndex
                });
                // Every time the grid is initialized, the controls are added both to the grid and
                // to ListOfDDRHLC.
                grid.Children.Add( ddr_hlc );
            }
        }

        private void OnResetHotspotsClick(object sender, RoutedEventArgs e)
        {
            TheHotSpotsControl.ResetAllHotspots();
        }

        private void ResetPositioningClicked(object sender, EventArgs e)
        {
            // After the model's data is reset, clearing IsCropOrPositionEnabled writes false to
            // the model's combined flag through OnPositionEnabledChanged, if the value was true.
            if (Positioning != null)
            {
                Positioning.ResetPositionAndCropData();
                IsCropOrPositionEnabled = false;
            }
        }
        private void borderPreset_MouseLeftButtonDown(object sender, EventArgs e)
        {
            // The three preset elements map to border indexes 0, 1 and 2. Any other sender leaves
            // the index unchanged but still enables the border.
            if (Positioning == null)
            {
                return;
            }
            else if (sender == borderPreset1)
            {
                Positioning.BorderIndex = 0;
            }
            else if (sender == borderPreset2)
            {
                Positioning.BorderIndex = 1;
            }
            else if (sender == borderPreset3)
            {
                Positioning.BorderIndex = 2;
            }
            Positioning.IsBorderEnabled = true;
        }

        /// <summary>
        /// Walk through the element's parents until you find one of the given type.
        /// </summary>
        private T FindSpecificParent<T>(DependencyObject obj) where T : DependencyObject
        {
            // Starts from obj itself and needs an exact type match, so a subclass of T is not
            // found. It follows the logical Parent where there is one and the visual parent
            // otherwise, and returns null once no parents remain.
            if (obj != null)
            {
                do
                {
                    if (obj.GetType() == typeof(T))
                    {
                        return obj as T;
                    }
                    else if (obj is FrameworkElement && (obj as FrameworkElement).Parent != null)
                    {
                        obj = (obj as FrameworkElement).Parent;
                    }
                    else
                    {
                        obj = VisualTreeHelper.GetParent(obj);
                    }
                }
                while (obj != null);
            }

            return default(T);
        }

        private void Add_Clicked(object sender, EventArgs e)
        {
            // Needs an ancestor whose type is exactly ContentControl, then a Popup above that. The
            // preset's OnSet receives that popup, or null if there is none.
            ContentControl parentContent = FindSpecificParent<ContentControl>(sender as DependencyObject);
            if ( parentContent == null )
            {
                return;
            }
            Popup popupControl = FindSpecificParent<Popup>(parentContent);
            (( sender as FrameworkElement )?.DataContext as BorderPreset)?.OnSet(popupControl);
        }

        private void OnResetStateChangeClick(object sender, RoutedEventArgs e)
        {
            if (InputTallyMacrosControl != null)
            {
                // The reset is skipped when the tally macros control has not been created.
                InputTallyMacrosControl.RestoreInputTallyMacrosToDefaults();
            }
        }

        #endregion // Methods

        #region Properties

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// These flags are fixed by the constructor and raise no PropertyChanged, so bindings to
        /// them see only the values set there.
        /// </summary>
        public bool CompWithKeys { get; private set; }

        public bool HasVideoDelay { get; private set; }
        public bool HasMultiCameraAutocolor { get; private set; }

        public bool BordersEdgesAndShadows { get; private set; }

        public bool SupportsFeathering { get; private set; }

        public bool InputTracker_Enabled { get; private set; }

        public bool HasPremultipliedAlphaOption { get; private set; }

        public bool HasAdvancedAspectConfig { get; private set; }

        public bool HasAdvancedInputConfig { get; private set; }

        /// <summary>
        /// Raised by the continue button, the remote connection manager button and web-control
        /// links. The subscriber decides how the panel is closed.
        /// </summary>
        public event EventHandler RequestClose;

        public string SwitcherIoName {
            get { return (string)GetValue(SwitcherIoNameProperty); } set { SetValue(SwitcherIoNameProperty, value); }
        }
        public static readonly DependencyProperty SwitcherIoNameProperty =
            DependencyProperty.Register( @"SwitcherIoName", typeof( string ), typeof( ConfigPanel ), new UIPropertyMetadata( @"" ) );

        public int SwitcherIoIndex {
            get { return (int)GetValue( SwitcherIoIndexProperty ); } set { SetValue( SwitcherIoIndexProperty, value ); }
        }
        /// <summary>
        /// Defaults to -1. Shortcut names add 1 to it, so an unset index yields names that begin
        /// "input0_".
        /// </summary>
        public static readonly DependencyProperty SwitcherIoIndexProperty =
            DependencyProperty.Register( @"SwitcherIoIndex", typeof( int ), typeof( ConfigPanel ), new UIPropertyMetadata( -1 ) );

        public IsoType IsoType {
            get { return (IsoType)GetValue( IsoTypeProperty ); } set { SetValue( IsoTypeProperty, value ); }
        }
        /// <summary>
        /// The default Unknown is not Input, so until IsoType is set the source expander is hidden
        /// and the tracker tab is shown.
        /// </summary>
        public static readonly DependencyProperty IsoTypeProperty =
            DependencyProperty.Register( @"IsoType", typeof( IsoType ), typeof( ConfigPanel ), new UIPropertyMetadata( IsoType.Unknown, new PropertyChangedCallback( ConfigPanel.IsoTypeChanged ) ) );
		
        public Column Column {
            get { return (Column)GetValue( ColumnProperty ); } set { SetValue( ColumnProperty, value ); }
        }
        /// <summary>
        /// A change reaches ProcessIsoType through DP_Changed. Tab restore and saving in OnLoaded
        /// and the tab handler key on this column's Id.
        /// </summary>
        public static readonly DependencyProperty ColumnProperty =
            DependencyProperty.Register( @"Column", typeof( Column ), typeof( ConfigPanel ), new PropertyMetadata( null, new PropertyChangedCallback( ConfigPanel.DP_Changed ) ) );

        public VideoControls.Procamp2 ProcampControl { get { return TheProcampControl; } }

        public VideoControls.LiveMatte2 LiveMatteControl { get { return TheLivematteControl; } }
        public VideoControls.Crop2 CropControl { get { return TheCropControl; } }
        public VideoControls.Tracker TrackerControl { get { return TheTrackerControl; } }
        public VideoControls.HotSpots HotSpotsControl { get { return TheHotSpotsControl; } }
        
        public Framework.UI.Video.IInput Input {
            get { return (Framework.UI.Video.IInput)GetValue( InputProperty ); } set { SetValue( InputProperty, value ); }
        }
        /// <summary>
        /// Replacing the input makes the bindings re-read PremultipliedAlpha and SelectedRotation
        /// through InputChanged.
        /// </summary>
        public static readonly DependencyProperty InputProperty =
            DependencyProperty.Register( @"Input", typeof( Framework.UI.Video.IInput ), typeof( ConfigPanel ), new PropertyMetadata( null, new PropertyChangedCallback( ConfigPanel.InputChanged ) ) );

        public int SwitcherPhysicalInputNumber {
            get { return (int)GetValue( SwitcherPhysicalInputNumberProperty ); } set { SetValue( SwitcherPhysicalInputNumberProperty, value ); }
        }
        public static readonly DependencyProperty SwitcherPhysicalInputNumberProperty =
            DependencyProperty.Register( @"SwitcherPhysicalInputNumber", typeof( int ), typeof( ConfigPanel ), new UIPropertyMetadata( -1 ) );

        public ExternalInputSourceController ExternalInputSourceController {
            get { return (ExternalInputSourceController)GetValue( ExternalInputSourceControllerProperty ); } set { SetValue( ExternalInputSourceControllerProperty, value ); }
        }
        /// <summary>
        /// Shares DP_Changed but matches neither of its branches. OnLoaded, the drop-down and the
        /// button handlers read it directly.
        /// </summary>
        public static readonly DependencyProperty ExternalInputSourceControllerProperty =
            DependencyProperty.Register( @"ExternalInputSourceController", typeof( ExternalInputSourceController ), typeof( ConfigPanel ), new UIPropertyMetadata( null, new PropertyChangedCallback( ConfigPanel.DP_Changed ) ) );
        
        public InputAutoColorConfig InputAutoColorConfig {
            get { return (InputAutoColorConfig)GetValue( InputAutoColorConfigProperty ); } set { SetValue( InputAutoColorConfigProperty, value ); }
        }
        /// <summary>
        /// The auto-color callback writes every change into both this config and the B config
        /// below.
        /// </summary>
        public static readonly DependencyProperty InputAutoColorConfigProperty =
            DependencyProperty.Register( @"InputAutoColorConfig", typeof( InputAutoColorConfig ), typeof( ConfigPanel ), new UIPropertyMetadata( null ) );

        public InputAutoColorConfig InputAutoColorConfigB {
            get { return (InputAutoColorConfig)GetValue( InputAutoColorConfigBProperty ); } set { SetValue( InputAutoColorConfigBProperty, value ); }
        }
        public static readonly DependencyProperty InputAutoColorConfigBProperty =
            DependencyProperty.Register( @"InputAutoColorConfigB", typeof( InputAutoColorConfig ), typeof( ConfigPanel ), new UIPropertyMetadata( null ) );

        public bool AutoColorIsListenOnly {
            get { return (bool)GetValue(AutoColorIsListenOnlyProperty); } set { SetValue(AutoColorIsListenOnlyProperty, value); }
        }
        /// <summary>
        /// The three auto-color properties share AutoColorChanged. Dependency property callbacks
        /// run only when the value changes, so assigning the default false again does nothing.
        /// </summary>
        public static readonly DependencyProperty AutoColorIsListenOnlyProperty =
            DependencyProperty.Register(@"AutoColorIsListenOnly", typeof(bool), typeof(ConfigPanel), new PropertyMetadata(false, new PropertyChangedCallback(ConfigPanel.AutoColorChanged)));

        public bool AutoColorIsMulticam {
            get { return (bool)GetValue(AutoColorIsMulticamProperty); } set { SetValue(AutoColorIsMulticamProperty, value); }
        }
        public static readonly DependencyProperty AutoColorIsMulticamProperty =
            DependencyProperty.Register(@"AutoColorIsMulticam", typeof(bool), typeof(ConfigPanel), new PropertyMetadata(false, new PropertyChangedCallback(ConfigPanel.AutoColorChanged)));

        public bool AutoColorIsEnabled {
            get { return (bool)GetValue(AutoColorIsEnabledProperty); } set { SetValue(AutoColorIsEnabledProperty, value); }
        }
        public static readonly DependencyProperty AutoColorIsEnabledProperty =
            DependencyProperty.Register(@"AutoColorIsEnabled", typeof(bool), typeof(ConfigPanel), new PropertyMetadata(false, new PropertyChangedCallback(ConfigPanel.AutoColorChanged)));

        public string SwitcherAlphaMatteText {
            get { return (string)GetValue( SwitcherAlphaMatteTextProperty ); } set { SetValue( SwitcherAlphaMatteTextProperty, value ); }
        }
        public static readonly DependencyProperty SwitcherAlphaMatteTextProperty =
            DependencyProperty.Register( @"SwitcherAlphaMatteText", typeof( string ), typeof( ConfigPanel ), new PropertyMetadata( string.Empty ) );

        /// <summary>
        /// Gets or sets if this input is connected to an me row.
        /// </summary>
        public bool IsMeRow {
            get => (bool)GetValue( IsMeRowProperty );
            set => SetValue( IsMeRowProperty, value );
        }
        public static readonly DependencyProperty IsMeRowProperty = DependencyProperty.Register(nameof(IsMeRow), typeof(bool), typeof(ConfigPanel), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets if this input is the black signal
        /// </summary>
        public bool IsBlack {
            get => (bool)GetValue( IsBlackProperty );
            set => SetValue( IsBlackProperty, value );
        }
        public static readonly DependencyProperty IsBlackProperty = DependencyProperty.Register(nameof(IsBlack), typeof(bool), typeof(ConfigPanel), new PropertyMetadata(false));

       

        /// <summary>
        /// Set if crop or positioning is enabled
        /// </summary>
        public bool IsCropOrPositionEnabled
        {
            get => (bool)GetValue(IsCropOrPositionEnabledProperty);
            set => SetValue(IsCropOrPositionEnabledProperty, value);
        }
        /// <summary>
        /// A change runs OnPositionEnabledChanged, which copies the value into the Positioning
        /// model's combined flag.
        /// </summary>
        public static readonly DependencyProperty IsCropOrPositionEnabledProperty = DependencyProperty.Register(nameof(IsCropOrPositionEnabled), typeof(bool), typeof(ConfigPanel), new PropertyMetadata(false, OnPositionEnabledChanged));

        /// <summary>
        /// Gets or sets the position model to update when control values change.
        /// </summary>
        public IPositioning Positioning
        {
            get => (IPositioning)GetValue(PositioningProperty);
            set => SetValue(PositioningProperty, value);
        }
        /// <summary>
        /// No default value is given, so it starts as null. Changes go through DP_Changed to
        /// SetupPositioning.
        /// </summary>
        public static readonly DependencyProperty PositioningProperty = DependencyProperty.Register(nameof(Positioning), typeof(IPositioning), typeof(ConfigPanel), new PropertyMetadata(DP_Changed));

        /// <summary>
        /// Gets or sets the positioning tab title.
        /// </summary>
        public string PositioningTabTitle {
            get => (string)GetValue(PositioningTabTitleProperty);
            set => SetValue(PositioningTabTitleProperty, value);
        }
        public static readonly DependencyProperty PositioningTabTitleProperty = DependencyProperty.Register(nameof(PositioningTabTitle), typeof(string), typeof(ConfigPanel), new PropertyMetadata("Positioning"));

        /// <summary>
        /// Read once when the type is initialized and shared by every panel. A settings change
        /// after that point is not seen.
        /// </summary>
        private static readonly bool _supportsMacros = FrameWork.Versions.CLR.Access.Setting("/features/enable_macros").Equals("true", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Filled by PlaylistGridInitialized with one control per playlist DDR.
        /// </summary>
        public List<DDR_HLC> ListOfDDRHLC = new List<DDR_HLC>();
        /// <summary>
        /// Six rotation and flip modes with localized labels looked up when the panel is created.
        /// SelectedRotation maps a stored mode to the first entry that has it.
        /// </summary>
        private List<RotationMode> _RotationModes = new List<RotationMode>()
        {
            new RotationMode(Framework.UI.Localization.LocalizedString.GetStringResource("ZeroDegrees"), FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type.Types.rotation_type.video_rotation_type_degree_0),
            new RotationMode(Framework.UI.Localization.LocalizedString.GetStringResource("NinetyDegrees"), FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type.Types.rotation_type.video_rotation_type_degree_90),
            new RotationMode(Framework.UI.Localization.LocalizedString.GetStringResource("OneHundredandEightyDegrees"), FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type.Types.rotation_type.video_rotation_type_degree_180),
            new RotationMode(Framework.UI.Localization.LocalizedString.GetStringResource("TwoHundredandSeventyDegrees"), FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type.Types.rotation_type.video_rotation_type_degree_270),
            new RotationMode(Framework.UI.Localization.LocalizedString.GetStringResource("FlipHorizontal"), FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type.Types.rotation_type.video_rotation_type_flip_horizontal),
            new RotationMode(Framework.UI.Localization.LocalizedString.GetStringResource("FlipVertical"), FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type.Types.rotation_type.video_rotation_type_flip_vertical),
        };

        public List<RotationMode> RotationModes
        {
            get { return _RotationModes; }
        }

        /// <summary>
        /// Composite DDRs only use DdrSourceA for rotation and premult alpha settings.
        /// </summary>
        public RotationMode SelectedRotation
        {
            // A media player column reads the rotation of the physical input named by DdrSourceA,
            // when it lies within PhysicalInputs. Otherwise the input's transform is used, and
            // when neither applies the result is 0 degrees.
            get
            {
                if (Column != null && Column.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.MediaPlayer)
                {
                    if (Column.DdrSourceA != null &&
                        Column.DdrSourceA.Value >= 0 &&
                        Column.DdrSourceA < ColumnList.InputSettings.PhysicalInputs.Count)
                    {
                        return RotationModes.Where(m => m.Mode == ColumnList.InputSettings.PhysicalInputs[Column.DdrSourceA.Value].Transform.Rotation).First();
                    }
                }
                else if (Input != null && Input.Transform != null)
                {
                    return RotationModes.Where(m => m.Mode == Input.Transform.Rotation).First();
                }
                return RotationModes.Where(m => m.Mode == FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type.Types.rotation_type.video_rotation_type_degree_0).First();
            }
            set
            {
                // A media player column writes the rotation to both of its physical sources, A and
                // B, each only when in range with a transform. The setter raises no change
                // notification itself.
                if (Column != null && Column.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.MediaPlayer)
                {
                    if (Column.DdrSourceA != null &&
                        Column.DdrSourceA.Value >= 0 &&
                        Column.DdrSourceA.Value  < ColumnList.InputSettings.PhysicalInputs.Count &&
                        ColumnList.InputSettings.PhysicalInputs[Column.DdrSourceA.Value].Transform != null)
                    {
                        ColumnList.InputSettings.PhysicalInputs[Column.DdrSourceA.Value].Transform.Rotation = value.Mode;
                    }
                    if (Column.DdrSourceB != null &&
                        Column.DdrSourceB.Value >= 0 &&
                        Column.DdrSourceB.Value  < ColumnList.InputSettings.PhysicalInputs.Count &&
                        ColumnList.InputSettings.PhysicalInputs[Column.DdrSourceB.Value].Transform != null)
                    {
                        ColumnList.InputSettings.PhysicalInputs[Column.DdrSourceB.Value].Transform.Rotation = value.Mode;
                    }
                }
                else if (Input != null && Input.Transform != null)
                {
                    Input.Transform.Rotation = value.Mode;
                }
            }
        }

        public bool PremultipliedAlpha
        {
            get
            {
                // Follows the same rule as SelectedRotation: a media player column reads source A
                // and writes A and B, other columns use Input, and the fallback is false.
                if (Column != null && Column.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.MediaPlayer)
                {
                    if (Column.DdrSourceA != null &&
                        Column.DdrSourceA.Value >= 0 &&
                        Column.DdrSourceA.Value < ColumnList.InputSettings.PhysicalInputs.Count)
                    {
                        return ColumnList.InputSettings.PhysicalInputs[Column.DdrSourceA.Value].PremultipliedAlpha;
                    }
                }
                else if (Input != null)
                {
                    return Input.PremultipliedAlpha;
                }
                return false;
            }
            set
            {
                if (Column != null && Column.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.MediaPlayer)
                {
                    if (Column.DdrSourceA != null &&
                        Column.DdrSourceA.Value >= 0 &&
                        Column.DdrSourceA.Value < ColumnList.InputSettings.PhysicalInputs.Count)
                    {
                        ColumnList.InputSettings.PhysicalInputs[Column.DdrSourceA.Value].PremultipliedAlpha = value;
                    }
                    if (Column.DdrSourceB != null &&
                        Column.DdrSourceB.Value >= 0 &&
                        Column.DdrSourceB.Value < ColumnList.InputSettings.PhysicalInputs.Count)
                    {
                        ColumnList.InputSettings.PhysicalInputs[Column.DdrSourceB.Value].PremultipliedAlpha = value;
                    }
                }
                else if (Input != null)
                {
                    Input.PremultipliedAlpha = value;
                }
            }
        }

        /// <summary>
        /// Checks the product type on every read rather than caching it.
        /// </summary>
        public bool IsHLC => FrameWork.Versions.CLR.Access.ProductType() == ProductType.HLCNDI;

        /// <summary>
        /// Re-reads the setting on each access, matched against "true" in any case.
        /// </summary>
        public bool DisplayHevcLccWarning => FrameWork.Versions.CLR.Access.Setting("/features/live_call_connect").Equals("true", StringComparison.OrdinalIgnoreCase);

        public double DDRVideoDelay
        {
            get { return (double)GetValue(DDRVideoDelayProperty); }
            set { SetValue(DDRVideoDelayProperty, value); }
        }

        /// <summary>
        /// A plain value with default 0.0 and no change callback.
        /// </summary>
        public static readonly DependencyProperty DDRVideoDelayProperty =
            DependencyProperty.Register("DDRVideoDelay", typeof(double), typeof(ConfigPanel), new PropertyMetadata(0.0));

        private void RecordExpander_IsVisibleChanged( object sender, DependencyPropertyChangedEventArgs e )
        {
            // Whenever visibility changes, one of the two expanders is opened: Record while it is
            // visible, otherwise Grab. Neither one is collapsed here.
            if (RecordExpander.IsVisible)
            {
                RecordExpander.IsExpanded = true;
            }
            else
            {
                GrabExpander.IsExpanded = true;
            }
        }

        private void PTZTab_Initialized( object sender, EventArgs e )
        {
            OnyxTabItem otiTab = sender as OnyxTabItem;
            if ( otiTab == null ) {
                return;
            }
            // The template is applied first so its "ContentSiteOff" part can be found.
            otiTab.ApplyTemplate();
            FrameworkElement offTab = otiTab.Template.FindName( @"ContentSiteOff", otiTab ) as FrameworkElement;
            if ( offTab != null ) {
                // The tab's width is bound to that part's ActualWidth, passed through
                // AdditionConverter with parameter "30". Without the part, the width is left
                // alone.
                otiTab.SetBinding( FrameworkElement.WidthProperty, new Binding( @"ActualWidth" ) {
                    Source = offTab,
                    Converter = new AdditionConverter(),
                    ConverterParameter = @"30"
                } );
            }
        }

        #endregion // Properties
    }
}
