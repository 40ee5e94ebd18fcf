/*
 * Builds a cascading WPF drop-down of external input sources from a grouped ListCollectionView and
 * keeps check marks on the entries that match the selected source. UpdateSourceList throws away
 * the whole tree and rebuilds it. That happens when the closed root item is pressed, or when
 * InputSources changes while the submenu is closed. The root MenuItem is replaced on every rebuild
 * and is shared through the RootMenuItem field. Each group becomes a top-level entry, and models
 * with a SubDisplayCategory are nested one level deeper under a header per sub-category. Clicking
 * an entry sets SelectedItem and raises SelectionChangedByUser, and the SelectedItem callback
 * walks the current tree again to reset IsChecked.
 */
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.VideoControls;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.Video;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using FrameworkVersions = FrameWork.Versions.CLR;

namespace Components.UI.Ext.Controls
{
    public partial class ExtSourcesMenu : UserControl
    {
        /// <summary>
        /// Grouped view the menu is built from; its Groups drive the top level. Its change callback
        /// triggers a rebuild, but only while the submenu is closed.
        /// </summary>
        public static readonly DependencyProperty InputSourcesProperty = DependencyProperty.Register("InputSources", typeof(ListCollectionView), typeof(ExtSourcesMenu), new PropertyMetadata(null, InputSourcesChanged));
        /// <summary>
        /// Declared as object, but the change callback and UpdateSourceList cast the value to
        /// ExternalSourceModel, so any other non-null type throws there.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(ExtSourcesMenu), new PropertyMetadata(null, SelectedItemChanged));
        /// <summary>
        /// These three flags have no change callback, so a new value shows only at the next
        /// UpdateSourceList, when the Local group's action entries are appended.
        /// </summary>
        public static readonly DependencyProperty ShowMediaButtonProperty = DependencyProperty.Register("ShowMediaButton", typeof(bool), typeof(ExtSourcesMenu), new UIPropertyMetadata(false));
        public static readonly DependencyProperty ShowIpButtonProperty = DependencyProperty.Register("ShowIpButton", typeof(bool), typeof(ExtSourcesMenu), new UIPropertyMetadata(false));
        public static readonly DependencyProperty ShowConfigureRemoteButtonProperty = DependencyProperty.Register("ShowConfigureRemoteButton", typeof(bool), typeof(ExtSourcesMenu), new PropertyMetadata(false));
        public static readonly DependencyProperty ConfigSelectedSourceProperty = DependencyProperty.Register("ConfigSelectedSource", typeof(string), typeof(ExtSourcesMenu), new PropertyMetadata(null, null));

        /// <summary>
        /// The single item of HostMenu. It is replaced on each rebuild, so SelectedItemChanged and
        /// OnMenuPreviewMouseDown always act on the most recently built tree.
        /// </summary>
        private MenuItem RootMenuItem;
        /// <summary>
        /// Read once, when the type is first initialized. A setting equal to "true" in any letter
        /// case makes the IP and remote-configuration actions also notify the macro shortcuts.
        /// </summary>
        private static readonly bool _supportsMacros = FrameworkVersions.Access.Setting("/features/enable_macros").Equals("true", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Raised just before the rebuild when the closed root is pressed, so handlers can refresh
        /// InputSources or SelectedItem before the tree is built from them.
        /// </summary>
        public event EventHandler DropDownOpened;

        public ExtSourcesMenu()
        {
            InitializeComponent();

            //empty the menu items to add our own logic of populating them
            foreach (var x in (HostMenu.Items))
            {
                HostMenu.Items.Remove(x);
            }

            // The root exists from construction on, so the property callbacks always find a
            // RootMenuItem. Its header, template and style are set here only if SelectedItem
            // already holds a value; otherwise the first UpdateSourceList supplies them.
            RootMenuItem = new MenuItem();
            // PreviewMouseDown runs before the menu item's own mouse handling, which lets the tree
            // be rebuilt and opened before WPF toggles the submenu.
            RootMenuItem.PreviewMouseDown += new MouseButtonEventHandler(OnMenuPreviewMouseDown);
            if (SelectedItem != null)
            {
                RootMenuItem.Header = SelectedItem;
                RootMenuItem.HeaderTemplate = (DataTemplate)FindResource("ExtSourcesMenuRootTemplate");
                RootMenuItem.Style = (Style)FindResource("ExtSourcesRootMenuStyle");
            }
            HostMenu.Items.Add(RootMenuItem);
        }

        /// <summary>
        /// Raised for action entries that this control does not handle itself, such as AddMedia.
        /// </summary>
        public event EventHandler<ComboActionEventArgs> Action;
        /// <summary>
        /// Raised only by the click handlers and never when SelectedItem is set from code, so
        /// listeners can tell user picks from programmatic ones.
        /// </summary>
        public event EventHandler<EventArgs> SelectionChangedByUser;

        /// <summary>
        /// Reapplies check marks over three levels of the existing tree without rebuilding it. The
        /// levels are group entries, whose headers are CollectionViewGroups matched by Name against
        /// DisplayCategory; then group children, which are sub-category headers or leaves; then
        /// leaves under a sub-category header. When the new value is null, only the root header is
        /// cleared and all check marks keep their state.
        /// </summary>
        private static void SelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var orlMenu = d as ExtSourcesMenu;
            ExternalSourceModel newItem = (ExternalSourceModel)e.NewValue;
            // Set before the null check, so clearing the selection blanks the root header.
            orlMenu.RootMenuItem.Header = (ExternalSourceModel)e.NewValue;
            if (newItem != null)
            {
                string displayCategory = newItem.DisplayCategory;
                string subDisplayCategory = newItem.SubDisplayCategory;
                string displayItemLabel = newItem.DisplayItemLabel;
                // Exact type comparison, so only a MediaFileModel itself supplies a path for
                // matching; any other selection uses an empty path.
                string displayItemPath = (newItem.GetType() == typeof(MediaFileModel))
                            ? (newItem as MediaFileModel).Path
                            : string.Empty;

                for (int i = 0; i < orlMenu.RootMenuItem.Items.Count; i++)
                {
                    var menuItem = orlMenu.RootMenuItem.Items[i] as MenuItem;
                    if (menuItem != null)
                    {
                        var menuItemGroup = menuItem.Header as CollectionViewGroup;
                        if (menuItemGroup != null)
                        {
                            // The group whose name equals the selection's category is checked and
                            // its children are re-evaluated. Every other group goes to the else
                            // branch and is cleared together with everything under it.
                            if ((string)(menuItemGroup.Name) == displayCategory)
                            {
                                menuItem.IsChecked = true;

                                for (int j = 0; j < menuItem.Items.Count; j++)
                                {
                                    var subMenuItem = menuItem.Items[j] as MenuItem;
                                    if (subMenuItem != null)
                                    {
                                        var itemInfo = subMenuItem.Header as ExternalSourceModel;
                                        if (itemInfo != null)
                                        {
                                            // A child carrying the selection's sub-category is a
                                            // sub-category header, so it is checked and its leaves
                                            // are compared by label. Media leaves must also match
                                            // by path: with two media leaves labelled "clip" whose
                                            // paths are a.mp4 and b.mp4, and a selected path of
                                            // b.mp4, only the second is checked.
                                            if (itemInfo.SubDisplayCategory != null && itemInfo.SubDisplayCategory == subDisplayCategory)
                                            {
                                                subMenuItem.IsChecked = true;
                                                for (int k = 0; k < subMenuItem.Items.Count; k++)
                                                {
                                                    var subSubMenuItem = subMenuItem.Items[k] as MenuItem;
                                                    var subSubItemInfo = (ExternalSourceModel)subSubMenuItem.Header;

                                                    // Leaves without a model header are skipped and keep
                                                    // their previous check state.
                                                    if (subSubItemInfo == null)
                                                    {
                                                        continue;
                                                    }

                                                    if (subSubItemInfo.DisplayItemLabel == displayItemLabel && subSubItemInfo.GetType() != typeof(MediaFileModel))
                                                    {
                                                        subSubMenuItem.IsChecked = true;
                                                    }
                                                    else if (subSubItemInfo.DisplayItemLabel == displayItemLabel && subSubItemInfo.GetType() == typeof(MediaFileModel))
                                                    {
                                                        // A media leaf with a matching label cannot be
                                                        // matched when the selection has no path, so it is
                                                        // unchecked.
                                                        if (string.IsNullOrEmpty(displayItemPath))
                                                        {
                                                            subSubMenuItem.IsChecked = false;
                                                            continue;
                                                        }

                                                        var subSubItemInfoPath = (subSubItemInfo as MediaFileModel).Path;
                                                        subSubMenuItem.IsChecked = string.IsNullOrEmpty(subSubItemInfoPath) ? false : subSubItemInfoPath == displayItemPath;
                                                    }
                                                    else
                                                    {
                                                        subSubMenuItem.IsChecked = false;
                                                    }
                                                }
                                            }
                                            else if (itemInfo.DisplayItemLabel == displayItemLabel && itemInfo.SubDisplayCategory == subDisplayCategory
                                                && itemInfo.GetType() != typeof(MediaFileModel))
                                            {
                                                // A plain, non-media child is checked when both
                                                // label and sub-category match; for ordinary entries
                                                // both sub-categories are typically null.
                                                subMenuItem.IsChecked = true;
                                            }
                                            else if (itemInfo.DisplayItemLabel == displayItemLabel && itemInfo.GetType() == typeof(MediaFileModel))
                                            {
                                                // A direct media child needs a non-empty path on
                                                // both sides, and the paths must be equal.
                                                if (string.IsNullOrEmpty(displayItemPath))
                                                {
                                                    subMenuItem.IsChecked = false;
                                                    continue;
                                                }

                                                var itemInfoPath = (itemInfo as MediaFileModel).Path;
                                                subMenuItem.IsChecked = string.IsNullOrEmpty(itemInfoPath) ? false : itemInfoPath == displayItemPath;
                                            }
                                            else
                                            {
                                                subMenuItem.IsChecked = false;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Non-matching group: the group, its direct children and the
                                // leaves under any sub-category header are all unchecked.
                                menuItem.IsChecked = false;

                                for (int j = 0; j < menuItem.Items.Count; j++)
                                {
                                    var subMenuItem = menuItem.Items[j] as MenuItem;
                                    if (subMenuItem != null)
                                    {
                                        var itemInfo = subMenuItem.Header as ExternalSourceModel;
                                        if (itemInfo != null)
                                        {
                                            subMenuItem.IsChecked = false;
                                            if (itemInfo.SubDisplayCategory != null)
                                            {
                                                for (int k = 0; k < subMenuItem.Items.Count; k++)
                                                {
                                                    var subSubMenuItem = subMenuItem.Items[k] as MenuItem;
                                                    if (subSubMenuItem != null)
                                                    {
                                                        subSubMenuItem.IsChecked = false;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public string ConfigSelectedSource
        {
            get { return (string)GetValue(ConfigSelectedSourceProperty); }
            set { SetValue(ConfigSelectedSourceProperty, value); }
        }

        public ListCollectionView InputSources
        {
            get { return (ListCollectionView)GetValue(InputSourcesProperty); }
            set { SetValue(InputSourcesProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public bool ShowMediaButton
        {
            get { return (bool)GetValue(ShowMediaButtonProperty); }
            set { SetValue(ShowMediaButtonProperty, value); }
        }

        public bool ShowIpButton
        {
            get { return (bool)GetValue(ShowIpButtonProperty); }
            set { SetValue(ShowIpButtonProperty, value); }
        }

        public bool ShowConfigureRemoteButton
        {
            get { return (bool)GetValue(ShowConfigureRemoteButtonProperty); }
            set { SetValue(ShowConfigureRemoteButtonProperty, value); }
        }

        /// <summary>
        /// Rebuilds the whole tree from InputSources and sets the initial check marks from
        /// SelectedItem with its own matching rules, separate from SelectedItemChanged. All the
        /// work runs inside the delegate passed to NetUtilities.InvokeIfNecessary.
        /// </summary>
        public void UpdateSourceList()
        {
            NetUtilities.InvokeIfNecessary(() =>
            {
                MenuItem rootMenuItem;
                // HostMenu only ever holds the root item, so removing index 0 drops the previous
                // root together with its whole subtree.
                HostMenu.Items.Remove(HostMenu.Items[0]);
                rootMenuItem = new MenuItem();
                rootMenuItem.Header = SelectedItem;
                rootMenuItem.HeaderTemplate = (DataTemplate)FindResource("ExtSourcesMenuRootTemplate");
                rootMenuItem.Style = (Style)FindResource("ExtSourcesRootMenuStyle");
                ExternalSourceModel orlSelectedItem = null;
                // Cast once here. Every IsChecked decision below compares against this snapshot.
                if (SelectedItem != null)
                {
                    orlSelectedItem = (ExternalSourceModel)SelectedItem;
                }
                // The field is updated before the new root is added, so later mouse presses and
                // SelectedItemChanged use the new tree. The preview handler is attached again
                // because this is a new object.
                RootMenuItem = rootMenuItem;
                RootMenuItem.PreviewMouseDown += new MouseButtonEventHandler(OnMenuPreviewMouseDown);
                HostMenu.Items.Add(RootMenuItem);

                // The three action entries are created on every rebuild but are added to the tree
                // only at the end of the Local group. Their Tag holds the ComboAction that
                // OnActionButtonClicked reads.
                MenuItem addMediaMenuItem = new MenuItem();
                addMediaMenuItem.Header = "Add Media...";
                addMediaMenuItem.Template = (ControlTemplate)FindResource("ExtSourcesAddItemTemplate");
                addMediaMenuItem.Click += new RoutedEventHandler(OnActionButtonClicked);
                addMediaMenuItem.Tag = ComboAction.AddMedia;

                MenuItem addIpCameraMenuItem = new MenuItem();
                addIpCameraMenuItem.Header = "Add IP Source...";
                addIpCameraMenuItem.Template = (ControlTemplate)FindResource("ExtSourcesAddItemTemplate");
                addIpCameraMenuItem.Tag = ComboAction.AddIpCamera;
                addIpCameraMenuItem.Click += new RoutedEventHandler(OnActionButtonClicked);

                MenuItem configureRemoteSourcesMenuItem = new MenuItem();
                configureRemoteSourcesMenuItem.Header = "Configure Remote Sources...";
                configureRemoteSourcesMenuItem.Template = (ControlTemplate)FindResource("ExtSourcesAddItemTemplate");
                configureRemoteSourcesMenuItem.Tag = ComboAction.ConfigureRemoteSources;
                configureRemoteSourcesMenuItem.Click += new RoutedEventHandler(OnActionButtonClicked);

                var orlInputSources = InputSources;
                if (orlInputSources != null)
                {
                    // One top-level entry per group, in the view's group order. Its header is the
                    // CollectionViewGroup itself, which SelectedItemChanged and MenuItem_Click
                    // rely on.
                    for (int i = 0; i < orlInputSources.Groups.Count; i++)
                    {
                        var group = orlInputSources.Groups.ElementAt(i) as CollectionViewGroup;
                        var groupMenu = new MenuItem();
                        groupMenu.Header = group;
                        groupMenu.Template = (ControlTemplate)FindResource("MenuItemGroupTemplate");
                        RootMenuItem.Items.Add(groupMenu);

                        // Holds the sub-category header created most recently in this group; a new
                        // leaf goes straight under it when its header was just made.
                        MenuItem subMenuItem = null;

                        for (int j = 0; j < group.Items.Count; j++)
                        {
                            var orlModel = (ExternalSourceModel)group.Items[j];

                            // Ensures one header per distinct SubDisplayCategory, using the first
                            // model of that category as the header. For example, models A (sub X),
                            // B (sub X) and C (sub Y) give header X with leaves A and B, and
                            // header Y with leaf C.
                            if (orlModel != null && orlModel.SubDisplayCategory != null)
                            {
                                bool found = false;

                                //see if this outer loop is already added 
                                foreach (var x in groupMenu.Items)
                                {
                                    // Separators and action entries are appended only after a
                                    // group's last model, so every child seen here is a MenuItem.
                                    var subMenu = (ExternalSourceModel)((MenuItem)x).Header;
                                    if (subMenu != null && subMenu.SubDisplayCategory == orlModel.SubDisplayCategory)
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                                if (!found)
                                {
                                    subMenuItem = new MenuItem();
                                    subMenuItem.Header = orlModel;
                                    subMenuItem.HeaderTemplate = (DataTemplate)FindResource("ExtSourcesSubCatergoryHeaderTemplate");
                                    subMenuItem.Template = (ControlTemplate)FindResource("ExtSourcesSubMenuTemplate");
                                    groupMenu.Items.Add(subMenuItem);
                                    if (orlSelectedItem != null && orlModel.SubDisplayCategory == orlSelectedItem.SubDisplayCategory)
                                    {
                                        subMenuItem.IsChecked = true;
                                    }
                                }

                                // A leaf is built for every sub-categorised model but attached
                                // only if its label is not already present under the matching
                                // header.
                                var subSubMenuItem = new MenuItem();
                                subSubMenuItem.Header = orlModel;
                                subSubMenuItem.Click += new RoutedEventHandler(SubMenuItem_Click);
                                subSubMenuItem.HeaderTemplate = (DataTemplate)FindResource("ExtSourcesMenuHeaderTemplate");
                                subSubMenuItem.Template = (ControlTemplate)FindResource("ExtSourcesSubMenuTemplate");
                                // The initial check needs equal label and sub-category. If the
                                // selection is a media file and this model has a path, the paths
                                // must also be equal; otherwise label and sub-category are enough.
                                if (orlSelectedItem != null && orlSelectedItem.DisplayItemLabel == orlModel.DisplayItemLabel
                                    && orlModel.SubDisplayCategory == orlSelectedItem.SubDisplayCategory)
                                {
                                    string orlModelPath = (orlModel.GetType() == typeof(MediaFileModel))
                                                         ? (orlModel as MediaFileModel).Path
                                                         : string.Empty;

                                    if (orlSelectedItem.GetType() == typeof(MediaFileModel) && !string.IsNullOrEmpty(orlModelPath))
                                    {
                                        var orlSelectedItemPath = (orlSelectedItem as MediaFileModel).Path;
                                        subSubMenuItem.IsChecked = string.IsNullOrEmpty(orlSelectedItemPath) ? false : orlSelectedItemPath == orlModelPath;
                                    }
                                    else
                                    {
                                        subSubMenuItem.IsChecked = true;
                                    }
                                }
                                // The header already existed, and may not be the one held in
                                // subMenuItem, so the matching header is looked up by
                                // sub-category. A leaf whose label already exists there is
                                // dropped, so entries sharing a label in one sub-category appear
                                // once.
                                if (found)
                                {
                                    foreach (var x in groupMenu.Items)
                                    {
                                        var subMenu = x as MenuItem;
                                        if (subMenu != null)
                                        {
                                            var subFound = false;
                                            var subModel = (ExternalSourceModel)subMenu.Header;
                                            if (subModel != null && subModel.SubDisplayCategory == orlModel.SubDisplayCategory)
                                            {
                                                //see if this inner loop is already added 
                                                foreach (var y in subMenu.Items)
                                                {
                                                    var subSubModel = (ExternalSourceModel)((MenuItem)y).Header;
                                                    if (subSubModel != null && subSubModel.DisplayItemLabel == orlModel.DisplayItemLabel)
                                                    {
                                                        subFound = true;
                                                        break;
                                                    }
                                                }
                                                if (subFound)
                                                {
                                                    break;
                                                }
                                                subMenu.Items.Add(subSubMenuItem);
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    subMenuItem?.Items.Add(subSubMenuItem);
                                }
                            }
                            else
                            {
                                // Models without a sub-category become direct children of the
                                // group entry.
                                string orlModelPath = (orlModel.GetType() == typeof(MediaFileModel))
                                        ? (orlModel as MediaFileModel).Path
                                        : string.Empty;

                                // The group entry is checked whenever the selection belongs to its
                                // category, even if no child ends up checked.
                                if (orlSelectedItem != null && orlModel.DisplayCategory == orlSelectedItem.DisplayCategory)
                                {
                                    groupMenu.IsChecked = true;
                                }

                                // A Disconnect model labelled with the localized "None" string
                                // gets no child entry. Instead the group entry itself becomes
                                // clickable, and MenuItem_Click selects the group's first item.
                                if (orlModel.Type != ExternalSourceModel.TypeEnum.Disconnect || !String.Equals(orlModel.DisplayItemLabel, LocalizedString.GetStringResource("None")))
                                {
                                    bool found = false;
                                    // Direct children are deduplicated by label; the first model
                                    // with a given label wins.
                                    foreach (var x in groupMenu.Items)
                                    {
                                        var subMenu = (ExternalSourceModel)((MenuItem)x).Header;
                                        if (subMenu != null && subMenu.DisplayItemLabel == orlModel.DisplayItemLabel)
                                        {
                                            found = true;
                                            break;
                                        }
                                    }
                                    if (!found)
                                    {
                                        var menu = new MenuItem();
                                        menu.Header = orlModel;
                                        menu.Click += new RoutedEventHandler(SubMenuItem_Click);
                                        menu.HeaderTemplate = (DataTemplate)FindResource("ExtSourcesMenuHeaderTemplate");
                                        menu.Template = (ControlTemplate)FindResource("ExtSourcesSubMenuTemplate");
                                        // The initial check requires label, category and
                                        // sub-category to all match, plus the path rule used for
                                        // sub-category leaves.
                                        if (orlSelectedItem != null && orlSelectedItem.DisplayItemLabel != null && orlSelectedItem.DisplayItemLabel == orlModel.DisplayItemLabel
                                            && orlModel.DisplayCategory == orlSelectedItem.DisplayCategory && orlModel.SubDisplayCategory == orlSelectedItem.SubDisplayCategory)
                                        {
                                            if (orlSelectedItem.GetType() == typeof(MediaFileModel) && !string.IsNullOrEmpty(orlModelPath))
                                            {
                                                var orlSelectedItemPath = (orlSelectedItem as MediaFileModel).Path;
                                                menu.IsChecked = string.IsNullOrEmpty(orlSelectedItemPath) ? false : orlSelectedItemPath == orlModelPath;
                                            }
                                            else
                                            {
                                                menu.IsChecked = true;
                                            }
                                        }

                                        // StringToVisibilityConverter maps this tag value to
                                        // Visible.
                                        if (group.Items[j] is MediaFileModel)
                                        {
                                            menu.Tag = "ShowCloseBtn";
                                        }

                                        groupMenu.Items.Add(menu);
                                    }
                                }
                                else
                                {
                                    groupMenu.Click += MenuItem_Click;
                                }
                            }

                            // The Local group, found by its localized name, gets the action
                            // entries after its last model (j equals ItemCount minus 1). A
                            // separator is added only when the IP or media entry will follow; the
                            // remote-configuration entry alone adds none.
                            if (group.Name.ToString() == LocalizedString.GetStringResource("Local"))
                            {
                                if (j == group.ItemCount - 1)
                                {
                                    if (ShowIpButton || ShowMediaButton)
                                    {
                                        groupMenu.Items.Add(new Separator());
                                    }
                                    if (ShowMediaButton)
                                    {
                                        groupMenu.Items.Add(addMediaMenuItem);
                                    }
                                    if (ShowIpButton)
                                    {
                                        groupMenu.Items.Add(addIpCameraMenuItem);
                                    }
                                    if (ShowConfigureRemoteButton)
                                    {
                                        groupMenu.Items.Add(configureRemoteSourcesMenuItem);
                                    }
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Handler for a close button inside an entry. The button's DataContext must be an
        /// ExternalInputSourceController and its TemplatedParent the entry's MenuItem. The first
        /// media model in InputSources with the same runtime type and Name as the entry's header is
        /// removed from the controller's ExternalSources and from the view. If it is the source
        /// being shown, the output is forced to black first. The entry is collapsed in place rather
        /// than rebuilt.
        /// </summary>
        private void CloseSource(object sender, RoutedEventArgs e)
        {
            var itemSelected = (sender as Button).DataContext as ExternalInputSourceController;
            MenuItem orlMenuItem;
            orlMenuItem = (sender as Button).TemplatedParent as MenuItem;
            for (int i = 0; i < InputSources.Count; i++)
            {
                var orlSourceModel = InputSources.GetItemAt(i);
                if (orlMenuItem.Header.GetType() == orlSourceModel.GetType() && orlSourceModel is MediaFileModel)
                {
                    string orlMediaName = (orlMenuItem.Header as MediaFileModel).Name;
                    if ((orlSourceModel as MediaFileModel).Name.Equals(orlMediaName))
                    {
                        if (itemSelected.SelectedSourceDisplayName.Equals(orlMediaName))
                        {
                            itemSelected.ForceSetToBlack();
                        }
                        itemSelected.ExternalSources.Remove(orlSourceModel as ExternalSourceModel);
                        InputSources.Remove(orlSourceModel);
                        orlMenuItem.Visibility = Visibility.Collapsed;
                        break;
                    }
                }
            }
            // Marked handled so the button's Click stops here and travels no further up the menu.
            e.Handled = true;
        }

        /// <summary>
        /// Acts only while the root is closed: it notifies listeners, rebuilds, and opens the new
        /// root. Marking the event handled keeps WPF's own mouse handling from toggling the submenu
        /// again. After the rebuild RootMenuItem is a different object from the sender.
        /// </summary>
        private void OnMenuPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (RootMenuItem != null && !RootMenuItem.IsSubmenuOpen)
            {
                this.DropDownOpened?.Invoke(this, EventArgs.Empty);
                UpdateSourceList();
                RootMenuItem.IsSubmenuOpen = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Rebuilds only while the submenu is closed, so an open menu is not replaced under the
        /// user; an open menu picks up the new sources the next time it opens.
        /// </summary>
        public static void InputSourcesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var menu = d as ExtSourcesMenu;
            if (menu != null && menu.RootMenuItem == null || !menu.RootMenuItem.IsSubmenuOpen)
            {
                menu.UpdateSourceList();
            }
        }

        protected void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Clicks that bubble up from entries inside the group are not group clicks.
            if (e.Source != sender)
            {
                return;
            }
            // The header of a group entry is its CollectionViewGroup. Clicking the group selects
            // the group's first item, if it has any.
            var model = (CollectionViewGroup)((MenuItem)sender).Header;
            if (model != null && model.Items != null && model.Items.Count > 0)
            {
                var item = model.Items[0] as ExternalSourceModel;
                SelectedItem = item;
                SelectionChangedByUser?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The leaf's header is its model, which becomes the selection. The property callback then
        /// updates the check marks before listeners are told.
        /// </summary>
        protected void SubMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var item = (ExternalSourceModel)((MenuItem)sender).Header;
            SelectedItem = item;
            SelectionChangedByUser?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reads the ComboAction from the clicked entry's Tag; a boxed int tag is also unboxed to
        /// the enum. Any other sender or tag leaves Action at the default of ComboActionEventArgs.
        /// </summary>
        protected virtual void OnActionButtonClicked(object sender, RoutedEventArgs e)
        {
            var actionArgs = new ComboActionEventArgs();

            if (sender is MenuItem)
            {
                var tag = (sender as MenuItem).Tag;
                if (tag is ComboAction || tag is int)
                {
                    actionArgs.Action = (ComboAction)((MenuItem)sender).Tag;
                }
            }

            switch (actionArgs.Action)
            {
                case ComboAction.AddIpCamera:
                    // The native handle of the hosting window is passed to the IP source manager.
                    ExternalInputSourceController.OpenIpSourceManager(new WindowInteropHelper(Window.GetWindow(this)).Handle);
                    if (_supportsMacros)
                    {
                        // When macros are enabled, the same action is also sent to the macro
                        // shortcuts under a fixed name.
                        Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro("open_ip_source_manager", null);
                    }
                    break;

                case ComboAction.ConfigureRemoteSources:
                    ExternalInputSourceController.OpenRemoteConnectionManager();
                    if (_supportsMacros)
                    {
                        Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro("open_remote_connection_manager", null);
                    }
                    break;

                //Media button is handled from within the controls
                default: Action?.Invoke(this, actionArgs); break;
            }
        }
    }


    /// <summary>
    /// One-way converter: only a value whose text equals "ShowCloseBtn", ignoring case, yields
    /// Visible. Null, empty or any other value yields Collapsed, and converting back throws
    /// NotSupportedException.
    /// </summary>
    public class StringToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }

            if (!String.IsNullOrEmpty(value.ToString()) && value.ToString().Equals("ShowCloseBtn", StringComparison.OrdinalIgnoreCase))
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
