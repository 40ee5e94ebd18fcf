/*
 * Builds one row of an output configuration panel from the OutputConfigRow in its DataContext. On
 * initialization it finds every HierarchicalCombo child tagged with the ComboType attached
 * property and fills it with video source, audio source, signal type, analog connection or
 * rotation items. While this runs, model.IsLoading is true, so SelectionChanged copies each
 * combo's current choice into the model without sending macro shortcuts. After that, each user
 * selection updates the model and sends a named shortcut carrying the row index and a source id,
 * an index or a value. The video source combo can also hold a custom image category driven by a
 * RecentPaths list and rebuilt when that list changes.
 */
namespace Modules.UI.OutputConfig
{
    using Components.UI.Config;
    using Components.UI.Controls;
    using Components.UI.IsoMonitors;
    using Components.UI.Shortcuts;
    using Components.UI.Styles;
    using Components.UI.Switcher;
    using ColumnType = Components.UI.Switcher.Interfaces.Constants.ColumnType;
    using Components.UI.VideoControls;
    using Constants = Components.UI.VideoControls.Interfaces.Constants;
    using Framework.UI.Localization;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;

    /// <summary>
    /// A Grid whose combos are marked in markup with the ComboType attached property and populated
    /// here from the bound row model.
    /// </summary>
    public class OutputConfigRowControl : Grid
    {
        /// <summary>
        /// Set only in OnInitialized when the DataContext is a non-empty OutputConfigRow, and
        /// otherwise left null, which is why the handlers check it.
        /// </summary>
        private OutputConfigRow model;
        #region ComboType Attached DependancyProperty
        /// <summary>
        /// Defaults to ComboType.None, so any HierarchicalCombo not tagged in markup is skipped and
        /// gets no items or handler.
        /// </summary>
        public static readonly DependencyProperty ComboTypeProperty =
            DependencyProperty.RegisterAttached("ComboType",
                typeof(ComboType),
                typeof(OutputConfigRowControl),
                new PropertyMetadata(ComboType.None));

        #endregion

        #region ComboType Attached DependancyModifier Methods

        public static ComboType GetComboType(DependencyObject obj)
        {
            return (ComboType)obj.GetValue(ComboTypeProperty);
        }
        public static void SetComboType(DependencyObject obj, ComboType value)
        {
            obj.SetValue(ComboTypeProperty, value);
        }
        #endregion

        #region Custom Image Case Display

        /// <summary>
        /// Recent image paths that feed the custom image category; its LastPathsChanged event
        /// rebuilds that category through CustomImageLastPathsChanged.
        /// </summary>
        private Components.UI.Config.RecentPaths _customImageRecentPaths = new Components.UI.Config.RecentPaths("case_display_image_paths", true, Components.UI.Config.RecentPaths.PathType.Images, 5);
        /// <summary>
        /// Null unless the row has a CaseDisplayIndex; InitSourceCombo assigns it when it builds
        /// the video source combo.
        /// </summary>
        private MenuItem _customImageMenu;
        /// <summary>
        /// Kept so the menu can be rebuilt later from CustomImageLastPathsChanged, which has no
        /// combo of its own.
        /// </summary>
        private HierarchicalCombo _caseDisplaySourceCombo;

        #endregion

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // The shared empty placeholder row gets no items and no handlers, and model stays
            // null.
            if (!(DataContext is OutputConfigRow) || DataContext == OutputConfigRow.Empty)
            {
                return;
            }

            model = DataContext as OutputConfigRow;
            // The Init methods call SelectionChanged directly to sync the model, and IsLoading
            // stops those calls from sending shortcuts.
            model.IsLoading = true;

            IEnumerable<HierarchicalCombo> combos = this.FindAllChildren<HierarchicalCombo>();
            foreach (var combo in combos)
            {
                ComboType comboType = GetComboType(combo);
                if (comboType == ComboType.None)
                {
                    continue;
                }

                switch (comboType)
                {
                    case ComboType.VideoSource:
                        InitSourceCombo(combo);
                        break;
                    case ComboType.AudioSource:
                        // Streaming rows get only the main audio outputs, with no Outputs or
                        // Inputs categories.
                        InitAudioCombo(combo, model.StreamingIndex.HasValue);
                        break;
                    case ComboType.SignalType:
                        InitSignalCombo(combo);
                        break;
                    case ComboType.ConnectionType:
                        InitConnectionTypeCombo(combo);
                        break;
                    case ComboType.Rotation:
                        InitRotationCombo(combo);
                        break;
                }
                // The handler is attached only after the combo is filled, so selections made
                // during population reach the model only through the explicit SelectionChanged
                // calls.
                combo.SelectedItemChanged += new EventHandler(SelectionChanged);
            }

            model.IsLoading = false;
        }

        /// <summary>
        /// Maps the combo's selected item Tag to model fields according to the combo's ComboType.
        /// When not loading, it then sends a shortcut whose name and payload depend on that type.
        /// </summary>
        private void SelectionChanged(object sender, EventArgs e)
        {
            HierarchicalCombo combo = sender as HierarchicalCombo;
            if (model != null
                && combo != null
                && combo.SelectedItem != null)
            {
                ComboType comboType = GetComboType(combo);

                // An unmatched ComboType leaves this empty, and the method returns before sending
                // anything.
                String shortcutName = "";
                // Set only for video sources. When set, it is sent as source_id instead of
                // source_index and also published as the mix output state.
                string sourceId = null;
                // Non-null only for rotation; it replaces both source fields in the shortcut
                // payload.
                object value = null;

                switch (comboType)
                {
                    case ComboType.VideoSource:
                        shortcutName = "set_output_config_video_source";
                        // A colour source becomes the id "color:N" from its Index, e.g. Index 2
                        // gives "color:2". VideoSource becomes the source whose column Id matches
                        // the colour's AvailableNamedInput ignoring case, or null if none matches.
                        if (combo.SelectedItem.Tag is IColorInputSource)
                        {
                            var colorSource = combo.SelectedItem.Tag as IColorInputSource;
                            model._sourceName = sourceId = string.Format("color:{0}", colorSource.Index);
                            model.VideoColorSource = colorSource;
                            model.VideoSource = model.SourcesList.FirstOrDefault(x =>
                                x.Column != null &&
                                string.Compare(x.Column.Id, colorSource.AvailableNamedInput, true) == 0);
                        }
                        else if (combo.SelectedItem.Tag is int)
                        {
                            // Integer tags index model.SourcesList. A negative tag, such as the -1
                            // a missing Program/Clean/Preview bus produces, clears the colour
                            // source but leaves VideoSource unchanged.
                            int sourceIndex = (int)combo.SelectedItem.Tag;
                            model.VideoColorSource = null;
                            if (sourceIndex >= 0)
                            {
                                var sourceFromIndex = model.SourcesList[sourceIndex];
                                if (sourceFromIndex != null)
                                {
                                    // Column sources are identified by column Id, and column-less
                                    // sources by InternalName.
                                    model._sourceName = sourceId = sourceFromIndex.Column == null ? sourceFromIndex.InternalName : sourceFromIndex.Column.Id;
                                }
                                model.VideoSource = sourceFromIndex;
                            }
                        }
                        else
                        {
                            // Any other tag, such as a custom image RecentPath, clears both the
                            // colour and the regular video source.
                            model.VideoColorSource = null;
                            model.VideoSource = null;
                        }
                        break;
                    case ComboType.AudioSource:
                        shortcutName = "set_output_config_audio_source";
                        // Rows without audio, or items whose tag is not a string, change nothing
                        // and send nothing.
                        if (!model.HasAudio || !(combo.SelectedItem.Tag is string))
                        {
                            return;
                        }

                        model.AudioSource = combo.SelectedItem.Tag as string;
                        break;
                    case ComboType.SignalType:
                        shortcutName = "set_output_config_signal_type";
                        if (model == null
                            || !model.HasSignalType)
                        {
                            return;
                        }

                        if (combo.SelectedItem == null
                            || !(combo.SelectedItem.Tag is string))
                        {
                            return;
                        }

                        // Only the first space-separated word names the format, e.g. a tag "720p
                        // 59.94" is looked up as "720p".
                        var signalType = ((string)combo.SelectedItem.Tag).Split(' ')[0];
                        bool signalTypeIsSD = false;
                        if (signalType != "Session")
                        {
                            // The matching entry in model.Formats decides whether the signal is
                            // SD.
                            signalTypeIsSD = model.Formats.FirstOrDefault(x => x.m_signal_type == signalType).m_isSD;
                        }
                        else
                        {
                            // "Session" follows the switcher's own resolution: a YRes of 480
                            // counts as SD, while 720 or more does not.
                            signalTypeIsSD = SwitcherProperties.YRes < 720;
                        }

                        model.SignalTypeIsSD = signalTypeIsSD;
                        if (!signalTypeIsSD)
                        {
                            // Non-SD signals reset the connection type choice to its first entry.
                            model.ConnectionTypeIndex = 0;
                        }

                        model.SignalType = (string)combo.SelectedItem.Tag;
                        break;
                    case ComboType.ConnectionType:
                        shortcutName = "set_output_config_analog_connection";
                        if (combo.SelectedItem == null
                            || !(combo.SelectedItem.Tag is string))
                        {
                            return;
                        }

                        // True only for the "component" tag; "y/c" sets it false.
                        model.ConnectionTypeIsComponent = (string)combo.SelectedItem.Tag == "component";
                        break;
                    case ComboType.Rotation:
                        shortcutName = "set_output_config_rotation";
                        // The rotation tag is a RotationType, and the shortcut carries its
                        // SwitcherValue rather than the combo index.
                        model.Rotation = (OutputConfigPanel.RotationType)combo.SelectedItem.Tag;

                        value = model.Rotation.SwitcherValue;
                        break;
                }

                if (string.IsNullOrEmpty(shortcutName)) return;

                // The model is already updated above; only the macro notification is suppressed
                // while loading.
                if (!model.IsLoading)
                {
                    ShortcutEventArgs outputConfigShortcutEventArgs = new ShortcutEventArgs();
                    outputConfigShortcutEventArgs.ShortcutName = shortcutName;
                    outputConfigShortcutEventArgs.SetValue("output_index", model.RowIndex);

                    // Payload precedence is value, then source_id, then the combo's SelectedIndex
                    // for types with neither.
                    if (value == null)
                    {
                        if (string.IsNullOrEmpty(sourceId))
                            outputConfigShortcutEventArgs.SetValue("source_index", combo.SelectedIndex);
                        else
                            outputConfigShortcutEventArgs.SetValue("source_id", sourceId);
                    }
                    else
                        outputConfigShortcutEventArgs.SetValue("value", value);

                    Shortcuts.GetShortcuts().SendShortcutToMacro(outputConfigShortcutEventArgs.ShortcutName, outputConfigShortcutEventArgs);
                }
                // This runs even while loading, so the mix state is set at startup too. The key is
                // one-based, e.g. NetworkOutputIndex 0 gives "mix1_output_source".
                if (!string.IsNullOrEmpty(sourceId) && model.NetworkOutputIndex.HasValue)
                    Shortcuts.GetShortcuts().SetState($"mix{model.NetworkOutputIndex.Value + 1}_output_source", sourceId);
            }
        }

        /// <summary>
        /// Fills this row's own combo, with this control as parent so bindings, the custom image
        /// menu and the initial selection sync all apply.
        /// </summary>
        public void InitSourceCombo(HierarchicalCombo combo)
        {
            InitSourceCombo(model, this, combo);
        }
        /// <summary>
        /// Builds the video source menu. Bus rows come first, then the Inputs, Media, Virtual
        /// Inputs, Frame Buffer and Follow categories, each included or left out by the row's
        /// flags, and the tags are indices into SourcesList. With a null parent, items are still
        /// added and stored on the model, but they get no header bindings, no custom image category
        /// and no initial SelectionChanged call.
        /// </summary>
        public static void InitSourceCombo(OutputConfigRow model, OutputConfigRowControl parent, HierarchicalCombo combo)
        {
			var sources = model.SourcesList.ToList();
			var follows = model.FollowSourceIndices;
			var isFollower = model.IsFollower;
			var isCaseFollow = model.CaseDisplayIndex.HasValue;
			// The setting is compared as the string "true". Rows that are not followers are always
			// allowed non-camera inputs.
			bool allowNonCaseFollowInput = FrameWork.Versions.CLR.Access.Setting("/output_hw/secondary_outputs_allow_non_camera_inputs").Equals("true") || !isFollower;
			bool isOutputRow = model.OutputIndex.HasValue;

			// The column list resource that header bindings use, so a column's CustomLongName
			// shows even after it is renamed.
			ObjectDataProvider theColumnListSource = parent == null ? null : (ObjectDataProvider)parent.FindResource("TheColumnListSource");
			BooleanToVisibilityConverter booleanToVisibilityConverter = new BooleanToVisibilityConverter();
			// Replaces the header passed to AddMenuItem with a binding. Column sources bind to
			// ColumnList by column Id; column-less sources bind to DisplayName and are hidden
			// while Enabled is false.
			Action<MenuItem, Source> add = delegate (MenuItem menuItem, Source s)
			{
				if (parent == null || menuItem == null) return;

				if (s != null && s.Column != null)
				{
					Binding headerBinding = new Binding($"ColumnList[{s.Column.Id}].CustomLongName");
					headerBinding.Source = theColumnListSource;
					menuItem.SetBinding(MenuItem.HeaderProperty, headerBinding);
				}
				else if (s != null)
				{
					Binding headerBinding = new Binding("DisplayName");
					headerBinding.Source = s;
					menuItem.SetBinding(MenuItem.HeaderProperty, headerBinding);

					var visibilityBinding = new Binding("Enabled");
					visibilityBinding.Source = s;
					visibilityBinding.Converter = booleanToVisibilityConverter;
					menuItem.SetBinding(MenuItem.VisibilityProperty, visibilityBinding);
				}
			};

			// The Program, Clean and Preview buses that non-follower rows list first, keyed by bus
			// row with localized labels.
			var rows = new Dictionary<Rows, string>
			{
				{ Rows.program, Strings.Program },
				{ Rows.raw_key, Strings.OutputConfigPanel_ProgramClean },
				{ Rows.preview, Strings.Preview },
			};

			if (!isFollower)
			{
				foreach (var row in rows)
				{
					// IndexOf gives -1 when no source sits on that bus row, and SelectionChanged
					// ignores that index.
					Source s = sources.FirstOrDefault(x => x.Bus != null && x.Bus.Row == row.Key);
					int index = sources.IndexOf(s);
					add(combo.AddMenuItem(row.Value, index), s);
				}

				combo.AddSeperator();
			}

			Style itemWithSubMenuStyle = parent == null ? null : parent.TryFindResource("MenuItemWithGridSubMenu") as Style;

			bool isStreaming = model.StreamingIndex.HasValue;
			bool showReturnOptions = model.IsReturnOptions;
			// Streaming and return-option rows get no Inputs category. Return-option rows also
			// lose Media, Virtual Inputs, Frame Buffer and Follow, and streaming rows lose all of
			// these except Virtual Inputs, which follower rows lose instead.
			MenuItem mixerMenu = isStreaming || showReturnOptions ? null : combo.AddCategory(OutputConfigPanel.INPUT_MENU_HEADER);
			MenuItem mediaMenu = !allowNonCaseFollowInput || isStreaming || showReturnOptions ? null : combo.AddCategory(OutputConfigPanel.MEDIA_MENU_HEADER);
			MenuItem virtualInputsMenu = !allowNonCaseFollowInput || isFollower || showReturnOptions ? null : combo.AddCategory(OutputConfigPanel.VIRTUAL_INPUT_MENU_HEADER);
			MenuItem keyersMenu = !allowNonCaseFollowInput || isStreaming || showReturnOptions ? null : combo.AddCategory(OutputConfigPanel.FRAME_BUFFER_MENU_HEADER);
			MenuItem followMenu = isStreaming || showReturnOptions ? null : combo.AddCategory("Follow");
			// A custom image category exists only on rows that have a CaseDisplayIndex.
			if (parent != null) parent._customImageMenu = !isCaseFollow ? null : combo.AddCategory(OutputConfigPanel.CUSTOM_IMAGE_MENU_HEADER);

			// Each source is placed by the first matching branch. The loop index i is the tag, so
			// it must stay aligned with model.SourcesList.
			for (int i = 0; i < sources.Count; i++)
			{
				var s = sources[i];
				// Sources named "fx" in any letter case are never offered.
				if (s.InternalName.ToLower() == "fx")
					continue;

				// Each branch's condition matches the one that created its category above, so the
				// target menu is never null here. Media player columns go to the Virtual Inputs
				// category and virtual device columns to the Media category.
				if (!isStreaming & allowNonCaseFollowInput && !showReturnOptions && s.Column != null && s.Column.Type == ColumnType.FrameBuffer)
				{
					add(combo.AddMenuItem(s.DisplayName, keyersMenu, i), s);
				}
				else if (!isStreaming & allowNonCaseFollowInput && !showReturnOptions && !isFollower && s.Column != null && s.Column.Type == ColumnType.MediaPlayer)
				{
					add(combo.AddMenuItem(s.DisplayName, virtualInputsMenu, i), s);
				}
				else if (!isStreaming & allowNonCaseFollowInput && !showReturnOptions && s.Column != null && s.Column.Type == ColumnType.VirtualDevice)
				{
					add(combo.AddMenuItem(s.DisplayName, mediaMenu, i), s);
				}
				else if (!isStreaming && s.Column != null && !showReturnOptions && s.Column.Type == ColumnType.Input)
				{
					add(combo.AddMenuItem(s.DisplayName, mixerMenu, i), s);
				}
				else if (
					(isFollower && follows.Any(x => i == x))
					|| (!isFollower && !follows.Any(x => i == x))
					)
				{
					// This branch is reached by sources in FollowSourceIndices on follower rows,
					// and by sources outside it on other rows. "web_follow" is offered only when
					// OutputIndex is 3.
					if (string.Equals(s.InternalName, "web_follow", StringComparison.OrdinalIgnoreCase)
						&& (!model.OutputIndex.HasValue || model.OutputIndex.Value != 3))
						continue;

					// Sources on the Program, Clean or Preview rows were already listed first, so
					// they are skipped here.
					if (s.Bus == null || rows.All(x => s.Bus.Row != x.Key))
					{
						String displayName = s.InternalName;
						MenuItem menu = followMenu;
						// This check is case-sensitive on InternalName, while the switch below
						// lowercases it. Scopes and the clock are offered only on case display
						// rows.
						if ((displayName == "waveform" || displayName == "vectorscope" || displayName == "clock") &&
						   !isCaseFollow)
							continue;
						switch (displayName.ToLower())
						{
							case "me_preview":
								displayName = Strings.OutputConfigPanel_ME_Preview;
								break;
							case "me_program":
								displayName = Strings.OutputConfigPanel_ME_Program;
								break;
							case "web_follow":
								displayName = "Follow Web";
								break;
							// Black is placed at top level after a separator instead of under
							// Follow.
							case "black":
								combo.AddSeperator();
								menu = null;
								displayName = Strings.Black;
								break;
							case "clock":
								displayName = Strings.Clock;
								break;
							case "waveform":
								displayName = Strings.Waveform;
								break;
							case "vectorscope":
								displayName = Strings.Vectorscope;
								break;
						}

						// On return-option rows, names starting with "MIX " go at top level.
						if (showReturnOptions && displayName.StartsWith("MIX "))
						{
							MenuItem newMenu = combo.AddMenuItem(displayName, i);
							add(newMenu, s);
							// Follower rows preselect the first follow index unless the video
							// source was restored from saved state. follows[0] is safe here
							// because i matched an entry of follows.
							if (!model.DeserializedVideoSource && isFollower && i == follows[0])
								combo.SelectedItem = newMenu;
						}
						else
						{
							MenuItem newMenu = menu == null ? combo.AddMenuItem(displayName, i) : combo.AddMenuItem(displayName, menu, i);
							add(newMenu, s);
							if (!model.DeserializedVideoSource && isFollower && i == follows[0])
								combo.SelectedItem = newMenu;
						}
					}
				}
			}

			// The Clean toggle goes after all virtual inputs and writes back to model.MEClean
			// two-way.
			if (virtualInputsMenu != null)
			{
				combo.AddSeperator(virtualInputsMenu);
				MenuItem cleanMenu = combo.AddMenuItem("Clean", virtualInputsMenu, false);
				cleanMenu.IsCheckable = true;
				cleanMenu.SetBinding(MenuItem.IsCheckedProperty, new Binding("MEClean") { Source = model, Mode = BindingMode.TwoWay });
			}

			// Colour sources are appended under Follow only on output rows, with an empty header
			// and the source as tag. An item is preselected when _sourceName already holds its
			// "color:N" id, the same form SelectionChanged writes.
			if (followMenu != null & isOutputRow)
			{
				foreach (ColorInputSource source in ColorGroupInputs.Instance.ColorSources)
				{
					MenuItem menuItem = combo.AddMenuItem("", followMenu, source.Color, source);
					menuItem.IsCheckable = true;
					if (model._sourceName == string.Format("color:{0}", source.Index)) combo.SelectedItem = menuItem;
				}
			}

			if (isCaseFollow && parent != null && parent._customImageMenu != null)
			{
				// Rebuilt first, then the change handler is removed before being added, so
				// repeated calls keep only one subscription.
				parent.PopulateCustomImageMenu(combo);

				// Add custom image change handlers
				// Avoids attaching more than one of our the same handlers
				parent._customImageRecentPaths.LastPathsChanged -= parent.CustomImageLastPathsChanged;
				parent._customImageRecentPaths.LastPathsChanged += parent.CustomImageLastPathsChanged;
			}

			// Syncs the model and mix state with whatever item is selected now; IsLoading keeps
			// this from sending a macro shortcut during OnInitialized.
			if (parent != null) parent.SelectionChanged(combo, null);

			// These let other code reach the built items and the combo through the model.
			model.SourceItems = combo.Items;
			model.VideoSourceCombo = combo;

			// An Inputs category with more than 16 items switches to the grid submenu style when
			// that resource exists.
			if (mixerMenu != null && mixerMenu.Items.Count > 16 && itemWithSubMenuStyle != null)
				mixerMenu.Style = itemWithSubMenuStyle;
		}

        /// <summary>
        /// Clears and refills the custom image category from the recent paths and attaches a
        /// SelectedPathChanged handler. That handler finds the menu item whose Tag is the selected
        /// RecentPath by reference, selects it, and, when the row's case display iso is an
        /// IsoMonitorLayout, shows that image file on it.
        /// </summary>
        private void PopulateCustomImageMenu(HierarchicalCombo combo)
        {
            _caseDisplaySourceCombo = combo;
            combo.ClearCategory(_customImageMenu);

            _customImageRecentPaths.SelectedPathChanged += (s, e) =>
            {
                if (!_customImageRecentPaths.SelectedPath.IsBrowse && !_customImageRecentPaths.SelectedPath.IsSeparator)
                {
                    foreach (var o in _customImageMenu.Items)
                    {
                        if (o is MenuItem)
                        {
                            if (_customImageRecentPaths.SelectedPath == (o as MenuItem).Tag)
                            {
                                combo.SelectedItem = (o as MenuItem);
								if(model?.CaseDisplayIso is IsoMonitorLayout isoMonitorLayout)
                                isoMonitorLayout.SetImage(_customImageRecentPaths.SelectedPath.FullPath);
                                break;
                            }
                        }
                    }
                }
            };

            // Separator entries become WPF separators, the browse entry becomes a "Browse..."
            // item, and every other path becomes a checkable item labeled with its file name and
            // tagged with the RecentPath.
            foreach (RecentPath path in _customImageRecentPaths.LastPaths)
            {
                if (path.IsSeparator)
                {
                    _customImageMenu.Items.Add(new Separator());
                }
                else if (path.IsBrowse)
                {
                    var menuItem = _caseDisplaySourceCombo.AddMenuItem("Browse...", _customImageMenu, false, (ColorPack)null, path);
                    menuItem.Click += (s, e) =>
                    {
                        // Marking the click handled stops the routed Click there. The browse entry
                        // only becomes RecentPaths' selected path; the handler above ignores
                        // browse entries.
                        e.Handled = true;
                        RecentPath recentPathTag = (s as MenuItem)?.Tag as RecentPath;
                        _customImageRecentPaths.SelectedPath = recentPathTag;
                    };
                }
                else
                {
                    var menuItem = _caseDisplaySourceCombo.AddMenuItem(System.IO.Path.GetFileName(path.FullPath), _customImageMenu, path);
                    menuItem.Checked += (s, e) =>
                    {
                        RecentPath recentPathTag = (s as MenuItem)?.Tag as RecentPath;
                        _customImageRecentPaths.SelectedPath = recentPathTag;
                    };
                }
            }
        }

        /// <summary>
        /// Raised by the recent path list when its paths change, so the category always mirrors
        /// that list.
        /// </summary>
        private void CustomImageLastPathsChanged(object sender, EventArgs e)
        {
            PopulateCustomImageMenu(_caseDisplaySourceCombo);
        }

        /// <summary>
        /// Builds the audio source menu with string tags "master", "aux1"... and, unless onlyMain,
        /// "input1"... under an Inputs category. The combo is collapsed when audio is unsupported
        /// or the row has no audio.
        /// </summary>
        private void InitAudioCombo(HierarchicalCombo combo, bool onlyMain = false)
        {
            if (!Constants.SupportsAudio || !model.HasAudio)
            {
                combo.Visibility = Visibility.Collapsed;
                return;
            }
            else
            {
                combo.Visibility = Visibility.Visible;
            }

            // Tags stay plain strings, which SelectionChanged requires before it stores
            // AudioSource.
            combo.AddCategoryToItemTag = false;

            // With onlyMain the outputs are added at top level, because a null category means no
            // submenu.
            MenuItem categoryMenu = onlyMain ? null :combo.AddCategory("Outputs");

            combo.AddMenuItem("Master", categoryMenu, "master");
            
            for (int i = 0; i < Constants.NumberOfAuxAudios; i++)
            {
                // A single aux bus is labeled "AUX"; with several, they read "AUX 1", "AUX 2" and
                // so on, with tags "aux1", "aux2".
                string name = Constants.NumberOfAuxAudios == 1 
                    ? "AUX"
                    : string.Format("AUX {0}", i + 1);
                combo.AddMenuItem(name, categoryMenu, string.Format("aux{0}", i + 1));
            }

            if (model.IsReturnOptions)
            {
                combo.AddSeperator(categoryMenu);
                // The Mix Minus item's checked state comes from the audio output manager. Setting
                // IsChecked after the handlers are attached raises Checked, which updates
                // model.MixMinusEnabled, and IsLoading suppresses its shortcut during
                // initialization.
                model.MixMinusMenuItem = combo.AddNonSelectableMenuItem("Mix Minus", categoryMenu);
                model.MixMinusMenuItem.IsCheckable = true;
                model.MixMinusMenuItem.Checked += MixMinusMenuItem_Click;
                model.MixMinusMenuItem.Unchecked += MixMinusMenuItem_Click;
                model.MixMinusMenuItem.IsChecked = model.AudioOutputMgr.IsMixMinusEnabled("desktop_app_mix_minus");
            }
            
            if (onlyMain) return;

            categoryMenu = combo.AddCategory("Inputs");

            // One entry per IP audio input, tagged "input1", "input2" and so on.
            for (int i = 0; i < model.AudioOutputMgr.NumIpInputs; i++)
            {
                var item = combo.AddMenuItem("badname " + (i + 1), categoryMenu, string.Format("input{0}", i + 1));
                // Pads AudioInputNames so the indexed binding below always has an entry, e.g. with
                // two names and i = 3 it adds "goodname 3" and "goodname 4".
                while (!(model.AudioInputNames.Count > i))
                    model.AudioInputNames.Add("goodname " + (model.AudioInputNames.Count + 1));
                Binding b = new Binding()
                {
                    Path = new PropertyPath("[" + i + "]"),
                    Source = model.AudioInputNames,
                    Mode = BindingMode.OneWay
                };
                // The one-way binding replaces the header passed above with the name at index i,
                // and it follows later changes to that entry.
                BindingOperations.SetBinding(item, MenuItem.HeaderProperty, b);
            }

            SelectionChanged(combo, null);
        }

        /// <summary>
        /// Lists the model's signal type strings and optionally an Alpha toggle. The combo is
        /// collapsed when the row has no signal type, no output hardware exists, or nothing was
        /// added.
        /// </summary>
        private void InitSignalCombo(HierarchicalCombo combo)
        {
           
            if (!model.HasSignalType || !OutputConfigPanel.OutputHardwareExists)
            {
                combo.Visibility = Visibility.Collapsed;
                return;
            }

            combo.Visibility = Visibility.Visible;

            foreach (string signalTypeName in model.SignalTypeStrings)
            {
                combo.AddMenuItem(signalTypeName);
            }

            if (OutputConfigPanel.SupportsOutputAlpha)
            {
                combo.AddSeperator();
                // Not selectable as a signal type. It uses Click rather than Checked, so setting
                // IsChecked just below sends no shortcut.
                model.AlphaMenuItem = combo.AddNonSelectableMenuItem("Alpha", null);
                model.AlphaMenuItem.IsCheckable = true;
                model.AlphaMenuItem.Click += AlphaMenuItem_Click;
                model.AlphaMenuItem.IsChecked = model.IncludeAlpha;
            }

            if (combo.ItemsCount < 1)
                combo.Visibility = Visibility.Collapsed;
            else
                SelectionChanged(combo, null);
        }

        /// <summary>
        /// Stores the toggle in model.IncludeAlpha and, when not loading, sends include_alpha with
        /// the bool's string form "True" or "False".
        /// </summary>
        private void AlphaMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (model != null
                && menuItem != null)
            {
                if (model != null)
                {
                    model.IncludeAlpha = menuItem.IsChecked;
                    if (!model.IsLoading)
                    {
                        ShortcutEventArgs args = new ShortcutEventArgs();
                        args.ShortcutName = "set_output_config_settings";
                        args.SetValue("output_index", model.RowIndex);
                        args.SetValue("settings_name", "include_alpha");
                        args.SetValue("settings_value", menuItem.IsChecked.ToString());
                        Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
                    }
                }
            }
        }


        /// <summary>
        /// Attached to both Checked and Unchecked. It stores the state in model.MixMinusEnabled
        /// and, when not loading, sends mix_minus as "True" or "False".
        /// </summary>
        private void MixMinusMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (model == null
                || menuItem == null)
            {
                return;
            }

            model.MixMinusEnabled = menuItem.IsChecked;
            if (!model.IsLoading)
            {
                ShortcutEventArgs args = new ShortcutEventArgs();
                args.ShortcutName = "set_output_config_settings";
                args.SetValue("output_index", model.RowIndex);
                args.SetValue("settings_name", "mix_minus");
                args.SetValue("settings_value", menuItem.IsChecked.ToString());
                Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
            }

        }

        /// <summary>
        /// Rows without a connection type keep their layout slot while hidden, unless the panel is
        /// SDI only, in which case the combo collapses. With SDIOnly set, the items are still added
        /// but the combo stays collapsed.
        /// </summary>
        private void InitConnectionTypeCombo(HierarchicalCombo combo)
        {
            if (!model.HasConnectionType)
            {
                combo.Visibility = OutputConfigPanel.SDIOnly
                    ? Visibility.Collapsed
                    : Visibility.Hidden;
                return;
            }

            if (OutputConfigPanel.SDIOnly)
                combo.Visibility = Visibility.Collapsed;

            // These strings are the tags that SelectionChanged compares against "component".
            string[] connectionTypes = { 
                    "component",
                    "y/c" };

            foreach (var connectionType in connectionTypes)
            {
                combo.AddMenuItem(ConnectionFormat.GetConnectionTypeFirendlyName(connectionType), connectionType);
            }
            SelectionChanged(combo, null);
        }


        /// <summary>
        /// Builds the rotation menu from OutputConfigPanel.Rotations with each RotationType as its
        /// tag. A StartCat opens a category that collects items until an EndCat, and MenuBreak adds
        /// a separator inside it.
        /// </summary>
        private void InitRotationCombo(HierarchicalCombo combo)
        {
            if (!model.OutputIndex.HasValue) // Display Only Supports Rotation 
            {
                combo.Visibility = Visibility.Collapsed;
                return;
            }

            MenuItem menu = null;
            foreach (OutputConfigPanel.RotationType rotation in OutputConfigPanel.Rotations)
            {
                if (!string.IsNullOrEmpty(rotation.StartCat))
                    menu = combo.AddCategory(rotation.StartCat);

                MenuItem item = combo.AddMenuItem(rotation.Name, menu, rotation);
                if (!string.IsNullOrEmpty(rotation.IconResource))
                {
                    // When the named template exists, the text header is replaced by a templated
                    // icon whose DataContext is the rotation name.
                    var template = this.TryFindResource(rotation.IconResource) as ControlTemplate;
                    if (template != null)
                        item.Header = new ContentControl()
                        {
                            DataContext = rotation.Name,
                            Template = template,
                            VerticalAlignment = VerticalAlignment.Stretch,
                            HorizontalAlignment = HorizontalAlignment.Stretch
                        };
                }

                if (rotation.AppendOverlapMenu)
                {
                    combo.AddSeperator(menu);
                    MenuItem overlap = combo.AddMenuItem(Strings.Overlap, menu, false);
                    // The Overlap binding has no Source, so it resolves against the item's data
                    // context, two-way.
                    overlap.SetBinding(MenuItem.IsCheckedProperty, new Binding("Overlap") { Mode = BindingMode.TwoWay });
                    overlap.Checked += OverlapMenuItem_CheckedChanged;
                    overlap.Unchecked += OverlapMenuItem_CheckedChanged;
                }

                // EndCat takes priority, so a rotation that both ends a category and asks for a
                // break gets no separator.
                if (rotation.EndCat)
                    menu = null;
                else if (rotation.MenuBreak)
                    combo.AddSeperator(menu);
            }

            SelectionChanged(combo, null);
        }

        /// <summary>
        /// Sends the rotation shortcut with an overlap flag instead of a value. It reads the row
        /// from DataContext each time and, unlike the other senders, is not gated by IsLoading.
        /// </summary>
        private void OverlapMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            String shortcutName = "set_output_config_rotation";
            OutputConfigRow model = this.DataContext as OutputConfigRow;
            if (model == null) return;
            ShortcutEventArgs args = new ShortcutEventArgs();
            args.ShortcutName = shortcutName;

            args.SetValue("output_index", model.RowIndex);
            args.SetValue("overlap", model.Overlap);

            Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
        }
    }
}
