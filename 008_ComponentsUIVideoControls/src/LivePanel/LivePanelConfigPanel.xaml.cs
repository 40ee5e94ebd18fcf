/*
 * Drives an editor for the buttons of a live panel grid, one preset and one grid slot at a time.
 * Assigning TheLivePanelData or CurrentPresetSelectionIndex resets the editor through
 * InitPresetChange, and pressing any grid button selects that slot. Both paths end in
 * SetupBindings, which binds the editor controls to the slot object that GetActivePresetSlot
 * returns for the current preset and slot indices. Most handlers look up that same slot again and
 * write one property into it, so every edit depends on the two indices these paths keep. Macro
 * menus are rebuilt from ConfigurationManager on Initialized and Loaded, and closing the host
 * Popup saves the preset name and calls SaveToSession.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Components.UI.Controls;
using Components.UI.Macros;
using Components.UI.WindowedControls;
using Components.UI.Styles;
using System.Windows.Input;

namespace Components.UI.VideoControls.LivePanel
{
    /// <summary>
    /// User control for configuring live panel
    /// </summary>
    public partial class LivePanelConfigPanel : UserControl
    {
        #region "Public Properties"

        /// <summary>
        /// Each of the four Width*Visibility and four Height*Visibity strings holds a Visibility
        /// name, "Visible" or "Collapsed", and starts as "Visible". SetupBindings is the only code
        /// in this class that rewrites them. It does so on every rebind, based on how many matrix
        /// indexes the current slot spans. Width1Visibility is set to "Visible" in every branch.
        /// </summary>
        public static readonly DependencyProperty Width1VisibilityProperty = DependencyProperty.Register("Width1Visibility", typeof(string), typeof(LivePanelConfigPanel), new PropertyMetadata("Visible"));
        public string Width1Visibility
        {
            get
            {
                return (string)GetValue(Width1VisibilityProperty);
            }
            set
            {
                SetValue(Width1VisibilityProperty, value);
            }
        }

        /// <summary>
        /// Set to "Visible" when GetIndexesForSpanningCol returns one or more indexes for the
        /// current slot, and to "Collapsed" when it returns none.
        /// </summary>
        public static readonly DependencyProperty Width2VisibilityProperty = DependencyProperty.Register("Width2Visibility", typeof(string), typeof(LivePanelConfigPanel), new PropertyMetadata("Visible"));
        public string Width2Visibility
        {
            get
            {
                return (string)GetValue(Width2VisibilityProperty);
            }
            set
            {
                SetValue(Width2VisibilityProperty, value);
            }
        }

        /// <summary>
        /// Set to "Visible" when the slot's spanning column count is 2 or more.
        /// </summary>
        public static readonly DependencyProperty Width3VisibilityProperty = DependencyProperty.Register("Width3Visibility", typeof(string), typeof(LivePanelConfigPanel), new PropertyMetadata("Visible"));
        public string Width3Visibility
        {
            get
            {
                return (string)GetValue(Width3VisibilityProperty);
            }
            set
            {
                SetValue(Width3VisibilityProperty, value);
            }
        }

        /// <summary>
        /// Set to "Visible" only for a spanning column count of 3 or more, because the default
        /// branch treats larger counts like 3.
        /// </summary>
        public static readonly DependencyProperty Width4VisibilityProperty = DependencyProperty.Register("Width4Visibility", typeof(string), typeof(LivePanelConfigPanel), new PropertyMetadata("Visible"));
        public string Width4Visibility
        {
            get
            {
                return (string)GetValue(Width4VisibilityProperty);
            }
            set
            {
                SetValue(Width4VisibilityProperty, value);
            }
        }

        /// <summary>
        /// Row counterpart of Width1Visibility. SetupBindings sets it to "Visible" in every branch
        /// of the row switch.
        /// </summary>
        public static readonly DependencyProperty Height1VisibityProperty = DependencyProperty.Register("Height1Visibity", typeof(string), typeof(LivePanelConfigPanel), new PropertyMetadata("Visible"));
        public string Height1Visibity
        {
            get
            {
                return (string)GetValue(Height1VisibityProperty);
            }
            set
            {
                SetValue(Height1VisibityProperty, value);
            }
        }

        /// <summary>
        /// Set to "Visible" when GetIndexesForSpanningRow returns at least one index for the
        /// current slot.
        /// </summary>
        public static readonly DependencyProperty Height2VisibityProperty = DependencyProperty.Register("Height2Visibity", typeof(string), typeof(LivePanelConfigPanel), new PropertyMetadata("Visible"));
        public string Height2Visibity
        {
            get
            {
                return (string)GetValue(Height2VisibityProperty);
            }
            set
            {
                SetValue(Height2VisibityProperty, value);
            }
        }

        /// <summary>
        /// Set to "Visible" when the row count is 2 or more.
        /// </summary>
        public static readonly DependencyProperty Height3VisibityProperty = DependencyProperty.Register("Height3Visibity", typeof(string), typeof(LivePanelConfigPanel), new PropertyMetadata("Visible"));
        public string Height3Visibity
        {
            get
            {
                return (string)GetValue(Height3VisibityProperty);
            }
            set
            {
                SetValue(Height3VisibityProperty, value);
            }
        }

        /// <summary>
        /// Set to "Visible" when the row count is 3 or more, including the default branch.
        /// </summary>
        public static readonly DependencyProperty Height4VisibityProperty = DependencyProperty.Register("Height4Visibity", typeof(string), typeof(LivePanelConfigPanel), new PropertyMetadata("Visible"));
        public string Height4Visibity
        {
            get
            {
                return (string)GetValue(Height4VisibityProperty);
            }
            set
            {
                SetValue(Height4VisibityProperty, value);
            }
        }

        /// <summary>
        /// -1 means no preset is chosen yet. SavePresetName skips that value, and
        /// PresetNameTextBox_TextChanged then writes no numbered preset name. Any index above 7 is
        /// ignored by both in the same way.
        /// </summary>
        private int _currentPresetSelectionIndex = -1;
        public int CurrentPresetSelectionIndex
        {
            get
            {                
                return _currentPresetSelectionIndex;
            }
            set
            {
                _currentPresetSelectionIndex = value;
                LivePanelButtonGridUserControl.CurrentPresetSelectionIndex = CurrentPresetSelectionIndex;
                // With no data there is nothing to bind, so only the grid's index is updated. The
                // TheLivePanelData setter runs InitPresetChange itself once data arrives.
                if (TheLivePanelData !=null)
                {
                    InitPresetChange();
                }
            }
        }

        /// <summary>
        /// Used as the index into the grid's ListOfLivePanelToggleButton and as the slot argument
        /// of GetActivePresetSlot. It starts at 0, the first slot in that list.
        /// </summary>
        private int _currentSlotSelectionIndex;
        public int CurrentSlotSelectionIndex
        {
            get
            {

                return _currentSlotSelectionIndex;
            }
            // Only stores the slot and mirrors it to the grid. It does not rebind; callers such as
            // Tbtn_PreviewMouseDown call SetupBindings themselves.
            set
            {
                _currentSlotSelectionIndex = value;
                LivePanelButtonGridUserControl.CurrentSlotSelectionIndex = CurrentSlotSelectionIndex;
            }
        }

        /// <summary>
        /// Backing field that SetupBindings and the span handlers read directly. It is also handed
        /// to the grid control, both by the setter and at the end of SetupBindings.
        /// </summary>
        private LivePanelData _livePanelData;
        public LivePanelData TheLivePanelData
        {
            get { return _livePanelData; }
            // Order matters here. The grid gets the preset index first, then the data, and only
            // then InitPresetChange. InitPresetChange calls SetupBindings, which
            // dereferences _livePanelData with no null check, so assigning null here throws.
            set { LivePanelButtonGridUserControl.CurrentPresetSelectionIndex = CurrentPresetSelectionIndex; _livePanelData = LivePanelButtonGridUserControl.TheLivePanelData = value; InitPresetChange(); }
        }

        #endregion

        #region "Private Members"

        /// <summary>
        /// Set once the save handler has been attached to the parent Popup's Closed event. Loaded
        /// can fire more than once, and this flag keeps the handler from being attached again.
        /// </summary>
        bool m_closeEventRegistered = false;
        /// <summary>
        /// True only while TheLivePanelConfigPanel_Loaded rebuilds the macro menus. Both macro
        /// SelectedItemChanged handlers return early while it is set, so the selection changes made
        /// while filling the menus are not written into the slot.
        /// </summary>
        bool _loading = false;
        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        public LivePanelConfigPanel()
        {
            // The palette setting picks the theme folder of the shared brush dictionary. For
            // example, a value of X loads /Components.UI.Styles;Component/X/Brushes-Shared.xaml,
            // and a null or empty setting falls back to the Onyx folder. The dictionary is merged
            // into Application.Current.Resources, so every panel constructed adds its own entry
            // there.
            string themeID = FrameWork.Versions.CLR.Access.Setting("/user_interface/palette");
            if (!string.IsNullOrEmpty(themeID))
            {
                Application.Current.Resources.MergedDictionaries.Add(
                    Application.LoadComponent(
                    new Uri(String.Format(@"/Components.UI.Styles;Component/{0}/Brushes-Shared.xaml", themeID), UriKind.Relative)) as ResourceDictionary);
            }
            else
            {
                Application.Current.Resources.MergedDictionaries.Add(
                    Application.LoadComponent(
                    new Uri(String.Format(@"/Components.UI.Styles;Component/Onyx/Brushes-Shared.xaml"), UriKind.Relative)) as ResourceDictionary);
            }

            // The brushes are merged before InitializeComponent so that resources the XAML looks
            // up while loading are already present.
            InitializeComponent();
            
            // IsSelected marks the slot being edited. It is separate from IsChecked, which this
            // panel uses to preview a slot's alternate state while the alternate tab is shown.
            LivePanelButtonGridUserControl.IsInConfigureMode = true;
            LivePanelButtonGridUserControl.ToggleButton_01.IsSelected = true;

            // Every grid button gets the preview handler, so a press on any slot selects it for
            // editing.
            LivePanelButtonGridUserControl.ListOfLivePanelToggleButton.ForEach(tbtn=> {
                tbtn.PreviewMouseDown += Tbtn_PreviewMouseDown;
            });

            // Only the two background pickers are hooked for picked images here. The text colour
            // pickers are hooked through their swatch popups in SetupBindings.
            NormalStateButtonColorPicker.ImageSourcePickedEvent += NormalStateButtonColorPicker_ImageSourcePickedEvent;
            AlternateStateButtonColorPicker.ImageSourcePickedEvent += AlternateStateButtonColorPicker_ImageSourcePickedEvent;
        }

        #region "Initialization"
        /// <summary>
        /// Resets the editor for a newly chosen preset and rebinds it. Setting the tab to 0 can
        /// raise ButtonStateTabControl_SelectionChanged, which unchecks the current slot's button.
        /// The loop then unchecks any other button left in the alternate preview, so every slot of
        /// the new preset shows its normal state. _livePanelData must be set before this runs,
        /// because SetupBindings uses it directly.
        /// </summary>
        private void InitPresetChange()
        {
            // Set the first slot as default as the user is editing a new preset
            ButtonStateTabControl.SelectedIndex = 0;

            // Reset all live panel btn selections to not selected
            LivePanelButtonGridUserControl.ListOfLivePanelToggleButton.Where(tbtn => tbtn.IsChecked == true).ForEach(tbtn => {
                tbtn.IsChecked = false;
            });

            SetupBindings();     
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when index lies outside the button list. Callers pass
        /// CurrentSlotSelectionIndex.
        /// </summary>
        private LivePanelToggleButton GetCurrentBtn(int index)
        {
            return LivePanelButtonGridUserControl.ListOfLivePanelToggleButton[index];
        }
        #endregion

        #region "Event handlers"

        /// <summary>
        /// Selects a slot. The pressed button's position in ListOfLivePanelToggleButton becomes the
        /// slot index, and the editor is rebound to that slot. The tab then follows the button's
        /// current IsChecked state, so a button currently previewing its alternate state opens tab
        /// 1.
        /// </summary>
        private void Tbtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var tbtn = sender as LivePanelToggleButton;
            tbtn.IsSelected = true;
            var theIndex = LivePanelButtonGridUserControl.ListOfLivePanelToggleButton.IndexOf(tbtn);
            // The slot index must be stored before SetupBindings and UpdateMacroSelection, because
            // both read CurrentSlotSelectionIndex to find the slot.
            CurrentSlotSelectionIndex = theIndex;
            SetupBindings();
            UpdateMacroSelection();

            // Background images are loaded into the pickers here and in the tab handler, not in
            // SetupBindings.
            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (liveBtnData != null)
            {                              
                AlternateStateButtonColorPicker.BackgroundImageSource = liveBtnData.ImageONSource;
                NormalStateButtonColorPicker.BackgroundImageSource = liveBtnData.ImageOFFSource;               
            }

            // If the computed tab equals the current one, no SelectionChanged fires and IsChecked
            // stays as it is. Otherwise the tab handler sets IsChecked to the same value it was
            // read from.
            ButtonStateTabControl.SelectedIndex = tbtn.IsChecked == true ? 1 : 0;
            // Called after SetupBindings so the swatch highlight matches the colours just
            // bound.
            InitColorPickerSelection();
            // Marking the press handled means handlers further along the route that skip handled
            // events never see it.
            e.Handled = true;
        }



        /// <summary>
        /// Tab 0 edits the normal state and any other tab edits the alternate state. The current
        /// slot's grid button is checked to preview the alternate look while that tab is shown. The
        /// slot lookup below dereferences TheLivePanelData, so the tab must not change before data
        /// is assigned.
        /// </summary>
        private void ButtonStateTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tabControl = sender as NormalizedTabControl;
            GetCurrentBtn(CurrentSlotSelectionIndex).IsChecked= tabControl.SelectedIndex != 0;

            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (liveBtnData == null) return;

            AlternateStateButtonColorPicker.BackgroundImageSource = liveBtnData.ImageONSource;
            NormalStateButtonColorPicker.BackgroundImageSource = liveBtnData.ImageOFFSource;
        }       

        /// <summary>
        /// Runs when the alternate-state background swatch popup closes. A picked colour replaces
        /// any image: the slot's ON image source and path are cleared, the reverse of
        /// AlternateStateButtonColorPicker_ImageSourcePickedEvent. Closing with ColourPicked still
        /// null changes nothing.
        /// </summary>
        private void On_ColorPickerSwatchesPopup_Closed(object sender, EventArgs e)
        {
            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);

            if (AlternateStateButtonColorPicker.ColourPicked == null || liveBtnData == null) return;
            liveBtnData.TButtonOnBackground = AlternateStateButtonColorPicker.ColourPicked;
            
            AlternateStateButtonColorPicker.BackgroundImageSource = null;
            liveBtnData.ImageONSource = null;
            liveBtnData.ImageONSourcePath = null;
        }

        /// <summary>
        /// Choosing an image for the alternate state stores the image and its path, sets the
        /// background brush to black and clears the picker's swatch selection. The slot then holds
        /// an image rather than a colour.
        /// </summary>
        private void AlternateStateButtonColorPicker_ImageSourcePickedEvent(object sender, ProcessImageSourceEventArgs e)
        {
            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (liveBtnData == null) return;

            liveBtnData.ImageONSource = e.TheImageSource;
            liveBtnData.ImageONSourcePath = e.ImageSourcePath;
            liveBtnData.TButtonOnBackground = System.Windows.Media.Brushes.Black;
            AlternateStateButtonColorPicker.ClearSelection();
            AlternateStateButtonColorPicker.ColourPicked = null;
        }

        /// <summary>
        /// Normal-state counterpart of On_ColorPickerSwatchesPopup_Closed. It writes
        /// TButtonOffBackground and clears the OFF image fields.
        /// </summary>
        private void Off_ColorPickerSwatchesPopup_Closed(object sender, EventArgs e)
        {
            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);

            if (NormalStateButtonColorPicker.ColourPicked == null || liveBtnData == null) return;

            liveBtnData.TButtonOffBackground = NormalStateButtonColorPicker.ColourPicked;
            
            NormalStateButtonColorPicker.BackgroundImageSource = null;
            liveBtnData.ImageOFFSource = null;
            liveBtnData.ImageOFFSourcePath = null;
        }

        /// <summary>
        /// Normal-state counterpart of the alternate image handler, filling the OFF image fields
        /// and TButtonOffBackground.
        /// </summary>
        private void NormalStateButtonColorPicker_ImageSourcePickedEvent(object sender, ProcessImageSourceEventArgs e)
        {           
                var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (liveBtnData == null) return;

                liveBtnData.ImageOFFSource = e.TheImageSource;
                liveBtnData.ImageOFFSourcePath = e.ImageSourcePath;
                liveBtnData.TButtonOffBackground = System.Windows.Media.Brushes.Black;
                NormalStateButtonColorPicker.ClearSelection();
                NormalStateButtonColorPicker.ColourPicked = null;
        }

        /// <summary>
        /// Highlights, in each background picker, the swatch that matches the slot's stored brush.
        /// It returns early when there is no data or no slot, so Loaded can call it before any data
        /// is assigned.
        /// </summary>
        private void InitColorPickerSelection()
        {
            if (TheLivePanelData == null) return;

            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (liveBtnData == null) return;

            AlternateStateButtonColorPicker.ForceSelection(liveBtnData.TButtonOnBackground);

            NormalStateButtonColorPicker.ForceSelection(liveBtnData.TButtonOffBackground);
        }



        /// <summary>
        /// Rebuilds the macro menus with _loading set, so the selection changes made while filling
        /// them are not written back to the slot. It then refreshes the swatch highlight.
        /// </summary>
        private void TheLivePanelConfigPanel_Loaded(object sender, RoutedEventArgs e)
        {
            _loading = true;
            UpdateButtonHierarchy();
            _loading = false;
            InitColorPickerSelection();

            // The parent must be a Popup when this first runs, because its Closed event is used
            // directly. Closing it, including through CloseButton_Click, saves the name typed in
            // the preset box and then calls SaveToSession(true) on the data.
            if (!m_closeEventRegistered)
            {
                m_closeEventRegistered = true;

                (this.Parent as Popup).Closed += (c, d) =>
                {
                    SavePresetName();

                    if (TheLivePanelData != null)
                        TheLivePanelData.SaveToSession(true);
                };
            }
        }

        /// <summary>
        /// Also fills the macro menus when the control initializes. _loading is not set here, so if
        /// TheLivePanelData is still null, the SelectedItemChanged handlers return at their null
        /// check instead.
        /// </summary>
        private void TheLivePanelConfigPanel_Initialized(object sender, EventArgs e)
        {
            UpdateButtonHierarchy();
        }

        /// <summary>
        /// Only closes the host popup; saving is done by the Closed handler attached in
        /// TheLivePanelConfigPanel_Loaded. Nothing happens if the parent is not a Popup.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            var popup = this.Parent as Popup;
            if (popup != null) popup.IsOpen = false;
        }

        /// <summary>
        /// Updates the macro selections for the On and Off state
        /// </summary>
        private void UpdateButtonHierarchy()
        {
            // Both combos are cleared and refilled with the same entries in the same order. That
            // lets the duplicate checks look only at NormalStateMacroComboBox while the alternate
            // combo stays in step.
            NormalStateMacroComboBox.Clear();
            AlternateStateMacroComboBox.Clear();

            // Favorites go in first, as top-level items. A favorite whose Identifier already
            // appears as a top-level item's Tag is skipped, so a favorite listed twice gives one
            // entry.
            foreach (var macro in ConfigurationManager.Favorites)
            {
                // Redundancy check
                var containsItem = false;
                foreach (MenuItem item in NormalStateMacroComboBox.Items)
                {
                    // The separator and the [none] item are added only after these loops, because
                    // [none] carries a string Tag that this Guid cast could not handle.
                    if ((containsItem = macro.Identifier == (Guid)item.Tag))
                    {
                        break;
                    }
                }
                if (containsItem) continue;

                NormalStateMacroComboBox.AddMenuItem(macro.Name, macro.Identifier);
                AlternateStateMacroComboBox.AddMenuItem(macro.Name, macro.Identifier);
            }

            // Controllers take one of two shapes. A Group is added as a single top-level item,
            // like a favorite. A non-group with children becomes a category, with its children
            // added under it in both combos. A non-group without children adds nothing.
            foreach (var device in ConfigurationManager.Controllers)
            {
                var containsItem = false;
                
                if (device.Type == ElementType.Group) // if the device is a group we can process it as an category/parent
                {
                    // Redundancy check
                    foreach (MenuItem item in NormalStateMacroComboBox.Items)
                    {
                        if ((containsItem = device.Identifier == (Guid)item.Tag))
                        {
                            break;
                        }
                    }
                    if (containsItem) continue;


                    NormalStateMacroComboBox.AddMenuItem(device.Name, device.Identifier);
                    AlternateStateMacroComboBox.AddMenuItem(device.Name, device.Identifier);
                }
                else if (device.Children.Count > 0) // the device is not a group and has children. we can process it as category/parent
                {
                    // Each combo gets its own category object, and each child must go into the
                    // matching one: subMenu for the normal combo and subMenu2 for the alternate.
                    var subMenu = NormalStateMacroComboBox.AddCategory(device.Name);
                    var subMenu2 = AlternateStateMacroComboBox.AddCategory(device.Name);

                    // Duplicate children are detected only within this category, by comparing
                    // Identifier with the Guid Tag of the MenuItem entries already under subMenu.
                    // Entries of other types are passed over by the is check.
                    foreach (var macro in device.Children)
                    {
                        // Redundancy check
                        foreach (var item in subMenu.Items)
                        {
                            if(item is MenuItem)
                            {
                                var _item = (MenuItem)item;
                                if ((containsItem = macro.Identifier == (Guid)_item.Tag))
                                {
                                    break;
                                }
                            }                            
                        }
                        if (containsItem) continue;


                        NormalStateMacroComboBox.AddMenuItem(macro.Name, subMenu, macro.Identifier);
                        AlternateStateMacroComboBox.AddMenuItem(macro.Name, subMenu2, macro.Identifier);
                    }
                }
            }

            // The separator and the [none] entry close both lists. [none] carries the string
            // "[none]" as its value. FindValue("[none]") in UpdateMacroSelection locates it, and
            // the SelectedItemChanged handlers store it as the slot's state.
            NormalStateMacroComboBox.AddSeperator();
            NormalStateMacroComboBox.AddMenuItem("[none]", "[none]");
            AlternateStateMacroComboBox.AddSeperator();
            AlternateStateMacroComboBox.AddMenuItem("[none]", "[none]");
            NormalStateMacroComboBox.SuperimposedLable = null;
            AlternateStateMacroComboBox.SuperimposedLable = null;
            // With the lists rebuilt, the selection is restored from the slot. During Loaded,
            // _loading is still true here, so these index changes are not written back.
            UpdateMacroSelection();
        }

        /// <summary>
        /// Updates the UI selections in the macro components for the On/Off state
        /// </summary>
        private void UpdateMacroSelection()
        {
            // SelectedOnEvent falls back to "[none]", so this branch covers every case except an
            // empty OnState string. A slot flagged IsMaacroOnStateNone shows [none] whatever
            // OnState holds. Otherwise the stored text is either "[none]" or a Guid's ToString
            // text, which new Guid parses back for FindValue; any other text makes the Guid
            // constructor throw FormatException.
            if (!string.IsNullOrEmpty(SelectedOnEvent))
            {
                var liveBtnData = TheLivePanelData?.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (liveBtnData != null && liveBtnData.IsMaacroOnStateNone)
                {
                    NormalStateMacroComboBox.SelectedIndex = NormalStateMacroComboBox.FindValue("[none]");
                }
                else
                {
                    if(SelectedOnEvent == "[none]")
                        NormalStateMacroComboBox.SelectedIndex = NormalStateMacroComboBox.FindValue("[none]");
                    else
                        NormalStateMacroComboBox.SelectedIndex = NormalStateMacroComboBox.FindValue(new Guid(SelectedOnEvent));
                }

            }
            else
            {
                // An empty OnState keeps the current choice, falling back to [none] only when
                // nothing is selected (index -1).
                if (NormalStateMacroComboBox.SelectedIndex == -1)
                    NormalStateMacroComboBox.SelectedIndex = NormalStateMacroComboBox.FindValue("[none]");
            }

            // The same rules apply to OffState in AlternateStateMacroComboBox. The early return
            // comes at the end of the method, so it skips nothing else.
            if (!string.IsNullOrEmpty(SelectedOffEvent))
            {
                var liveBtnData = TheLivePanelData?.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (liveBtnData != null && liveBtnData.IsMacroOffStateNone)
                {
                    AlternateStateMacroComboBox.SelectedIndex = AlternateStateMacroComboBox.FindValue("[none]");
                    return;
                }

                if (SelectedOffEvent == "[none]")
                    AlternateStateMacroComboBox.SelectedIndex = AlternateStateMacroComboBox.FindValue("[none]");
                else
                    AlternateStateMacroComboBox.SelectedIndex = AlternateStateMacroComboBox.FindValue(new Guid(SelectedOffEvent));

            }
            else
            {
                if (AlternateStateMacroComboBox.SelectedIndex == -1)
                    AlternateStateMacroComboBox.SelectedIndex = AlternateStateMacroComboBox.FindValue("[none]");
            }
        }

        /// <summary>
        /// Checking the two-state box lets the current slot's grid button toggle. The slot's
        /// IsTwoStateMode value comes through the binding made in SetupBindings.
        /// </summary>
        private void TwoStateButtonCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            var liveToggleItem = LivePanelButtonGridUserControl.ListOfLivePanelToggleButton.ElementAt(CurrentSlotSelectionIndex);
            liveToggleItem.IsToggleable = true;
        }

        /// <summary>
        /// Unchecking also returns the editor to tab 0. The tab handler then unchecks the grid
        /// button, so a one-state button is not left showing its alternate state.
        /// </summary>
        private void TwoStateButtonCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            var liveToggleItem = LivePanelButtonGridUserControl.ListOfLivePanelToggleButton.ElementAt(CurrentSlotSelectionIndex);
            liveToggleItem.IsToggleable = false;

            ButtonStateTabControl.SelectedIndex = 0;
        }

        /// <summary>
        /// Updates the bound macro ID for the "On" state
        /// </summary>   
        private void NormalStateMacroComboBox_SelectedItemChanged(object sender, EventArgs e)
        {
            // Skipped while the menus are rebuilt in Loaded, and before any data is assigned.
            if (_loading) return;
            if (TheLivePanelData == null) return;

            var control = sender as HierarchicalCombo;
            if (control == null) return;

            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            MenuItem selectedItem = control.SelectedItem;

            if (selectedItem != null && liveBtnData != null)
            {
                // The macros object is created if missing before the state is assigned.
                if (liveBtnData.TheeLivePanelBtnMacros == null)
                {
                    liveBtnData.TheeLivePanelBtnMacros = new LivePanelButtonMacros();
                }

                // The Tag is a Guid for macro and device entries and the string "[none]" for the
                // [none] entry. ToString turns either into text that UpdateMacroSelection can read
                // back, and the none flag is true only for the [none] entry. This combo fills
                // OnState.
                liveBtnData.OnState = selectedItem.Tag.ToString();
                liveBtnData.IsMaacroOnStateNone = selectedItem.Tag.ToString() == "[none]";
            }
        }

        /// <summary>
        /// Mirror of the normal-state handler, but this combo fills OffState and
        /// IsMacroOffStateNone.
        /// </summary>
        private void AlternateStateMacroComboBox_SelectedItemChanged(object sender, EventArgs e)
        {
            if (_loading) return;
            if (TheLivePanelData == null) return;

            var control = sender as HierarchicalCombo;
            if (control == null) return;

            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            MenuItem selectedItem = control.SelectedItem;

            if (selectedItem != null && liveBtnData != null)
            {

                if (liveBtnData.TheeLivePanelBtnMacros == null)
                {
                    liveBtnData.TheeLivePanelBtnMacros = new LivePanelButtonMacros();
                }

                liveBtnData.OffState = selectedItem.Tag.ToString();
                liveBtnData.IsMacroOffStateNone = selectedItem.Tag.ToString() == "[none]";
            }
        }

        /// <summary>
        /// Saves the name of the currently selected preset
        /// </summary>
        void SavePresetName()
        {
            var tBox = PresetNameTextBox;
            // Copies the name box into the numbered preset name for indices 0 to 7; for example,
            // index 2 writes Preset3Name. Index -1 and any other index write nothing. Each name is
            // compared first, so an unchanged name is not written again.
            if (TheLivePanelData != null && CurrentPresetSelectionIndex != -1)
            {
                switch (CurrentPresetSelectionIndex)
                {
                    case 0:
                        if (TheLivePanelData.Preset1Name != tBox.Text)
                            TheLivePanelData.Preset1Name = tBox.Text;
                        
                        break;

                    case 1:

                        if (TheLivePanelData.Preset2Name != tBox.Text)
                            TheLivePanelData.Preset2Name = tBox.Text;
                        
                        break;

                    case 2:
                        if (TheLivePanelData.Preset3Name != tBox.Text)
                            TheLivePanelData.Preset3Name = tBox.Text;

                        break;

                    case 3:
                        if (TheLivePanelData.Preset4Name != tBox.Text)
                            TheLivePanelData.Preset4Name = tBox.Text;

                        break;

                    case 4:
                        if (TheLivePanelData.Preset5Name != tBox.Text)
                            TheLivePanelData.Preset5Name = tBox.Text;

                        break;

                    case 5:
                        if (TheLivePanelData.Preset6Name != tBox.Text)
                            TheLivePanelData.Preset6Name = tBox.Text;

                        break;

                    case 6:
                        if (TheLivePanelData.Preset7Name != tBox.Text)
                            TheLivePanelData.Preset7Name = tBox.Text;

                        break;

                    case 7:
                        if (TheLivePanelData.Preset8Name != tBox.Text)
                            TheLivePanelData.Preset8Name = tBox.Text;

                        break;
                    default:
                        break;
                }
            }
        }


        /// <summary>
        /// Subscribes to all the new preset data of the new preset slot selected
        /// </summary>
        void SetupBindings()
        {            
            // Looks up the slot at CurrentPresetSelectionIndex and CurrentSlotSelectionIndex. When
            // it is null, nothing is rebound and the controls keep their current bindings and
            // values.
            var liveBtnData = _livePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);

            if (liveBtnData != null)
            {
 
                // The name box binds to the data's ActivePreset rather than to the slot, so it
                // stays the same across all slots of one preset. Its TextChanged handler copies
                // the text into the numbered preset name.
                var binding = new Binding("ActivePreset") { Source = _livePanelData };
                PresetNameTextBox.SetBinding(TextBox.TextProperty, binding);


                binding = new Binding("IsTwoStateMode") { Source = liveBtnData };
                TwoStateButtonCheckbox.SetBinding(ToggleButton.IsCheckedProperty, binding);

                binding = new Binding("TButtonOffLabel") { Source = liveBtnData };
                NormalStateLabelTextBox.SetBinding(TextBox.TextProperty, binding);


                binding = new Binding("TButtonOnLabel") { Source = liveBtnData };
                AlternateStateLabelTextBox.SetBinding(TextBox.TextProperty, binding);

                // Each colour picker is bound to its slot brush and is also given the current
                // value directly.
                binding = new Binding("TButtonOnBackground") { Source = liveBtnData };
                AlternateStateButtonColorPicker.SetBinding(ColorPicker.ColourPickedProperty, binding);
                AlternateStateButtonColorPicker.ColourPicked = liveBtnData.TButtonOnBackground;

                binding = new Binding("TButtonOffBackground") { Source = liveBtnData };
                NormalStateButtonColorPicker.SetBinding(ColorPicker.ColourPickedProperty, binding);
                NormalStateButtonColorPicker.ColourPicked= liveBtnData.TButtonOffBackground ;
                           

                binding = new Binding("TextONColour") { Source = liveBtnData };
                AlternateStateTextColorPicker.SetBinding(ColorPicker.ColourPickedProperty, binding);
                AlternateStateTextColorPicker.ColourPicked = liveBtnData.TextONColour;

                binding = new Binding("TextOFFColour") { Source = liveBtnData };
                NormalStateTextColorPicker.SetBinding(ColorPicker.ColourPickedProperty, binding);
                NormalStateTextColorPicker.ColourPicked = liveBtnData.TextOFFColour;


                // binding_Initial is the grid button for the current slot. The weight, style,
                // decoration and alignment bindings below target that button: the ...Toggled
                // properties take the ON values and the plain properties take the OFF values.
                // Values written into the slot therefore reach the preview button.
                var binding_Initial = LivePanelButtonGridUserControl.ListOfLivePanelToggleButton.ElementAt(CurrentSlotSelectionIndex);

                binding = new Binding("ONFontWeight") { Source = liveBtnData };
                binding_Initial.SetBinding(LivePanelToggleButton.FontWeightToggledProperty, binding);
                // Setting IsChecked on the style toggles can raise their Checked or Unchecked
                // handlers, which write the same value back into the slot.
                AlternateStateTextBoldToggleButton.IsChecked = (liveBtnData.ONFontWeight == FontWeights.Bold);

                binding = new Binding("OFFFontWeight") { Source = liveBtnData };
                binding_Initial.SetBinding(Control.FontWeightProperty, binding);
                NormalStateTextBoldToggleButton.IsChecked = (liveBtnData.OFFFontWeight == FontWeights.Bold);


                binding = new Binding("ONTextStyle") { Source = liveBtnData };
                binding_Initial.SetBinding(LivePanelToggleButton.FontStyleToggledProperty, binding);
                AlternateStateTextItalicToggleButton.IsChecked = (liveBtnData.ONTextStyle == FontStyles.Italic);

                binding = new Binding("OFFTextStyle") { Source = liveBtnData };
                binding_Initial.SetBinding(Control.FontStyleProperty, binding);
                NormalStateTextItalicToggleButton.IsChecked = (liveBtnData.OFFTextStyle == FontStyles.Italic);


                binding = new Binding("ONTextUnderline") { Source = liveBtnData };
                binding_Initial.SetBinding(LivePanelToggleButton.TextDecorationsToggledProperty, binding);
                // Underline counts as on whenever the decoration collection is not null. This
                // matches the Checked handlers, which store TextDecorations.Underline, and the
                // Unchecked handlers, which store null.
                AlternateStateTextUnderlineToggleButton.IsChecked = (liveBtnData.ONTextUnderline != null);

                binding = new Binding("OFFTextUnderline") { Source = liveBtnData };
                binding_Initial.SetBinding(LivePanelToggleButton.TextDecorationsNormalProperty, binding);
                NormalStateTextUnderlineToggleButton.IsChecked = (liveBtnData.OFFTextUnderline != null);


                // Button size boxes (columanspan and rowspan)

                binding = new Binding("ColumnSpan") { Source = liveBtnData, Mode = BindingMode.OneWay };
                ButtonWidthComboBox.SetBinding(ComboBox.TextProperty, binding);
                // The span binds one way into the combo text, and the index is also set from the
                // number. For example, a ColumnSpan the helper reads as 2 selects index 1. Setting
                // SelectedIndex raises ButtonWidthComboBox_SelectionChanged, which writes the span
                // back to the matrix and the slot. A number of 0 gives index -1, which leaves the
                // combo with no selection.
                ButtonWidthComboBox.SelectedIndex = ControlsHelper.ExtractNumbersAsInt(liveBtnData.ColumnSpan) - 1;

                binding = new Binding("RowSpan") { Source = liveBtnData, Mode = BindingMode.OneWay };
                ButtonHeightComboBox.SetBinding(ComboBox.TextProperty, binding);
                // Same mapping for the height combo and RowSpan: a helper result of 3 selects
                // index 2.
                ButtonHeightComboBox.SelectedIndex = ControlsHelper.ExtractNumbersAsInt(liveBtnData.RowSpan) - 1;


                // Alignment reaches the preview button through these bindings. The alignment radio
                // buttons are set by hand further down.
                binding = new Binding("ONHorizontalText") { Source = liveBtnData };
                binding_Initial.SetBinding(LivePanelToggleButton.HorizontalTextAlignmentToggledProperty, binding);

                binding = new Binding("OFFHorizontalText") { Source = liveBtnData };
                binding_Initial.SetBinding(LivePanelToggleButton.HorizontalTextAlignmentProperty, binding);


                binding = new Binding("ONVerticalText") { Source = liveBtnData };
                binding_Initial.SetBinding(LivePanelToggleButton.VerticalTextAlignmentToggledProperty, binding);

                binding = new Binding("OFFVerticalText") { Source = liveBtnData };
                binding_Initial.SetBinding(LivePanelToggleButton.VerticalTextAlignmentProperty, binding);



                ////// INIT TEXT POPUP STATE SIZING ///////////////////////////////////////////////////

                // Normal state init
                var grid = NormalStateTextSizeTogglePopup.Child as Grid;
                // Each text-size popup is expected to hold a Grid whose first StackPanel contains
                // exactly three radio buttons, ordered small, medium and large. Any other layout
                // leaves the radios untouched.
                if (grid != null && grid.Children.Count > 0 && grid.Children.OfType<StackPanel>().Count() > 0)
                {
                    var radioButtonsNormal = grid.Children.OfType<StackPanel>().First().Children.OfType<RadioButton>().ToList();

                    // Only the exact sizes 12, 16 and 20 map to radio buttons; any other stored
                    // size leaves the previous check in place. Checking a radio raises its Checked
                    // handler, which compares before writing, so the slot is left unchanged.
                    if (radioButtonsNormal.Count == 3)
                        switch (liveBtnData.OFFTextSize)
                        {
                            case 12.0:
                                radioButtonsNormal[0].IsChecked = true;

                                break;
                            case 16.0:
                                radioButtonsNormal[1].IsChecked = true;

                                break;
                            case 20.0:
                                radioButtonsNormal[2].IsChecked = true;

                                break;
                        }
                }

                // On State Init
                var grid2 = AlternateStateTextSizeTogglePopup.Child as Grid;
                if (grid2 != null && grid2.Children.Count > 0 && grid2.Children.OfType<StackPanel>().Count() > 0)
                {
                    var radioButtons = grid2.Children.OfType<StackPanel>().First().Children.OfType<RadioButton>().ToList();

                    if (radioButtons.Count == 3)
                        switch (liveBtnData.ONTextSize)
                        {
                            case 12.0:
                                radioButtons[0].IsChecked = true;

                                break;
                            case 16.0:
                                radioButtons[1].IsChecked = true;

                                break;
                            case 20.0:
                                radioButtons[2].IsChecked = true;

                                break;
                        }
                }



                ////// END TEXT POPUP STATE SIZING ///////////////////////////////////////////////////


                // ALIGN TEXT Normal
                switch (liveBtnData.OFFHorizontalText)
                {
                    // Stretch and any other value fall to default and leave the radio group as it
                    // was.
                    case HorizontalAlignment.Left:
                        NormalStateAlignTextLeftRadioButton.IsChecked = true;
                        break;
                    case HorizontalAlignment.Center:
                        NormalStateAlignTextCenterRadioButton.IsChecked = true;
                        break;
                    case HorizontalAlignment.Right:
                        NormalStateAlignTextRightRadioButton.IsChecked = true;
                        break;
                    default:
                        break;
                }

                // ALIGN TEXT On
                switch (liveBtnData.ONHorizontalText)
                {
                    case HorizontalAlignment.Left:
                        AlternateStateAlignTextLeftHorizontalRadioButton.IsChecked = true;
                        break;
                    case HorizontalAlignment.Center:
                        AlternateStateAlignTextCenterHorizontallyRadioButton.IsChecked = true;
                        break;
                    case HorizontalAlignment.Right:
                        AlternateStateAlignTextRightHorizontalRadioButton.IsChecked = true;
                        break;
                    default:
                        break;
                }


                // ALIGN TEXT Normal
                switch (liveBtnData.OFFVerticalText)
                {
                    case System.Windows.VerticalAlignment.Top:
                        NormalStateAlignTextTopVerticalRadioButton.IsChecked = true;
                        break;
                    case System.Windows.VerticalAlignment.Center:
                        NormalStateAlignTextCenterVerticallyRadioButton.IsChecked = true;
                        break;
                    case System.Windows.VerticalAlignment.Bottom:
                        NormalStateAlignTextBottomVerticalRadioButton.IsChecked = true;
                        break;
                    default:
                        break;
                }

                // ALIGN TEXT On
                switch (liveBtnData.ONVerticalText)
                {
                    case System.Windows.VerticalAlignment.Top:
                        AlternateStateAlignTextTopVerticalRadioButton.IsChecked = true;
                        break;
                    case System.Windows.VerticalAlignment.Center:
                        AlternateStateAlignTextCenterVerticallyRadioButton.IsChecked = true;
                        break;
                    case System.Windows.VerticalAlignment.Bottom:
                        AlternateStateAlignTextBottomVerticalRadioButton.IsChecked = true;
                        break;
                    default:
                        break;
                }

                // Removing before adding keeps exactly one subscription per popup, even though
                // SetupBindings runs on every slot selection. Without the removal, each rebind
                // would add another handler, and one popup close would write the colour several
                // times.
                NormalStateButtonColorPicker.ColorPickerSwatchesPopup.Closed -= Off_ColorPickerSwatchesPopup_Closed;
                NormalStateButtonColorPicker.ColorPickerSwatchesPopup.Closed += Off_ColorPickerSwatchesPopup_Closed;

                AlternateStateButtonColorPicker.ColorPickerSwatchesPopup.Closed -= On_ColorPickerSwatchesPopup_Closed;
                AlternateStateButtonColorPicker.ColorPickerSwatchesPopup.Closed += On_ColorPickerSwatchesPopup_Closed;

                NormalStateTextColorPicker.ColorPickerSwatchesPopup.Closed -= Off_Text_ColorPickerSwatchesPopup_Closed;
                NormalStateTextColorPicker.ColorPickerSwatchesPopup.Closed  += Off_Text_ColorPickerSwatchesPopup_Closed;

                AlternateStateTextColorPicker.ColorPickerSwatchesPopup.Closed -= On_Text_ColorPickerSwatchesPopup_Closed;
                AlternateStateTextColorPicker.ColorPickerSwatchesPopup.Closed += On_Text_ColorPickerSwatchesPopup_Closed;

               
                // Also set directly. This can raise the checkbox's Checked or Unchecked handler,
                // which updates IsToggleable on the current grid button and, when unchecked,
                // returns to tab 0.
                TwoStateButtonCheckbox.IsChecked = liveBtnData.IsTwoStateMode;

                #region "Button rows and cols matrix visibility"


                // The number of indexes GetIndexesForSpanningCol returns for the current slot
                // decides which width choices are shown. A count of 0 shows only Width1, 1 shows
                // Width1 and Width2, 2 shows three, and 3 or more show all four.
                var index_This = _livePanelData.TheMatrix.GetIndexesForSpanningCol(CurrentSlotSelectionIndex);

                switch (index_This.Count)
                {
                    case 0:
                        this.Width1Visibility = "Visible";
                        this.Width2Visibility = "Collapsed";
                        this.Width3Visibility = "Collapsed";
                        this.Width4Visibility = "Collapsed";
                        break;
                    case 1:
                        this.Width1Visibility = "Visible";
                        this.Width2Visibility = "Visible";
                        this.Width3Visibility = "Collapsed";
                        this.Width4Visibility = "Collapsed";
                        break;
                    case 2:
                        this.Width1Visibility = "Visible";
                        this.Width2Visibility = "Visible";
                        this.Width3Visibility = "Visible";
                        this.Width4Visibility = "Collapsed";
                        break;
                    case 3:
                        this.Width1Visibility = "Visible";
                        this.Width2Visibility = "Visible";
                        this.Width3Visibility = "Visible";
                        this.Width4Visibility = "Visible";
                        break;
                    default:
                        this.Width1Visibility = "Visible";
                        this.Width2Visibility = "Visible";
                        this.Width3Visibility = "Visible";
                        this.Width4Visibility = "Visible";
                        break;
                }


                // The row switch uses the same rule, driven by GetIndexesForSpanningRow and the
                // Height*Visibity properties.
                var index_This2 = _livePanelData.TheMatrix.GetIndexesForSpanningRow(CurrentSlotSelectionIndex);

                switch (index_This2.Count)
                {
                    case 0:
                        this.Height1Visibity = "Visible";
                        this.Height2Visibity = "Collapsed";
                        this.Height3Visibity = "Collapsed";
                        this.Height4Visibity = "Collapsed";
                        break;
                    case 1:
                        this.Height1Visibity = "Visible";
                        this.Height2Visibity = "Visible";
                        this.Height3Visibity = "Collapsed";
                        this.Height4Visibity = "Collapsed";
                        break;
                    case 2:
                        this.Height1Visibity = "Visible";
                        this.Height2Visibity = "Visible";
                        this.Height3Visibity = "Visible";
                        this.Height4Visibity = "Collapsed";
                        break;
                    case 3:
                        this.Height1Visibity = "Visible";
                        this.Height2Visibity = "Visible";
                        this.Height3Visibity = "Visible";
                        this.Height4Visibity = "Visible";
                        break;
                  default:
                        this.Height1Visibity = "Visible";
                        this.Height2Visibity = "Visible";
                        this.Height3Visibity = "Visible";
                        this.Height4Visibity = "Visible";
                        break;
                }





                // Assign the panel data onto the live panel
                LivePanelButtonGridUserControl.TheLivePanelData = _livePanelData;

                #endregion
            }
        }

        /// <summary>
        /// Makes required updates to the selected slot (liveBtnData) when the combo box selection changes
        /// </summary>
        private void ButtonWidthComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // AddedItems is empty when the selection is cleared, for example when SetupBindings
            // sets index -1, so nothing is written then. Only ComboBoxItem entries whose content
            // is a string are accepted.
            if (_livePanelData == null || e.AddedItems.Count == 0) return;                        

            var comboBoxItem = e.AddedItems[0] as ComboBoxItem;
            if (comboBoxItem == null) return;

            var textValue = comboBoxItem.Content as string;
            if (textValue == null) return;

            if (TheLivePanelData != null)
            {
                // The matrix gets the numeric span and the slot keeps the item's text. For
                // example, an item reading 3 sets a matrix span of whatever the helper extracts,
                // here 3, and stores "3" in ColumnSpan. A slot must exist for the current indices
                // here.
                _livePanelData.TheMatrix.SetMatrixSlotColumnSpan(CurrentSlotSelectionIndex, ControlsHelper.ExtractNumbersAsInt(textValue));
                _livePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex).ColumnSpan = textValue;
            }
        }

        /// <summary>
        /// Makes required updates to the selected slot (liveBtnData) when the combo box selection changes
        /// </summary>
        private void ButtonHeightComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Row counterpart of the width handler: it updates the matrix row span and the slot's
            // RowSpan text under the same rules.
            if (_livePanelData == null || e.AddedItems.Count ==0) return;

            var comboBoxItem = e.AddedItems[0] as ComboBoxItem;
            if (comboBoxItem == null) return;

            var textValue = comboBoxItem.Content as string;
            if (textValue == null) return;

            if (TheLivePanelData != null)
            {
                _livePanelData.TheMatrix.SetMatrixSlotRowSpan(CurrentSlotSelectionIndex, ControlsHelper.ExtractNumbersAsInt(textValue));
                _livePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex).RowSpan = textValue;
            }
        }


        /// <summary>
        /// Copies the alternate text colour into the slot when its swatch popup closes; the
        /// subscription is made in SetupBindings. Unlike the background handler, a null
        /// ColourPicked is stored as it is.
        /// </summary>
        private void On_Text_ColorPickerSwatchesPopup_Closed(object sender, EventArgs e)
        {
            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (liveBtnData == null) return;
            liveBtnData.TextONColour = AlternateStateTextColorPicker.ColourPicked;
        }

        /// <summary>
        /// Normal-state counterpart, writing TextOFFColour.
        /// </summary>
        private void Off_Text_ColorPickerSwatchesPopup_Closed(object sender, EventArgs e)
        {
            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (liveBtnData == null) return;
            liveBtnData.TextOFFColour = NormalStateTextColorPicker.ColourPicked;
        }

        /// <summary>
        /// Each style toggle handler writes one property of the current slot: Checked stores the
        /// bold, italic or underline value, and Unchecked stores the plain one. All of them need
        /// TheLivePanelData to be assigned.
        /// </summary>
        private void NormalStateTextBoldToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (liveBtnData == null) return;

            liveBtnData.OFFFontWeight = FontWeights.Bold;
        }
        private void NormalStateTextBoldToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (liveBtnData == null) return;

            liveBtnData.OFFFontWeight = FontWeights.Normal;
        }


        private void AlternateStateTextBoldToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (liveBtnData == null) return;

            liveBtnData.ONFontWeight = FontWeights.Bold;
        }
        private void AlternateStateTextBoldToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (liveBtnData == null) return;

            liveBtnData.ONFontWeight = FontWeights.Normal;
        }



        private void NormalStateTextItalicToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (liveBtnData == null) return;

            liveBtnData.OFFTextStyle = FontStyles.Italic;
        }
        private void NormalStateTextItalicToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (liveBtnData == null) return;

            liveBtnData.OFFTextStyle = FontStyles.Normal;
        }


        private void AlternateStateTextItalicToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (liveBtnData == null) return;

            liveBtnData.ONTextStyle = FontStyles.Italic;
        }
        private void AlternateStateTextItalicToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (liveBtnData == null) return;

            liveBtnData.ONTextStyle = FontStyles.Normal;
        }



        /// <summary>
        /// Underline is stored as the TextDecorations.Underline collection and removed by storing
        /// null, which SetupBindings reads back as unchecked.
        /// </summary>
        private void AlternateStateTextUnderlineToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (liveBtnData == null) return;

            liveBtnData.ONTextUnderline = TextDecorations.Underline;
        }
        private void AlternateStateTextUnderlineToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (liveBtnData == null) return;

            liveBtnData.ONTextUnderline = null;
        }

        private void NormalStateTextUnderlineToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (liveBtnData == null) return;

            liveBtnData.OFFTextUnderline = TextDecorations.Underline;
        }
        private void NormalStateTextUnderlineToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (liveBtnData == null) return;

            liveBtnData.OFFTextUnderline = null;
        }



        /// <summary>
        /// No null check on the slot. These handlers also fire when SetupBindings checks a
        /// size radio button during rebinding, which rewrites the same value. That is why the value
        /// is compared before it is written.
        /// </summary>
        private void NormalStateTextSizeSmall_Checked(object sender, RoutedEventArgs e)
        {
            // The values 12, 16 and 20 are the same ones SetupBindings maps back to the three
            // radio buttons, so a size set here is shown again on the next rebind.
            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (liveBtnData.OFFTextSize != 12.0) liveBtnData.OFFTextSize = 12.0;
            NormalStateTextSizeToggleButton.IsChecked = false;
        }
        /// <summary>
        /// Unchecked writes nothing, because the radio newly checked in the same group has already
        /// written its size.
        /// </summary>
        private void NormalStateTextSizeSmall_Unchecked(object sender, RoutedEventArgs e)
        {
            NormalStateTextSizeToggleButton.IsChecked = false;
        }

        private void NormalStateTextSizeMedium_Checked(object sender, RoutedEventArgs e)
        {            
            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (liveBtnData.OFFTextSize != 16.0) liveBtnData.OFFTextSize = 16.0;
            NormalStateTextSizeToggleButton.IsChecked = false;
        }
        private void NormalStateTextSizeMedium_Unchecked(object sender, RoutedEventArgs e)
        {
            NormalStateTextSizeToggleButton.IsChecked = false;
        }

        private void NormalStateTextSizeLarge_Checked(object sender, RoutedEventArgs e)
        {
            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (liveBtnData.OFFTextSize != 20.0) liveBtnData.OFFTextSize = 20.0;
            NormalStateTextSizeToggleButton.IsChecked = false;
        }
        private void NormalStateTextSizeLarge_Unchecked(object sender, RoutedEventArgs e)
        {
            NormalStateTextSizeToggleButton.IsChecked = false;
        }



        /// <summary>
        /// Alternate-state sizes go to ONTextSize, using the same 12, 16 and 20 values.
        /// </summary>
        private void AlternateStateTextSizeSmall_Checked(object sender, RoutedEventArgs e)
        {
            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (liveBtnData.ONTextSize != 12.0) liveBtnData.ONTextSize = 12.0;
            AlternateStateTextSizeToggleButton.IsChecked = false;
        }
        private void AlternateStateTextSizeSmall_Unchecked(object sender, RoutedEventArgs e)
        {
            AlternateStateTextSizeToggleButton.IsChecked = false;
        }

        private void AlternateStateTextSizeMedium_Checked(object sender, RoutedEventArgs e)
        {
            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (liveBtnData.ONTextSize != 16.0) liveBtnData.ONTextSize = 16.0;
            AlternateStateTextSizeToggleButton.IsChecked = false;
        }
        private void AlternateStateTextSizeMedium_Unchecked(object sender, RoutedEventArgs e)
        {
            AlternateStateTextSizeToggleButton.IsChecked = false;
        }

        private void AlternateStateTextSizeLarge_Checked(object sender, RoutedEventArgs e)
        {           
            var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (liveBtnData.ONTextSize != 20.0) liveBtnData.ONTextSize = 20.0;
            AlternateStateTextSizeToggleButton.IsChecked = false;
        }
        private void AlternateStateTextSizeLarge_Unchecked(object sender, RoutedEventArgs e)
        {
            AlternateStateTextSizeToggleButton.IsChecked = false;
        }


        /// <summary>
        /// The value is compared before it is written, so the rebind in SetupBindings, which
        /// checks these radio buttons, does not raise a change notification for an unchanged value.
        /// The empty Unchecked handlers need no action, because the Checked handler in the same
        /// group does the write.
        /// </summary>
        private void NormalStateAlignTextLeftRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (liveBtnData != null)
                {
                    if (liveBtnData.OFFHorizontalText != HorizontalAlignment.Left)
                        liveBtnData.OFFHorizontalText = HorizontalAlignment.Left;
                }
            }
        }
        private void NormalStateAlignTextLeftRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            
        }

     

        private void NormalStateAlignTextCenterHorizontallyRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (liveBtnData != null)
                {
                    if (liveBtnData.OFFHorizontalText != HorizontalAlignment.Center)
                        liveBtnData.OFFHorizontalText = HorizontalAlignment.Center;
                }
            }
        }
        private void NormalStateAlignTextCenterHorizontallyRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
           
        }



        private void NormalStateAlignTextRightRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (liveBtnData != null)
                {
                    if (liveBtnData.OFFHorizontalText != HorizontalAlignment.Right)
                        liveBtnData.OFFHorizontalText = HorizontalAlignment.Right;
                }
            }
        }
        private void NormalStateAlignTextRightRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
           
        }


        /// <summary>
        /// Alternate-state horizontal handlers follow the same compare-then-write rule and write
        /// ONHorizontalText.
        /// </summary>
        private void AlternateStateAlignTextLeftRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (liveBtnData != null)
                {
                    if (liveBtnData.ONHorizontalText != HorizontalAlignment.Left)
                        liveBtnData.ONHorizontalText = HorizontalAlignment.Left;
                }
            }
        }
        private void AlternateStateAlignTextLeftRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
           
        }



        private void AlternateStateAlignTextCenterHorizontallyRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (liveBtnData != null)
                {
                    if (liveBtnData.ONHorizontalText != HorizontalAlignment.Center)
                        liveBtnData.ONHorizontalText = HorizontalAlignment.Center;
                }
            }
        }
        private void AlternateStateAlignTextCenterHorizontallyRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            
        }



        private void AlternateStateAlignTextRightRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (liveBtnData != null)
                {
                    if (liveBtnData.ONHorizontalText != HorizontalAlignment.Right)
                        liveBtnData.ONHorizontalText = HorizontalAlignment.Right;
                }
            }
        }
        private void AlternateStateAlignTextRightRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Normal-state vertical handlers write OFFVerticalText. Stretch has no radio button, so it
        /// can only come from stored data.
        /// </summary>
        private void NormalStateAlignTextTopVerticalRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (liveBtnData != null)
                {
                    if (liveBtnData.OFFVerticalText != System.Windows.VerticalAlignment.Top)
                        liveBtnData.OFFVerticalText = System.Windows.VerticalAlignment.Top;
                }
            }
        }
        private void NormalStateAlignTextTopVerticalRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            
        }



        private void NormalStateAlignTextCenterVerticallyRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (liveBtnData != null)
                {
                    if (liveBtnData.OFFVerticalText != System.Windows.VerticalAlignment.Center)
                        liveBtnData.OFFVerticalText = System.Windows.VerticalAlignment.Center;
                }
            }
        }
        private void NormalStateAlignTextCenterVerticallyRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
           
        }



        private void NormalStateAlignTextBottomVerticalRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (liveBtnData != null)
                {
                    if (liveBtnData.OFFVerticalText != System.Windows.VerticalAlignment.Bottom)
                        liveBtnData.OFFVerticalText = System.Windows.VerticalAlignment.Bottom;
                }
            }
        }
        private void NormalStateAlignTextBottomVerticalRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            
        }


        /// <summary>
        /// Alternate-state vertical handlers write ONVerticalText with the same comparison.
        /// </summary>
        private void AlternateStateAlignTextTopVerticalRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (liveBtnData != null)
                {
                    if (liveBtnData.ONVerticalText != System.Windows.VerticalAlignment.Top)
                        liveBtnData.ONVerticalText = System.Windows.VerticalAlignment.Top;
                }
            }
        }
        private void AlternateStateAlignTextTopVerticalRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
           
        }



        private void AlternateStateAlignTextCenterVerticallyRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (liveBtnData != null)
                {
                    if (liveBtnData.ONVerticalText != System.Windows.VerticalAlignment.Center)
                        liveBtnData.ONVerticalText = System.Windows.VerticalAlignment.Center;
                }
            }
        }
        private void AlternateStateAlignTextCenterVerticallyRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            
        }



        private void AlternateStateAlignTextBottomVerticalRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (liveBtnData != null)
                {
                    if (liveBtnData.ONVerticalText != System.Windows.VerticalAlignment.Bottom)
                        liveBtnData.ONVerticalText = System.Windows.VerticalAlignment.Bottom;
                }
            }
        }
        private void AlternateStateAlignTextBottomVerticalRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// The label boxes are also bound to the slot's labels, so the text may already equal the
        /// slot value when this fires. The comparison skips writing it a second time.
        /// </summary>
        private void AlternateStateLabelTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (liveBtnData != null)
                {
                    if (liveBtnData.TButtonOnLabel != AlternateStateLabelTextBox.Text)
                        liveBtnData.TButtonOnLabel = AlternateStateLabelTextBox.Text;
                }
            }
        }

        /// <summary>
        /// The normal-state label box writes TButtonOffLabel in the same way.
        /// </summary>
        private void NormalStateLabelTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var liveBtnData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (liveBtnData != null)
                {
                    if (liveBtnData.TButtonOffLabel != NormalStateLabelTextBox.Text)
                        liveBtnData.TButtonOffLabel = NormalStateLabelTextBox.Text;
                }
            }
        }

        /// <summary>
        /// Updates the bound preset name information
        /// </summary>
        private void PresetNameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Setting IgnoreUpdating on the data turns this handler off completely, including the
            // ActivePreset write.
            if (TheLivePanelData == null || TheLivePanelData.IgnoreUpdating)
                return;

            // Past the guard, ActivePreset follows the box, and then only the current preset's
            // numbered name is updated; for example, index 4 writes Preset5Name. An index of -1 or
            // above 7 updates ActivePreset alone.
            TheLivePanelData.ActivePreset = PresetNameTextBox.Text;

            if (CurrentPresetSelectionIndex == 0 && TheLivePanelData.Preset1Name != PresetNameTextBox.Text)
            {
                TheLivePanelData.Preset1Name = PresetNameTextBox.Text;
                return;
            }

            if (CurrentPresetSelectionIndex == 1 && TheLivePanelData.Preset2Name != PresetNameTextBox.Text)
            {
                TheLivePanelData.Preset2Name = PresetNameTextBox.Text;
                return;
            }

            if (CurrentPresetSelectionIndex == 2 && TheLivePanelData.Preset3Name != PresetNameTextBox.Text)
            {
                TheLivePanelData.Preset3Name = PresetNameTextBox.Text;
                return;
            }

            if (CurrentPresetSelectionIndex == 3 && TheLivePanelData.Preset4Name != PresetNameTextBox.Text)
            {
                TheLivePanelData.Preset4Name = PresetNameTextBox.Text;
                return;
            }

            if (CurrentPresetSelectionIndex == 4 && TheLivePanelData.Preset5Name != PresetNameTextBox.Text)
            {
                TheLivePanelData.Preset5Name = PresetNameTextBox.Text;
                return;
            }

            if (CurrentPresetSelectionIndex == 5 && TheLivePanelData.Preset6Name != PresetNameTextBox.Text)
            {
                TheLivePanelData.Preset6Name = PresetNameTextBox.Text;
                return;
            }

            if (CurrentPresetSelectionIndex == 6 && TheLivePanelData.Preset7Name != PresetNameTextBox.Text)
            {
                TheLivePanelData.Preset7Name = PresetNameTextBox.Text;
                return;
            }

            if (CurrentPresetSelectionIndex == 7 && TheLivePanelData.Preset8Name != PresetNameTextBox.Text)
            {
                TheLivePanelData.Preset8Name = PresetNameTextBox.Text;
                return;
            }
        }
        #endregion

        #region " Bindings "

        /// <summary>
        /// Returns the currently selected macro identifier for "On" state
        /// </summary>
        public string SelectedOnEvent
        {
            // Returns "[none]" when there is no data, no slot or a null OnState.
            // UpdateMacroSelection therefore sees an empty value only when OnState is the empty
            // string.
            get
            {
                
                var liveBtnData = TheLivePanelData?.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                return liveBtnData?.OnState ?? "[none]";
            }
        }

        /// <summary>
        /// Returns the currently selected macro identifier for "Off" state
        /// </summary>
        public string SelectedOffEvent
        {
            // Off-state counterpart, reading OffState with the same "[none]" fallback.
            get
            {
             
                var liveBtnData = TheLivePanelData?.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                return liveBtnData?.OffState ?? "[none]";
            }
        }

        #endregion
    }
}
