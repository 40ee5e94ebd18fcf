/*
 * Sets up the main switcher window and handles a few of its events. The constructor runs in a
 * fixed order: culture and session setup (skipped in the designer), shortcut wiring, a wait for
 * input configuration, building the source catalogue for the connections service, service
 * registration, then InitializeComponent, switcher construction and product-specific layout.
 * Everything that touches named XAML elements comes after InitializeComponent. The event handlers
 * run later. They push menu toggles into the model, session and macros, react to window-container
 * updates on the dispatcher, and forward default-output changes to an HLC100 pane.
 */
using Components.UI.Controls;
using Components.UI.Ext;
using Components.UI.Macros;
using Components.UI.Services;
using Components.UI.Services.Interfaces;
using Components.UI.Services.Interfaces.Constants;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Services.Services;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.VideoControls;
using Components.UI.VideoControls.AppDesktop;
using FrameWork.Versions.Base.CLR;
using FrameWork.Win32Utilities;
using FrameWork.Versions.CLR;
using FrameWork.Win32Utilities.CLR;
using Framework.UI;
using Framework.UI.Admin;
using Framework.Versions;
using Framework.UI.Localization;
using Framework.UI.Video.Launcher;
using Framework.UI.Video.Network.Output;
using Modules.UI.Importing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Components.UI.Config;
using Components.UI.RemoteStreaming;
using System.Security.Principal;

namespace Modules.UI
{
    public partial class TCHDLive
    {
        public TCHDLive()
        {
            _TcModel.DisplaySettings.SwitcherWindows.HwndContainerUpdated += SwitcherWindows_HwndContainerUpdated;

            // Registers the culture named "ug" with WpfUtilities before any XAML is loaded, so
            // resources for it can resolve when InitializeComponent runs below.
            WpfUtilities.AddCulture("ug");

            EditModeExtensions.Initialize();
           

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Passing false for useUserOverride makes number and date formatting on this
                // thread use plain en-US rules, ignoring any user overrides in Windows settings.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US", false);
                InitFC3Servers();

                // BUILD NUMBER
                Application.Current.Properties["build_number"] = BuildNumber.GetBuildNumber();
                string version = FrameWork.Versions.CLR.Access.Setting("/product/version_id");
                // The version prefix is added only when it is set. For example, version "5.0" with
                // build 1234 logs "Build : 5.0-1234", and an empty version logs "Build : 1234".
                Utilities.FrameworkDebugOutput($"Build : {(!string.IsNullOrEmpty(version) ? version + "-" : "")}{Application.Current.Properties["build_number"]}", "TCXDINFO");

                // SESSIONS
                var sessionDirectories = _launcherConfiguration.Directories.Where(dir => "sessions".Equals(dir.Tag, StringComparison.OrdinalIgnoreCase));
                // Takes the first path of the first directory tagged "sessions", compared without
                // regard to case. First() throws InvalidOperationException if no such directory
                // exists or it has no paths.
                string sessionsDirectory = sessionDirectories.First().Paths.First();
                Application.Current.Properties["Session"] = _launcherConfiguration.SessionName;
                Application.Current.Properties["SessionTag"] = _launcherConfiguration.SessionTag;
                // The session handler is initialized with the sessions directory before the run
                // log and user handler are created, and before any shortcut handler can read
                // session attributes.
                SessionHandler.GetSessionHandler().InitSessionHandler(sessionsDirectory, true);
                m_DdrRunLog = new Components.UI.DDR.DdrRunLog(System.IO.Path.Combine(sessionsDirectory, "DDR Run Log"));
                UserHandler.GetUserHandler().InitUserHandler();
                Shortcuts.GetShortcuts().AttachToShortcut("set_datalink", ProcessSetDataLinkShortcut);
                Shortcuts.GetShortcuts().AttachToShortcut("datalink_set", ProcessDataLinkSetShortcut);
                Shortcuts.GetShortcuts().AttachToShortcut("remove_datalink_key", ProcessRemoveDataLinkKeyShortcut);

                // Runs on the thread pool, so the constructor carries on without waiting for this
                // session initialization to finish.
                Task.Run(InitTriCasterSession);
            }

            // Two handlers share this event. The first is called on the raising thread, while the
            // second is queued to the UI dispatcher so OnFullStateChanged touches controls on the
            // right thread.
            Shortcuts.GetShortcuts().UpdateStateWebPage += OnUpdateStateWebPage;  // Send Datalink Values to back TC Control Panel in WebBrowserControl
            Shortcuts.GetShortcuts().UpdateStateWebPage += (s, e) => Dispatcher.BeginInvoke(new Action(() => OnFullStateChanged(s, e)));

            LogVersion();
            // Blocks the constructing thread, checking every 10 ms, until input configuration
            // reports it is set up. The column list read below depends on that configuration.
            while (InputConfiguration.HasSetupInputConfig == false)
                Thread.Sleep(10);

            m_ColumnList = ColumnList.GetColumnList();

            // Inputs and media players are sorted by ColumnIndex so the i-th column pairs with the
            // i-th entry of the matching output list.
            var inputs = m_ColumnList.GetColumnByType(ColumnType.Input).OrderBy(x => x.ColumnIndex).ToArray();
            var mps = m_ColumnList.GetColumnByType(ColumnType.MediaPlayer).OrderBy(x => x.ColumnIndex).ToArray();

            if (NetoutHwInputs != null)
            {
                // Enables output only for as many columns as both lists allow. With 8 inputs and 4
                // entries in NetoutHwInputs, only the first 4 inputs are enabled.
                for (var i = 0; i < Math.Min(inputs.Length, NetoutHwInputs.Count); i++)
                    inputs[i].EnableNDIOutput();
            }
            if (NetoutDdrInputs != null)
            {
                for (var i = 0; i < Math.Min(mps.Length, NetoutDdrInputs.Count); i++)
                    mps[i].EnableNDIOutput();
            }

            InitExternalSourceControllers();
            
            // Set of additional sources should be listed at "Take To" toolbar button context menu
            SourceCategory outputsSourcesCategory = new SourceCategory("Outputs");
            outputsSourcesCategory.Sources = new ISource[]
            {
                new Source("Program Out", outputsSourcesCategory, SourceUsage.RealSource | SourceUsage.VideoSource),
                new Source("Program Clean", outputsSourcesCategory, SourceUsage.RealSource | SourceUsage.VideoSource),
                new Source("Preview", outputsSourcesCategory, SourceUsage.RealSource | SourceUsage.VideoSource),
                new Source("Preview Look Ahead", outputsSourcesCategory, SourceUsage.RealSource | SourceUsage.VideoSource)
            };
            SourceCategory delegationCategory = new SourceCategory("Output Delegates");
            delegationCategory.Sources = new ISource[]
            {
                new Source("Follow 1", delegationCategory, SourceUsage.RealSource | SourceUsage.CrosspointSource),
                new Source("Follow 2", delegationCategory, SourceUsage.RealSource | SourceUsage.CrosspointSource)
            };

            // sourceCategories and the flat sources list grow together. The fixed output
            // categories come first, then one category per column type, and both lists are handed
            // to the connections service.
            var sourceCategories = new List<ISourceCategory>{outputsSourcesCategory, delegationCategory};

            var sources = new List<ISource>();
            sources.AddRange(outputsSourcesCategory.Sources);
            sources.AddRange(delegationCategory.Sources);

            // Switcher providable sources
            Dictionary<ColumnType, string> columnCategoryMap = new Dictionary<ColumnType, string>
            {
                { ColumnType.Input, "Inputs" },
                { ColumnType.Network, "Network" },
                { ColumnType.MediaPlayer, "Media Players" },
                { ColumnType.HyperDeck, "Media Players" },
                { ColumnType.MixEffect, "Mix Effects" },
                { ColumnType.FrameBuffer, "Buffers" },
                { ColumnType.Other, "Other" }
            };

            // Each key gets its own SourceCategory. MediaPlayer and HyperDeck therefore end up as
            // two separate categories that share the name "Media Players". Columns whose type is
            // not a key here are left out of every category.
            foreach (ColumnType columntype in columnCategoryMap.Keys)
            {
                SourceCategory category = new SourceCategory(columnCategoryMap[columntype]);
                category.Tag = columntype; // Save the column type in the category tag, so that it can be found when entering Layout Mode
                sourceCategories.Add(category);

                List<ISource> categorySources = new List<ISource>();
                // Null entries are skipped. Each matching column records its category and is added
                // both to that category's list and to the flat sources list.
                m_ColumnList.Where(col =>
                {
                    return (col != null) && (col.Type == columntype);
                }).ForEach(column =>
                {
                    Column c = column;
                    c.SourceCategory = category;
                    categorySources.Add(c);
                    sources.Add(c);
                });

                category.Sources = categorySources.ToArray();
            }

            ColumnList.AutoColorUpdated += UpdateConfigPanelAutocolor;

            // The flat list and the category list describe the same sources, so a column appears
            // once in sources and once in its category. The last two arguments are passed as null.
            var connectionsService = new ConnectionsService(sources.ToArray(), sourceCategories.ToArray(), null, null);
            ServiceResolver.Register<IConnectionsService>(connectionsService);
        
            // Registers this window as the ITCHDLiveService implementation, so code resolving that
            // interface reaches this instance.
            ServiceResolver.Register<Components.UI.Services.Interfaces.Services.ITCHDLiveService>(this);

            TranscoderService.Initialize();

            Switcher.SwitcherViewModelsCreated += Switcher_SwitcherViewModelsCreated;

            ProductType appType = FrameWork.Versions.CLR.Access.ProductType();
            _isHLC100 = appType == ProductType.HLC100;

            // Default tab brush for the simple layouts. The non-simple branch below replaces it
            // with UILevel1Brush.
            SwitcherTabColor = (Brush)FindResource("UIThemeColorBrush");

            if (appType == ProductType.TVS4000PnP)
            {
                bool s = false;
                //https://docs.microsoft.com/en-us/dotnet/framework/migration-guide/application-compatibility
                AppContext.SetSwitch("Switch.System.Windows.Input.Stylus.EnablePointerSupport", true);
                if (AppContext.TryGetSwitch("Switch.System.Windows.Input.Stylus.EnablePointerSupport", out s) && s)
                {
                }
            }

            // Creates the named XAML elements (Undo, Redo, the tabs, the grids). Every line below
            // that uses them depends on this call having run.
            InitializeComponent();

            // These two checks are complementary. When SwitcherUndo is on, the expander gets the
            // Undo and Redo buttons, and when it is off, their grid is collapsed.
            if (Components.UI.Switcher.Entities.Versioning.SwitcherUndo)
            {
                Switcher.BtnExpanderUndo = Undo;
                Switcher.BtnExpanderRedo = Redo;
            }

            if (!Components.UI.Switcher.Entities.Versioning.SwitcherUndo)
            {
                Undo_Redo_grid.Visibility = Visibility.Collapsed;
            }

            Utilities.FrameworkDebugOutput("SETUP Switcher Construct Start", "STARTUP");
            Switcher.Construct();
            Utilities.FrameworkDebugOutput("SETUP Switcher Construct Complete", "STARTUP");

            // The simple UI has three layouts. DXPNVR2 shows the simple tab set. HLC100 hides all
            // tabs and fixes the main area at 138 high for its own pane. Any other product hides
            // only the show tab, and loads the simple tab unless it is TVS4000PnP.
            if (Components.UI.Switcher.Entities.Versioning.SimpleUI)
            {
                if (appType == ProductType.DXPNVR2)
                {
                    ParentTabControl_SimpleTabs.Visibility = Visibility.Visible;
                    Show_Tab.Visibility = Visibility.Collapsed;
                    LoadSimpleTab();
                }
                else if (_isHLC100)
                {
                    Undo_Redo_grid.Visibility = Visibility.Collapsed;
                    Simple_Tab.Visibility = Visibility.Collapsed;
                    Standard_Tab.Visibility = Visibility.Collapsed;
                    Show_Tab.Visibility = Visibility.Collapsed;
                    Standard_border.Visibility = Visibility.Collapsed;
                    Main_Switcher_Area.Height = 138;
                    MEPane_Tabs_grid.Visibility = Visibility.Collapsed;
                    SetupHLC100PaneView();
                }
                else
                {
                    Show_Tab.Visibility = Visibility.Collapsed;
                    if (appType != ProductType.TVS4000PnP)
                    {
                        LoadSimpleTab();
                    }
                }
            }
            else
            {
                SwitcherTabColor = (Brush)FindResource("UILevel1Brush");
                Simple_Tab.Visibility = Visibility.Collapsed;
                Show_Tab.Visibility = Visibility.Collapsed;
                SetupMainSwitcherPaneView();
            }

            // Check for Lorvolin branding.
            if (string.Equals("lorvolin", FrameWork.Versions.CLR.Access.Setting("/product/branding"), StringComparison.OrdinalIgnoreCase))
            {
                // Lorvolin.
                LorvolinTopBar.DefaultOutputChanged += TopBar_DefaultOutputChanged;
                TopBarControl = new LorvolinTopBar();
            }
            else
            {
                // Default to zennonia.
                TopBarControl = new ZennoniaTopBar();
            }

            // The comparison is exact and case-sensitive, so only the string "true" creates the
            // LED control, and values such as "True" do not.
            if (FrameWork.Versions.CLR.Access.Setting("/features/led_control").Equals("true"))
            {
                m_LEDControl = new LEDControl();
            }

            // The top bar is chosen by the branding setting above. Only the Lorvolin bar wires up
            // default-output changes, and that handler is attached to a static event.
            GridForTopBar.Children.Add(TopBarControl);
            // The flag is set only after the XAML and top bar are in place. The window is then
            // hidden at the end of construction rather than shown.
            IsXamlInitialized = true;
            Utilities.FrameworkDebugOutput("SETUP this.Hide???", "STARTUP");
            Hide();
            Utilities.FrameworkDebugOutput("SETUP this.Hide?????", "STARTUP");

            TCXDLiveTab.HorizontalAlignment = HorizontalAlignment.Left;
            TCXDLiveTab.VerticalAlignment = VerticalAlignment.Stretch;
        }


        /// <summary>
        /// Occurs when Top Bar Menu Option has been clicked
        /// </summary>
        /// <param name="sender">Event origin, currently MenuController</param>
        /// <param name="e">Menu Item</param>
        private void OnTcMenuOptionChanged(object sender, TcMenuOptionChangedArgs e)
        {
            // item?.Option yields null for a null item, so the comparison is false and nothing
            // happens. Only the TallyWatermarkSwitching option is handled.
            TcMenuItem item = e.Item;
            if (item?.Option == MenuOption.TallyWatermarkSwitching)
            {
                // The new state is read back from the menu controller rather than from the event.
                // It is then stored on the model, saved to the session as "True" or "False"
                // through bool.ToString, and sent to macros.
                bool on = ZennoNiaTopBar.MenuController.GetOption(MenuOption.TallyWatermarkSwitching);
                TcModel.IsSkypeTXOverlayEnabled = on;
                SessionHandler.GetSessionHandler().SetAttribute("skype_tx_overlay_enabled", on.ToString(), true);
                Shortcuts.GetShortcuts().SendShortcutToMacro("skype_tally_onair_toggle", on);
            }
        }

        /// <summary>
        /// Raised with a window handle, which is not used here. The work is queued at ContextIdle
        /// priority, so it runs after pending layout and rendering. The warning and the
        /// WindowManager.Init call are decided independently.
        /// </summary>
        private void SwitcherWindows_HwndContainerUpdated(object sender, IntPtr e) 
        {
            this.Dispatcher.BeginInvoke((Action)(() => 
            { 
                if (m_liveCallConnectNotification) NotificationSystem.Instance.AddMessage(LocalizedString.GetStringResource("LiveCallAndAppDesktopVersion1909Warning"), PriorityLevel.Urgent);

                // WindowManager.Init runs only when the app desktop is shown and the version check
                // flag on WorkspaceManager is also set.
                if (WorkspaceManager.ShowAppDesktop && WorkspaceManager.m_winVersionCheckForAppDesk)
                        WindowManager.Init();
            }), DispatcherPriority.ContextIdle);
        }

        private void TopBar_DefaultOutputChanged(object sender, DefaultOutputChangedEventArgs e)
        {
            // Acts only when the main switcher area holds an HLC100 pane, which is the case in the
            // HLC100 simple layout set up in the constructor. The first such pane receives the new
            // default output as a string, and a null event is ignored.
            if (Main_Switcher_Area.Children.OfType<HLC100>().Count() != 0)
            {
                var hlc = Main_Switcher_Area.Children.OfType<HLC100>().FirstOrDefault();
                if (hlc != null && e!= null)
                    hlc.DefaultOutputSource = e.DefaultOutput.ToString();
            }

        }

    }
}
