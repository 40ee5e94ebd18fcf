/*
 * Manages one workspace area: it loads XAML control templates into three resource dictionaries
 * (normal, tall and App Desktop), builds a context menu of lettered workspace slots and a presets
 * submenu, and applies the chosen template to an ItemsControl. Selection runs from a menu click or
 * shortcut to a checked menu item, then OnSlotChecked, the SelectedInterfaceSlot setter and
 * LoadTemplate, which then saves the index to the session. LoadTemplate swaps the template,
 * restores splitter proportions from session attributes and builds one IsoMonitorData per
 * ContentPresenter, from saved data or from the presenter's Tag. User-made selections are sent
 * back out as macro shortcuts; m_IsSpoofingShortcuts stops shortcut-driven selections from being
 * sent back out again. Splitter sizes are saved per slot prefix, tall/normal mode and splitter
 * ordinal, so LoadTemplate and both splitter handlers must walk the splitters in the same order.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.IsoMonitors;
using Components.UI.Ext;
using Components.UI.Switcher;
using Components.UI.Styles;
using Components.UI.VideoControls.AppDesktop;
using FrameWork.Versions.CLR;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Runtime.InteropServices;

namespace Modules.UI
{
   /// <summary>
   /// m_Parent and m_MonitorsToLoad, used below, are inherited from IsoManager. The constructor
   /// does all the setup, and LoadSavedSlot must be called afterwards to check an initial slot,
   /// because nothing is loaded until a slot menu item becomes checked.
   /// </summary>
   public class WorkspaceManager : IsoManager
   {
      /// <summary>
      /// One Slot per letter, created in the constructor. Indexes into this list match indexes into
      /// m_slots only while every slot got a template key, because slots without a key get no menu
      /// item.
      /// </summary>
      public List<Slot> InterfaceSlots { get; set; }

      /// <summary>
      /// HandleDwm does nothing while this is null.
      /// </summary>
      public DwmManager TheDwmManager { get; set; }

      /// <summary>
      /// Reaches only the lettered slot items in m_slots; the header item, the presets submenu and
      /// the App Desktop item keep their state.
      /// </summary>
      public bool IsEnabled
      {
         get { return _isEnabled; }
         set
         {
            _isEnabled = value;
            foreach (MenuItem item in m_slots)
            {
               item.IsEnabled = _isEnabled;
            }
         }
      }

      bool _isEnabled = true;

      /// <summary>
      /// Changing the value reloads the selected slot's template, keeping saved sources, so that
      /// LoadTemplate can pick the tall variant of the key when one exists. Assigning the current
      /// value does nothing. The constructor sets this before any slot is selected, so no reload
      /// happens there.
      /// </summary>
      public bool TallMode
      {
         get { return _TallMode; }
         set
         {
            if (_TallMode == value) return;
            _TallMode = value;
            if (SelectedInterfaceSlot != null && !string.IsNullOrEmpty(SelectedInterfaceSlot.TemplateKey))
               LoadTemplate(true, SelectedInterfaceSlot.TemplateKey);
         }
      }
      bool _TallMode = false;

      public ItemsControl Container { get { return m_Interface; } }

      public MenuItem AppDesktopMenuItem { get { return m_AppDesktopMenuItem; } }

      /// <summary>
      /// For each splitter, the star sizes of the two tracks on either side of it as the template
      /// defines them. They are captured in LoadTemplate and used for a double-click reset and for
      /// a preset load, which calls LoadTemplate with keepSerializedSources false.
      /// </summary>
      private Dictionary<GridSplitter, Pair<double, double>> m_splitterDefaults = new Dictionary<GridSplitter, Pair<double, double>>();
      /// <summary>
      /// Lettered slot menu items in creation order; item i stands for letter 'a' + i, which is
      /// also the value sent with the select_workspace macro shortcut.
      /// </summary>
      private List<MenuItem> m_slots = new List<MenuItem>();
      private ItemsControl m_Interface = null;
      private MenuItem m_ContextMenu = null;
      private MenuItem m_PresetsMenu = null;
      private Slot m_SelectedSlot = null;
      private MenuItem m_AppDesktopMenuItem = null;
      private ResourceDictionary m_ResourceDictionary = null;
      private ResourceDictionary m_TallResourceDictionary = null;
      private ResourceDictionary m_AppDesktopResourceDictionary = null;
      /// <summary>
      /// Template keys in the order they appear in the resource files, built-in files first and
      /// then user files. A slot with no usable key takes the key at its own index, and the presets
      /// submenu is built in this order.
      /// </summary>
      private List<string> m_SortedDictionaryKeys = new List<string>();
      /// <summary>
      /// x:Key values found in the App Desktop resource file; the constructor looks up the App
      /// Desktop menu item's Tag in this list.
      /// </summary>
      private List<string> m_AppDesktopTemplateKeys = new List<string>();
      private SessionHandler session = SessionHandler.GetSessionHandler();
      /// <summary>
      /// Width divided by height for workspace icons; GetIcon and GetIconFromFile use it to size
      /// the rendered template and the Viewbox.
      /// </summary>
      private double m_IconAspect = 0;
      /// <summary>
      /// True while a selection comes from the user, so it is sent back out as a macro shortcut.
      /// Shortcut handlers set it false before they check an item so that the selection is not sent
      /// back out; OnSlotChecked and OnPresetClickedShortcut set it true again.
      /// </summary>
      private bool m_IsSpoofingShortcuts = true;
      private List<string> m_SourcesNotFound = new List<string>();
      /// <summary>
      /// 1 for a manager whose name does not start with "multiview", and N + 2 for "multiviewN"; it
      /// is compared with the active displays' MultiviewIndex.
      /// </summary>
      private int m_MultiviewIndex { get; set; }
      /// <summary>
      /// App Desktop template key waiting for its display to come live; LoadAppDesktop consumes it,
      /// and OnSlotChecked drops it.
      /// </summary>
      private string m_AppDesktopTemplateKey { get; set; }
      /// <summary>
      /// Static, so the value passed to the most recently constructed manager applies to every
      /// instance.
      /// </summary>
      internal static bool m_winVersionCheckForAppDesk = true;

      /// <summary>
      /// The setter loads the template of the new slot, keeping saved sources and splitter sizes,
      /// and then stores the slot's position in InterfaceSlots, which LoadSavedSlot reads back as a
      /// menu index.
      /// </summary>
      public Slot SelectedInterfaceSlot
      {
         get { return m_SelectedSlot; }
         set
         {
            m_SelectedSlot = value;
            LoadTemplate(true, SelectedInterfaceSlot.TemplateKey);
            session.SetAttribute(m_Name + "_selectedslot", SelectedInterfaceIndex.ToString(), "workspaces");
         }
      }

      /// <summary>
      /// Linear search by reference; gives -1 while no slot is selected, for example before
      /// LoadSavedSlot has run.
      /// </summary>
      public int SelectedInterfaceIndex
      {
         get
         {
            for (int i = 0; i < InterfaceSlots.Count; ++i)
            {
               Slot iface = InterfaceSlots[i];
               if (iface == SelectedInterfaceSlot)
                  return i;
            }

            return -1;
         }
      }

      /// <summary>
      /// Gives the same result as m_SortedDictionaryKeys[index] for an index in range, and null for
      /// a negative or too-large index instead of throwing.
      /// </summary>
      private string GetTemplateKeyAtIndex(int index)
      {
         string template = null;
         for (int i = 0; i < m_SortedDictionaryKeys.Count(); i++)
         {
            if (i == index)
            {
               template = m_SortedDictionaryKeys[i];
               break;
            }
         }
         return template;
      }

      /// <summary>
      /// These three feature flags are read once, when the type is initialized; only the exact
      /// string "true" turns them on.
      /// </summary>
      public static bool ShowAppDesktop { get; private set; } = Access.Setting("/features/desktop_app_as_workspace").Equals("true");
      private static bool m_hideAppDesktopOnInterface { get; set; } = Access.Setting("/features/desktop_app_hidden_on_primary_screen").Equals("true");
      private static bool m_workspaceSwitchWarning { get; set; } = Access.Setting("/features/desktop_app_workspace_switch_warning").Equals("true");
      /// <summary>
      /// An icon box is at most 80 wide and 35 high. The width falls below 80 only when the height
      /// was capped, which is what decides the icon's orientation in the presets submenu.
      /// </summary>
      public const int MaxWorkspaceIconHeight = 35;
      public const int MaxWorkspaceIconWidth = 80;
      /// <summary>
      /// An area is tall when width / height is at most this value: 1920×600 gives 3.2, so it is
      /// tall; 1920×540 gives about 3.56, so it is normal.
      /// </summary>
      public const double MaxTallAspect = 3.2;

      private string m_Name = null;

      /// <summary>
      /// Only acts when a manager exists and "/dwm_manager/is_enabled" is "true". enable_dwm set to
      /// "true" or "false" forces that state, "auto" enables it only for a single-view
      /// (full-screen) layout, and any other value leaves the state unchanged.
      /// </summary>
      private void HandleDwm(bool isFullScreenPreview)
      {
         if (TheDwmManager == null || Access.Setting("/dwm_manager/is_enabled") != "true")
            return;

         string val = Access.Setting("/dwm_manager/enable_dwm");
         if (val == "true")
            TheDwmManager.SetDwm(true);
         else if (val == "false")
            TheDwmManager.SetDwm(false);
         else if (val == "auto")
            TheDwmManager.SetDwm(isFullScreenPreview);
      }

      /// <summary>
      /// Looks the key up in this order: the tall dictionary (only in tall mode), then the App
      /// Desktop dictionary, then the normal one. keepSerializedSources true restores saved monitor
      /// sources and saved splitter sizes; false, used for presets, assigns sources from the
      /// presenter tags and resets splitters to the template defaults.
      /// </summary>
      private void LoadTemplate(bool keepSerializedSources, string key)
      {
         ControlTemplate temp;

         if (TallMode && m_TallResourceDictionary != null && m_TallResourceDictionary.Contains(key))
            temp = m_TallResourceDictionary[key] as ControlTemplate;
         else if (m_AppDesktopResourceDictionary != null && m_AppDesktopResourceDictionary.Contains(key))
            temp = m_AppDesktopResourceDictionary[key] as ControlTemplate;
         else
            temp = m_ResourceDictionary[key] as ControlTemplate;

         // An unknown key, or a resource that is not a ControlTemplate, leaves the current layout
         // untouched.
         if (temp == null) return;
         // True when the template being applied is already the current one. Assigning the same
         // template does not rebuild the visual tree, so the grid holds the user's current sizes
         // rather than template defaults, and those must not be recorded as defaults below.
         bool isAppDesk = m_Interface.Template == temp;

         // The old TopGrid is looked up before the swap so that its monitors' data can be cleared
         // when saved sources are being discarded. This requires every applied template to contain
         // an element named "TopGrid".
         Grid mainGrid = m_Interface.Template.FindName("TopGrid", m_Interface) as Grid;
         var result = mainGrid.FindAllChildren<ContentPresenter>();
         if (!keepSerializedSources)
         {
            foreach (ContentPresenter cp in result)
            {
               IsoMonitorData data = cp.Content as IsoMonitorData;
               if (data != null)
                  data.ClearData();
            }
         }

         m_Interface.Template = temp;
         // Builds the new visual tree now, so that the FindName and FindAllChildren calls below
         // see the new elements.
         m_Interface.ApplyTemplate();

         // The slot's previous monitor objects are cleaned up before the list is replaced, because
         // new IsoMonitorData objects are created for every presenter below.
         if (SelectedInterfaceSlot.IsoDataList != null)
         {
            foreach (IsoMonitorData cp in SelectedInterfaceSlot.IsoDataList)
            {
               cp.Cleanup();
            }
         }

         mainGrid = m_Interface.Template.FindName("TopGrid", m_Interface) as Grid;
         mainGrid.SnapsToDevicePixels = true;

         // splitterCounter is the splitter's ordinal in FindAllChildren order and becomes part of
         // its session key; the two splitter handlers rebuild the same ordinal by walking the same
         // tree in the same order.
         SelectedInterfaceSlot.IsoDataList = new System.Collections.ObjectModel.ObservableCollection<IsoMonitorData>();
         int splitterCounter = 0;
         foreach (GridSplitter spl in mainGrid.FindAllChildren<GridSplitter>())
         {
            // Removing the handler before adding it keeps exactly one subscription when the same
            // splitter is seen again because the template was re-applied.
            spl.DragDelta -= OnGridSplitterDragDelta;
            spl.DragDelta += OnGridSplitterDragDelta;
            spl.DragCompleted -= OnSplitterDragCompleted;
            spl.DragCompleted += OnSplitterDragCompleted;
            spl.MouseDoubleClick -= OnSplitterRequestDefaults;
            spl.MouseDoubleClick += OnSplitterRequestDefaults;
            string mode = TallMode ? "tall" : "normal";
            // The key is the slot prefix + "splitter_first_" or "splitter_second_" + mode + "_" +
            // ordinal; for prefix P, tall mode and the third splitter it is P +
            // "splitter_first_tall_2".
            string firstSplitter = SessionHandler.GetSessionHandler().GetAttribute(SelectedInterfaceSlot.SavePrefix + "splitter_first_" + mode + "_" + splitterCounter, "workspace_splitters");
            string secondSplitter = SessionHandler.GetSessionHandler().GetAttribute(SelectedInterfaceSlot.SavePrefix + "splitter_second_" + mode + "_" + splitterCounter, "workspace_splitters");
            // -1 means no saved value. Saved sizes are used only when both parts are present and
            // both parse to a non-negative number.
            double a = -1;
            double b = -1;
            Grid g = spl.Parent as Grid;

            if (!string.IsNullOrEmpty(firstSplitter) && !string.IsNullOrEmpty(secondSplitter))
            {
               Framework.UI.FixedConvert.ToDoubleTry(firstSplitter, ref a);
               Framework.UI.FixedConvert.ToDoubleTry(secondSplitter, ref b);
            }

            // A splitter resizes columns when set to Columns, or when set to Auto and stretched
            // vertically; every other splitter is treated as a row splitter.
            if (spl.ResizeDirection == GridResizeDirection.Columns ||
               ((spl.ResizeDirection == GridResizeDirection.Auto) &&
               (spl.VerticalAlignment == VerticalAlignment.Stretch)))
            {
               // A right-aligned splitter sits in the left track of its pair, so the pair is
               // (column, column + 1); otherwise it sits in the right track, so the pair is
               // (column - 1, column). For example, a left-aligned splitter in column 2 resizes
               // columns 1 and 2.
               int columnIndex = spl.HorizontalAlignment == System.Windows.HorizontalAlignment.Right ? Grid.GetColumn(spl) : Grid.GetColumn(spl) - 1;
               // Skips splitters whose pair would fall outside the parent grid, such as a
               // left-aligned splitter in column 0.
               if (g != null && g.ColumnDefinitions.Count > columnIndex + 1 && columnIndex >= 0)
               {
                  // Width.Value is stored as a star weight whatever unit the template used.
                  if (!isAppDesk)
                     m_splitterDefaults[spl] = new Pair<double, double>(g.ColumnDefinitions[columnIndex].Width.Value, g.ColumnDefinitions[columnIndex + 1].Width.Value);
                  if (a >= 0 && b >= 0)
                  {
                     // With keepSerializedSources true the saved weights are used; with false the
                     // recorded template defaults are used. When no saved pair exists the grid
                     // keeps the sizes the template just produced.
                     g.ColumnDefinitions[columnIndex].Width = keepSerializedSources ? new GridLength(a, GridUnitType.Star) : new GridLength(m_splitterDefaults[spl].First, GridUnitType.Star);
                     g.ColumnDefinitions[columnIndex + 1].Width = keepSerializedSources ? new GridLength(b, GridUnitType.Star) : new GridLength(m_splitterDefaults[spl].Second, GridUnitType.Star);
                  }
               }
            }
            else
            {
               // Same rule for rows: a bottom-aligned splitter resizes (row, row + 1), any other
               // resizes (row - 1, row).
               int rowIndex = spl.VerticalAlignment == VerticalAlignment.Bottom ? Grid.GetRow(spl) : Grid.GetRow(spl) - 1;
               if (g != null && g.RowDefinitions.Count > rowIndex + 1 && rowIndex >= 0)
               {
                  if (!isAppDesk)
                     m_splitterDefaults[spl] = new Pair<double, double>(g.RowDefinitions[rowIndex].Height.Value, g.RowDefinitions[rowIndex + 1].Height.Value);
                  if (a >= 0 && b >= 0)
                  {
                     g.RowDefinitions[rowIndex].Height = keepSerializedSources ? new GridLength(a, GridUnitType.Star) : new GridLength(m_splitterDefaults[spl].First, GridUnitType.Star);
                     g.RowDefinitions[rowIndex + 1].Height = keepSerializedSources ? new GridLength(b, GridUnitType.Star) : new GridLength(m_splitterDefaults[spl].Second, GridUnitType.Star);
                  }
               }
            }
            ++splitterCounter;
         }

         splitterCounter = 0;
         // A layout counts as full screen when it has exactly one ContentPresenter; this drives
         // both the DWM setting and each monitor's IsFullScreen flag.
         bool isFullscreen = (mainGrid.FindAllChildren<ContentPresenter>().Count() == 1);
         HandleDwm(mainGrid.FindAllChildren<ContentPresenter>().Count() == 1);
         // Counts the switcher monitors in this layout that are not full-screen timecode; the
         // counter restarts on every template load.
         m_MonitorsToLoad = 0;
         List<ContentPresenter> ListOfContent = mainGrid.FindAllChildren<ContentPresenter>().ToList();
         // The order of this list decides which ordinal, and so which saved monitor identity, each
         // presenter gets.
         SortContent(key, ref ListOfContent);//change the order of the del view here
         foreach (ContentPresenter child in ListOfContent)
         {
            child.SnapsToDevicePixels = true;
            // The identity joins the manager name, "_", the slot prefix and the presenter's
            // ordinal; for manager "interface", prefix P and the third presenter it is
            // "interface_" + P + "2".
            IsoMonitorData isoData = new IsoMonitorData(string.Concat(m_Name, "_", SelectedInterfaceSlot.SavePrefix, splitterCounter.ToString()));
            Column switcherColumn = null;
            // An image path is kept only for monitors in image mode.
            if (isoData.IsoMode != IsoMode.Image) isoData.ImagePath = null;

            // Scope panes always take their type from the template. "waveform" and "vectorscope"
            // are compared ignoring case; "preview_scopes" must match exactly.
            bool isSpecialSource = (string.Compare(child.Tag as string, "waveform", true) == 0 || string.Compare(child.Tag as string, "vectorscope", true) == 0 || string.Compare(child.Tag as string, "preview_scopes") == 0);

            // Saved data is checked before it is reused. A program-bus switcher monitor whose
            // switcher column no longer exists is blanked, and so is an image monitor whose file
            // is gone.
            if (!isSpecialSource && keepSerializedSources)
            {
               if (isoData.IsoMode == IsoMode.Switcher && isoData.BusFollowing == IsoBus.Program && isoData.IsoSource != IsoSource.me && isoData.IsoSource != IsoSource.MultiviewPreview)
               {
                  // verdi source data is also saved as well from previous session, so if I.O does not exist on Ignite side, 
                  // we remove source data... .
                  if (isoData.SwitcherIoIndex >= 0 && ColumnList.GetColumnList().GetColumn(isoData.SwitcherIoIndex) == null)
                  {
                     isoData.ClearData();
                     isoData.BusFollowing = IsoBus.None;
                     isoData.IsoSource = IsoSource.Blank;
                  }
               }
               if (isoData.IsoMode == IsoMode.Image && !File.Exists(isoData.ImagePath))
               {
                  isoData.ClearData();
                  isoData.BusFollowing = IsoBus.None;
                  isoData.IsoSource = IsoSource.Blank;
               }
            }
            // The presenter's Tag decides the source when the pane is a scope, when a preset is
            // being loaded, when the restored data is empty (switcher mode with no column, no bus,
            // not the ME source and no image), or when both dynamic_workspaces and
            // iso_context_io_change are set to "false", in which case tags always win.
            if (isSpecialSource || !keepSerializedSources || (isoData.IsoMode == IsoMode.Switcher && isoData.SwitcherIoIndex < 0 && isoData.BusFollowing == IsoBus.None && isoData.IsoSource != IsoSource.me && isoData.ImagePath == null) ||
               (Access.Setting("/features/dynamic_workspaces").Equals("false") && Access.Setting("/features/iso_context_io_change").Equals("false")))
            {
               // A tag is first treated as a switcher column name. If no column has that name,
               // ddr3 and gfx1 stand in for each other, and so do ddr4 and gfx2.
               if (child.Tag != null && child.Tag is string)
               {
                  switcherColumn = ColumnList.GetColumnList().GetColumnByName(child.Tag as string);
                  if (switcherColumn == null)
                  {
                     if (string.Equals("ddr3", child.Tag as string, StringComparison.OrdinalIgnoreCase))
                        switcherColumn = ColumnList.GetColumnList().GetColumnByName("gfx1");
                     else if (string.Equals("ddr4", child.Tag as string, StringComparison.OrdinalIgnoreCase))
                        switcherColumn = ColumnList.GetColumnList().GetColumnByName("gfx2");
                     else if (string.Equals("gfx1", child.Tag as string, StringComparison.OrdinalIgnoreCase))
                        switcherColumn = ColumnList.GetColumnList().GetColumnByName("ddr3");
                     else if (string.Equals("gfx2", child.Tag as string, StringComparison.OrdinalIgnoreCase))
                        switcherColumn = ColumnList.GetColumnList().GetColumnByName("ddr4");
                  }
               }

               // Scope panes lose all data; other panes only have their source reset before the
               // tag is mapped below.
               if (isSpecialSource)
                  isoData.ClearData();
               else
               {
                  isoData.ResetSource();
               }

               if (string.Compare(child.Tag as string, "waveform", true) == 0)
               {
                  isoData.ClearData();
                  isoData.ScopeType = ScopeType.Waveform;
               }
               else if (string.Compare(child.Tag as string, "vectorscope", true) == 0)
               {
                  isoData.ClearData();
                  isoData.ScopeType = ScopeType.Vectorscope;
               }
               else if (string.Compare(child.Tag as string, "preview_scopes") == 0)
               {
                  isoData.ClearData();
                  isoData.ScopeType = ScopeType.PreviewScopes;
                  isoData.IsoSource = IsoSource.Preview;
               }
               else if (string.Compare(child.Tag as string, "program") == 0)
               {
                  isoData.BusFollowing = IsoBus.Program;
                  isoData.IsoSource = IsoSource.MultiviewProgram;
               }
               else if (string.Compare(child.Tag as string, "program_no_vu") == 0)
               {
                  isoData.BusFollowing = IsoBus.Program;
                  isoData.HasVuMeters = false;
                  isoData.IsoSource = IsoSource.MultiviewProgram;
               }
               else if (string.Compare(child.Tag as string, "preview") == 0)
               {
                  isoData.BusFollowing = IsoBus.Preview;
                  isoData.IsoSource = IsoSource.Preview;
               }
               else if (string.Compare(child.Tag as string, "me_preview") == 0)
               {
                  isoData.BusFollowing = IsoBus.Me1Preview;
                  isoData.IsoSource = IsoSource.MEPreview;
               }
               else if (string.Compare(child.Tag as string, "me_follow") == 0)
               {
                  isoData.BusFollowing = IsoBus.Me1Follow;
                  isoData.IsoSource = IsoSource.MEFollow;
               }
               else if (child.Tag is string && (child.Tag as string).StartsWith("#"))
               {
                  isoData.BusFollowing = (IsoBus)Enum.Parse(typeof(IsoBus), (child.Tag as string).Replace("#", ""));
                  isoData.IsoSource = IsoSource.None;
                  isoData.IsoSourceIndex = (int)(IsoColorGroup)Enum.Parse(typeof(IsoColorGroup), (child.Tag as string).Replace("#", ""));
               }
               else if (string.Compare(child.Tag as string, "clock", true) == 0)
               {
                  isoData.IsoMode = IsoMode.Clock;
                  isoData.ScopeType = ScopeType.None;
               }
               else if (switcherColumn != null)
               {
                  isoData.IsoSource = IsoSource.Switcher;
                  isoData.IsoSourceIndex = switcherColumn.ColumnIndex;
                  isoData.SwitcherIoIndex = switcherColumn.ColumnIndex;
                  isoData.ScopeType = ScopeType.None;
                  isoData.BusFollowing = IsoBus.None;
               }
               else//if our sources are not found we give default bfr color instead.
               {
                  // For example, if the tags "cam9", "cam7" and then "cam9" again all lack a
                  // column, they get bfr1, bfr2 and bfr1. A null tag is also added to the list, so
                  // every null tag shares one number.
                  int index_bfr;
                  if (((IEnumerable<object>)m_SourcesNotFound).Contains(child.Tag))
                  {
                     index_bfr = m_SourcesNotFound.IndexOf((string)child.Tag) + 1;
                  }
                  else
                  {
                     index_bfr = m_SourcesNotFound.Count() + 1;
                     m_SourcesNotFound.Add(child.Tag as string);
                  }
                  Column bfr = ColumnList.GetColumnList().GetColumnByName("bfr" + index_bfr);
                  isoData.IsoSource = IsoSource.Switcher;
                  isoData.IsoSourceIndex = bfr.ColumnIndex;
                  isoData.SwitcherIoIndex = bfr.ColumnIndex;
                  isoData.ScopeType = ScopeType.None;
                  isoData.BusFollowing = IsoBus.None;
               }
            }

            // Only switcher monitors that are not full-screen timecode are counted as monitors to
            // load.
            if (isoData.IsoMode == IsoMode.Switcher && !isoData.IsFullScreenTimecode)
            {
               ++m_MonitorsToLoad;
            }

            isoData.IsFullScreen = isFullscreen;

            // In a single-view layout, a scope pane or a pane freshly set from a preset gets no
            // tally border.
            if (isoData.IsFullScreen && (isSpecialSource || !keepSerializedSources))
            {
               isoData.HasTallyBorders = false;
            }
            SelectedInterfaceSlot.IsoDataList.Add(isoData);

            // The presenter shows the monitor data through the ItemsControl's ItemTemplate.
            child.Content = isoData;
            child.ContentTemplate = m_Interface.ItemTemplate;
            ++splitterCounter;
         }
      }

      /// <summary>
      /// Only acts for the key "ME Follow", compared ignoring case. The result then holds exactly
      /// four entries in the order me_preview, me_follow, preview, program; presenters with any
      /// other tag are dropped, and a tag that is not found gives a null entry.
      /// </summary>
      private void SortContent(string key, ref List<ContentPresenter> ListOfContent)
      {
         if (string.Compare(key, "ME Follow", true) == 0)
         {
            List<ContentPresenter> tempList = new List<ContentPresenter>();
            tempList.Add(ListOfContent.FirstOrDefault(c => (string)c.Tag == "me_preview"));
            tempList.Add(ListOfContent.FirstOrDefault(c => (string)c.Tag == "me_follow"));
            tempList.Add(ListOfContent.FirstOrDefault(c => (string)c.Tag == "preview"));
            tempList.Add(ListOfContent.FirstOrDefault(c => (string)c.Tag == "program"));
            ListOfContent = new List<ContentPresenter>(tempList);
         }
      }

      /// <summary>
      /// Double-click resets the clicked splitter's two tracks to their recorded template weights
      /// and saves them under the same session keys LoadTemplate reads. Splitters with no recorded
      /// defaults are left as they are.
      /// </summary>
      private void OnSplitterRequestDefaults(object sender, MouseButtonEventArgs e)
      {
         GridSplitter split = sender as GridSplitter;
         int splitterIndex = 0;

         Grid targetGrid = m_Interface.Template.FindName("TopGrid", m_Interface) as Grid;

         foreach (GridSplitter spl in targetGrid.FindAllChildren<GridSplitter>())
         {
            if (split == spl)
            {
               var parentGrid = (spl?.Parent as Grid);
               if (parentGrid != null)
               {
                  if (spl.ResizeDirection == GridResizeDirection.Columns ||
                     ((spl.ResizeDirection == GridResizeDirection.Auto) &&
                     (spl.VerticalAlignment == VerticalAlignment.Stretch)))
                  {
                     int columnIndex = spl.HorizontalAlignment == System.Windows.HorizontalAlignment.Right ? Grid.GetColumn(spl) : Grid.GetColumn(spl) - 1;
                     if (parentGrid.ColumnDefinitions.Count > columnIndex + 1 && columnIndex >= 0)
                     {
                        if (m_splitterDefaults.ContainsKey(spl))
                        {
                           parentGrid.ColumnDefinitions[columnIndex].Width = new GridLength(m_splitterDefaults[spl].First, GridUnitType.Star);
                           parentGrid.ColumnDefinitions[columnIndex + 1].Width = new GridLength(m_splitterDefaults[spl].Second, GridUnitType.Star);
                           SessionHandler.GetSessionHandler().SetAttribute(SelectedInterfaceSlot.SavePrefix + "splitter_first_" + (TallMode ? "tall" : "normal") + "_" + splitterIndex, parentGrid.ColumnDefinitions[columnIndex].Width.Value.ToString(), "workspace_splitters");
                           SessionHandler.GetSessionHandler().SetAttribute(SelectedInterfaceSlot.SavePrefix + "splitter_second_" + (TallMode ? "tall" : "normal") + "_" + splitterIndex, parentGrid.ColumnDefinitions[columnIndex + 1].Width.Value.ToString(), "workspace_splitters");
                        }
                     }
                  }
                  else
                  {
                     int rowIndex = spl.VerticalAlignment == VerticalAlignment.Bottom ? Grid.GetRow(spl) : Grid.GetRow(spl) - 1;
                     if (parentGrid.RowDefinitions.Count > rowIndex + 1 && rowIndex >= 0)
                     {
                        if (m_splitterDefaults.ContainsKey(spl))
                        {
                           parentGrid.RowDefinitions[rowIndex].Height = new GridLength(m_splitterDefaults[spl].First, GridUnitType.Star);
                           parentGrid.RowDefinitions[rowIndex + 1].Height = new GridLength(m_splitterDefaults[spl].Second, GridUnitType.Star);
                           SessionHandler.GetSessionHandler().SetAttribute(SelectedInterfaceSlot.SavePrefix + "splitter_first_" + (TallMode ? "tall" : "normal") + "_" + splitterIndex, parentGrid.RowDefinitions[rowIndex].Height.Value.ToString(), "workspace_splitters");
                           SessionHandler.GetSessionHandler().SetAttribute(SelectedInterfaceSlot.SavePrefix + "splitter_second_" + (TallMode ? "tall" : "normal") + "_" + splitterIndex, parentGrid.RowDefinitions[rowIndex + 1].Height.Value.ToString(), "workspace_splitters");
                        }
                     }
                  }
               }
            }

            ++splitterIndex;
         }

         // The monitor size update is queued at Background priority, so it runs after the layout
         // pass has applied the new track sizes.
         Application.Current.Dispatcher.BeginInvoke((Action)(() =>
         {
            m_Parent.ProcessMonitorsSizeChange();
         }), DispatcherPriority.Background);
      }

      /// <summary>
      /// Saves the two track weights around the dragged splitter under its ordinal key, which
      /// LoadTemplate reads back the next time the template is loaded with keepSerializedSources
      /// true.
      /// </summary>
      private void OnSplitterDragCompleted(object sender, DragCompletedEventArgs e)
      {
         GridSplitter split = sender as GridSplitter;
         Grid targetGrid = m_Interface.Template.FindName("TopGrid", m_Interface) as Grid;
         int splitterIndex = 0;

         foreach (GridSplitter spl in targetGrid.FindAllChildren<GridSplitter>())
         {
            if (split == spl)
            {
               var parentGrid = (spl?.Parent as Grid);
               if (parentGrid != null)
               {
                  string mode = TallMode ? "tall" : "normal";

                  if (spl.ResizeDirection == GridResizeDirection.Columns ||
                     ((spl.ResizeDirection == GridResizeDirection.Auto) &&
                     (spl.VerticalAlignment == VerticalAlignment.Stretch)))
                  {
                     int columnIndex = spl.HorizontalAlignment == System.Windows.HorizontalAlignment.Right ? Grid.GetColumn(spl) : Grid.GetColumn(spl) - 1;
                     if (parentGrid.ColumnDefinitions.Count > columnIndex + 1 && columnIndex >= 0)
                     {
                        SessionHandler.GetSessionHandler().SetAttribute(SelectedInterfaceSlot.SavePrefix + "splitter_first_" + mode + "_" + splitterIndex, parentGrid.ColumnDefinitions[columnIndex].Width.Value.ToString(), "workspace_splitters");
                        SessionHandler.GetSessionHandler().SetAttribute(SelectedInterfaceSlot.SavePrefix + "splitter_second_" + mode + "_" + splitterIndex, parentGrid.ColumnDefinitions[columnIndex + 1].Width.Value.ToString(), "workspace_splitters");
                     }
                  }
                  else
                  {
                     int rowIndex = spl.VerticalAlignment == VerticalAlignment.Bottom ? Grid.GetRow(spl) : Grid.GetRow(spl) - 1;
                     if (parentGrid.RowDefinitions.Count > rowIndex + 1 && rowIndex >= 0)
                     {
                        SessionHandler.GetSessionHandler().SetAttribute(SelectedInterfaceSlot.SavePrefix + "splitter_first_" + mode + "_" + splitterIndex, parentGrid.RowDefinitions[rowIndex].Height.Value.ToString(), "workspace_splitters");
                        SessionHandler.GetSessionHandler().SetAttribute(SelectedInterfaceSlot.SavePrefix + "splitter_second_" + mode + "_" + splitterIndex, parentGrid.RowDefinitions[rowIndex + 1].Height.Value.ToString(), "workspace_splitters");
                     }
                  }
               }
            }
            ++splitterIndex;
         }
      }

      /// <summary>
      /// Recomputes TallMode whenever the area is resized; the guard skips a zero or NaN height,
      /// which would make the ratio meaningless. Crossing MaxTallAspect reloads the template
      /// through the TallMode setter.
      /// </summary>
      void OnInterfaceAreaSizeChanged(object sender, SizeChangedEventArgs args)
      {
         if (m_Interface == null || double.IsNaN(m_Interface.ActualHeight) || m_Interface.ActualHeight <= 0)
            return;

         TallMode = m_Interface.ActualWidth / m_Interface.ActualHeight <= MaxTallAspect;
      }

      /// <summary>
      /// Scans the file line by line. After a line that starts with &lt;ControlTemplate x:Key="
      /// followed by the key (a prefix match, so "Foo" also matches "FooBar"), the first later line
      /// starting with "&lt;d:wst" supplies the value between the first pair of quotes after its
      /// first '='. For example, &lt;d:wst="Multiview"&gt; gives "Multiview". Indented lines never
      /// match, and null means no type was found.
      /// </summary>
      private static string GetWorkspaceType(string filePath, string key)
      {
         bool isInTemplate = false;
         foreach (string line in File.ReadLines(filePath))
         {
            if (isInTemplate)
            {
               if (line.StartsWith("<d:wst"))
               {
                  string[] parts = line.Split('=');
                  string[] values = parts[1].Split('"');
                  return values[1];
               }
            }
            else
            {
               isInTemplate = line.StartsWith("<ControlTemplate x:Key=\"" + key);
            }
         }
         return null;
      }

      public WorkspaceManager(
              ItemsControl interfaceArea,
              MenuItem contextMenu,
              double iconAspect,
              string name,
              string displayName,
              IEnumerable<Uri> templateResourcesUris,
              DwmManager dwmManager,
              int numSlots,
              IEnumerable<Uri> userTemplatesUris = null,
              IEnumerable<Uri> tallResourcesUris = null,
              Uri appDesktopUri = null,
              bool winVersionCheckForAppDesk = true)
      {
         //clear appdesktop_status session for DEL side
         if (Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.Mini4k || Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.UltraHd12G)
         {
            // On the two product types checked, the session value is set to "2" and saved, unless
            // it is already "0".
            if (session.GetAttribute("value", "mini4k_is_new_session") != "0")
            {
               session.SetAttribute("value", "2", "mini4k_is_new_session");
               session.SaveSession();
            }
         }

         if (name.StartsWith("multiview"))
         {
            // The number after the last 'w' is the multiview number: "multiview1" gives 1 + 2 = 3.
            // int.Parse throws when that suffix is not a number.
            m_MultiviewIndex = int.Parse(name.Substring(name.LastIndexOf('w') + 1)) + 2;
         }
         else
         {
            m_MultiviewIndex = 1;
         }


         if (userTemplatesUris == null) userTemplatesUris = Enumerable.Empty<Uri>();
         if (tallResourcesUris == null) tallResourcesUris = Enumerable.Empty<Uri>();

         // Sets the starting tall state from the current size; no slot is selected yet, so no
         // template reload happens here.
         if (!double.IsNaN(interfaceArea.ActualHeight) && interfaceArea.ActualHeight > 0)
            TallMode = interfaceArea.ActualWidth / interfaceArea.ActualHeight <= MaxTallAspect;

         interfaceArea.SizeChanged += OnInterfaceAreaSizeChanged;

         TheDwmManager = dwmManager;

         m_Interface = interfaceArea;
         m_ContextMenu = contextMenu;

         InterfaceSlots = new List<Slot>();
         m_Name = name;

         // The normal dictionary receives the built-in templates before the user templates, and
         // AppendResourceDictionary keeps the first value for a key, so a user template can never
         // replace a built-in one with the same key.
         m_ResourceDictionary = new ResourceDictionary();
         m_TallResourceDictionary = new ResourceDictionary();
         m_AppDesktopResourceDictionary = new ResourceDictionary();

         m_winVersionCheckForAppDesk = winVersionCheckForAppDesk;

         foreach (Uri uri in templateResourcesUris.Concat(userTemplatesUris))
         {
            try
            {
               // Setting Source loads the dictionary; a failure is reported and the loop moves on
               // to the next URI.
               var dict = new ResourceDictionary { Source = uri };
               AppendResourceDictionary(m_ResourceDictionary, dict);
            }
            catch
            {
               NotificationSystem.Instance.AddMessage("There was an error loading one or more user workspace templates.");
            }
         }

         foreach (Uri uri in tallResourcesUris)
         {
            try
            {
               var dict = new ResourceDictionary { Source = uri };
               AppendResourceDictionary(m_TallResourceDictionary, dict);
            }
            catch
            {
               NotificationSystem.Instance.AddMessage("There was an error loading one or more user workspace templates.");
            }
         }
         if (appDesktopUri != null)
            AppendResourceDictionary(m_AppDesktopResourceDictionary, new ResourceDictionary() { Source = appDesktopUri });

         m_IconAspect = iconAspect;

         // Scope layouts are shown unless the setting is "false", compared ignoring case.
         bool showScopes = !string.Equals(Access.Setting("/features/scopes"), "false", StringComparison.OrdinalIgnoreCase);

         // The built-in files are also read as plain XML to collect the x:Key values in document
         // order, which gives the slot defaults and presets menu a fixed order. With scopes off,
         // keys ending in "Scopes" are left out of this list, but the templates stay in the
         // dictionary.
         foreach (Uri uri in templateResourcesUris)
         {
            StreamResourceInfo info = Application.GetResourceStream(uri);
            XElement element = XElement.Load(new StreamReader(Application.GetResourceStream(uri)?.Stream));
            XNamespace pxaml = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
            XNamespace xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

            foreach (XElement elm in element.Descendants(pxaml + "ControlTemplate"))
            {
               var s = elm.Attribute(xaml + "Key")?.Value;
               if (showScopes || !s.EndsWith("Scopes", StringComparison.Ordinal))
                  m_SortedDictionaryKeys.Add(s);
            }
         }

         // User files are loaded with XamlReader to list their keys. When a key declares a
         // workspace type, it is kept only if the manager name starts with that type in lower
         // case: type "Multiview" is kept for "multiview0" and skipped for "interface". Any
         // exception skips the rest of that file.
         foreach (Uri uri in userTemplatesUris)
         {
            try
            {
               foreach (string key in (XamlReader.Load(new System.IO.FileStream(uri.LocalPath, System.IO.FileMode.Open)) as System.Windows.ResourceDictionary).Keys)
               {
                  var type = GetWorkspaceType(uri.LocalPath, key); //get workspace type from user resource file
                  if (!string.IsNullOrEmpty(type))
                  { //only add templates of specific workspace type, for compatibility with verdi and ignite
                     if (!name.StartsWith(GetWorkspaceType(uri.LocalPath, key).ToLower())) continue;
                  }
                  if (!m_SortedDictionaryKeys.Contains(key))
                     m_SortedDictionaryKeys.Add(key);
               }
            }
            catch (Exception)
            {
               // If there's a problem with the custom templates, move onto the next untill we exhaust all the ResourceStreams
            }
         }

         // Only the keys are collected here; the templates themselves were merged into
         // m_AppDesktopResourceDictionary above.
         if (appDesktopUri != null)
         {
            StreamResourceInfo info = Application.GetResourceStream(appDesktopUri);
            XElement element = XElement.Load(new StreamReader(Application.GetResourceStream(appDesktopUri)?.Stream));
            XNamespace pxaml = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
            XNamespace xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

            foreach (XElement elm in element.Descendants(pxaml + "ControlTemplate"))
            {
               var s = elm.Attribute(xaml + "Key")?.Value;
               m_AppDesktopTemplateKeys.Add(s);
            }
         }

         MenuItem noWorkspaceSelected;
         // Dynamic workspaces are on unless the setting is exactly "false"; only then does the
         // menu get a header item showing the display name.
         if (!Access.Setting("/features/dynamic_workspaces").Equals("false"))
         {

            noWorkspaceSelected = new MenuItem();
            noWorkspaceSelected.Header = displayName;
            noWorkspaceSelected.Style = (Style)noWorkspaceSelected.FindResource("WorkspaceHeaderStyle");

            m_ContextMenu.Items.Add(noWorkspaceSelected);
         }

         // handles when a particular app may need fewer templates than 
         // typical (Verdi has 6 templates, used to need 8 templates in ignite)
         if (numSlots < 0)
         {
            numSlots = m_ResourceDictionary.Keys.Count;
         }

         // Slots are lettered 'a', 'b', 'c', and so on; each Slot is created with its letter and
         // the manager name.
         for (int i = 0; i < numSlots; i++)
         {
            //this works for this specific addition, don't want to go farther than that,
            char c = 'a';
            c = (char)(c + (ushort)i);

            InterfaceSlots.Add(new Slot(c.ToString(), m_Name));

            // A slot gets a default key when dynamic workspaces are off, when its key is empty, or
            // when its key is not in the normal dictionary. Because of short-circuiting, the
            // dictionary lookup happens only for a non-empty key. On the two product types, slot 0
            // of "multiview0" takes "WorkspaceFullScreen" if that key exists; otherwise slot i
            // takes sorted key i, which is null when there are fewer keys than slots.
            if (!(!Access.Setting("/features/dynamic_workspaces").Equals("false") && !string.IsNullOrEmpty(InterfaceSlots[i].TemplateKey)) || m_ResourceDictionary[InterfaceSlots[i].TemplateKey] == null)
            {
               // temporary solution for setting workspace to full screen on startup on DEL                     
               if (i == 0 && name == "multiview0" && (Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.UltraHd12G
                  || Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.Mini4k) && m_SortedDictionaryKeys.Contains("WorkspaceFullScreen"))
                  InterfaceSlots[i].TemplateKey = "WorkspaceFullScreen";
               else
                  InterfaceSlots[i].TemplateKey = GetTemplateKeyAtIndex(i);
            }

            // A slot left without a key gets no menu item, so m_slots can end up shorter than
            // InterfaceSlots.
            if (InterfaceSlots[i].TemplateKey != null)
            {
               MenuItem workspaceItem = new MenuItem();
               // With dynamic workspaces off, the header is the key's localized string, or the key
               // itself; otherwise it is the upper-case letter followed by a rendered preview of
               // the template.
               if (Access.Setting("/features/dynamic_workspaces").Equals("false"))
               {
                  workspaceItem.Header = Framework.UI.Localization.LocalizedString.DoesStringResourceExist(InterfaceSlots[i].TemplateKey) ? Framework.UI.Localization.LocalizedString.GetStringResource(InterfaceSlots[i].TemplateKey) : InterfaceSlots[i].TemplateKey;
               }
               else
               {
                  ControlTemplate ct = m_ResourceDictionary[InterfaceSlots[i].TemplateKey] as ControlTemplate;
                  var ss = AppendStringToIcon(c.ToString().ToUpper(), GetIcon(ct), Orientation.Horizontal);
                  workspaceItem.Header = ss;
               }
               // The Tag holds the slot letter, which OnSlotChecked compares with Slot.Name to
               // find the slot to select.
               workspaceItem.Tag = c.ToString();

               m_ContextMenu.Items.Add(workspaceItem);
               m_slots.Add(workspaceItem);

               workspaceItem.IsCheckable = true;
               workspaceItem.Click += new RoutedEventHandler(OnSlotClicked);
               workspaceItem.Checked += new RoutedEventHandler(OnSlotChecked);
            }

         }
         // Presets exist only with dynamic workspaces on; they follow the order of
         // m_SortedDictionaryKeys and skip keys that are missing from the normal dictionary or do
         // not map to a ControlTemplate.
         if (!Access.Setting("/features/dynamic_workspaces").Equals("false"))
         {
            m_PresetsMenu = new MenuItem();
            m_PresetsMenu.Header = Framework.UI.Localization.LocalizedString.GetStringResource("LoadDefault");
            m_ContextMenu.Items.Add(m_PresetsMenu);

            List<MenuItem> items = new List<MenuItem>();
            foreach (string key in m_SortedDictionaryKeys)
            {
               // check each key for presence in dictionary
               if (!m_ResourceDictionary.Contains(key))
               {
                  continue;
               }

               var presetItem = new MenuItem();

               object obj = m_ResourceDictionary[key];
               if (!(obj is ControlTemplate))
               {
                  continue;
               }

               // GetIcon gives null when the template has no TopGrid, so an empty Viewbox is used
               // instead; its Width is NaN.
               Viewbox icon = GetIcon(obj as ControlTemplate) ?? new Viewbox();
               var presetName = Framework.UI.Localization.LocalizedString.DoesStringResourceExist(key) ? Framework.UI.Localization.LocalizedString.GetStringResource(key) : key;
               // An icon narrower than the maximum goes first in a horizontal row; otherwise the
               // text goes above the icon. With aspect 16:9 the box is 80 × 45, capped to about
               // 62.2 × 35, so the row is horizontal. With aspect 3:1 it stays 80 × 26.7, so the
               // layout is vertical, as it is for the NaN-wide empty box.
               presetItem.Header = AppendStringToIcon(presetName, icon, icon.Width < MaxWorkspaceIconWidth ? Orientation.Horizontal : Orientation.Vertical, icon.Width < MaxWorkspaceIconWidth);
               presetItem.Tag = key;
               presetItem.IsCheckable = false;
               presetItem.Click += new RoutedEventHandler(OnPresetClicked);
               items.Add(presetItem);

            }
            foreach (MenuItem item in items)
               m_PresetsMenu.Items.Add(item);

            // The App Desktop item needs the feature flag, an App Desktop file, either a multiview
            // manager or the primary-screen hide flag switched off, and the version check.
            if (ShowAppDesktop && appDesktopUri != null && (name.StartsWith("multiview") || !m_hideAppDesktopOnInterface) && m_winVersionCheckForAppDesk)
            {
               m_AppDesktopMenuItem = new MenuItem();
               var appDesktopName = Framework.UI.Localization.LocalizedString.DoesStringResourceExist("App_Desktop") ? Framework.UI.Localization.LocalizedString.GetStringResource("App_Desktop") : "App Desktop";

               Viewbox icon = GetIconFromFile(new Uri("pack://application:,,,/Components.UI.VideoControls;component/Images/AppDesktopIcon.png"));

               m_AppDesktopMenuItem.Header = AppendStringToIcon(appDesktopName, icon, icon.Width < MaxWorkspaceIconWidth ? Orientation.Horizontal : Orientation.Vertical, icon.Width < MaxWorkspaceIconWidth);
               m_AppDesktopMenuItem.IsCheckable = true;

               // The manager named "interface" uses the interface desktop template and every other
               // manager uses the multiview one. If that key is not in the file the Tag stays
               // null, and OnAppDesktopMenuItemChecked then returns without doing anything.
               string key = m_Name.Equals("interface") ? "WorkspaceApplicationDesktopInterface" : "WorkspaceApplicationDesktopMultiview";

               foreach (string workspaceKey in m_AppDesktopTemplateKeys)
               {
                  if (workspaceKey.Equals(key))
                     m_AppDesktopMenuItem.Tag = workspaceKey;
               }

               m_AppDesktopMenuItem.Checked += new RoutedEventHandler(OnAppDesktopMenuItemChecked);
               m_AppDesktopMenuItem.Click += new RoutedEventHandler(OnAppDesktopMenuItemClick);
               m_PresetsMenu.Items.Add(m_AppDesktopMenuItem);
            }

            // The per-manager shortcuts carry either a slot letter or "appdesktop", or a preset
            // key; the global select_workspace shortcut below is attached to every manager and
            // filtered by name in its handler.
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(m_Name + "_select_workspace", new EventHandler<Components.UI.Shortcuts.ShortcutEventArgs>(OnSelectDynamicWorkspaceShortcut));
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(m_Name + "_load_default_workspace", new EventHandler<Components.UI.Shortcuts.ShortcutEventArgs>(OnPresetClickedShortcut));
         }
         Components.UI.Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut("select_workspace", new EventHandler<Components.UI.Shortcuts.ShortcutEventArgs>(OnSelectWorkspaceShortcut));
      }

      /// <summary>
      /// Clicking a checkable item toggles it, so a click on an already checked item would uncheck
      /// it; setting it back to true means a click always leaves App Desktop selected.
      /// </summary>
      void OnAppDesktopMenuItemClick(object sender, RoutedEventArgs e)
      {
         MenuItem mi = sender as MenuItem;
         if (mi != null)
            mi.IsChecked = true;

         e.Handled = true;
      }

      /// <summary>
      /// Sends "appdesktop" as a macro shortcut only when the user chose it, unchecks the current
      /// slot, and records the App Desktop state in the session for every manager whose name does
      /// not contain "interface". The closed handler is removed before it is added so it is
      /// subscribed only once.
      /// </summary>
      void OnAppDesktopMenuItemChecked(object sender, RoutedEventArgs e)
      {
         MenuItem mi = sender as MenuItem;
         if (mi == null || m_AppDesktopResourceDictionary == null || !(mi.Tag is string))
            return;
         if (m_IsSpoofingShortcuts)
         {
            var c = "appdesktop";
            // pass '_select_workspace' for app desktop, so that app desktop is not triggered if its already there.
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(m_Name + "_select_workspace", c);
         }

         m_slots[SelectedInterfaceIndex].IsChecked = false;
         if (!string.IsNullOrEmpty(m_Name) && !m_Name.Contains("interface"))
            session.SetAttribute(m_Name + "_appdesktop", "true", "workspaces", true);

         var tag = mi.Tag as string;

         if (tag.Equals("WorkspaceApplicationDesktopInterface"))
         {
            AppDesktopWindow.InterfaceDesktopClosed -= VerdiDesktopWindow_InterfaceDesktopClosed;
            AppDesktopWindow.InterfaceDesktopClosed += VerdiDesktopWindow_InterfaceDesktopClosed;
         }
         // When no active display has this manager's multiview index, the key is stored and
         // loading waits for the next live update event; otherwise the template loads now, and the
         // interface manager (index 1) raises its selection event.
         if (!Framework.UI.UnifiedDisplayManager.DisplayManager.GetActiveDisplays.Any(display => display.MultiviewIndex == m_MultiviewIndex))
         {
            AppDesktopLauncher.TCHDLiveUpdated += LoadAppDesktop;
            m_AppDesktopTemplateKey = mi.Tag as string;
         }
         else
         {
            LoadTemplate(true, mi.Tag as string); // need true for external debug, true also great for tally borders for collapsed views on interface
            if (m_MultiviewIndex == 1)
            {
               OnInterfaceApplicationDesktopSelected?.Invoke(this, EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Runs on every live update while it is subscribed. If the display is still not active, it
      /// stays subscribed and tries again on the next update; once the display is active it loads
      /// any pending key, clears it and unsubscribes.
      /// </summary>
      private void LoadAppDesktop(object sender, EventArgs e)
      {
         // check whether screen is still live within the threads time period 
         if (Framework.UI.UnifiedDisplayManager.DisplayManager.GetActiveDisplays.Any(display => display.MultiviewIndex == m_MultiviewIndex))
         {
            if (!string.IsNullOrEmpty(m_AppDesktopTemplateKey))
            {
               LoadTemplate(true, m_AppDesktopTemplateKey); // need true for external debug, true also great for tally borders for collapsed views on interface
               m_AppDesktopTemplateKey = null;
            }
            AppDesktopLauncher.TCHDLiveUpdated -= LoadAppDesktop;
         }
      }

      /// <summary>
      /// Raised when the interface App Desktop is selected and again when its window closes.
      /// </summary>
      public EventHandler OnInterfaceApplicationDesktopSelected;

      /// <summary>
      /// When the interface desktop window closes, the selected slot's item is checked again, or
      /// the first item when the index is out of range, which runs OnSlotChecked and reloads that
      /// slot's template.
      /// </summary>
      void VerdiDesktopWindow_InterfaceDesktopClosed(object sender, EventArgs e)
      {
         if (SelectedInterfaceIndex >= 0 && SelectedInterfaceIndex < m_slots.Count)
         {
            m_slots[SelectedInterfaceIndex].IsChecked = true;
         }
         else
         {
            m_slots[0].IsChecked = true;
         }
         OnInterfaceApplicationDesktopSelected?.Invoke(this, EventArgs.Empty);
      }

      /// <summary>
      /// Reads back the index the SelectedInterfaceSlot setter saved. An unparsable value gives 0,
      /// and an index past the end of m_slots also falls back to 0. App Desktop is restored when
      /// the session says so for a multiview manager, or, when nothing was saved at all, for a name
      /// starting with "multiview0". It is checked after the slot, so it wins.
      /// </summary>
      public void LoadSavedSlot()
      {
         //Remember which workspace you left off on
         string savedSessionValue = null;
         if (!string.IsNullOrEmpty(m_Name))
            savedSessionValue = session.GetAttribute(m_Name + "_selectedslot", "workspaces");

         int savedMenuItemIndex = 0;
         bool isDesktop = false;
         if (!string.IsNullOrEmpty(savedSessionValue))
         {
            int.TryParse(savedSessionValue, out savedMenuItemIndex);
            if (!string.IsNullOrEmpty(m_Name) && session.GetAttribute(m_Name + "_appdesktop", "workspaces").ToLower().Equals("true") && m_Name.StartsWith("multiview"))
               isDesktop = true;
         }
         else if (!string.IsNullOrEmpty(m_Name) && m_Name.StartsWith("multiview0"))
         {
            isDesktop = true;
         }

         if (savedMenuItemIndex >= m_slots.Count)
            savedMenuItemIndex = 0;

         m_slots[savedMenuItemIndex].IsChecked = true;
         if (isDesktop && ShowAppDesktop && m_winVersionCheckForAppDesk && m_AppDesktopMenuItem != null)
         {
            m_AppDesktopMenuItem.IsChecked = true;
         }
      }

      private void OnLoadDefaultWorkspace(object sender, Components.UI.Shortcuts.ShortcutEventArgs e)
      {
         //if we call this method onselect workspace and load default workspace shortcuts, all 
         //cells get loaded a second time on latest default workspace on verdi deck c.
         //for now, this method isn't in use.
      }

      /// <summary>
      /// A value of 'a' + i selects slot i, and "appdesktop" selects the App Desktop item when it
      /// is available. Echoing is switched off first, so the macro that sent this shortcut does not
      /// get it back.
      /// </summary>
      private void OnSelectDynamicWorkspaceShortcut(object sender, Components.UI.Shortcuts.ShortcutEventArgs e)
      {
         if ((e.Value as string) == null) return;

         string templateKey = e.Value as string;

         if (templateKey != null)
         {
            bool isKeyFound = false;
            for (int i = 0; !isKeyFound && i < m_slots.Count; i++)
            {
               char c = (char)(97 + i);
               if (templateKey == c.ToString())
               {
                  m_IsSpoofingShortcuts = false;
                  m_slots[i].IsChecked = true;
                  isKeyFound = true;
               }
            }

            if (templateKey.Equals("appdesktop") && ShowAppDesktop && m_winVersionCheckForAppDesk && m_AppDesktopMenuItem != null)
            {
               m_IsSpoofingShortcuts = false;
               m_AppDesktopMenuItem.IsChecked = true;
            }
         }
      }

      /// <summary>
      /// The value is split on '_': the next-to-last part names the manager and the last part is a
      /// slot letter or "appdesktop". For example, "multiview_b" matches the manager "multiview0"
      /// (through the appended "0") and selects slot b, while "multiview1_c" matches "multiview1"
      /// itself.
      /// </summary>
      private void OnSelectWorkspaceShortcut(object sender, Components.UI.Shortcuts.ShortcutEventArgs e)
      {
         if ((e.Value as string) == null) return;
         string[] workspaceCommand = (e.Value as string).Split('_');
         if (workspaceCommand.Count() >= 2)
         {
            string workspaceName = workspaceCommand[workspaceCommand.Count() - 2];
            string templateKey = workspaceCommand.Last();

            if (workspaceName == m_Name || workspaceName + "0" == m_Name)
            {
               bool isKeyFound = false;
               for (int i = 0; !isKeyFound && i < m_slots.Count; i++)
               {
                  char c = 'a';
                  c = (char)(c + (ushort)i);
                  if (templateKey == c.ToString())
                  {
                     m_IsSpoofingShortcuts = false;
                     m_slots[i].IsChecked = true;
                     isKeyFound = true;
                  }
               }

               if (templateKey.Equals("appdesktop") && ShowAppDesktop && m_winVersionCheckForAppDesk && m_AppDesktopMenuItem != null)
               {
                  m_IsSpoofingShortcuts = false;
                  m_AppDesktopMenuItem.IsChecked = true;
               }
            }
         }
      }

      /// <summary>
      /// Same forced check as for App Desktop, except that while App Desktop is checked the click
      /// is left to toggle the item normally.
      /// </summary>
      private void OnSlotClicked(object sender, RoutedEventArgs e)
      {
         MenuItem mi = sender as MenuItem;
         if (mi != null)
         {
            if (m_AppDesktopMenuItem != null)
            {
               if (!m_AppDesktopMenuItem.IsChecked)
                  mi.IsChecked = true;
            }
            else mi.IsChecked = true;
         }

         e.Handled = true;
      }

      /// <summary>
      /// When the switch warning is on and App Desktop is active, the user is asked first; a true
      /// answer undoes the check and keeps App Desktop.
      /// </summary>
      private void OnSlotChecked(object sender, RoutedEventArgs e)
      {
         MenuItem mi = sender as MenuItem;

         if (m_workspaceSwitchWarning && m_AppDesktopMenuItem != null && m_AppDesktopMenuItem.IsChecked)
         {
            if (Prompt_AppDesktopChange())
            {
               if (mi != null) mi.IsChecked = false;
               return;
            }
         }


         // Walking m_slots unchecks every other item, sends the letter of the chosen one as a
         // macro shortcut when the user picked it, and records its menu position.
         int index = 0;
         int selectedIndex = -1;

         for (int i = 0; i < m_slots.Count; ++i)
         {
            MenuItem item = m_slots[i];
            if (item == mi)
            {
               if (m_IsSpoofingShortcuts)
               {
                  Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(m_Name + "_select_workspace", ((char)(97 + i)).ToString());
               }

               selectedIndex = index;
            }
            else
            {
               item.IsChecked = false;
            }

            ++index;
         }

         // The slot is matched by letter, but the key repair below uses the menu position as an
         // index into InterfaceSlots, which agrees only while the two lists line up. Assigning
         // SelectedInterfaceSlot loads the template and saves the selection.
         foreach (Slot iface in InterfaceSlots)
         {
            if ((mi?.Tag as string) == iface.Name)
            {
               // give workspaces new template keys if they loaded null
               if (selectedIndex >= 0 && selectedIndex < InterfaceSlots.Count)
               {
                  if (string.IsNullOrEmpty(InterfaceSlots[selectedIndex].TemplateKey) || m_ResourceDictionary[InterfaceSlots[selectedIndex].TemplateKey] == null)
                     InterfaceSlots[selectedIndex].TemplateKey = GetTemplateKeyAtIndex(selectedIndex);
               }
               SelectedInterfaceSlot = iface;
            }
         }

         m_IsSpoofingShortcuts = true;//resetting this so that we only send shortcuts when the user selects something.

         // Choosing a slot ends App Desktop: the item is unchecked, a load still waiting for a
         // display is cancelled, and for managers whose name does not contain "interface" the
         // session records App Desktop as off.
         if (m_AppDesktopMenuItem != null)
         {
            m_AppDesktopMenuItem.IsChecked = false;
            if (!string.IsNullOrEmpty(m_AppDesktopTemplateKey))
            {
               m_AppDesktopTemplateKey = null;
               AppDesktopLauncher.TCHDLiveUpdated -= LoadAppDesktop;
            }
            if (!string.IsNullOrEmpty(m_Name) && !m_Name.Contains("interface"))
               session.SetAttribute(m_Name + "_appdesktop", "false", "workspaces", true);
         }
      }

      /// <summary>
      /// Blocks until the dialog closes. The Cancel button's handler sets DialogResult to true, and
      /// that is the only way this returns true, which tells the callers to abort; OK sets false,
      /// and closing the window leaves no result, which also reads as false.
      /// </summary>
      private bool Prompt_AppDesktopChange()
      {
         var dialog = new Components.UI.WindowedControls.WinCustomDialog();
         dialog.cd.Focusable = true;
         dialog.cd.Dialog_Title.Content = Framework.UI.Localization.LocalizedString.GetStringResource("Warning");
         dialog.cd.Dialog_Title.FontSize = 14;
         dialog.cd.Dialog_Message.Text = Framework.UI.Localization.LocalizedString.GetStringResource("AppDesktopSwitchWarning");
         dialog.cd.Button_1.Content = Framework.UI.Localization.LocalizedString.GetStringResource("OkAllCaps");
         dialog.cd.Button_2.Content = Framework.UI.Localization.LocalizedString.GetStringResource("Cancel");

         dialog.cd.Button_2.IsCancel = true;
         // Cancel is both the default and the cancel button, so the safe choice is the one
         // preselected.
         dialog.cd.Button_2.IsDefault = true;
         dialog.cd.Button_2.Click += (zender, ee) => (zender as FrameworkElement).FindSpecificParentOrTemplatedParentAndDoAction<Window>(window => window.DialogResult = true);

         dialog.cd.Button_1.Click += (zender, ee) => (zender as FrameworkElement).FindSpecificParentOrTemplatedParentAndDoAction<Window>(window => window.DialogResult = false);


         dialog.cd.Width = 400;
         dialog.cd.Height = 200;
         dialog.Width = 400;
         dialog.Height = 200;

         dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
         bool dialogResult = dialog.ShowDialog().GetValueOrDefault();

         return dialogResult;
      }

      /// <summary>
      /// Raises Click on every preset whose Tag equals the shortcut value, with echoing switched
      /// off during the call so the macro does not get the preset back.
      /// </summary>
      private void OnPresetClickedShortcut(object sender, Components.UI.Shortcuts.ShortcutEventArgs e)
      {
         foreach (MenuItem m in m_PresetsMenu.Items)
         {

            if ((m.Tag as string) == (e.Value as string))
            {
               m_IsSpoofingShortcuts = false;
               m.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
               m_IsSpoofingShortcuts = true;
            }
         }
      }

      /// <summary>
      /// Loads the preset with keepSerializedSources false, so monitor sources come from the
      /// template tags and splitters return to their defaults. It then stores the key on the
      /// selected slot so later reloads use it, and redraws that slot's menu header with the new
      /// icon.
      /// </summary>
      private void OnPresetClicked(object sender, RoutedEventArgs e)
      {
         if (m_workspaceSwitchWarning && m_AppDesktopMenuItem != null && m_AppDesktopMenuItem.IsChecked)
         {
            if (Prompt_AppDesktopChange())
               return;
         }

         MenuItem mi = sender as MenuItem;
         if (mi == null || m_ResourceDictionary == null)
            return;

         ControlTemplate ct = m_ResourceDictionary[mi.Tag] as ControlTemplate;

         LoadTemplate(false, mi.Tag as string);

         m_SelectedSlot.TemplateKey = mi.Tag as string;

         if (m_IsSpoofingShortcuts)
         {
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(m_Name + "_load_default_workspace", mi.Tag as string);
         }

         m_slots[SelectedInterfaceIndex].Header = AppendStringToIcon(m_SelectedSlot.DisplayName, GetIcon(ct), Orientation.Horizontal);

         // If App Desktop was active, the slot item is unchecked at this point, and checking it
         // runs OnSlotChecked, which loads the same key again through SelectedInterfaceSlot with
         // saved sources kept.
         if (m_AppDesktopMenuItem != null)
         {
            m_AppDesktopMenuItem.IsChecked = false;
            m_slots[SelectedInterfaceIndex].IsChecked = true;
         }
      }

      /// <summary>
      /// Square brackets are removed from the name. The text and the panel are left-aligned only
      /// for an icon-first horizontal row and centered in every other case; iconFirst also decides
      /// whether the icon or the text comes first.
      /// </summary>
      private UIElement AppendStringToIcon(string name, UIElement icon, Orientation orientation, bool iconFirst = false)
      {
         var nm = name.Replace("[", "").Replace("]", "");
         TextBlock text = new TextBlock
         {
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = (!iconFirst || orientation != Orientation.Horizontal) ? System.Windows.HorizontalAlignment.Center : System.Windows.HorizontalAlignment.Left
         };

         text.Text = nm;
         text.Margin = new Thickness(2, 2, 4, 0);


         StackPanel stackPanel = new StackPanel()
         {
            Orientation = orientation,
            HorizontalAlignment = (!iconFirst || orientation != Orientation.Horizontal) ? System.Windows.HorizontalAlignment.Center : System.Windows.HorizontalAlignment.Left
         };

         if (iconFirst)
         {
            stackPanel.Children.Add(icon);
            stackPanel.Children.Add(text);
         }
         else
         {
            stackPanel.Children.Add(text);
            stackPanel.Children.Add(icon);
         }

         return stackPanel;
      }

      /// <summary>
      /// Renders the template into a detached control 1024 wide, with its height taken from the
      /// icon aspect (576 for 16:9). Every presenter is replaced by a grey placeholder border,
      /// scopes get a rectangle or ellipse, and images, user controls and text blocks are hidden.
      /// The result is null when there is no TopGrid, and an empty Viewbox for a layout that
      /// contains a TopCanvas.
      /// </summary>
      Viewbox GetIcon(ControlTemplate ct)
      {
         Control template = new Control();
         template.Width = 1024;
         template.Height = template.Width / m_IconAspect;
         template.Template = ct;
         template.ApplyTemplate();

         Grid innerGrid = template.Template.FindName("TopGrid", template) as Grid;

         if (innerGrid == null)
         {
            return null;
         }

         Canvas innerCanvas = template.Template.FindName("TopCanvas", template) as Canvas;
         if (innerCanvas != null)
            return new Viewbox();

         innerGrid.Background = new SolidColorBrush(Color.FromRgb(110, 110, 110));

         foreach (UIElement element in innerGrid.FindAllChildren<UIElement>())
         {
            if (element is ContentPresenter)
            {
               var cp = element as ContentPresenter;

               Border vidBorder = new Border();
               vidBorder.Background = new SolidColorBrush(Color.FromRgb(116, 116, 116));
               vidBorder.BorderBrush = new SolidColorBrush(Color.FromRgb(169, 169, 169));
               vidBorder.BorderThickness = new Thickness(32);
               vidBorder.Margin = new Thickness(12);
               cp.Content = vidBorder;
               if (cp.Tag is string && (cp.Tag as string).Equals("waveform", StringComparison.OrdinalIgnoreCase))
               {
                  System.Windows.Shapes.Rectangle waveform = new System.Windows.Shapes.Rectangle();
                  waveform.Margin = new Thickness(32, 12, 32, 12);
                  waveform.Fill = new SolidColorBrush(Color.FromRgb(70, 70, 70));
                  vidBorder.Child = waveform;
                  vidBorder.Background = new SolidColorBrush(Color.FromRgb(169, 169, 169));
               }
               if (cp.Tag is string && (cp.Tag as string).Equals("vectorscope", StringComparison.OrdinalIgnoreCase))
               {
                  System.Windows.Shapes.Ellipse vectorscope = new System.Windows.Shapes.Ellipse();
                  vectorscope.Margin = new Thickness(32, 12, 32, 12);
                  vectorscope.Fill = new SolidColorBrush(Color.FromRgb(70, 70, 70));
                  // Binding MaxWidth to the ellipse's own ActualHeight keeps it from growing wider
                  // than it is tall.
                  vectorscope.SetBinding(FrameworkElement.MaxWidthProperty, new Binding("ActualHeight") { Source = vectorscope, Mode = BindingMode.OneWay });
                  vidBorder.Child = vectorscope;
                  vidBorder.Background = new SolidColorBrush(Color.FromRgb(169, 169, 169));
               }
            }
            else if (element is Image || element is UserControl || element is TextBlock)
            {
               element.Visibility = Visibility.Hidden;
            }
         }

         Viewbox iconBox = new Viewbox
         {
            Width = MaxWorkspaceIconWidth,
            Height = MaxWorkspaceIconWidth / m_IconAspect
         };
         // The box starts 80 wide and is scaled down to keep the aspect when it would be taller
         // than 35: for 16:9, 45 high becomes 35 and the width becomes 80 × 35 / 45 ≈ 62.2.
         if (iconBox.Height > MaxWorkspaceIconHeight)
         {
            iconBox.Width = iconBox.Width * MaxWorkspaceIconHeight / iconBox.Height;
            iconBox.Height = MaxWorkspaceIconHeight;
         }
         iconBox.Child = template;
         return iconBox;
      }

      /// <summary>
      /// Wraps a bitmap loaded from the URI in a Viewbox sized by the same rule as GetIcon.
      /// </summary>
      Viewbox GetIconFromFile(Uri uri)
      {
         Image icons = new Image();
         BitmapImage bmg = new BitmapImage();
         bmg.BeginInit();
         bmg.UriSource = uri;
         bmg.EndInit();
         icons.Source = bmg;

         Viewbox iconBox = new Viewbox
         {
            Width = MaxWorkspaceIconWidth,
            Height = MaxWorkspaceIconWidth / m_IconAspect
         };
         if (iconBox.Height > MaxWorkspaceIconHeight)
         {
            iconBox.Width = iconBox.Width * MaxWorkspaceIconHeight / iconBox.Height;
            iconBox.Height = MaxWorkspaceIconHeight;
         }
         iconBox.Child = icons;
         return iconBox;
      }

      /// <summary>
      /// Copies each entry into the target only when its key is absent, so the first dictionary to
      /// supply a key keeps it. A failure on one key is reported with that key and the loop
      /// continues; a failure while reading the source dictionary gives the general
      /// template-loading message.
      /// </summary>
      private void AppendResourceDictionary(ResourceDictionary target, ResourceDictionary dictToAdd)
      {
         try
         {
            object[] keys = new object[dictToAdd.Count];
            object[] objects = new object[dictToAdd.Count];

            dictToAdd.Keys.CopyTo(keys, 0);
            dictToAdd.Values.CopyTo(objects, 0);

            for (int keyIdx = 0; keyIdx < dictToAdd.Count; keyIdx++)
            {
               try
               {
                  if (!target.Contains(keys[keyIdx]))
                     target.Add(keys[keyIdx], objects[keyIdx]);
               }
               catch (Exception)
               {
                  NotificationSystem.Instance.AddMessage(String.Format("There was an error loading {0}, make sure it is not a duplicate key!", keys[keyIdx]));
               }
            }
         }
         catch (Exception)
         {
            NotificationSystem.Instance.AddMessage("There was an error loading one or more user workspace templates.");
         }
      }
   }
}
