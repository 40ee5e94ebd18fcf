/*
 * Drives a grid of LivePanelToggleButton children from a LivePanelData model. Setting
 * TheLivePanelData calls SetupData, which binds each slot's StringData for the current preset to
 * the button at the same index, applies that slot's row and column spans, collapses the buttons a
 * span covers, and subscribes to the model's change notifications. A later ActivePreset
 * notification reruns SetupData, and a ColumnSpan or RowSpan notification recomputes the spans. In
 * configure mode, pressing a button only selects it and records its slot index; otherwise Checked
 * and Unchecked fire the slot's macros and copy the checked state to every registered grid on the
 * same preset, with a static flag so the copies fire no macros. Each instance adds itself to a
 * static list at construction or Load and removes itself on Unload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using Components.UI.Controls;

namespace Components.UI.VideoControls.LivePanel
{
    /// <summary>
    /// Interaction logic for LivePanelButtonGrid.xaml
    /// </summary>
    public partial class LivePanelButtonGrid : UserControl
    {
        /// <summary>
        /// Index into _listOfLivePanelToggleButton of the selected slot.
        /// TheLivePanelData_PropertyChanged uses it to find the slot that notifications are
        /// compared against, and SetupData skips this button when it resets selection and
        /// visibility.
        /// </summary>
        private int _currentSlotSelectionIndex = 0;

        /// <summary>
        /// A value of -1 means no preset has been chosen yet. SetupData then adopts the model's
        /// active preset, and ToggleButton_PreviewMouseDown ignores presses while the value is
        /// still -1.
        /// </summary>
        private int _currentPresetSelectionIndex = -1;

        private LivePanelData _livePanelData;

        public int CurrentPresetSelectionIndex
        {
            get
            {
                return _currentPresetSelectionIndex;
            }
            set
            {
                _currentPresetSelectionIndex = value;
            }
        }

        public int CurrentSlotSelectionIndex
        {
            get
            {
                return _currentSlotSelectionIndex;
            }
            set
            {
                _currentSlotSelectionIndex = value;
            }
        }

        /// <summary>
        /// Assigning runs SetupData at once, which dereferences the value and the cached button
        /// list, so the value must not be null.
        /// </summary>
        public LivePanelData TheLivePanelData
        {
            get => _livePanelData;
            set
            {
                _livePanelData = value;
                SetupData();
            }
        }

        /// <summary>
        /// Rebuilds the buttons for the current preset. Checked/Unchecked handlers are detached
        /// first so that setting IsChecked below cannot fire macros or sync other grids, and they
        /// are attached again at the end. Because each PropertyChanged handler is removed before it
        /// is added, repeated calls leave exactly one subscription per source.
        /// </summary>
        private void SetupData()
        {
            // Only a call made while the index is still -1 adopts the model's active preset. After
            // that the stored index is kept, even when SetupData reruns because ActivePreset
            // changed.
            if (CurrentPresetSelectionIndex == -1)
            {
                CurrentPresetSelectionIndex = TheLivePanelData.GetActivePreset();
            }

            UnhookToggleButtons();

            // Clears selection and restores visibility on every button except the selected slot,
            // undoing collapses left by an earlier span layout. The selected button keeps its
            // current IsSelected and Visibility.
            _listOfLivePanelToggleButton.Select((x, ii) => new { TGB = x, Index = ii }).ForEach(tb =>
            {
                if (tb.Index != CurrentSlotSelectionIndex)
                {
                    tb.TGB.IsSelected = false;
                    tb.TGB.Visibility = Visibility.Visible;
                }
            });

            Binding lBinding = null;
            // A slot with no data for this preset is skipped and keeps whatever bindings and spans
            // it already had.
            foreach (int ii in Enumerable.Range(0, LivePanelData.Slots))
            {
                StringData _current = _livePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, ii);
                if (_current != null)
                {
                    var targetToggleButton = _listOfLivePanelToggleButton.ElementAt(ii);
                    // In configure mode the checked state is left alone, because a toggle there
                    // only moves the selection.
                    if (IsInConfigureMode == false)
                    {
                        targetToggleButton.IsChecked = _current.CurrentCheckedState;
                    }
                    // Each property pair is bound the same way: the ON value goes to the button's
                    // Toggled property and the OFF value to the normal one. The binding Source is
                    // the slot's StringData object itself, not the DataContext.
                    lBinding = new Binding("IsTwoStateMode") { Source = _current };
                    targetToggleButton.SetBinding(LivePanelToggleButton.IsToggleableProperty, lBinding);

                    lBinding = new Binding("TButtonOnLabel") { Source = _current };
                    targetToggleButton.SetBinding(LivePanelToggleButton.ButtonTextToggledProperty, lBinding);

                    lBinding = new Binding("TButtonOffLabel") { Source = _current };
                    targetToggleButton.SetBinding(LivePanelToggleButton.ButtonTextProperty, lBinding);

                    lBinding = new Binding("TButtonOnBackground") { Source = _current };
                    targetToggleButton.SetBinding(LivePanelToggleButton.BackgroundToggledProperty, lBinding);

                    lBinding = new Binding("TButtonOffBackground") { Source = _current };
                    targetToggleButton.SetBinding(LivePanelToggleButton.BackgroundProperty, lBinding);

                    lBinding = new Binding("ImageONSource") { Source = _current };
                    targetToggleButton.SetBinding(LivePanelToggleButton.BackgroundImageToggledProperty, lBinding);

                    lBinding = new Binding("ImageOFFSource") { Source = _current };
                    targetToggleButton.SetBinding(LivePanelToggleButton.BackgroundImageProperty, lBinding);

                    lBinding = new Binding("TextONColour") { Source = _current };
                    targetToggleButton.SetBinding(LivePanelToggleButton.ForegroundToggledProperty, lBinding);

                    lBinding = new Binding("TextOFFColour") { Source = _current };
                    targetToggleButton.SetBinding(LivePanelToggleButton.ForegroundProperty, lBinding);

                    lBinding = new Binding("ONFontWeight") { Source = _current };
                    targetToggleButton.SetBinding(LivePanelToggleButton.FontWeightToggledProperty, lBinding);

                    lBinding = new Binding("OFFFontWeight") { Source = _current };
                    targetToggleButton.SetBinding(LivePanelToggleButton.FontWeightProperty, lBinding);

                    lBinding = new Binding("ONTextStyle") { Source = _current };
                    targetToggleButton.SetBinding(LivePanelToggleButton.FontStyleToggledProperty, lBinding);

                    lBinding = new Binding("OFFTextStyle") { Source = _current };
                    targetToggleButton.SetBinding(LivePanelToggleButton.FontStyleProperty, lBinding);

                    lBinding = new Binding("ONTextUnderline") { Source = _current };
                    targetToggleButton.SetBinding(LivePanelToggleButton.TextDecorationsToggledProperty, lBinding);

                    lBinding = new Binding("OFFTextUnderline") { Source = _current };
                    targetToggleButton.SetBinding(LivePanelToggleButton.TextDecorationsNormalProperty, lBinding);

                    lBinding = new Binding("ONTextSize") { Source = _current };
                    targetToggleButton.SetBinding(LivePanelToggleButton.FontSizeToggledProperty, lBinding);

                    lBinding = new Binding("OFFTextSize") { Source = _current };
                    targetToggleButton.SetBinding(LivePanelToggleButton.FontSizeProperty, lBinding);

                    lBinding = new Binding("ONHorizontalText") { Source = _current };
                    targetToggleButton.SetBinding(LivePanelToggleButton.HorizontalTextAlignmentToggledProperty, lBinding);

                    lBinding = new Binding("OFFHorizontalText") { Source = _current };
                    targetToggleButton.SetBinding(LivePanelToggleButton.HorizontalTextAlignmentProperty, lBinding);

                    lBinding = new Binding("ONVerticalText") { Source = _current };
                    targetToggleButton.SetBinding(LivePanelToggleButton.VerticalTextAlignmentToggledProperty, lBinding);

                    lBinding = new Binding("OFFVerticalText") { Source = _current };
                    targetToggleButton.SetBinding(LivePanelToggleButton.VerticalTextAlignmentProperty, lBinding);

                    // ColumnSpan and RowSpan are held as text and converted with
                    // ExtractNumbersAsInt. The grid is written only when the converted value
                    // differs from the current one.
                    int targetColumnSpan = ControlsHelper.ExtractNumbersAsInt(_current.ColumnSpan);
                    if (Grid.GetColumnSpan(targetToggleButton) != targetColumnSpan)
                    {
                        Grid.SetColumnSpan(targetToggleButton, targetColumnSpan);
                    }
                    int targetRowSpan = ControlsHelper.ExtractNumbersAsInt(_current.RowSpan);
                    if (Grid.GetRowSpan(targetToggleButton) != targetRowSpan)
                    {
                        Grid.SetRowSpan(targetToggleButton, targetRowSpan);
                    }

                    // Asks the matrix which slot indexes a span starting at ii with these sizes
                    // covers. Every index except ii is collapsed so the spanning button has the
                    // space, while ii stays visible.
                    var indexesToCollapse = _livePanelData.TheMatrix.GetIndexesForSpanningColRow(ii, targetColumnSpan, targetRowSpan);
                    foreach (var index in indexesToCollapse)
                    {
                        if (index != ii)
                        {
                            _listOfLivePanelToggleButton.ElementAt(index).Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }

            // Subscribes both to the model and to each item in ListOfData, so a change to a single
            // slot's data also reaches TheLivePanelData_PropertyChanged.
            _livePanelData.PropertyChanged -= TheLivePanelData_PropertyChanged;
            _livePanelData.PropertyChanged += TheLivePanelData_PropertyChanged;
            _livePanelData.ListOfData
                .ForEach(data => data.PropertyChanged -= TheLivePanelData_PropertyChanged);
            _livePanelData.ListOfData
                .ForEach(data => data.PropertyChanged += TheLivePanelData_PropertyChanged);
            // Handlers are attached again only after all bindings and spans are in place.
            HookToggleButtons();
        }
        public int SelectedPreset { get; set; }

        public enum Mode { SingleState, DoubleState }

        public Mode CurrentMode { get; set; }

        List<LivePanelToggleButton> _listOfLivePanelToggleButton;

        /// <summary>
        /// The instance is registered before it loads, so SyncCheckedState can reach it from the
        /// start. SetupData does not run here, so Checked and Unchecked stay unhooked until
        /// TheLivePanelData is assigned.
        /// </summary>
        public LivePanelButtonGrid()
        {
            InitializeComponent();
            s_ActiveCollection.Add(this);
            this.Unloaded += LivePanelButtonGrid_Unloaded;
            SelectedToggleButton = ToggleButton_01;
            // The list follows the order of the children in LivePanelButtonInnerGrid, and that
            // position is the slot index used everywhere else, including matrix indexes.
            _listOfLivePanelToggleButton = this.LivePanelButtonInnerGrid.Children.OfType<LivePanelToggleButton>().ToList();
        }

        /// <summary>
        /// After unload, SyncCheckedState no longer updates this instance; UserControl_Loaded adds
        /// it back if the control loads again.
        /// </summary>
        private void LivePanelButtonGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            s_ActiveCollection.Remove(this);
        }

        /// <summary>
        /// Reads the grid's children, not the cached list, and assumes they are the same buttons.
        /// </summary>
        void HookToggleButtons()
        {
            LivePanelButtonInnerGrid.Children.OfType<LivePanelToggleButton>()
            .ForEach(x =>
            {
                x.Checked += ToggleButton_Checked;
                x.Unchecked += ToggleButton_Unchecked;
            });
        }

        void UnhookToggleButtons()
        {
            LivePanelButtonInnerGrid.Children.OfType<LivePanelToggleButton>()
            .ForEach(x =>
            {
                x.Checked -= ToggleButton_Checked;
                x.Unchecked -= ToggleButton_Unchecked;
            });
        }


        /// <summary>
        /// Handles notifications from the model and from any item in ListOfData. A change counts
        /// only when its sender is the selected slot's data or has the same Preset; for a model
        /// sender, the selected slot is looked up again through that sender. ActivePreset reruns
        /// SetupData, ColumnSpan or RowSpan recompute the spans, and any other name does nothing
        /// here.
        /// </summary>
        private void TheLivePanelData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var currentlySelectedSlot = _livePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            // Nothing is done while the selected slot has no data in the current preset.
            if (currentlySelectedSlot == null)
            {
                return;
            }

            bool isMatch = false;

            var data = sender as StringData;
            if (data != null)
            {
                // The object casts force a reference comparison. If the references differ, a
                // shared Preset value still counts as a match.
                isMatch = (object)data == (object)currentlySelectedSlot;
                if (!isMatch)
                {
                    isMatch = data.Preset == currentlySelectedSlot.Preset;
                }
            }
            else
            {
                var lpd = sender as LivePanelData;
                if (lpd != null)
                {
                    var selectedData = lpd.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                    if (selectedData != null)
                    {
                        isMatch = (object)selectedData == (object)currentlySelectedSlot;
                        if (!isMatch)
                        {
                            isMatch = selectedData.Preset == currentlySelectedSlot.Preset;
                        }
                    }
                }
            }


            if (isMatch)
            {
                // Checked before the span names so that a preset switch rebuilds all bindings and
                // not just the layout.
                if (e.PropertyName.Equals("ActivePreset"))
                {
                    SetupData();

                    return;
                }

                if (e.PropertyName.Equals("ActivePreset") || e.PropertyName.Equals("IsTwoStateMode"))
                {
                    return;
                }

                if (e.PropertyName.Equals("ColumnSpan"))
                {
                    ReInitTGButtonGridSpanning();
                    return;
                }
                if (e.PropertyName.Equals("RowSpan"))
                {
                    ReInitTGButtonGridSpanning();
                    return;
                }

                if (e.PropertyName.Equals("TButtonOnBackground"))
                {
                    return;
                }

                if (e.PropertyName.Equals("TButtonOffBackground"))
                {
                    return;
                }

                if (e.PropertyName.Equals("ImageOFFSource"))
                {
                    return;
                }

                if (e.PropertyName.Equals("ImageONSource"))
                {
                    return;
                }

            }
        }

        /// <summary>
        /// Lays the spans out again from the matrix. Every button is first made visible; then, for
        /// each slot ii, the matrix's list of covered indexes sets the roles. The entry equal to ii
        /// takes RowSpanInt and ColumnSpanInt from its data, while every other covered slot gets
        /// spans of 1 in the matrix, the data and the grid, is collapsed and is marked
        /// IsAlreadySpanning.
        /// </summary>
        void ReInitTGButtonGridSpanning()
        {
            StringData data = null;
            LivePanelToggleButton _ltb = null;

            // reset state of LTB's

            _listOfLivePanelToggleButton.ForEach(tb => tb.Visibility = Visibility.Visible);
            foreach (int ii in Enumerable.Range(0, LivePanelData.Slots))
            {
                // An empty list puts slot ii back to a single cell.
                List<int> _indexes2ColSpan = _livePanelData.TheMatrix.GetIndexesForSpanningColRow(ii);
                if (_indexes2ColSpan.Count > 0)
                {
                    foreach (int jj in _indexes2ColSpan)
                    {
                        // Data is read for the current preset at each covered index, not just at
                        // ii.
                        data = _livePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, jj);
                        _ltb = _listOfLivePanelToggleButton.ElementAt(jj);
                        if (jj == ii)
                        {
                            // this is the span initiator so let's set it to the correct rowspan/colspan
                            var rowSpan = data.RowSpanInt;
                            Grid.SetRowSpan(_ltb, rowSpan);

                            var colSpan = data.ColumnSpanInt;
                            Grid.SetColumnSpan(_ltb, colSpan);
                        }
                        else
                        {
                            // this should be invisible
                            _livePanelData.TheMatrix.SetMatrixSlotColumnSpan(jj, 1);
                            _livePanelData.TheMatrix.SetMatrixSlotRowSpan(jj, 1);
                            data.ResetColRowSpan();
                            Grid.SetColumnSpan(_ltb, 1);
                            Grid.SetRowSpan(_ltb, 1);
                            _listOfLivePanelToggleButton.ElementAt(jj).Visibility = Visibility.Collapsed; // make this invisible
                            data.IsAlreadySpanning = true;
                        }
                    }
                }
                else
                {
                    _ltb = _listOfLivePanelToggleButton.ElementAt(ii);
                    Grid.SetColumnSpan(_ltb, 1);
                    Grid.SetRowSpan(_ltb, 1);
                }
            }
        }

        /// <summary>
        /// Returns the cached list itself, so callers see the same instance that the handlers index
        /// into.
        /// </summary>
        public List<LivePanelToggleButton> ListOfLivePanelToggleButton => _listOfLivePanelToggleButton;

        #region Dependant Properties

        /// <summary>
        /// Shared by all instances. It is true only while SyncCheckedState writes another button's
        /// IsChecked, and both toggle handlers skip their macros while it is set.
        /// </summary>
        public static bool IsSyncingCheckedState { get; set; } = false;


        /// <summary>
        /// When true, presses select slots instead of firing macros, and SetupData leaves checked
        /// states untouched.
        /// </summary>
        public bool IsInConfigureMode
        {
            get => (bool)GetValue(IsInConfigureModeProperty);
            set => SetValue(IsInConfigureModeProperty, value);
        }

        // Using a DependencyProperty as the backing store for IsInConfigureMode.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsInConfigureModeProperty =
            DependencyProperty.Register(nameof(IsInConfigureMode), typeof(bool), typeof(LivePanelButtonGrid), new PropertyMetadata(false));

        private static void OnTwoStateModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnSingleStateModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// Every registered grid, across all instances, used by SyncCheckedState to mirror checked
        /// state.
        /// </summary>
        private static List<LivePanelButtonGrid> s_ActiveCollection = new List<LivePanelButtonGrid>();

        private LivePanelToggleButton SelectedToggleButton;

        /// <summary>
        /// For each registered grid on the same preset index, this one included, finds the button
        /// with the same Name and copies IsChecked only when it differs. Writing that value raises
        /// the other grid's handler, which skips macros because of the flag and then finds its
        /// peers already equal. Single throws unless each grid has exactly one button of that name.
        /// </summary>
        private void SyncCheckedState(LivePanelToggleButton sender)
        {
            s_ActiveCollection.Where(x => x.CurrentPresetSelectionIndex == this.CurrentPresetSelectionIndex)
                .ForEach(x =>
                {
                    var targetButton = x.LivePanelButtonInnerGrid.Children.OfType<LivePanelToggleButton>()
                        .Single(y => y.Name.Equals(sender.Name));
                    if (targetButton.IsChecked != sender.IsChecked)
                    {
                        IsSyncingCheckedState = true;
                        targetButton.IsChecked = sender.IsChecked;
                        IsSyncingCheckedState = false;
                    }
                });
        }

        /// <summary>
        /// Ignores buttons that are not in the cached list. In configure mode it marks the pressed
        /// button as selected and records its index; otherwise it fires the slot's on macro and
        /// then mirrors the checked state to other grids.
        /// </summary>
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            var lpbtn = sender as LivePanelToggleButton;
            if (lpbtn != null && _livePanelData != null)
            {
                if (_listOfLivePanelToggleButton.Count > 0)
                {
                    int indx = _listOfLivePanelToggleButton.IndexOf(lpbtn);
                    if (indx != -1)
                    {
                        if (IsInConfigureMode)
                        {
                            ListOfLivePanelToggleButton.ForEach(toggleBtn =>
                            {
                                if ((object)toggleBtn == (object)lpbtn)
                                {
                                    toggleBtn.IsSelected = true;
                                    CurrentSlotSelectionIndex = ListOfLivePanelToggleButton.IndexOf(lpbtn);

                                    SelectedToggleButton = toggleBtn;
                                }
                                else
                                {
                                    toggleBtn.IsSelected = false;
                                }
                            });
                        }
                        else
                        {

                            var stringData = _livePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, indx);

                            if (stringData != null)
                            {
                                if (IsSyncingCheckedState == false)
                                {
                                    // When checked, the true, false and null cases of
                                    // IsTwoStateMode all act the same: the on macro fires unless
                                    // OnState is "[none]".
                                    if (stringData.IsTwoStateMode.HasValue)
                                    {
                                        if (stringData.IsTwoStateMode.Value == true)
                                        {
                                            if (stringData != null && stringData.OnState != "[none]")
                                            {
                                                stringData.TriggerMacroOn();
                                            }
                                        }
                                        else
                                        {
                                            if (stringData != null && stringData.OnState != "[none]")
                                            {
                                                stringData.TriggerMacroOn();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (stringData != null && stringData.OnState != "[none]")
                                        {
                                            stringData.TriggerMacroOn();
                                        }
                                    }
                                }
                            }

                            // Runs even when the slot has no data or syncing is already under way,
                            // so the checked state still spreads.
                            SyncCheckedState(lpbtn);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors ToggleButton_Checked, but on an uncheck only a two-state slot (IsTwoStateMode
        /// true) fires the off macro, gated by OffState. When the value is false or null, the on
        /// macro fires again, gated by OnState, so a single-state button fires its on macro on
        /// every press.
        /// </summary>
        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            var lpbtn = sender as LivePanelToggleButton;
            if (lpbtn != null && _livePanelData != null)
            {
                if (_listOfLivePanelToggleButton.Count > 0)
                {
                    int indx = _listOfLivePanelToggleButton.IndexOf(lpbtn);
                    if (indx != -1)
                    {
                        if (IsInConfigureMode)
                        {
                            ListOfLivePanelToggleButton.ForEach(toggleBtn =>
                            {
                                if ((object)toggleBtn == (object)lpbtn)
                                {
                                    toggleBtn.IsSelected = true;
                                    CurrentSlotSelectionIndex = ListOfLivePanelToggleButton.IndexOf(lpbtn);

                                    SelectedToggleButton = toggleBtn;

                                }
                                else
                                {
                                    toggleBtn.IsSelected = false;
                                }
                            });
                        }
                        else
                        {
                            var stringData = _livePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, indx);

                            if (stringData != null)
                            {
                                if (IsSyncingCheckedState == false)
                                {
                                    if (stringData.IsTwoStateMode.HasValue)
                                    {
                                        if (stringData.IsTwoStateMode.Value == true)
                                        {
                                            if (stringData != null && stringData.OffState != "[none]")
                                            {
                                                stringData.TriggerMacroOff();
                                            }
                                        }
                                        else
                                        {
                                            if (stringData != null && stringData.OnState != "[none]")
                                            {
                                                stringData.TriggerMacroOn();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (stringData != null && stringData.OnState != "[none]")
                                        {
                                            stringData.TriggerMacroOn();
                                        }
                                    }
                                }
                            }

                            SyncCheckedState(lpbtn);
                        }
                    }
                }
            }
        }


        #region ToggleButton Events

        private void UserControl_Initialized(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Registers again after an Unload; the Contains check prevents a second entry alongside
        /// the constructor's Add.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!s_ActiveCollection.Contains(this))
            {
                s_ActiveCollection.Add(this);
            }
        }


        /// <summary>
        /// Runs before the button toggles, and presses are ignored until a preset index is set. In
        /// configure mode it selects the pressed button, stores its index and reruns SetupData for
        /// that selection. Handled stays false, so the press still toggles the button, which then
        /// raises Checked or Unchecked. Outside configure mode, nothing here changes state.
        /// </summary>
        private void ToggleButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is LivePanelToggleButton tb)
            {
                if (CurrentPresetSelectionIndex != -1)
                {
                    if (IsInConfigureMode)
                    {
                        _listOfLivePanelToggleButton.ForEach(LPTB =>
                        {
                            if ((object)tb == (object)LPTB)
                            {
                                tb.IsSelected = true;
                                CurrentSlotSelectionIndex = ListOfLivePanelToggleButton.IndexOf(tb);
                                SetupData();
                            }
                            else
                            {
                                LPTB.IsSelected = false;
                            }
                        });
                        e.Handled = false;
                    }
                    else
                    {
                        int indx = _listOfLivePanelToggleButton.IndexOf(tb);
                        var stringData = _livePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, indx);

                        e.Handled = false;
                    }
                }


            }
        }

        #endregion
    }
}
