/*
 * Widget bar for one hosted app: it exposes its flags, group brushes and help content as
 * dependency properties, binds them to itself as DataContext, and turns button and menu clicks
 * into public events for its owner. The constructor looks up a matching HelpControl by reflection,
 * captures the colour-group menu items and copies the app's flags from the AppModel. A help toggle
 * button opens and closes a popup, which is centred on the display that holds the app's window
 * handle. Every close path unchecks the toggle and resets the help animations. SetColorGroup keeps
 * the menu check marks, the ColorGroupChanged event and both group brushes in step.
 */
using Components.UI.VideoControls.AppDesktop.Help;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.UnifiedDisplayManager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Components.UI.VideoControls.AppDesktop;

public partial class AppDesktopWidgetControl
{
    #region Construction

    public string categoryName;
    public string appName;
    public bool helpIsOpen;
    /// <summary>
    /// Kept only to fetch the app's window handle when the help popup opens.
    /// </summary>
    private readonly AppModel parentModel;
    
    public AppDesktopWidgetControl(AppModel refModel)
    {
        InitializeComponent();
        // Bindings in the markup resolve against this control's own properties.
        DataContext = this;

        parentModel = refModel;

        // Concrete HelpControl subclasses in this assembly whose HelpTargetAttribute target equals
        // FC4Name; the first in GetTypes order is instantiated, and with no match HelpContent
        // stays null.
        List<Type> helpTypes = GetType().Assembly.GetTypes()
            .Where(x => typeof(HelpControl).IsAssignableFrom(x) && !x.IsAbstract)
            .Where(x => x.GetCustomAttribute<HelpTargetAttribute>(false).Target.Equals(refModel.FC4Name)).ToList();

        if (helpTypes.Any())
        {
            HelpContent = (HelpControl)Activator.CreateInstance(helpTypes[0]);
        }

        // Clicking a plugin in the browser help closes the help popup.
        if (HelpContent is AppDesktopBrowserHelp browserHelp)
        {
            browserHelp.PluginClickedEvent += BrowserHelp_PluginClickedEvent;
        }

        // A fixed snapshot of the menu items, which SetColorGroup walks; it must exist before the
        // SetColorGroup call below.
        var arr = new MenuItem[this.ColorGroupRoot.Items.Count];
        this.ColorGroupRoot.Items.CopyTo(arr, 0);
        colorGroupMenuItems = new ReadOnlyCollection<MenuItem>(arr);
        // This also raises ColorGroupChanged, which has no subscribers yet during construction.
        SetColorGroup(ColorGroup.NONE);

        IsSkypeTx = refModel.IsSkypeTx;
        IsWebBrowser = refModel.IsWebBrowser;
        // FaceTime is detected by an exact, case-sensitive match on "facetime", and it hides the
        // help window.
        IsFaceTime = refModel.FC4Name.Equals("facetime");

        if (IsFaceTime)
        {
            HelpWindow.Visibility = Visibility.Collapsed;
        }

        AppSimpleName = refModel.FC4Name;
        appName = refModel.DisplayName;

        Loaded += AppDesktopWidgetControl_Loaded;
        Unloaded += AppDesktopWidgetControl_Unloaded;
        HelpPopup.Opened += HelpPopup_Opened;
        HelpPopup.Closed += HelpPopup_Closed;
        HelpToggleButton.Checked += HelpToggleButton_Checked;
        HelpToggleButton.Unchecked += HelpToggleButton_Unchecked;
        // Browsers get their own assignment prompt in place of the callers one.
        CallersMessage = LocalizedString.GetStringResource("AppDesktopAssignCallers");
        if (IsWebBrowser)
        {
            CallersMessage = LocalizedString.GetStringResource("AppDesktopAssignBrowser");
        }
    }

    private void BrowserHelp_PluginClickedEvent(object sender, EventArgs e)
    {
        Close();
    }

    private void HelpPopup_Opened(object sender, EventArgs e)
    {
        // A zero handle means there is no window to centre on, so the popup is shut again and the
        // toggle unchecked.
        var hwnd = parentModel.GetHwnd();

        var helpPopup = this.Parent as Popup;
        // The handler returns without centring when this control is not the child of a Popup.
        if (helpPopup?.Child == null)
        {
            return;
        }

        if (hwnd == IntPtr.Zero)
        {
            HelpPopup.IsOpen = false;
            HelpToggleButton.IsChecked = false;
            return;
        }

        DisplayManager.GetDisplayFromHwnd(hwnd).CenterPopupOnDisplay(HelpPopup);
    }

    private void AppDesktopWidgetControl_Unloaded(object sender, RoutedEventArgs e)
    {
        // Animations are reset so the help content starts fresh the next time it is shown.
        HelpWindow.ResetAnimation();
        HelpContent?.ResetAnimation();
    }

    private void AppDesktopWidgetControl_Loaded(object sender, RoutedEventArgs e)
    {
        // The app names are pushed into the help controls at load time, since the markup children
        // only exist after InitializeComponent.
        BurgerMenu.IsChecked = true;

        HelpWindow.ApplicationName = appName;
        HelpWindow.ApplicationTag = AppSimpleName;

        if (HelpContent == null)
        {
            return;
        }

        HelpContent.ApplicationName = appName;
        HelpContent.ApplicationTag = AppSimpleName;
    }

    private void HelpPopup_Closed(object sender, EventArgs e)
    {
        HelpWindow.ResetAnimation();
        HelpContent?.ResetAnimation();
        // The toggle is kept in step with the popup whichever path closed it.
        HelpToggleButton.IsChecked = false;
    }

    /// <summary>
    /// Public close used by the browser help's plugin click; it unchecks the toggle as well as
    /// closing the popup.
    /// </summary>
    public void Close()
    {
        if (HelpPopup == null)
        {
            return;
        }

        HelpPopup.IsOpen = false;
        HelpToggleButton.IsChecked = false;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Write-only; the null check covers calls made before the named button exists.
    /// </summary>
    public bool IsLive
    {
        set
        {
            if (LiveButton == null)
            {
                return;
            }

            LiveButton.IsChecked = value;
        }
    }

    /// <summary>
    /// Same effect as IsLive but without the null check on LiveButton.
    /// </summary>
    public void ToggleMouseCapture(bool isChecked)
    {
        LiveButton.IsChecked = isChecked;
    }

    public bool HasCallers
    {
        get { return (bool)GetValue(HasCallersProperty); }
        set { SetValue(HasCallersProperty, value); }
    }

    public bool IsWebBrowser
    {
        get { return (bool)GetValue(IsWebBrowserProperty); }
        private set { SetValue(IsWebBrowserProperty, value); }
    }

    public bool IsSkypeTx
    {
        get { return (bool)GetValue(IsSkypeTxProperty); }
        private set { SetValue(IsSkypeTxProperty, value); }
    }

    public bool IsFaceTime
    {
        get { return (bool)GetValue(IsFaceTimeProperty); }
        private set { SetValue(IsFaceTimeProperty, value); }
    }

    /// <summary>
    /// All four flags default to true; the constructor overwrites the last three, while HasCallers
    /// keeps true until it is set.
    /// </summary>
    public static readonly DependencyProperty HasCallersProperty =
        DependencyProperty.Register("HasCallers", typeof(bool), typeof(AppDesktopWidgetControl), new PropertyMetadata(true));

    public static readonly DependencyProperty IsWebBrowserProperty =
        DependencyProperty.Register("IsWebBrowser", typeof(bool), typeof(AppDesktopWidgetControl), new PropertyMetadata(true));

    public static readonly DependencyProperty IsSkypeTxProperty =
        DependencyProperty.Register("IsSkypeTx", typeof(bool), typeof(AppDesktopWidgetControl), new PropertyMetadata(true));

    public static readonly DependencyProperty IsFaceTimeProperty =
        DependencyProperty.Register("IsFaceTime", typeof(bool), typeof(AppDesktopWidgetControl), new PropertyMetadata(true));

    #region Group Color Dependency Properties

    public Brush GroupColor
    {
        get { return (Brush)GetValue(GroupColorProperty); }
        set { SetValue(GroupColorProperty, value); }
    }

    public Brush GroupColorRO
    {
        get { return (Brush)GetValue(GroupColorROProperty); }
        set { SetValue(GroupColorROProperty, value); }
    }

    public string AppSimpleName
    {
        get { return (string)GetValue(AppSimpleNameProperty); }
        set { SetValue(AppSimpleNameProperty, value); }
    }

    public string CallersMessage
    {
        get { return (string)GetValue(CallersMessageProperty); }
        set { SetValue(CallersMessageProperty, value); }
    }


    /// <summary>
    /// The defaults are read from the application resources when these static fields initialize;
    /// FindResource throws if the key is missing or Application.Current is null.
    /// </summary>
    public static readonly DependencyProperty GroupColorProperty =
        DependencyProperty.Register("GroupColor", typeof(Brush), typeof(AppDesktopWidgetControl),
        new PropertyMetadata((Brush)System.Windows.Application.Current.FindResource("UILevel5Brush")));

    public static readonly DependencyProperty GroupColorROProperty =
        DependencyProperty.Register("GroupColorRO", typeof(Brush), typeof(AppDesktopWidgetControl),
        new PropertyMetadata((Brush)System.Windows.Application.Current.FindResource("UILevel5HIBrush")));

    public static readonly DependencyProperty AppSimpleNameProperty =
        DependencyProperty.Register("AppSimpleName", typeof(string), typeof(AppDesktopWidgetControl));

    public static readonly DependencyProperty CallersMessageProperty =
        DependencyProperty.Register("CallersMessage", typeof(string), typeof(AppDesktopWidgetControl));
    #endregion

    #region Color Group Members

    private readonly ReadOnlyCollection<MenuItem> colorGroupMenuItems;

    /// <summary>
    /// The menu item whose Tag parses to cGrp is checked and the others are unchecked; items with
    /// unparseable tags are left as they are. ColorGroupChanged fires before the brushes change, so
    /// handlers still see the old GroupColor. A value outside the switch leaves both brushes
    /// untouched, and a missing resource sets the brush to null.
    /// </summary>
    public void SetColorGroup(ColorGroup cGrp)
    {
        NetUtilities.InvokeIfNecessary(() =>
        {
            foreach (MenuItem menuItem in colorGroupMenuItems)
            {
                // A Tag of "RED" parses to ColorGroup.RED; Enum.TryParse also accepts numeric
                // strings.
                if (Enum.TryParse<ColorGroup>(menuItem.Tag.ToString(), out var group))
                {
                    menuItem.IsChecked = group == cGrp;
                }
            }

            ColorGroupChanged?.Invoke(this, cGrp);

            switch (cGrp)
            {
                case ColorGroup.NONE:
                    GroupColor = this.TryFindResource("UILevel5Brush") as Brush;
                    GroupColorRO = this.TryFindResource("UILevel5HIBrush") as Brush;
                    break;
                case ColorGroup.RED:
                    GroupColor = this.TryFindResource("UIGroupRedBrush") as Brush;
                    GroupColorRO = this.TryFindResource("UIGroupRedHIBrush") as Brush;
                    break;
                case ColorGroup.GOLD:
                    GroupColor = this.TryFindResource("UIGroupGoldBrush") as Brush;
                    GroupColorRO = this.TryFindResource("UIGroupGoldHIBrush") as Brush;
                    break;
                case ColorGroup.BLUE:
                    GroupColor = this.TryFindResource("UIGroupBlueBrush") as Brush;
                    GroupColorRO = this.TryFindResource("UIGroupBlueHIBrush") as Brush;
                    break;
                case ColorGroup.GREEN:
                    GroupColor = this.TryFindResource("UIGroupGreenBrush") as Brush;
                    GroupColorRO = this.TryFindResource("UIGroupGreenHIBrush") as Brush;
                    break;
            }
        });
    }
    #endregion
    #endregion

    #region Events
    public event EventHandler<bool> IsLiveChanged;

    public event EventHandler RelearnRequested;

    public event EventHandler AssignCallersRequested;

    public event EventHandler LiveButtonClicked;

    public event EventHandler<ColorGroup> ColorGroupClicked;

    public event EventHandler<ColorGroup> ColorGroupChanged;
    #endregion

    #region Event Handlers
    private void OnLiveButtonClicked(object sender, RoutedEventArgs e)
    {
        LiveButtonClicked?.Invoke(this, e);
    }

    private void OnRelearnButtonClicked(object sender, RoutedEventArgs e)
    {
        RelearnRequested?.Invoke(this, new EventArgs());
    }

    private void OnAssignCallersButtonClicked(object sender, RoutedEventArgs e)
    {
        AssignCallersRequested?.Invoke(this, new EventArgs());
    }

    /// <summary>
    /// An indeterminate (null) IsChecked is reported as false.
    /// </summary>
    private void OnLiveButtonCheckedChanged(object sender, RoutedEventArgs e)
    {
        if (sender is not ToggleButton btn)
        {
            return;
        }

        IsLiveChanged?.Invoke(this, btn.IsChecked == true);
    }

    /// <summary>
    /// ColorGroupClicked is raised before SetColorGroup, so listeners get it ahead of
    /// ColorGroupChanged.
    /// </summary>
    private void Group_Click(object sender, RoutedEventArgs e)
    {
        if (Enum.TryParse<ColorGroup>((sender as MenuItem).Tag.ToString(), out var group))
        {
            ColorGroupClicked?.Invoke(this, group);
            SetColorGroup(group);
        }
    }

    private void HelpToggleButton_Checked(object sender, RoutedEventArgs e)
    {
        // Opening the popup runs HelpPopup_Opened, which may close it again when there is no
        // window handle.
        HelpPopup.IsOpen = true;
    }

    private void HelpToggleButton_Unchecked(object sender, RoutedEventArgs e)
    {
        HelpPopup.IsOpen = false;
    }

    /// <summary>
    /// Animations are reset only on help controls that are currently loaded.
    /// </summary>
    private void HelpClose(object sender, RoutedEventArgs e)
    {
        HelpPopup.IsOpen = false;
        HelpToggleButton.IsChecked = false;
        if (HelpWindow.IsLoaded)
        {
            HelpWindow.ResetAnimation();
        }

        if (HelpContent != null && HelpContent.IsLoaded)
        {
            HelpContent?.ResetAnimation();
        }
    }
    #endregion


    #region Help

    /// <summary>
    /// Null when no help type matched this app's FC4Name.
    /// </summary>
    public HelpControl HelpContent
    {
        get { return (HelpControl)GetValue(HelpContentProperty); }
        set { SetValue(HelpContentProperty, value); }
    }

    public static readonly DependencyProperty HelpContentProperty =
       DependencyProperty.Register("HelpContent", typeof(HelpControl), typeof(AppDesktopWidgetControl));
    #endregion
}
