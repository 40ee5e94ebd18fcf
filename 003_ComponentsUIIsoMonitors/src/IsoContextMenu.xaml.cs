/*
 * Runs the right-click menu of an iso monitor tile as a two-way view of an IsoMonitorData object.
 * Each time the menu opens, the data is read into the items' visibility, enabled and checked
 * states. Clicks write back into the data and raise SourceSelected, ScopesChanged,
 * RequestPreviewRefresh or RequestOpenConfig for the owner to act on. Construction prunes the
 * source items against the column list and feature settings, moves the "scope" items into their
 * own list, and fills the recent-image slots from a static list that every instance shares and
 * that is persisted through the session handler. Setting IsoMonitorData binds the live panel
 * preset headers and replays the stored preset. _ignoreMe keeps the Checked handlers from clearing
 * macro-button mode while the menu syncs itself on open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Components.UI.Config;
using Components.UI.FileBrowsers.FileBrowserHelper;
using System.IO;
using System.Windows.Data;
using System.Windows.Interop;
using Framework.UI;
using FrameWork.Versions.CLR;
using FrameWork.Versions.Base.CLR;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Components.UI.PTZ;
using Components.UI.Styles;
using Framework.UI.Localization;
using SessionHandler = Components.UI.Config.SessionHandler;
using Components.UI.Switcher;
using Components.UI.VideoControls.Interfaces;
using Framework.UI.Video.Switcher.DisplaySettings;
using Image = System.Windows.Controls.Image;
using MenuItem = System.Windows.Controls.MenuItem;
using Systemdraw = System.Drawing;
using System.Windows.Media;
using Clr_x64_UI = Framework.UI.Video.Switcher.DisplaySettings;
using Components.UI.VideoControls;
using Components.UI.Controls;
using Camera = Components.UI.PTZ.Models.Camera;
using PtzConfig = Components.UI.PTZ.Models.Config;
using ColumnType = Components.UI.Switcher.Interfaces.Constants.ColumnType;

namespace Components.UI.IsoMonitors
{
    public partial class IsoContextMenu : SafeContextMenu
    {
        #region Properties

        /// <summary>
        /// Backing store for Crosspoints; it is a plain field, so header bindings are made only by
        /// the setter below.
        /// </summary>
        private IHasCrosspointRows _Crosspoints;
        /// <summary>
        /// Registered with a null default and no change callback, so LivePanelSetup runs only when
        /// the value is assigned through the IsoMonitorData wrapper; a value set through SetValue
        /// or a binding stores the data without binding the preset headers.
        /// </summary>
        public static readonly DependencyProperty IsoMonitorDataProperty =
                                                 DependencyProperty.Register("IsoMonitorData",
                                                 typeof(IsoMonitorData),
                                                 typeof(IsoContextMenu),
                                                 new UIPropertyMetadata(null));

        public IsoMonitorLayout IsoParent { get; set; }

        /// <summary>
        /// Assigning a row source binds the header of each source item whose name starts with
        /// "crosspoint" to that row's DisplayName.
        /// </summary>
        public IHasCrosspointRows Crosspoints
        {
            get => _Crosspoints;
            set
            {
                _Crosspoints = value;
                // A null source or an empty item list leaves the existing headers as they are; the
                // constructor has already filled MonitorMenuItems, so after construction this only
                // returns when no source items are left.
                if (_Crosspoints == null || MonitorMenuItems == null || MonitorMenuItems.Count < 1)
                {
                    return;
                }

                // ToList takes a snapshot of the matching items before bindings are set on them.
                foreach (var xpoint in MonitorMenuItems.Where(item=>item.InternalName.StartsWith("crosspoint")).ToList())
                {
                    if (xpoint?.InternalName != null)
                    {
                        // All digits in the name are joined and parsed, so "crosspoint3" gives 3;
                        // a name with no digits gives an empty string, TryParse fails and the item
                        // keeps its XAML header.
                        if (int.TryParse(new string(xpoint.InternalName.ToCharArray().Where(c => Char.IsDigit(c)).ToArray()), out int rowIdx))
                        {
                            // Item names count from one while GetRow takes a zero-based index, so
                            // "crosspoint3" reads row 2; a null row leaves that header untouched.
                            var cpItem = _Crosspoints.GetRow(rowIdx - 1);
                            if (cpItem != null)
                            {
                                var cpNameBinding = new Binding("DisplayName");
                                cpNameBinding.Source = cpItem;
                                // OneWay keeps the header following later DisplayName changes on
                                // the row without ever writing back to it.
                                cpNameBinding.Mode = BindingMode.OneWay;
                                xpoint.SetBinding(MenuItem.HeaderProperty, cpNameBinding);
                            }

                        }
                    }
                }
            }
        }

        public IsoMonitorData IsoMonitorData
        {
            get => (IsoMonitorData)GetValue(IsoMonitorDataProperty);
            set
            {
                SetValue(IsoMonitorDataProperty, value);
                // The value is read back after SetValue, so assigning null skips preset setup and
                // leaves the earlier header bindings in place.
                if (IsoMonitorData != null)
                {
                    LivePanelSetup();
                }
            }
        }

        /// <summary>
        /// Read only in OnOpened to set the scope color checks; when it is null, the color items
        /// keep whatever check state they had.
        /// </summary>
        public ScopesWindow CurrentScopesWindow { get; set; }

        /// <summary>
        /// Carries a string key: either a source item's InternalName or a fixed key such as
        /// "image", "clock", "ptz_presets_enabled" or "full_timecode_disabled", which the owner
        /// applies.
        /// </summary>
        public event EventHandler<IsoSourceChangedEventArgs> SourceSelected;
        /// <summary>
        /// Carries the colored-or-full-color flag and the color picked in WfmColorClicked.
        /// </summary>
        public event EventHandler<ScopeDataChangedEventArgs> ScopesChanged;
        /// <summary>
        /// Raised by OptionClicked after every overlay and VU flag has been written into the data.
        /// </summary>
        public event EventHandler RequestPreviewRefresh;
        /// <summary>
        /// Raised by Configure_Input only.
        /// </summary>
        public event EventHandler RequestOpenConfig;

        #endregion

        #region Fields/Properties
        /// <summary>
        /// Cache behind m_outputsList; it stays empty until that getter finds at least one named
        /// output item.
        /// </summary>
        private List<SourceMenuItem> _outputsList = new List<SourceMenuItem>();
        private List<SourceMenuItem> _outputsScopeList = new List<SourceMenuItem>();
        /// <summary>
        /// Shared by every instance and loaded by the static constructor from the session. It holds
        /// at most five distinct paths, newest first after a browse. Instances copy it into their
        /// image slots when constructed, and OnFileBrowserChanged rewrites it.
        /// </summary>
        private static ObservableCollection<string> m_RecentImagePaths;
        /// <summary>
        /// Source items left after the constructor prunes them and moves the scope items out; their
        /// order is the first part of the index used by GetMenuItemIndex and SelectMenuItem(int).
        /// </summary>
        private List<SourceMenuItem> MonitorMenuItems;
        /// <summary>
        /// Every MenuItem found below ImagesMenu; the first five receive a recent path as Tag and
        /// its file name as Header.
        /// </summary>
        private List<MenuItem> ImageMenuItems;
        private List<MenuItem> ScopesMenuItems;
        /// <summary>
        /// Rebuilt on each open; before the first open it is null, and OptionClicked then toggles
        /// VU items like any other option.
        /// </summary>
        private List<MenuItem> _VuMenuItems;
        private List<MenuItem> allMenuItems;
        /// <summary>
        /// True from ContextMenuOpening until OnOpened finishes, so check changes made while
        /// syncing from the data don't turn off live panel macro-button mode.
        /// </summary>
        private bool _ignoreMe;
        #endregion
        public IsoContextMenu()
        {
            this.InitializeComponent();

            // With more than 16 visible items that have non-empty string headers, the cameras
            // submenu switches to the grid style from resources; the "as Style" cast yields null
            // if that resource isn't a Style.
            if(CamerasMenu.Items.OfType<MenuItem>().Where(mi => mi.Visibility == Visibility.Visible && !string.IsNullOrEmpty(mi.Header as string))
                    .Count() > 16)
            {
                this.CamerasMenu.Style = FindResource("MenuItemWithGridSubMenu") as Style;
            }

            // Gathered once; the live panel hookup below uses this list, so items added after
            // construction get no Checked handler.
            this.allMenuItems = WpfUtilities.FindLogicalChildren<MenuItem>(this).ToList();

            this.ImageMenuItems = WpfUtilities.FindLogicalChildren<MenuItem>(ImagesMenu).ToList();
            // This also picks up the scope items, which are split off below.
            this.MonitorMenuItems = WpfUtilities.FindLogicalChildren<SourceMenuItem>(this).ToList();
            this.ScopesMenuItems = new List<MenuItem>();
            // Removals and moves are queued because MonitorMenuItems is being enumerated and can't
            // be changed inside the loop.
            Queue<SourceMenuItem> itemsToRemove = new Queue<SourceMenuItem>();
            Queue<SourceMenuItem> itemsToScope = new Queue<SourceMenuItem>();

            // The setting is compared exactly with "false"; any other value leaves these overlay
            // items visible.
            if (Access.Setting("/features/dynamic_workspaces").Equals("false"))
            {
                SafeSquare.Visibility = Visibility.Collapsed;
                Safe916.Visibility = Visibility.Collapsed;
                CenterCross.Visibility = Visibility.Collapsed;
                IllegalColors.Visibility = Visibility.Collapsed;
                BlueOnlyMenuItem.Visibility = Visibility.Collapsed;
                ShowAlpha.Visibility = Visibility.Collapsed;
            }

            // When the live panel is on, each checkable item gets a Checked handler. The handler
            // turns off macro-button mode whenever an item that isn't a direct child of
            // LivePanelPresetsMenu becomes checked, unless _ignoreMe marks the change as part of
            // syncing on open.
            if (Access.Setting("/features/isomonitor_livepanel").Equals("true"))
            {
                foreach(var childmi in allMenuItems)
{
                    if (childmi.IsCheckable)
                    {
                        childmi.Checked += (oo, ss) =>
                        {
                            var thisChild = childmi;
                            if (!_ignoreMe)
                            {
                                var vmi = LivePanelPresetsMenu.Items.Cast<MenuItem>().ToList();
                                if (IsoMonitorData.IsIsoMonitorMacroButtons && !vmi.Any(mi => ReferenceEquals(mi, thisChild)))
                                {
                                    IsoMonitorData.IsIsoMonitorMacroButtons = false;
                                }
                            }
                        };
                    }
                }
            }
            else
            {
                // Without the feature, the presets submenu is hidden and no Checked handlers are
                // attached.
                LivePanelPresetsMenu.Visibility = Visibility.Collapsed;
            }

            var columnSetup = ColumnList.GetColumnList();

            //setup Output Menu 
            foreach (SourceMenuItem mi in MonitorMenuItems)
            {
                // Items whose name starts with "scope" become scope sources. Other items are kept
                // when their name is a fixed bus name, contains "output", starts with "crosspoint"
                // or "#", or names a column in the column list. An item named for an input that
                // has no such column is queued for removal.
                if (mi.InternalName.StartsWith("scope"))
                {
                    itemsToScope.Enqueue(mi);
                }
                else if (!mi.InternalName.Equals("program") &&
                !mi.InternalName.Equals("program_clean") &&
                !mi.InternalName.Equals("preview") &&
                !mi.InternalName.Equals("me_preview") &&
                !mi.InternalName.Equals("me_follow") &&
                !mi.InternalName.Contains("output") &&
                !mi.InternalName.StartsWith("crosspoint") &&
                !mi.InternalName.StartsWith("#") &&
                (columnSetup.GetColumnByName(mi.InternalName) == null))
                {
                    itemsToRemove.Enqueue(mi);
                }
            }

            // Fills up to five image slots from the shared list, in order; slots past the list
            // count keep their XAML visibility and tag.
            int i = 0;
            foreach (MenuItem mi in ImageMenuItems)
            {
                if (i < m_RecentImagePaths.Count() && i < 5)
                {
                    mi.Tag = m_RecentImagePaths[i];
                    mi.Header = System.IO.Path.GetFileName(m_RecentImagePaths[i]);
                    mi.Visibility = Visibility.Visible;
                }
                // Recomputed on each pass with the same result; the separator is hidden only when
                // no recent path exists, and it stays untouched if ImagesMenu has no items.
                ImagesSeparator.Visibility = (m_RecentImagePaths.Count() == 0) ? Visibility.Collapsed : Visibility.Visible;
                i++;
            }
            //Remove all the unnecessary Menu Items
            foreach (SourceMenuItem mi in itemsToRemove)
            {
                (mi.Parent as MenuItem)?.Items?.Remove(mi);
                // Only an item whose parent is a MenuItem is taken out of the visible menu; the
                // list removal drops it from index counting and selection either way.
                this.MonitorMenuItems.Remove(mi);
            }
            //Scopes Source Menu
            foreach (SourceMenuItem mi in itemsToScope)
            {
                // Moving scope items out keeps GetMenuItemIndex from counting them and
                // SelectMenuItem from unchecking them; OnOpened and WfmSourceClicked check them
                // separately.
                this.MonitorMenuItems.Remove(mi);
                this.ScopesMenuItems.Add(mi);
            }

            string number_crosspoints = Access.Setting("/product/num_crosspoint_outputs");
            int numberOfCrosspoints = 0;
            // A missing or non-numeric setting leaves the count at zero, which hides the
            // crosspoint separator.
            int.TryParse(number_crosspoints, out numberOfCrosspoints);
            if (numberOfCrosspoints == 0)
                CrossspointsSeparator.Visibility = Visibility.Collapsed;

            // The opening handler raises _ignoreMe and OnOpened clears it at its end, so the two
            // subscriptions work as a pair.
            this.ContextMenuOpening += (IsoContextMenu_ContextMenuOpening);
            this.Opened += this.OnOpened;
        }



        static IsoContextMenu()
        {
            // Runs once before the first instance and loads the session attributes
            // "IsoMonitorImagePaths0" to "IsoMonitorImagePaths4". Empty and repeated paths are
            // skipped, so five stored values with one repeat give four entries in their stored
            // order.
            m_RecentImagePaths = new ObservableCollection<string>();
            m_RecentImagePaths.Clear();
            for (var i = 0; i < 5; i++)
            {
                string imagePath = SessionHandler.GetSessionHandler().GetAttribute("IsoMonitorImagePaths" + i);
                if(! string.IsNullOrEmpty(imagePath) && !m_RecentImagePaths.Contains(imagePath))
                    m_RecentImagePaths.Add(imagePath);
            }
            m_RecentImagePaths = new ObservableCollection<string>(m_RecentImagePaths.Distinct());
        }

        /// <summary>
        /// The index counts source items first, then image slots, then gives the clock the next
        /// index after the last slot. With 10 sources and 5 image slots, a checked third image
        /// gives 12, a checked clock gives 15, and nothing checked gives -1.
        /// </summary>
        public int GetMenuItemIndex()
        {
            int index = 0;
            foreach (SourceMenuItem mi in MonitorMenuItems)
            {
                if (mi.IsChecked)
                    return index;
                index++;
            }

            foreach (MenuItem mi in ImageMenuItems)
            {
                if (mi.IsChecked)
                    return index;
                index++;
            }

            if (ClockMenuItem != null && ClockMenuItem.IsChecked)
                return index;

            return -1;
        }

        /// <summary>
        /// Marks the start of an opening, so the Checked handlers attached in the constructor
        /// ignore the check changes OnOpened is about to make.
        /// </summary>
        private void IsoContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            _ignoreMe = true;
        }

        private void OnOpened(object sender, RoutedEventArgs e)
        {
            // Without data nothing is synced, and the flag is released so later user checks are
            // handled normally.
            if (this.IsoMonitorData == null)
            {
                _ignoreMe = false;
                return;
            }

            // The 4:3 safe overlay is offered only when the switcher aspect isn't already 4:3.
            if (SwitcherProperties.AspectRatioX == 4 && SwitcherProperties.AspectRatioY == 3)
                Safe43.Visibility = Visibility.Collapsed;
            else
                Safe43.Visibility = Visibility.Visible;

            // Each VU option appears once the channel count passes its threshold; with 6 channels,
            // the 0, 2 and 4 items are shown and the 8 and 16 items are left as they were. These
            // lines only ever make items visible.
            if (AudioProperties.NoChannels > 0)
                VuMeter0Ch.Visibility = Visibility.Visible;
            if (AudioProperties.NoChannels > 1)
                VuMeter2Ch.Visibility = Visibility.Visible;
            if (AudioProperties.NoChannels > 3)
                VuMeter4Ch.Visibility = Visibility.Visible;
            if (AudioProperties.NoChannels > 7)
                VuMeter8Ch.Visibility = Visibility.Visible;
            if (AudioProperties.NoChannels > 15)
                VuMeter16Ch.Visibility = Visibility.Visible;

            // An input source is a switcher source with no scope and a type other than Other;
            // tracking, hot spots, checkerboard, timecode and thumbnail are enabled only for it.
            bool isInputSource = this.IsoMonitorData.IsoSource == IsoSource.Switcher &&
                                 this.IsoMonitorData.ScopeType == ScopeType.None &&
                                 this.IsoMonitorData.IsoType != IsoType.Other;
            bool isPreviewSource = this.IsoMonitorData.IsoSource == IsoSource.Preview &&
                                   this.IsoMonitorData.ScopeType == ScopeType.None;
            bool isProgramSource = (this.IsoMonitorData.IsoSource == IsoSource.Program ||
                                    this.IsoMonitorData.IsoSource == IsoSource.ProgramClean) &&
                                   this.IsoMonitorData.ScopeType == ScopeType.None;

            // string.Compare returns 0 only for an exact match, so any value other than "true",
            // including a missing one, hides the item.
            if (string.Compare(Access.Setting("/features/input_tracker"), "true") != 0)
                TrackingMarkers.Visibility = Visibility.Collapsed;
            else
                TrackingMarkers.IsEnabled = isInputSource;

            if (string.Compare(Access.Setting("/features/livematte_hotspots"), "true") != 0)
                HotSpotMarkers.Visibility = Visibility.Collapsed;
            else
                HotSpotMarkers.IsEnabled = isInputSource;

            Checkerboard.IsEnabled = isInputSource;

            // Timecode and thumbnail need both a DDR type and an input source; a disabled item is
            // also shown unchecked whatever the data says.
            bool isDdr = this.IsoMonitorData.IsoType == IsoType.DDR || this.IsoMonitorData.IsoType == IsoType.SilentDdr;
            FullScreenTimecodeItem.IsEnabled = isDdr && isInputSource;
            FullScreenTimecodeItem.IsChecked = FullScreenTimecodeItem.IsEnabled && this.IsoMonitorData.IsFullScreenTimecode;

            if (string.Compare(Access.Setting("/features/iso_ptz_presets"), "true") == 0)
            {
                // The column for this monitor decides whether a camera exists: an input column's
                // SwitcherInputNumber indexes the camera list, and the Count check means input
                // number 3 needs at least four cameras.
                Column col = ColumnList.GetColumnList().GetColumn(this.IsoMonitorData.SwitcherIoIndex);
                Camera camera = null;
                if (col != null && col.Type == ColumnType.Input && col.SwitcherInputNumber.HasValue &&
                    PtzConfig.Singleton.Cameras.Count > col.SwitcherInputNumber.Value)
                {
                    camera = PtzConfig.Singleton.Cameras[col.SwitcherInputNumber.Value];
                }

                bool isPtzColumn = col != null && col.Type == ColumnType.PtzInput;

                // The item shows when virtual PTZ is on, the camera has PTZ, or the column is a
                // PTZ input; otherwise it is hidden and unchecked so no stale check remains.
                if (string.Compare(Access.Setting("/features/virtual_ptz"), "true") == 0 || (camera != null && camera.PTZ) || isPtzColumn)
                {
                    PtzPresetsItem.Visibility = Visibility.Visible;
                    PtzPresetsItem.IsEnabled = isInputSource || isPreviewSource || isProgramSource;
                    PtzPresetsItem.IsChecked = PtzPresetsItem.IsEnabled && this.IsoMonitorData.IsPtzPresetsPane;
                }
                else
                {
                    PtzPresetsItem.Visibility = Visibility.Collapsed;
                    PtzPresetsItem.IsChecked = false;
                }
            }
            else
            {
                PtzPresetsItem.Visibility = Visibility.Collapsed;
                PtzPresetsItem.IsChecked = false;
            }

            FullScreenThumbnailItem.IsEnabled = isDdr && isInputSource;
            FullScreenThumbnailItem.IsChecked = FullScreenThumbnailItem.IsEnabled && this.IsoMonitorData.IsFullScreenThumbnail;

            // This only hides the item and its separator; nothing in this class shows them again.
            if (string.Compare(Access.Setting("/iso_monitors/flip_horiz"), "true") != 0)
            {
                FlipHorz.Visibility = Visibility.Collapsed;
                FlipHorzSeparator.Visibility = Visibility.Collapsed;
            }

            // Non-output sources always allow configuring. Outputs of type Other or Unknown allow
            // it only while following Program or Program clean, and that branch leaves the menu's
            // IsEnabled as it was.
            if (this.IsoMonitorData.IsoSource != IsoSource.Output)
            {
                ConfigureMenuItem.IsEnabled = true;
                this.IsEnabled = true;
            }
            else if (this.IsoMonitorData.IsoType == IsoType.Other || this.IsoMonitorData.IsoType == IsoType.Unknown)
            {
                ConfigureMenuItem.IsEnabled = this.IsoMonitorData.BusFollowing == IsoBus.Program ||
                                              this.IsoMonitorData.BusFollowing == IsoBus.ProgramClean;
            }
            else
            {
                this.IsEnabled = true;
                ConfigureMenuItem.IsEnabled = true;
            }

            // Overlays have no effect on clock or image modes, so the submenu is disabled for
            // them.
            OverlaysMenu.IsEnabled = this.IsoMonitorData.IsoMode != IsoMode.Clock && this.IsoMonitorData.IsoMode != IsoMode.Image;

            // Order matters here. EnableScopesMenus sets visibilities and may rewrite
            // BusFollowing. ProcessVersioning then re-hides the framebuffer menu when framebuffers
            // are off. SelectSourceMenuItem sets the source checks last.
            EnableScopesMenus(this.IsoMonitorData.ScopeType != ScopeType.None);
            ProcessVersioning();
            SelectSourceMenuItem();

            // These assignments can raise Checked on items; because _ignoreMe is still true, the
            // live panel handlers leave macro-button mode alone.
            TallyBorders.IsChecked = this.IsoMonitorData.HasTallyBorders;
            Checkerboard.IsChecked = this.IsoMonitorData.HasCheckerboard;
            CenterCross.IsChecked = this.IsoMonitorData.HasCenterCross;
            IllegalColors.IsChecked = this.IsoMonitorData.ShowsIllegalColors;
            BlueOnlyMenuItem.IsChecked = this.IsoMonitorData.BlueOnly;
            ShowAlpha.IsChecked = this.IsoMonitorData.ShowsAlpha;
            Safe43.IsChecked = this.IsoMonitorData.Has43Safe;
            SafeSquare.IsChecked = this.IsoMonitorData.HasSquareSafe;
            Safe916.IsChecked = this.IsoMonitorData.Has916Safe;
            TitleSafe.IsChecked = this.IsoMonitorData.HasTitleSafe;
            MeClean.IsChecked = this.IsoMonitorData.ShowsMesClean;
            TrackingMarkers.IsChecked = this.IsoMonitorData.IsTrackingVisible;
            HotSpotMarkers.IsChecked = this.IsoMonitorData.AreHotSpotsVisible;
            FlipHorz.IsChecked = this.IsoMonitorData.IsHorizontalFlipped;

            // Full color excludes every solid color check. Otherwise, at most one color item is
            // checked, by exact match against the window's color, and a color that matches none
            // leaves all four unchecked.
            if (CurrentScopesWindow != null)
            {
                bool sourceColors = CurrentScopesWindow.ShowSourceVideoColors;
                FullColorMenuItem.IsChecked = sourceColors;
                OrangeMenuItem.IsChecked = !sourceColors && CurrentScopesWindow.Color.NetColor.Equals(Brushes.Orange.Color);
                WhiteMenuItem.IsChecked = !sourceColors && CurrentScopesWindow.Color.NetColor.Equals(Brushes.White.Color);
                BlueMenuItem.IsChecked = !sourceColors && CurrentScopesWindow.Color.NetColor.Equals(Brushes.DeepSkyBlue.Color);
                GreenMenuItem.IsChecked = !sourceColors && CurrentScopesWindow.Color.NetColor.Equals(Brushes.Green.Color);
            }

            foreach (SourceMenuItem scopeOption in ScopesMenuItems)
            {
                // The "scope_" prefix is stripped and the rest is compared ignoring case, so
                // "scope_program" is checked when CurrentScopesSource is "Program".
                scopeOption.IsChecked = this.IsoMonitorData.CurrentScopesSource.Equals(scopeOption.InternalName.Replace("scope_", ""), StringComparison.OrdinalIgnoreCase);
            }

            VuMeter0Ch.IsChecked = this.IsoMonitorData.HasNoVU;
            VuMeter2Ch.IsChecked = this.IsoMonitorData.Has2VU;
            VuMeter4Ch.IsChecked = this.IsoMonitorData.HasVuMeters;
            VuMeter8Ch.IsChecked = this.IsoMonitorData.HasExtraChannelsVuMeters;
            VuMeter16Ch.IsChecked = this.IsoMonitorData.Has16VU;
            // Rebuilt on every open; OptionClicked uses it to keep exactly one VU mode checked.
            _VuMenuItems = new List<MenuItem> { VuMeter0Ch, VuMeter2Ch, VuMeter4Ch, VuMeter8Ch, VuMeter16Ch };

            // Released only after all syncing, so later user checks clear macro-button mode again.
            _ignoreMe = false;
        }

        private void OnSourceMenuItemClicked(object sender, MouseButtonEventArgs e)
        {
            // Any click on a source turns off macro-button mode first, even when the sender test
            // below fails.
            this.IsoMonitorData.IsIsoMonitorMacroButtons = false;
            if (!(sender is SourceMenuItem mi))
            {
                return;
            }

            // if the selection IS NOT changing then just bail. (we'll still consume the event to stop the menu fron propagating)
            if (mi.IsChecked)
            {
                // Clicking the current source only closes the menu; no event is raised.
                e.Handled = true;
                this.IsOpen = false;
                return;
            }

            // send the event up
            if (SourceSelected != null)
            {
                // Check marks are left as they are; the next OnOpened derives them from
                // IsoMonitorData through SelectSourceMenuItem.
                this.SourceSelected(this, new IsoSourceChangedEventArgs(mi.InternalName));
            }
            e.Handled = true;
            this.IsOpen = false;

            return;
        }

        protected void OnImageItemClicked(object sender, MouseButtonEventArgs e)
        {
            this.IsoMonitorData.IsIsoMonitorMacroButtons = false;
            if (!(sender is MenuItem mi))
            {
                return;
            }

            // if the selection IS NOT changing then just bail. (we'll still consume the event to stop the menu fron propagating)
            if (mi.IsChecked)
            {
                e.Handled = true;
                this.IsOpen = false;
                return;
            }

            // Image slots without a Tag, which the constructor never filled, are ignored, and the
            // event stays unhandled with the menu open.
            if (!(sender is MenuItem item) || item.Tag == null)
            {
                return;
            }

            // The path is stored before the event fires, so a handler of "image" sees the new
            // path; SelectMenuItem checks this slot and unchecks every source and the clock.
            this.IsoMonitorData.ImagePath = item.Tag as String; // now select the source
            SelectMenuItem(item);

            // send the event up
            if (SourceSelected != null)
            {
                this.SourceSelected(this, new IsoSourceChangedEventArgs("image"));
            }

            e.Handled = true;
            this.IsOpen = false;
            return;
        }

        private void OnBrowseClicked(object sender, RoutedEventArgs e)
        {
            // The chosen still arrives in OnFileBrowserChanged, which adds it to the recent images
            // and selects it.
            this.IsOpen = false;
            // A new controller is made on each click and subscribed to this instance.
            var fileBrowser = new XDFileBrowserController();
            fileBrowser.FileBrowserChanged += OnFileBrowserChanged;
            fileBrowser.ShowFileBrowser("Stills");
            e.Handled = true;
        }

        protected void OnClockClicked(object sender, MouseButtonEventArgs e)
        {
            this.IsoMonitorData.IsIsoMonitorMacroButtons = false;
            if (!(sender is MenuItem mi))
            {
                return;
            }

            // if the selection IS NOT changing then just bail. (we'll still consume the event to stop the menu fron propagating)
            if (mi.IsChecked)
            {
                // Unlike the other source handlers, clicking the clock when it is already checked
                // leaves the menu open.
                e.Handled = true;
                return;
            }

            // Clock mode drops the image path, checks only the clock item and disables configuring
            // before it announces "clock".
            this.IsoMonitorData.ImagePath = null; // clear the image path
            SelectMenuItem(ClockMenuItem);
            this.IsoMonitorData.IsoMode = IsoMode.Clock;
            this.ConfigureMenuItem.IsEnabled = false;
            // send the event up
            if (SourceSelected != null)
            {
                this.SourceSelected(this, new IsoSourceChangedEventArgs("clock"));
            }
            e.Handled = true;
            this.IsOpen = false;
            return;
        }

        protected void OnSourceMenuItemChecked(object sender, RoutedEventArgs e)
        {
        }

        #region Configuration

        private void OnPtzPresetsClicked(object sender, RoutedEventArgs e)
        {
            this.IsoMonitorData.IsIsoMonitorMacroButtons = false;

            // The sender's check is flipped by hand, and the data then reads PtzPresetsItem, so
            // the pane state follows that item whichever item raised the click.
            if (sender is MenuItem)
                (sender as MenuItem).IsChecked = ((sender as MenuItem).IsChecked) ? false : true;

            IsoMonitorData.IsPtzPresetsPane = PtzPresetsItem.IsChecked;

            // When anyone listens, exactly one of the enabled or disabled keys is raised; with no
            // listener, the data still changes.
            if (SourceSelected != null && this.IsoMonitorData.IsPtzPresetsPane)
            {
                SourceSelected(this, new IsoSourceChangedEventArgs("ptz_presets_enabled"));
            }
            else
            {
                if (SourceSelected != null && !this.IsoMonitorData.IsPtzPresetsPane)
                {
                    SourceSelected(this, new IsoSourceChangedEventArgs("ptz_presets_disabled"));
                }
            }

            // Showing or hiding the PTZ pane clears every live panel preset check, just as
            // checking a preset turns the PTZ pane off.
            LivePanelPresetsMenu.Items.Cast<MenuItem>().ForEach(mi=>mi.IsChecked = false);
            e.Handled = true;
            this.IsOpen = false;
        }

        private void FullScreenTimecodeClicked(object sender, RoutedEventArgs e)
        {
            this.IsoMonitorData.IsIsoMonitorMacroButtons = false;

            if (sender is MenuItem)
                (sender as MenuItem).IsChecked = ((sender as MenuItem).IsChecked) ? false : true;

            // Same toggle-then-announce pattern as the PTZ item, using the full_timecode keys.
            IsoMonitorData.IsFullScreenTimecode = FullScreenTimecodeItem.IsChecked;

            if (SourceSelected != null && this.IsoMonitorData.IsFullScreenTimecode)
            {
                SourceSelected(this, new IsoSourceChangedEventArgs("full_timecode_enabled"));
            }
            else
            {
                if (SourceSelected != null && !this.IsoMonitorData.IsFullScreenTimecode)
                {
                    SourceSelected(this, new IsoSourceChangedEventArgs("full_timecode_disabled"));
                }
            }

            e.Handled = true;
            this.IsOpen = false;
        }

        private void FullScreenThumbnailClicked(object sender, RoutedEventArgs e)
        {
            this.IsoMonitorData.IsIsoMonitorMacroButtons = false;

            if (sender is MenuItem)
                (sender as MenuItem).IsChecked = ((sender as MenuItem).IsChecked) ? false : true;

            // Same toggle-then-announce pattern, using the full_thumbnail keys.
            IsoMonitorData.IsFullScreenThumbnail = FullScreenThumbnailItem.IsChecked;

            if (SourceSelected != null && this.IsoMonitorData.IsFullScreenThumbnail)
            {
                SourceSelected(this, new IsoSourceChangedEventArgs("full_thumbnail_enabled"));
            }
            else
            {
                if (SourceSelected != null && !this.IsoMonitorData.IsFullScreenThumbnail)
                {
                    SourceSelected(this, new IsoSourceChangedEventArgs("full_thumbnail_disabled"));
                }
            }

            e.Handled = true;
            this.IsOpen = false;
        }

        private void OptionClicked(object sender, RoutedEventArgs e)
        {
            this.IsoMonitorData.IsIsoMonitorMacroButtons = false;
            if (!(sender is MenuItem mi))
            {
                return;
            }

            // VU items act as a group. Clicking an unchecked one unchecks all five and checks it.
            // Clicking the checked one leaves it checked, so once the group exists one VU mode
            // stays selected.
            if (_VuMenuItems != null && _VuMenuItems.Contains(mi))
            {
                if (!mi.IsChecked)
                {
                    foreach (var vuOption in _VuMenuItems)
                    {
                        vuOption.IsChecked = false;
                    }
                    mi.IsChecked = true;
                }
            }
            else
            {
                // toggle the item
                mi.IsChecked = !mi.IsChecked;
            }

            // now update the layout
            IsoMonitorData.ShowsAlpha = ShowAlpha.IsChecked;
            // Every overlay and VU flag is copied from its item, not just the clicked one, so
            // after any option click the data matches the whole menu.
            IsoMonitorData.ShowsIllegalColors = IllegalColors.IsChecked;
            IsoMonitorData.BlueOnly = BlueOnlyMenuItem.IsChecked;
            IsoMonitorData.HasCheckerboard = Checkerboard.IsChecked;
            IsoMonitorData.HasTallyBorders = TallyBorders.IsChecked;
            IsoMonitorData.HasTitleSafe = TitleSafe.IsChecked;
            IsoMonitorData.Has43Safe = Safe43.IsChecked;
            IsoMonitorData.HasSquareSafe = SafeSquare.IsChecked;
            IsoMonitorData.Has916Safe = Safe916.IsChecked;
            IsoMonitorData.HasCenterCross = CenterCross.IsChecked;
            IsoMonitorData.ShowsMesClean = MeClean.IsChecked;
            IsoMonitorData.IsTrackingVisible = TrackingMarkers.IsChecked;
            IsoMonitorData.AreHotSpotsVisible = HotSpotMarkers.IsChecked;
            IsoMonitorData.IsHorizontalFlipped = FlipHorz.IsChecked;
            IsoMonitorData.HasNoVU = VuMeter0Ch.IsChecked;
            IsoMonitorData.Has2VU = VuMeter2Ch.IsChecked;
            IsoMonitorData.HasVuMeters = VuMeter4Ch.IsChecked;
            IsoMonitorData.HasExtraChannelsVuMeters = VuMeter8Ch.IsChecked;
            IsoMonitorData.Has16VU = VuMeter16Ch.IsChecked;
            e.Handled = true;
            // The refresh is requested after the data is written, so whoever handles it reads the
            // new flags.
            if (RequestPreviewRefresh != null)
            {
                RequestPreviewRefresh(this, EventArgs.Empty);
            }
            this.IsOpen = false;
        }

        private void WfmColorClicked(object sender, MouseButtonEventArgs e)
        {
            this.IsoMonitorData.IsIsoMonitorMacroButtons = false;
            if (!(sender is MenuItem mi))
            {
                return;
            }

            // if this item is already the source don't fire off an event
            if (mi.IsChecked)
            {
                // Picking the color that is already checked only closes the menu.
                this.IsOpen = false;
                e.Handled = true;
                return;
            }

            // The defaults give colored mode in white, and any sender not matched below keeps
            // them. Orange raises ScopesChanged(true, Orange), while full color raises (false,
            // white).
            Color chosenColor = Color.FromRgb(255, 255, 255);
            bool isUsingFullColor = false;

            if (sender == OrangeMenuItem)
                chosenColor = Brushes.Orange.Color;
            else if (sender == BlueMenuItem)
                chosenColor = Brushes.DeepSkyBlue.Color;
            else if (sender == GreenMenuItem)
                chosenColor = Brushes.Green.Color;
            else if (sender == GreenMenuItem)
                chosenColor = Brushes.White.Color;
            else if (sender == FullColorMenuItem)
                isUsingFullColor = true;

            // send the event up
            if (ScopesChanged != null)
            {
                // Check marks aren't changed here; OnOpened recomputes them from
                // CurrentScopesWindow.
                this.ScopesChanged(this, new ScopeDataChangedEventArgs(!isUsingFullColor, chosenColor));
            }

            e.Handled = true;
            this.IsOpen = false;
            return;
        }

        private void Configure_Input(object sender, EventArgs e)
        {
            // Raises the request without closing the menu or touching the data.
            if(RequestOpenConfig != null)
                RequestOpenConfig(this, EventArgs.Empty);
        }

        private void WfmSourceClicked(object sender, MouseButtonEventArgs e)
        {
            this.IsoMonitorData.IsIsoMonitorMacroButtons = false;
            if (!(sender is SourceMenuItem mi))
            {
                return;
            }

            // if the selection IS NOT changing then just bail. (we'll still consume the event to stop the menu fron propagating)
            if (mi.IsChecked)
            {
                e.Handled = true;
                this.IsOpen = false;
                return;
            }

            // Scope items are checked one at a time here because SelectMenuItem doesn't cover
            // ScopesMenuItems.
            foreach (SourceMenuItem scopeOption in ScopesMenuItems)
            {
                scopeOption.IsChecked = (scopeOption == mi);
            }

            // send the event up
            if (SourceSelected != null)
            {
                // The item's InternalName, including its "scope_" prefix, is the event key.
                this.SourceSelected(this, new IsoSourceChangedEventArgs(mi.InternalName));
            }
            e.Handled = true;
            this.IsOpen = false;
        }

        #endregion

        #region selectMethods

        /// <summary>
        /// Makes newSelection the single checked item across source items, image slots and the
        /// clock; passing null or a scope item unchecks all of them.
        /// </summary>
        private void SelectMenuItem(MenuItem newSelection)
        {
            // The one of the menu items is checked - set the checked state
            foreach (var mi in MonitorMenuItems)
            {
                mi.IsChecked = (mi == newSelection);
            }
            // now image paths (one of them is checked)
            foreach (var mi in ImageMenuItems)
            {
                mi.IsChecked = (mi == newSelection);
            }
            // now the Clock
            if (ClockMenuItem != null)
                ClockMenuItem.IsChecked = (ClockMenuItem == newSelection);
            return;
        }

        /// <summary>
        /// Walks sources, then image slots, with one running counter and checks the item at index;
        /// with 10 sources, index 11 checks the second image slot. The clock has its own rule: it
        /// is checked for any index of 50 or more.
        /// </summary>
        private void SelectMenuItem(int index)
        {
            // select the correct menu item
            int i = 0;
            foreach (var mi in MonitorMenuItems)
            {
                mi.IsChecked = (index == i++);
            }

            foreach (var mi in ImageMenuItems)
            {
                mi.IsChecked = (index == i++);
            }

            if (ClockMenuItem != null)
                ClockMenuItem.IsChecked = (index >= 50);
        }

        /// <summary>
        /// Maps IsoMonitorData to one checked item in priority order: an existing image file in
        /// image mode, then the clock, then macro-button mode with nothing checked, then the source
        /// item that matches IsoSource.
        /// </summary>
        private void SelectSourceMenuItem()
        {
            // Model data -> View State.. Tricky: need to account for wfm,imgs, outputs clean/dirty, 8 outputs, preview, program, etc.

            // if the source is an image, context is more important than source Input
            // if the Tag of the MenuItem is the same as the Image Path
            if (!string.IsNullOrEmpty(this.IsoMonitorData.ImagePath) &&
                File.Exists(this.IsoMonitorData.ImagePath) &&
                this.IsoMonitorData.IsoMode == IsoMode.Image)
            {
                // Image mode with a missing file falls through to the later checks; a path that
                // matches no slot's Tag returns without changing any check.
                foreach (var mi in this.ImageMenuItems)
                {
                    if ((string)mi.Tag == this.IsoMonitorData.ImagePath)
                    {
                        SelectMenuItem(mi);
                        break;
                    }
                }
                return;
            }

            // Is Clock
            if (this.IsoMonitorData.IsoMode == IsoMode.Clock)
            {
                SelectMenuItem(ClockMenuItem);
                return;
            }

            // Is macro buttons
            if (this.IsoMonitorData.IsIsoMonitorMacroButtons)
            {
                SelectMenuItem((MenuItem) null);
                return;
            }

            // Foreach switcher source
            foreach (SourceMenuItem mi in MonitorMenuItems)
            {
                // When SwitcherIoIndex has no column, no item is checked for any source type and
                // the earlier checks stay as they were.
                Column col = ColumnList.GetColumnList().GetColumn(IsoMonitorData.SwitcherIoIndex);
                if (col != null)
                {
                    // When no item matches, SelectMenuItem is never called, so earlier check marks
                    // remain.
                    if (this.IsoMonitorData.IsoSource == IsoSource.Output)
                    {
                        // Only independent outputs map to an item, and index 0 matches "output1".
                        // Output and crosspoint names compare case-sensitively, while the other
                        // names ignore case.
                        if (Constants.IsOutputIndependent(IsoMonitorData.IsoSourceIndex))
                        {
                            if (mi.InternalName.Equals("output" + (IsoMonitorData.IsoSourceIndex + 1)))
                                SelectMenuItem(mi);
                        }
                    }
                    else if (this.IsoMonitorData.IsoSource == IsoSource.Crosspoint)
                    {
                        if (mi.InternalName.Equals("crosspoint" + (IsoMonitorData.IsoSourceIndex + 1)))
                            SelectMenuItem(mi);
                    }
                    else if (this.IsoMonitorData.IsoSource == IsoSource.Switcher)
                    {
                        if (mi.InternalName.Equals(col.Id, StringComparison.OrdinalIgnoreCase))
                            SelectMenuItem(mi);
                    }
                    else if (this.IsoMonitorData.IsoSource == IsoSource.Preview)
                    {
                        if (mi.InternalName.Equals("preview", StringComparison.OrdinalIgnoreCase))
                            SelectMenuItem(mi);
                    }
                    else if (this.IsoMonitorData.IsoSource == IsoSource.Program)
                    {
                        if (mi.InternalName.Equals("program", StringComparison.OrdinalIgnoreCase))
                            SelectMenuItem(mi);
                    }
                    else if (this.IsoMonitorData.IsoSource == IsoSource.ColorGroup)
                    {
                        // With "#" removed, the name must equal the IsoColorGroup name for
                        // IsoSourceIndex, ignoring case.
                        if (mi.InternalName.Replace("#","").Equals(((IsoColorGroup)IsoMonitorData.IsoSourceIndex).ToString(), StringComparison.OrdinalIgnoreCase))
                            SelectMenuItem(mi);
                    }
                    else if (this.IsoMonitorData.IsoSource == IsoSource.ProgramClean)
                    {
                        if (mi.InternalName.Equals("program_clean", StringComparison.OrdinalIgnoreCase))
                            SelectMenuItem(mi);
                    }
                    else if (this.IsoMonitorData.IsoSource == IsoSource.MEPreview)
                    {
                        if (mi.InternalName.Equals("me_preview", StringComparison.OrdinalIgnoreCase))
                            SelectMenuItem(mi);
                    }
                    else if (this.IsoMonitorData.IsoSource == IsoSource.MEFollow)
                    {
                        if (mi.InternalName.Equals("me_follow", StringComparison.OrdinalIgnoreCase))
                            SelectMenuItem(mi);
                    }
                }
            }
            return;
        }

        #endregion

        /// <summary>
        /// Sets the visibility of every source group for normal or scope mode from the feature
        /// settings, fills the output headers on first use, and hides output rows past the network
        /// output count.
        /// </summary>
        private void EnableScopesMenus(bool enabled)
        {
            Visibility scopesVisibility = Visibility.Collapsed;
            Visibility signalColorVisibility = Visibility.Collapsed;
            Visibility nonScopesVisibility = Visibility.Visible;
            // Each of these settings hides its group only when it reads exactly "false".
            Visibility fbVisibility = Access.Setting("/features/supports_framebuffers").Equals("false") ? Visibility.Collapsed : Visibility.Visible;
            Visibility meVisibility = Access.Setting("/iso_monitors/mes").Equals("false") ? Visibility.Collapsed : Visibility.Visible;
            Visibility outputVisibility = Access.Setting("/iso_monitors/all_outputs").Equals("false") ? Visibility.Collapsed : Visibility.Visible;
            Visibility Specio8kVisibility = (Access.ProductType() == ProductType.Specio_8K) ? Visibility.Visible : Visibility.Collapsed;

            // Scope mode shows the color picker and hides the non-scope groups, framebuffers and
            // MEs; the scope source menu is shown only when bus selection reads "true", ignoring
            // case.
            if (enabled)
            {
                signalColorVisibility = Visibility.Visible;
                nonScopesVisibility = Visibility.Collapsed;
                fbVisibility = Visibility.Collapsed;
                meVisibility = Visibility.Collapsed;

                if (Access.Setting("/features/waveform_bus_selection").Equals("true", StringComparison.OrdinalIgnoreCase))
                {
                    scopesVisibility = Visibility.Visible;
                }

                // This writes into the data. When SwitcherIoIndex is 2 or a bus is already
                // followed, CurrentScopesSource "preview" or "program" (exact case) sets
                // BusFollowing, and any other value sets None.
                if (this.IsoMonitorData.SwitcherIoIndex == 2 || this.IsoMonitorData.BusFollowing != IsoBus.None)
                {
                    if (this.IsoMonitorData.CurrentScopesSource.Equals("preview"))
                    {
                        this.IsoMonitorData.BusFollowing = IsoBus.Preview;
                    }
                    else if (this.IsoMonitorData.CurrentScopesSource.Equals("program"))
                    {
                        this.IsoMonitorData.BusFollowing = IsoBus.Program;
                    }
                    else
                    {
                        this.IsoMonitorData.BusFollowing = IsoBus.None;
                    }
                }
                else if (this.IsoMonitorData.SwitcherIoIndex == 0)
                {
                    IsEnabled = true;
                }
                else if (this.IsoMonitorData.SwitcherIoIndex == 1)
                {
                    IsEnabled = true;
                }
            }
            else
            {
                this.IsEnabled = true;
            }

            // Starts as the non-scope visibility, so in scope mode the source groups are hidden
            // unless a branch below shows them.
            var featureWorksVisibility = nonScopesVisibility;
            if (Access.Setting("/features/dynamic_workspaces").Equals("false"))
            {
                featureWorksVisibility = Visibility.Collapsed;
                fbVisibility = Visibility.Collapsed;
                meVisibility = Visibility.Collapsed;
            }

            // True exactly when the "/output_panel/enabled" setting reads "false".
            bool isHardwareOutputPanelPresent = string.Equals(Access.Setting("/output_panel/enabled"), "false");

            bool isBindOutputPanel = this.IsoMonitorData.IsoSource == IsoSource.Program ||
                                     this.IsoMonitorData.IsoSource == IsoSource.ProgramClean ||
                                     this.IsoMonitorData.IsoSource == IsoSource.Output;

            // For a Program, Program clean or Output source with that flag set, the second
            // separator and the Configure item are hidden; otherwise the separator follows the
            // non-scope visibility and Configure is shown.
            Visibility HideInProgramOutputCase = (isBindOutputPanel && isHardwareOutputPanelPresent) ? Visibility.Collapsed : nonScopesVisibility;

            Visibility HideConfigureMenuItem = (isBindOutputPanel && isHardwareOutputPanelPresent) ? Visibility.Collapsed : Visibility.Visible;

            ConfigureMenuItem.Visibility = HideConfigureMenuItem;

            // With dynamic workspaces off and IO change not turned off, the source groups stay
            // visible even in scope mode while Follow and Images are hidden; otherwise every group
            // follows featureWorksVisibility.
            if (!Access.Setting("/features/iso_context_io_change").Equals("false") &&
                Access.Setting("/features/dynamic_workspaces").Equals("false"))
            {
                featureWorksVisibility = Visibility.Visible;
                fbVisibility = Visibility.Collapsed;
                meVisibility = Visibility.Collapsed;

                OutputsMenu.Visibility = featureWorksVisibility;
                CamerasMenu.Visibility = featureWorksVisibility;
                MediaMenu.Visibility = featureWorksVisibility;
                FbMenu.Visibility = fbVisibility;
                MeMenu.Visibility = meVisibility;
                FollowMenu.Visibility = Visibility.Collapsed;
                ImagesMenu.Visibility = Visibility.Collapsed;
                ClockMenuItem.Visibility = featureWorksVisibility;
                OverlaysMenu.Visibility = nonScopesVisibility;
                RegSeparator1.Visibility = featureWorksVisibility;
                RegSeparator2.Visibility = HideInProgramOutputCase;
            }
            else
            {
                OutputsMenu.Visibility = featureWorksVisibility;
                CamerasMenu.Visibility = featureWorksVisibility;
                MediaMenu.Visibility = featureWorksVisibility;
                FbMenu.Visibility = fbVisibility;
                MeMenu.Visibility = meVisibility;
                FollowMenu.Visibility = featureWorksVisibility;
                ImagesMenu.Visibility = featureWorksVisibility;
                ClockMenuItem.Visibility = featureWorksVisibility;
                OverlaysMenu.Visibility = nonScopesVisibility;
                RegSeparator1.Visibility = featureWorksVisibility;
                RegSeparator2.Visibility = HideInProgramOutputCase;
            }

            // The titles item shows for a single product type only.
            HlcTitlesMenuItem.Visibility = Specio8kVisibility;

            // The "/iso_monitors/all_outputs" setting governs ME, ME follow and the first two
            // outputs in both the source and scope menus.
            MeItem.Visibility = outputVisibility;
            MeFollowItem.Visibility = outputVisibility;
            Output1.Visibility = outputVisibility;
            Output2.Visibility = outputVisibility;

            // Program clean needs both the all-outputs setting and the source groups to be
            // visible.
            ProgClean.Visibility = (outputVisibility == Visibility.Visible && featureWorksVisibility == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;
            this.ProgItem.Visibility = featureWorksVisibility;
            this.PrevItem.Visibility = featureWorksVisibility;

            this.MeItemScopes.Visibility = outputVisibility;
            this.MeFollowItemScopes.Visibility = outputVisibility;
            this.ProgCleanScopes.Visibility = outputVisibility;

            //Scopes Output Code
            for (int i = 0; i < Constants.NumberOfNetworkOutputs && i < m_outputsScopeList.Count; i++)
            {
                // Only the first NumberOfNetworkOutputs scope output items get this visibility;
                // the rest are collapsed below.
                m_outputsScopeList[i].Visibility = outputVisibility;
            }

            //hiding unsupported menuItems
            MenuItem[,] outputsToHide = new MenuItem[,] { { Output1, Output1Scopes }, { Output2, Output2Scopes }, { Output3, Output3Scopes }, { Output4, Output4Scopes }, { Output5, Output5Scopes }, { Output6, Output6Scopes }, { Output7, Output7Scopes }, { Output8, Output8Scopes } };

            // Headers are filled only while Output1 has no header, so names are copied from
            // OutputList once and later changes there aren't picked up here.
            if (Output1.Header == null || string.IsNullOrEmpty(Output1.Header.ToString()))
            {
                for (int i = 0; i < Constants.NumberOfNetworkOutputs && i < OutputList.Instance.Count; i++)
                {

                    if (i < m_outputsList.Count)
                        m_outputsList[i].Header = OutputList.Instance[i].DisplayName;
                    if (i < m_outputsScopeList.Count)
                        m_outputsScopeList[i].Header = OutputList.Instance[i].DisplayName;
                }
            }
            // Rows from NumberOfNetworkOutputs onward are hidden in both menus. With 4 network
            // outputs, Output5 to Output8 and their scope items collapse; with 8 or more, none do.
            for (int i = Constants.NumberOfNetworkOutputs; i < outputsToHide.GetLongLength(0); i++)
            {
                for (int j = 0; j < outputsToHide.GetLongLength(1); j++)
                {
                    if (outputsToHide[i, j] != null)
                    {
                        outputsToHide[i, j].Visibility = Visibility.Collapsed;
                    }
                }
            }


            //Show/Hide Color Picker
            SignalColorMenu.Visibility = (this.IsoMonitorData.ScopeType == ScopeType.PreviewScopes) ? Visibility.Collapsed : signalColorVisibility;
            // The scope source menu and its separator share one visibility, so they appear only in
            // scope mode with bus selection on.
            ScopesSourceMenu.Visibility = scopesVisibility;
            ScopesSeparator1.Visibility = scopesVisibility;
        }

        /// <summary>
        /// Runs after EnableScopesMenus, which may have shown FbMenu, so the framebuffer setting
        /// still has the last word.
        /// </summary>
        private void ProcessVersioning()
        {
            // Secondary Content
            if (Access.Setting("/features/supports_framebuffers").Equals("false"))
            {
                FbMenu.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Lazily collects the elements named "Output1" up to "OutputN", where N is the OutputList
        /// count, and skips names that aren't found or aren't SourceMenuItems. Once the list is
        /// non-empty it is cached, so outputs added later aren't found; an empty result repeats the
        /// search on each call.
        /// </summary>
        private List<SourceMenuItem> m_outputsList
        {
            get
            {
                if (this._outputsList.Count == 0)
                {
                    for (int i = 1; i <= OutputList.Instance.Count; i++)
                    {
                        SourceMenuItem mi = base.FindName("Output" + i) as SourceMenuItem;
                        if (mi != null)
                        {
                            this._outputsList.Add(mi);
                        }
                    }
                }
                return this._outputsList;
            }
        }

        /// <summary>
        /// Same lazy lookup and caching rule for the elements named "Output1Scopes" onward.
        /// </summary>
        private List<SourceMenuItem> m_outputsScopeList
        {
            get
            {
                if (this._outputsScopeList.Count == 0)
                {
                    for (int i = 1; i <= OutputList.Instance.Count; i++)
                    {
                        {
                            SourceMenuItem mi = base.FindName("Output" + i + "Scopes") as SourceMenuItem;
                            if (mi != null)
                            {
                                this._outputsScopeList.Add(mi);
                            }
                        }
                    }
                }
                return this._outputsScopeList;
            }
        }

        private void MenuItem_IsoMonitorMacroButtonsPreset(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Depth-first walk of the logical tree that yields every T at any depth, each parent
        /// before its children; a null root yields nothing.
        /// </summary>
        public static IEnumerable<T> FindLogicalChildren<T>(DependencyObject depObj)
            where T : DependencyObject
        {
            if(depObj == null)
                yield break;

            foreach (var item in LogicalTreeHelper.GetChildren(depObj))
            {
                // GetChildren can return plain objects such as header strings; only
                // DependencyObjects are matched or walked into.
                if (item is DependencyObject child)
                {
                    if (child is T dependencyObject)
                        yield return dependencyObject;

                    foreach (var childOfChild in FindLogicalChildren<T>(child))
                        yield return childOfChild;
                }
            }
        }

        /// <summary>
        /// Handles a click on a live panel preset, including the click that LivePanelSetup raises
        /// to replay the stored selection.
        /// </summary>
        private void MenuItem_IsoMonitorMacroButtonsPreset_Click(object sender, RoutedEventArgs e)
        {
            // Any mode other than None becomes PreviewMonitor; None stays as it is.
            if (IsoMonitorData.IsoMode != IsoMode.None)
            {
                IsoMonitorData.IsoMode = IsoMode.PreviewMonitor;
            }

            var mi = sender as MenuItem;

            //Unsubscribe from the checked event before setting IsChecked to true, so that the event doesn't fire twice
            mi.Checked -= MenuItem_IsoMonitorMacroButtonsPreset_Checked;
            // Because the Checked handler is detached for this assignment, this path doesn't
            // itself set macro-button mode or ActivePreset.
            mi.IsChecked = true;
            mi.Checked += MenuItem_IsoMonitorMacroButtonsPreset_Checked;

            // Checks are kept exclusive among all MenuItems below the presets menu.
            FindLogicalChildren<MenuItem>(this.LivePanelPresetsMenu).Where(x => x != sender)
                                                  .ForEach(x => x.IsChecked = false);
        }

        private void SafeContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            // When the data isn't in macro-button mode at load, every preset check is cleared and
            // SourceSelected is raised with the "isomonitor_macro_buttons_enabled" key;
            // IsoMonitorData must already be set by then.
            if (!IsoMonitorData.IsIsoMonitorMacroButtons)
            {
                FindLogicalChildren<MenuItem>(this.LivePanelPresetsMenu).ForEach(x => x.IsChecked = false);
                SourceSelected?.Invoke(this,new IsoSourceChangedEventArgs("isomonitor_macro_buttons_enabled"));
            }
        }

        /// <summary>
        /// Turns a checked preset into macro-button mode: it records the preset's header and
        /// position in the data, turns off the PTZ pane and announces the change.
        /// </summary>
        private void MenuItem_IsoMonitorMacroButtonsPreset_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem mi)
            {
                var headerText = mi.Header as string;
                // Items whose header isn't a non-empty string, such as a preset whose bound name
                // is empty, don't enter macro-button mode.
                if (headerText != null && !String.IsNullOrEmpty(headerText))
                {
                    FindLogicalChildren<MenuItem>(this.LivePanelPresetsMenu)
                        .Where(x => x != mi)
                        .ForEach(x => x.IsChecked = false);

                    IsoMonitorData.IsIsoMonitorMacroButtons = true;
                    // IgnoreUpdating is raised for the span of these writes and the event, and
                    // cleared at the end.
                    IsoMonitorData.TheLivePanelData.IgnoreUpdating = true;
                    IsoMonitorData.TheLivePanelData.ActivePreset = headerText;
                    // The position among the presets menu's direct items, so the first preset
                    // stores 0; an item that isn't directly in that menu stores -1.
                    var index = LivePanelPresetsMenu.Items.Cast<MenuItem>().ToList().IndexOf(mi);
                    IsoMonitorData.LivePanelPresetSelection = index;

                    // The PTZ pane and a preset are kept exclusive; turning the pane off here
                    // doesn't raise ptz_presets_disabled.
                    if (PtzPresetsItem.IsChecked)
                    {
                        PtzPresetsItem.IsChecked = false;
                        IsoMonitorData.IsPtzPresetsPane = false;
                    }

                    if (SourceSelected != null)
                    {
                        SourceSelected(this, new IsoSourceChangedEventArgs("isomonitor_macro_buttons_enabled"));
                    }

                    IsoMonitorData.TheLivePanelData.IgnoreUpdating = false;
                }
            }
        }

        private void LivePanelSetup()
        {
            // Headers follow Preset1Name through Preset8Name on TheLivePanelData, so renaming a
            // preset updates the menu.
            var preset1NamesBinding = new Binding("Preset1Name");
            preset1NamesBinding.Source = IsoMonitorData.TheLivePanelData;
            LivePanelPreset1.SetBinding(MenuItem.HeaderProperty, preset1NamesBinding);

            var preset2NamesBinding = new Binding("Preset2Name");
            preset2NamesBinding.Source = IsoMonitorData.TheLivePanelData;
            LivePanelPreset2.SetBinding(MenuItem.HeaderProperty, preset2NamesBinding);

            var preset3NamesBinding = new Binding("Preset3Name");
            preset3NamesBinding.Source = IsoMonitorData.TheLivePanelData;
            LivePanelPreset3.SetBinding(MenuItem.HeaderProperty, preset3NamesBinding);

            var preset4NamesBinding = new Binding("Preset4Name");
            preset4NamesBinding.Source = IsoMonitorData.TheLivePanelData;
            LivePanelPreset4.SetBinding(MenuItem.HeaderProperty, preset4NamesBinding);

            var preset5NamesBinding = new Binding("Preset5Name");
            preset5NamesBinding.Source = IsoMonitorData.TheLivePanelData;
            LivePanelPreset5.SetBinding(MenuItem.HeaderProperty, preset5NamesBinding);

            var preset6NamesBinding = new Binding("Preset6Name");
            preset6NamesBinding.Source = IsoMonitorData.TheLivePanelData;
            LivePanelPreset6.SetBinding(MenuItem.HeaderProperty, preset6NamesBinding);

            var preset7NamesBinding = new Binding("Preset7Name");
            preset7NamesBinding.Source = IsoMonitorData.TheLivePanelData;
            LivePanelPreset7.SetBinding(MenuItem.HeaderProperty, preset7NamesBinding);

            var preset8NamesBinding = new Binding("Preset8Name");
            preset8NamesBinding.Source = IsoMonitorData.TheLivePanelData;
            LivePanelPreset8.SetBinding(MenuItem.HeaderProperty, preset8NamesBinding);

            // Replays the stored selection by raising ClickEvent on the matching item, from 0 for
            // the first preset to 7 for the eighth; any other value, such as -1, replays nothing.
            switch (IsoMonitorData.LivePanelPresetSelection)
            {
                case 0:
                    {
                        LivePanelPreset1.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                        break;
                    }
                case 1:
                    {
                        LivePanelPreset2.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                        break;
                    }
                case 2:
                    {
                        LivePanelPreset3.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                        break;
                    }
                case 3:
                    {
                        LivePanelPreset4.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                        break;
                    }
                case 4:
                    {
                        LivePanelPreset5.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                        break;
                    }
                case 5:
                    {
                        LivePanelPreset6.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                        break;
                    }
                case 6:
                    {
                        LivePanelPreset7.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                        break;
                    }
                case 7:
                    {
                        LivePanelPreset8.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                        break;
                    }
            }
        }

        private void OnFileBrowserChanged(object s, XDFileBrowserController.FileBrowserChangedEventArgs e)
        {
            // An error is posted as a notification, but processing continues with whatever assets
            // came back.
            if (!string.IsNullOrEmpty(e.Error))
            {
                Config.NotificationSystem.Instance.AddMessage("Unhandled Filebrowser Exception: " + e.Error, PriorityLevel.Error);
            }
            // Only a single chosen asset is used; none or several leave the recent list unchanged.
            if (e.ListOfAssets.Count() == 1)
            {

                var tempAsset = e.ListOfAssets.FirstOrDefault();
                if (tempAsset != null &&
                    System.IO.File.Exists(((Asset)tempAsset).Filename))
                {
                    // The path is inserted at the front and duplicates are removed keeping first
                    // occurrences, so choosing a listed path moves it to the front. [a,b,c,d,e]
                    // with c gives [c,a,b,d,e]; a new f gives [f,a,b,c,d] after trimming.
                    m_RecentImagePaths.Insert(0, ((Asset)tempAsset).Filename);

                    var tempPaths = m_RecentImagePaths.Distinct().ToList();
                    m_RecentImagePaths.Clear();
                    tempPaths.ForEach(m_RecentImagePaths.Add);
                    while (m_RecentImagePaths.Count > 5)
                        m_RecentImagePaths.Remove(m_RecentImagePaths.Last());

                    // Writes keys 0 to count-1 in list order, so the static constructor reads them
                    // back newest first.
                    for (var i = 0; i < m_RecentImagePaths.Count; i++)
                        SessionHandler.GetSessionHandler().SetAttribute("IsoMonitorImagePaths" + i, m_RecentImagePaths[i], false);

                    // Clears every source, image and clock check before the first slot is checked
                    // below.
                    SelectMenuItem((MenuItem)null);
                    int j = 0;
                    // Only this menu's slots are refreshed; other instances copy the shared list
                    // into their slots only in their constructors.
                    foreach (MenuItem mi in ImageMenuItems)
                    {
                        if (m_RecentImagePaths.Count() > j)
                        {
                            mi.Tag = m_RecentImagePaths.ElementAt(j);
                            mi.Header = System.IO.Path.GetFileName(m_RecentImagePaths.ElementAt(j));
                            // Only the first slot, the newly chosen file, is checked, and it is
                            // the one announced as "image" after ImagePath is set.
                            mi.IsChecked = (j == 0) ? true : false;
                            mi.Visibility = Visibility.Visible;
                            if (mi.IsChecked)
                            {
                                IsoMonitorData.ImagePath = mi.Tag as String; // now select the source
                                if (SourceSelected != null)
                                {
                                    SourceSelected(this, new IsoSourceChangedEventArgs("image"));
                                }
                            }
                        }
                        else
                        {
                            // Slots past the list are hidden, and the loop stops after five slots
                            // even if ImagesMenu holds more items.
                            mi.Visibility = Visibility.Collapsed;
                        }
                        if (++j >= 5)
                            break;
                    }
                    ImagesSeparator.Visibility = (m_RecentImagePaths.Count() == 0) ? Visibility.Collapsed : Visibility.Visible;
                }
            }

            // Focus returns to the main window, if there is one, once the browser reports.
            System.Windows.Application.Current?.MainWindow?.Focus();
        }
    }
}
