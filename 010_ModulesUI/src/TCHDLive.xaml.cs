/*
 * Rebuilds the main window's layout for the TCS product and drives the selector-bar popup.
 * OverrideUI_TCS moves the switcher, media and ME panes into TabStack, fills megaTabTabs and hooks
 * the lower tabs to handlers. Those handlers switch between the main switcher area and the media
 * pane through SetCurrentTab, and the visibility-changed handlers keep the panes mutually
 * exclusive. Session attributes such as "tcs_tab_selection", "media_pane_collapsed" and
 * "main_switcher_area_collapsed" carry the current choice between handlers, and SimpleTabHandler
 * reads them back. The three Show*Popup methods share one popup and list, swapping in a surface,
 * audio or joystick delegate view model; SetupTcs must run first because they use those models
 * unchecked.
 */
using FrameWork.Debug.CLR;
using FrameWork.Display.CLR;
using FrameWork.Versions.Base.CLR;
using FrameWork.Versions.CLR;
using FrameWork.Win32Utilities.CLR;
using Framework.UI;
using Framework.UI.Video;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Data;

using System.Xml.Linq;
using Components.UI.Controls;

using Components.UI.Shortcuts;
using Components.UI.Config;
using Components.UI.Macros;
using Components.UI.Switcher;



using Components.UI.Ext;
using Components.UI.Services.Interfaces;
using Components.UI.Styles;
using System.Windows.Controls.Ribbon;



using Components.UI.StreamUpdate;
using Components.UI.RemoteStreaming;



using Media = System.Windows.Media;

using System.Net.NetworkInformation;
using Components.UI.Switcher.Entities;
using Components.UI.Services;
using Components.UI.Services.Interfaces.Entities;


using Framework.UI.Admin;

using static Components.UI.Styles.ControlsHelper;


using Components.UI.DDR;
using Components.UI.WindowedControls;
using System.Windows.Automation.Peers;
using Components.UI.AudioMixer;
using Components.UI.VideoControls;

using Keys = System.Windows.Input.Key;
using System.Security.Cryptography;

namespace Modules.UI
{
	/// <summary>
	/// Interaction logic for TCHDLive.xaml
	/// </summary>
	public partial class TCHDLive : Window, I_PreviewHandler, ITitleEditOwner, IMacroVarsDatalink, IShortcutProvider, Components.UI.Services.Interfaces.Services.ITCHDLiveService, IExtApp, Components.UI.Controls.ControlsHelper.IHasSwitcherHwnd, IDisposable, Components.UI.IsoMonitors.IIsoMonitorsHost
	{
		/// <summary>
		/// Maps each lower tab to the pane name given to LowerTabsPane.OpenTabWithName, with null
		/// for Simple_Tab, which has no pane of its own. SetCurrentTab indexes this dictionary
		/// directly, so every tab passed to it must have been added in OverrideUI_TCS.
		/// MePaneTabSelectionChanged treats an empty dictionary as "layout not set up yet".
		/// </summary>
		private Dictionary<OnyxLowerTabItem, string> megaTabTabs = new Dictionary<OnyxLowerTabItem, string>();
		public TcModel TcModel => _TcModel;

		public TopBar ZennoNiaTopBar => TopBarControl;

		public LowerTabPane LowerTabsPane => m_LowerTabPane;
		public Components.UI.AudioMixer.AudioMixer4 AudioMixer { get; set; } = null;
		/// <summary>
		/// The three view models are built in SetupTcs; the audio one receives whatever AudioMixer
		/// holds at that moment.
		/// </summary>
		private TcsAudioBarViewModel _tcsAudioBarViewModel { get; set; } = null;
		private TcsMAMEBarViewModel _tcsMAMEBarViewModel { get; set; } = null;
		private TcsJoystickDelegateModel _tcsJoystickDelViewModel { get; set; } = null;

		LEDControl m_LEDControl = null;
		private void OnConfigureLEDDisplays(object sender, RoutedEventArgs e)
		{
			// Does nothing until m_LEDControl has been assigned; the config window gets the
			// switcher previews window handle from the owning TCHDLive.
			if (m_LEDControl != null)
			{
				var mainWindow = ControlsHelper.FindSpecificParent<TCHDLive>(this);
				var switcherHWND = new IntPtr(mainWindow.TcModel.DisplaySettings.SwitcherWindows.HwndPreviews);
				m_LEDControl.OpenLEDConfigWindow(switcherHWND);
			}
		}

		private void OverrideUI_TCS()
		{
			#region Lower Tab Selector 
			// Simple Tab
			megaTabTabs.Add(Simple_Tab, null);

			megaTabTabs.Add(AudioMixer_Tab, "AudiomixerTab");
			megaTabTabs.Add(DDRs_Tab, "DDRsTab");
			megaTabTabs.Add(Buffers_Tab, "BuffersTab");

			Standard_Tab.Visibility = Visibility.Collapsed;
			SimpleBorders_grid.Visibility = Visibility.Collapsed;
			var MEExpanderFakeTabs = ME_Pane_Expander_Button.Template.FindName("Fake_CP_Tabs", ME_Pane_Expander_Button) as UIElement;
			if (MEExpanderFakeTabs != null)
				MEExpanderFakeTabs.Visibility = Visibility.Collapsed;
			// TabStack is refilled in the order Main_Switcher_Area, MediaPane, MEPane_Tabs_grid.
			// MediaPane and Media_grid are first detached from their old parents because a WPF
			// element can have only one logical parent, and adding it while still attached throws.
			TabStack.Children.Clear();
			Media_grid.Children.Remove(MediaPane);
			Main_Switcher_Area.Children.Remove(Media_grid);
			TabStack.Children.Add(Main_Switcher_Area);
			TabStack.Children.Add(MediaPane);
			TabStack.Children.Add(MEPane_Tabs_grid);
			MEPane_Tabs_grid.Children.Add(Media_grid);
			Media_grid.HorizontalAlignment = HorizontalAlignment.Right;
			Media_grid.VerticalAlignment = VerticalAlignment.Bottom;
			DDRs_Tab.Visibility = Visibility.Visible;
			Buffers_Tab.Visibility = Visibility.Visible;
			AudioMixer_Tab.Visibility = Visibility.Visible;

			ME_Pane_GridSplitter.IsEnabled = false;

			// Removing the drag handlers together with disabling the splitter stops the ME pane
			// from being resized by dragging its expander or collapser buttons.
			ME_Pane_Expander_Button.DragDelta -= OnGridSplitterDragDelta;
			ME_Pane_Collapser_Button.DragDelta -= OnGridSplitterDragDelta;
			MEDIA_Pane_Expander_Button.Visibility = Visibility.Collapsed;
			MEDIA_Pane_Collapser_Button.Visibility = Visibility.Collapsed;
			DDRs_Tab.PreviewMouseDown += DDRs_Tab_PreviewMouseDown;
			Buffers_Tab.PreviewMouseDown += Buffers_Tab_PreviewMouseDown_TCS;
			AudioMixer_Tab.PreviewMouseDown += AudioMixer_Tab_PreviewMouseDown_TCS;
			Simple_Tab.PreviewMouseDown += Simple_Tab_PreviewMouseDown_TCS;
			Simple_Tab.Margin = new Thickness(0);

			Main_Switcher_Area.IsVisibleChanged += Main_Switcher_Area_IsVisibleChanged_TCS;
			MediaPane.IsVisibleChanged += MediaPane_IsVisibleChanged_TCS;

			ME_Pane_Collapser_Button.IsVisibleChanged += ME_Pane_Collapser_Button_IsVisibleChanged_TCS;
			ME_Pane_Collapser_Button.Cursor = Cursors.Arrow;
			ME_Pane_Expander_Button.Cursor = Cursors.Arrow;

			#endregion
			// SetupTcs runs after the layout changes, and it registers the shortcut callbacks that
			// open the selector popup.
			SetupSelectorBar();
			SetupTcs();

			#region Clutch events to unwanted buttons and override dragging events

			MEDIA_Pane_Expander_Button.IsVisibleChanged += MEDIA_Pane_Expander_Button_IsVisibleChanged_TCS;
			MEDIA_Pane_Collapser_Button.IsVisibleChanged += MEDIA_Pane_Collapser_Button_IsVisibleChanged_TCS;

			// An empty "tcs_first_run" attribute marks the first TCS start. Viewport background
			// switching is turned off once, and "0" is stored so later starts skip this block.
			if (string.IsNullOrEmpty(SessionHandler.m_SessionHandlerSingleton.GetAttribute("tcs_first_run")))
			{
				ZennoNiaTopBar.MenuController.SetOption(MenuOption.ViewportBkgdSwitching, false);
				SessionHandler.m_SessionHandlerSingleton.SetAttribute("tcs_first_run", "0");
			}
			TheSelectorBarPopup.IsOpen = false;
			#endregion
		}

		private void SetupTcs()
		{
			// ShowTCSPopup, ShowTCSAudioPopup and ShowTCSJoystickDelPopup set IsActive on all
			// three models without null checks, so these must exist before any of the shortcuts
			// below fires.
			_tcsAudioBarViewModel = new TcsAudioBarViewModel(AudioMixer);
			_tcsMAMEBarViewModel = new TcsMAMEBarViewModel();
			_tcsJoystickDelViewModel = new TcsJoystickDelegateModel();
			Shortcuts.GetShortcuts().AttachToShortcut("cs_tcs_stripe_changed", delegate (object sender, ShortcutEventArgs args)
			{
				ShowTCSPopup(args.Value);
			});
			Shortcuts.GetShortcuts().AttachToShortcut("tcs_audio_source_selector_popup", delegate (object sender, ShortcutEventArgs args)
			{
				ShowTCSAudioPopup(args.Value);
			});

			// Acts only after Switcher.bLoadedAllSwitcherPresetSpecial is set and when the value
			// is a bool. A sender named "ComingFromUI" sets IgnoreAutoJoystickPopupClosing, so the
			// 3333 ms auto-close in ShowTCSJoystickDelPopup is skipped that one time.
			Shortcuts.GetShortcuts().AttachToShortcut("tcs_joystick_delegate_popup", delegate (object sender, ShortcutEventArgs args)
			{
				if (Switcher.bLoadedAllSwitcherPresetSpecial && args.Value is bool val)
				{
					if (args.SenderName is "ComingFromUI")
						IgnoreAutoJoystickPopupClosing = true;
					ShowTCSJoystickDelPopup(val);
				}
			});

			// When a surface-delegate entry is picked in an open, fully loaded list, the popup
			// closes 333 ms later. The delayed continuation does not run on the UI thread, so the
			// IsOpen change goes through NetUtilities.InvokeIfNecessary.
			TheSelectorBar.SelectorBarListView.SelectionChanged += (o, e) =>
			{
				if (o is ListView lv)
				{
					if (lv.DataContext is TcsMAMEBarViewModel && TheSelectorBarPopup.IsOpen && !TheSelectorBar.IsLoading)
						Task.Delay(333).ContinueWith(_ => NetUtilities.InvokeIfNecessary(() => TheSelectorBarPopup.IsOpen = false));
				}
			};
		}
		protected void ShowTCSPopup(object arg)
		{
			// If the popup is already open, a close is scheduled 333 ms later rather than done at
			// once.
			if (TheSelectorBarPopup != null && TheSelectorBarPopup.IsOpen)
			{
				Task.Delay(333).ContinueWith(_ => NetUtilities.InvokeIfNecessary(() => TheSelectorBarPopup.IsOpen = false));
			}
			if (TheSelectorBarPopup == null)
			{
				TheSelectorBarPopup = new PopupNonTopmost();
			}
			else if (TheSelectorBarPopup.IsOpen)
			{
				Task.Delay(333).ContinueWith(_ => NetUtilities.InvokeIfNecessary(() => TheSelectorBarPopup.IsOpen = false));
			}
			// Only the string "true" matches this pattern; a bool true, null or any other value
			// takes the else branch and closes the popup after the delay.
			if (arg is "true")
			{
				TheSelectorBar.SelectorBarLabel = "Surface Delegates";
				_tcsMAMEBarViewModel.IsActive = true;
				_tcsAudioBarViewModel.IsActive = false;
				_tcsJoystickDelViewModel.IsActive = false;
				// The stored flag is a power of two, and log2 turns it into a list index: 8 gives
				// 3 and 1 gives 0. A value with several bits truncates, so 12 (log2 about 3.58)
				// gives 3. Without a long state, no item is selected (-1).
				if (Shortcuts.GetShortcuts().GetState("tcs_delegate_flags") is long previousUIDelegate)
					TheSelectorBar.CurrentItemIndex = (int)Math.Log((double)previousUIDelegate, 2D);
				else
					TheSelectorBar.CurrentItemIndex = -1;
				// The list ends up bound to _tcsMAMEBarViewModel, which is the type the
				// SelectionChanged handler checks to decide whether a pick closes the popup.
				if (!(TheSelectorBar.SelectorBarListView.DataContext != null && TheSelectorBar.SelectorBarListView.DataContext == _tcsMAMEBarViewModel
					&& TheSelectorBar.SelectorBarListView.DataContext == _tcsJoystickDelViewModel))
					TheSelectorBar.SelectorBarListView.DataContext = _tcsMAMEBarViewModel;
				TheSelectorBarPopup.Placement = PlacementMode.Center;
				TheSelectorBarPopup.IsOpen = true;

			}
			else
			{
				Task.Delay(333).ContinueWith(_ => NetUtilities.InvokeIfNecessary(() => TheSelectorBarPopup.IsOpen = false));
			}
		}
		protected void ShowTCSJoystickDelPopup(bool IsOpen)
		{
			// A false request closes an existing popup at once. Otherwise the popup is created if
			// needed and opened with the joystick delegate list.
			if (TheSelectorBarPopup != null && !IsOpen)
			{
				TheSelectorBarPopup.IsOpen = false;
			}
			else
			{
				if (TheSelectorBarPopup == null)
				{
					TheSelectorBarPopup = new PopupNonTopmost();
				}
				TheSelectorBar.SelectorBarLabel = "Surface Delegates";
				_tcsJoystickDelViewModel.IsActive = true;
				_tcsMAMEBarViewModel.IsActive = false;
				_tcsAudioBarViewModel.IsActive = false;
				// Uses the same log2 mapping as the surface popup but reads
				// "joystickmode_delegate_flags", so 2 selects index 1.
				if (Shortcuts.GetShortcuts().GetState("joystickmode_delegate_flags") is long previousUIDelegate)
					TheSelectorBar.CurrentItemIndex = (int)Math.Log((double)previousUIDelegate, 2D);
				else
					TheSelectorBar.CurrentItemIndex = -1;
				if (!(TheSelectorBar.SelectorBarListView.DataContext != null && TheSelectorBar.SelectorBarListView.DataContext == _tcsMAMEBarViewModel
					&& TheSelectorBar.SelectorBarListView.DataContext == _tcsAudioBarViewModel))
					TheSelectorBar.SelectorBarListView.DataContext = _tcsJoystickDelViewModel;
				TheSelectorBarPopup.Placement = PlacementMode.Center;
				TheSelectorBarPopup.IsOpen = true;

				// After 3333 ms at ApplicationIdle priority, the popup closes only if the joystick
				// list is still the active one and no UI-originated request set the ignore flag.
				// The flag is cleared here on every run, so it suppresses a single auto-close.
				JoystickDelPopupThrottle.Debounce(3333, o =>
				{
					if (_tcsJoystickDelViewModel.IsActive && !IgnoreAutoJoystickPopupClosing)
						ShowTCSJoystickDelPopup(false);
					IgnoreAutoJoystickPopupClosing = false;
				}, priority: DispatcherPriority.ApplicationIdle);
			}

		}

		/// <summary>
		/// Set by the joystick shortcut callback and cleared by the debounce callback in
		/// ShowTCSJoystickDelPopup.
		/// </summary>
		bool IgnoreAutoJoystickPopupClosing = false;
		DebounceDispatcher JoystickDelPopupThrottle = new DebounceDispatcher();

		protected void ShowTCSAudioPopup(object arg)
		{
			// Works as a toggle: a second request while the audio list is showing just closes the
			// popup. If another list was showing, the popup is closed and execution continues, so
			// the audio list reopens in its place.
			if (TheSelectorBarPopup != null && TheSelectorBarPopup.IsOpen)
			{
				TheSelectorBarPopup.IsOpen = false;
				if (TheSelectorBar.SelectorBarListView.DataContext is TcsAudioBarViewModel)
					return;
			}
			if (TheSelectorBarPopup == null)
			{
				TheSelectorBarPopup = new PopupNonTopmost();
			}
			else if (TheSelectorBarPopup.IsOpen)
			{
				TheSelectorBarPopup.IsOpen = false;
				return;
			}
			// Unlike ShowTCSPopup, this method expects a bool: true opens the audio list, and any
			// other value, including the string "true", closes the popup.
			if (arg is bool arg_bool && arg_bool)
			{
				TheSelectorBar.SelectorBarLabel = "Audio Delegates";
				_tcsAudioBarViewModel.IsActive = true;
				_tcsMAMEBarViewModel.IsActive = false;
				_tcsJoystickDelViewModel.IsActive = false;
				if (Shortcuts.GetShortcuts().GetState("tcs_audio_delegate_flags") is long previousUIDelegate)
					TheSelectorBar.CurrentItemIndex = (int)Math.Log((double)previousUIDelegate, 2D);
				else
					TheSelectorBar.CurrentItemIndex = -1;
				if (!(TheSelectorBar.SelectorBarListView.DataContext != null 
					&& TheSelectorBar.SelectorBarListView.DataContext == _tcsAudioBarViewModel
					&& TheSelectorBar.SelectorBarListView.DataContext == _tcsJoystickDelViewModel))
					TheSelectorBar.SelectorBarListView.DataContext = _tcsAudioBarViewModel;
				TheSelectorBarPopup.Placement = PlacementMode.Center;
				TheSelectorBarPopup.IsOpen = true;
			}
			else
				TheSelectorBarPopup.IsOpen = false;
		}
		// Mouse Handling

		private void DDRs_Tab_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// Marking the preview event handled keeps the tab control from selecting the tab
			// itself, so SetCurrentTab alone decides selection and which pane is visible.
			SetCurrentTab(DDRs_Tab);
			e.Handled = true;
		}

		private void Main_Switcher_Area_IsVisibleChanged_TCS(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Hide the MEPane if the Main_Switcher_Area is shown
			if (Main_Switcher_Area.Visibility == Visibility.Visible)
				HideMEPane();
		}

		private void SetCurrentTab(OnyxLowerTabItem tab)
		{
			//Edge case for simple tab.
			if (!tab.Name.Equals(Simple_Tab.Name))
				Simple_Tab.IsSelected = false;
			//Reset the MEPane selection so that the pane can be hidden when we're meant to see the Simple UI
			MePane.ParentTabControl.SelectedIndex = -1;
			ParentTabControl_SimpleTabs.SelectedIndex = -1;
			// Clicking a tab whose pane is already open while MediaPane is visible closes it
			// instead. That stores media_pane_collapsed "true" and an empty tcs_tab_selection,
			// then returns without touching Main_Switcher_Area. Otherwise the named pane opens,
			// only this tab stays selected, and its Name is stored.
			if (!string.IsNullOrEmpty(megaTabTabs[tab]))
			{
				if (LowerTabsPane.CheckIfTabIsSelected(megaTabTabs[tab]) && MediaPane.Visibility == Visibility.Visible)
				{
					//if we slelected the also selected tab - close it and refresh the UI accordingly.
					tab.IsSelected = false;
					MediaPane.Visibility = Visibility.Collapsed;
					SessionHandler.GetSessionHandler().SetAttribute("media_pane_collapsed", "true");
					SessionHandler.m_SessionHandlerSingleton.SetAttribute("tcs_tab_selection", "");
					return;
				}
				//Only update tab selection if we have an associated tab with something.
				LowerTabsPane.OpenTabWithName(megaTabTabs[tab]);
				SessionHandler.GetSessionHandler().SetAttribute("media_pane_collapsed", "false");
				megaTabTabs.Keys.ForEach(Tab =>
				{
					if (Tab == tab)
						tab.IsSelected = true;
					else
						Tab.IsSelected = false;
				});
				SessionHandler.m_SessionHandlerSingleton.SetAttribute("tcs_tab_selection", tab.Name);
			}
			// Any tab other than Simple shows MediaPane and collapses the switcher area; Simple
			// does the reverse. Both choices are written to "main_switcher_area_collapsed".
			if (!tab.Name.Equals(Simple_Tab.Name))
			{
				MediaPane.Visibility = Visibility.Visible;
				Main_Switcher_Area.Visibility = Visibility.Collapsed;
				SessionHandler.GetSessionHandler().SetAttribute("main_switcher_area_collapsed", "true"); // hide main switcher area preference
				MediaPane.InvalidateArrange();
			}
			else
			{
				MediaPane.Visibility = Visibility.Collapsed;
				Main_Switcher_Area.Visibility = Visibility.Visible;
				SessionHandler.GetSessionHandler().SetAttribute("main_switcher_area_collapsed", "false"); // show main switcher area preference
			}
			MediaPane.InvalidateArrange();
		}

		private void ME_Pane_Collapser_Button_IsVisibleChanged_TCS(object sender, DependencyPropertyChangedEventArgs e)
		{
			// The ME collapser button becoming visible means the ME pane is showing, so both other
			// panes are hidden and no simple tab stays selected.
			if (ME_Pane_Collapser_Button.Visibility == Visibility.Visible)
			{
				MediaPane.Visibility = Visibility.Collapsed;
				Main_Switcher_Area.Visibility = Visibility.Collapsed;
				Simple_Tab.IsSelected = false;
				ParentTabControl_SimpleTabs.SelectedIndex = -1;
			}
		}

		private void AudioMixer_Tab_PreviewMouseDown_TCS(object sender, MouseButtonEventArgs e)
		{
			SetCurrentTab(AudioMixer_Tab);
			e.Handled = true;
		}

		private void Buffers_Tab_PreviewMouseDown_TCS(object sender, MouseButtonEventArgs e)
		{
			SetCurrentTab(Buffers_Tab);
			e.Handled = true;
		}

		private void MediaPane_IsVisibleChanged_TCS(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Keeps MediaPane and the ME pane and switcher area mutually exclusive; setting
			// MediaPane visible from SetCurrentTab also lands here.
			if (MediaPane.Visibility == Visibility.Visible)
			{
				HideMEPane();

				Main_Switcher_Area.Visibility = Visibility.Collapsed;
				SessionHandler.GetSessionHandler().SetAttribute("main_switcher_area_collapsed", "true"); // hide main switcher area preference
			}
		}

		private void MEDIA_Pane_Collapser_Button_IsVisibleChanged_TCS(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Either media pane button changing visibility collapses both again. Setting Collapsed
			// on an already collapsed button raises no further IsVisibleChanged, so this does not
			// loop.
			MEDIA_Pane_Expander_Button.Visibility = Visibility.Collapsed;
			MEDIA_Pane_Collapser_Button.Visibility = Visibility.Collapsed;

		}

		private void MEDIA_Pane_Expander_Button_IsVisibleChanged_TCS(object sender, DependencyPropertyChangedEventArgs e)
		{
			MEDIA_Pane_Expander_Button.Visibility = Visibility.Collapsed;
			MEDIA_Pane_Collapser_Button.Visibility = Visibility.Collapsed;
		}

		private void Simple_Tab_PreviewMouseDown_TCS(object sender, MouseButtonEventArgs e)
		{
			// Works as a toggle. If the switcher area is showing, it is collapsed and the stored
			// selection is cleared, and the event is handled so the tab does not get selected.
			// Otherwise the switcher area is shown and the event is left unhandled.
			if (Main_Switcher_Area.Visibility == Visibility.Visible)
			{
				Main_Switcher_Area.Visibility = Visibility.Collapsed;
				SessionHandler.GetSessionHandler().SetAttribute("main_switcher_area_collapsed", "true"); // hide main switcher area preference
				SessionHandler.m_SessionHandlerSingleton.SetAttribute("tcs_tab_selection", "");
				Simple_Tab.IsSelected = false;
				e.Handled = true;
			}
			else
			{
				MediaPane.Visibility = Visibility.Collapsed;
				Main_Switcher_Area.Visibility = Visibility.Visible;
				SessionHandler.GetSessionHandler().SetAttribute("main_switcher_area_collapsed", "false"); // show main switcher area preference
				SessionHandler.GetSessionHandler().SetAttribute("media_pane_collapsed", "true"); // hide media pane preference
				SessionHandler.m_SessionHandlerSingleton.SetAttribute("tcs_tab_selection", Simple_Tab.Name);

			}
		}

		//Changing Tab selection based on session handler
		internal void LoadSimpleTab()
		{
			SessionHandler sessHandler = SessionHandler.GetSessionHandler();
			// "simple_tab_index" is stored 1-based by OnSelectorClickedII. Only 1 and 2 are used,
			// as index 0 or 1, so "2" selects index 1. Any other stored number, such as "5", and a
			// missing value both fall back to index 0.
			string tabIndex = sessHandler.GetAttribute("simple_tab_index");
			if (!string.IsNullOrEmpty(tabIndex))
			{
				if (ControlsHelper.ToInteger(tabIndex) > 0 && ControlsHelper.ToInteger(tabIndex) < 3)
					ParentTabControl_SimpleTabs.SelectedIndex = short.Parse(tabIndex) - 1;
				else
					ParentTabControl_SimpleTabs.SelectedIndex = 0;
			}
			else
				ParentTabControl_SimpleTabs.SelectedIndex = 0;
		}

		private void SpoofTabShortcutII(object sender, RoutedEventArgs e)
		{
			// Both the spoofed shortcut and real clicks end up in SimpleTabHandler.
			SimpleTabHandler(sender);
		}

		private void OnSelectorClickedII(object sender, RoutedEventArgs e)
		{
			#region Customize standards
			// Stores the clicked tab's 1-based position among the visible tabs, so the second
			// visible tab stores "2". A tab not in that list gives IndexOf -1 and stores "0",
			// which LoadSimpleTab turns into index 0.
			if (Versioning.SimpleUI && sender is TabItem)
			{
				var tabs = ParentTabControl_SimpleTabs.Items.OfType<TabItem>().Where(ti => ti.Visibility == Visibility.Visible).ToList();
				var tabNumber = tabs.IndexOf((TabItem)sender) + 1;
				SessionHandler.GetSessionHandler().SetAttribute("simple_tab_index", tabNumber.ToString());
			}
			if (sender is OnyxLowerTabItem oTab && !(sender as OnyxLowerTabItem).Header.Equals("SCENE")			//ESCAPE SCENE TAB
				&& (oTab.IsSelected || Main_Switcher_Area.Visibility == Visibility.Collapsed) 					//ENABLE CUSTOMIZE LOGIC UNDER THIS CONDITION (prevents choking the Simple UI logic below)
				&& !MEPane_Tabs_grid.Children.Contains(Media_grid))												//ESCAPE WHEN CUSTOMIZE TOOLS ARE VISIBLE
			{
				// Clearing the selection through BeginInvoke queues it behind the current click,
				// so it runs after the tab control has finished its own selection change.
				if (oTab.IsSelected)
					Dispatcher.BeginInvoke(new Action(() => ParentTabControl_SimpleTabs.SelectedIndex = -1)); 	//MAKE SURE NO TABS ARE CHECKED WHEN THE MAIN SWITCHER AREA IS VISIBLE
				if (Main_Switcher_Area.Visibility == Visibility.Collapsed)
					RestoreUI();
				else
					HideUI();
			}
			#endregion
		}

		private void SimpleTabHandler(object sender)
		{

			if (FrameWork.Versions.CLR.Access.ProductType() == ProductType.TCS)
			{
				// Standard_Tab is treated as Simple_Tab from here on. That replacement also
				// changes the tab whose position is looked up in the Versioning.SimpleUI block
				// below.
				if (sender == Standard_Tab)
				{
					sender = Simple_Tab;
					var tcs_tab_selection = SessionHandler.m_SessionHandlerSingleton.GetAttribute("tcs_tab_selection");
					if (tcs_tab_selection != null)// if not null we keep track of what was selected before changing tabs
					{
						if (!string.IsNullOrEmpty(tcs_tab_selection))// same as above, will only execute if the selection isnt empty from a prior minimizing of the media pane
						{
							// Restores the previously chosen lower tab by matching its Name.
							// SetCurrentTab is deferred at Input priority so it runs after the
							// current selection change has completed.
							foreach (var TabKey in megaTabTabs.Keys)
								if (TabKey.Name.FastEquals(tcs_tab_selection))
								{
									ParentTabControl_SimpleTabs.SelectedItem = TabKey;
									TabKey.IsSelected = true;
									Dispatcher.BeginInvoke(new Action(() =>
									{
										SetCurrentTab(TabKey);
									}), DispatcherPriority.Input);
									break;
								}
						}
						else// tcs_tab_selection is an empty string because we minimized the media pane, bool check prevents triggerring stuff when loading tabs with the me panel visible
						{
							// An empty selection with no "me_tab_index" falls back to the Simple
							// tab. When an ME tab index is stored, nothing is selected, so the ME
							// pane view is kept.
							if (string.IsNullOrEmpty(SessionHandler.m_SessionHandlerSingleton.GetAttribute("me_tab_index")))
							{
								ParentTabControl_SimpleTabs.SelectedItem = Simple_Tab;
								Simple_Tab.IsSelected = true;
							}
						}
					}
					else//  SessionHandler.m_SessionHandlerSingleton.GetAttribute("tcs_tab_selection") returns null on first run
					{
						ParentTabControl_SimpleTabs.SelectedItem = Simple_Tab;
						Simple_Tab.IsSelected = true;
					}
				}
				else if (sender == Simple_Tab)//clicking the Simple tab, which is inivisble but used as logic for the simple UI
				{
					// Only when a lower tab was recorded does clicking Simple replace the record
					// with Simple_Tab's name and deselect every other mapped tab.
					if (!string.IsNullOrEmpty(SessionHandler.m_SessionHandlerSingleton.GetAttribute("tcs_tab_selection")))
					{
						SessionHandler.m_SessionHandlerSingleton.SetAttribute("tcs_tab_selection", Simple_Tab.Name);
						megaTabTabs.Keys.ForEach(tab =>
						{
							if (!(tab == Simple_Tab))
								tab.IsSelected = false;
						});
					}
				}
			}
			if (Versioning.SimpleUI)
			{
				if (sender is TabItem)                                              //Dealing with DDRs and Buffers
				{
					// Turns the tab's position among visible tabs into a view number. Without TCS,
					// the first visible tab gives 0 + 1 = 1 and shows the ME view. Under TCS the
					// offset is 2, so the same tab gives 2 and shows the simple view, and the
					// second gives 3 and shows the show view.
					int indodx = 1;
					if (FrameWork.Versions.CLR.Access.ProductType() == ProductType.TCS)							//TCS UI SETS VISIBILITY TO HIDDEN SO WE DON'T CONSIDER THIS CASE
						indodx = 2;
					var tabs = ParentTabControl_SimpleTabs.Items.OfType<TabItem>().Where(ti => ti.Visibility == Visibility.Visible).ToList();
					var tabNumber = tabs.IndexOf((TabItem)sender) + indodx;
					TCHDLive mainWindow = Application.Current.MainWindow as TCHDLive;
					if (mainWindow != null)
					{
						// Monitor sizes are processed before the pane view is rebuilt.
						mainWindow.ProcessMonitorsSizeChange();
						if (tabNumber == 1)         //ME
							mainWindow.SetupMainSwitcherPaneView();
						else if (tabNumber == 2)    //SIMPLE
							mainWindow.SetupSimpleSwitcherPaneView();
						else if (tabNumber == 3) // Audio, UMD
							mainWindow.SetupShowView();
					}
				}
			}
		}

		protected void MePaneTabSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			// Selecting an ME pane tab under TCS clears "tcs_tab_selection" and deselects all
			// lower tabs. The next Standard_Tab click in SimpleTabHandler then takes the
			// empty-selection branch instead of restoring a lower tab.
			if (FrameWork.Versions.CLR.Access.ProductType() == ProductType.TCS && e.AddedItems.Count != 0 && megaTabTabs.Count != 0)
			{
				SessionHandler.m_SessionHandlerSingleton.SetAttribute("tcs_tab_selection", string.Empty);
				megaTabTabs.Keys.ForEach(tab => tab.IsSelected = false);
			}
		}

	}
}
