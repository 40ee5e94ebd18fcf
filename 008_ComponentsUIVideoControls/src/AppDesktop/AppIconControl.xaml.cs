/*
 * Taskbar button for one AppModel. It gathers the launch actions targeted at the app's FC4Name,
 * picks an image and label, and follows the model's running, active and XML-update events.
 * Clicking runs the launch actions when the app is not running, then launches, normalizes or
 * minimizes the app, and may send an "_open" shortcut to the window's workspace. The close handler
 * stops the app and sends a "_close" shortcut. Button properties raise PropertyChanged so the
 * bound template refreshes.
 */
using Components.UI.Controls;
using Components.UI.Shortcuts;
using Components.UI.VideoControls.AppDesktop.AppLaunchActions;
using Framework.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// Interaction logic for AppIconControl.xaml
    /// </summary>
    public partial class AppIcon : INotifyPropertyChanged
    {
        public readonly AppModel ParentModel;

        readonly List<AppLaunchAction> launchActions = new List<AppLaunchAction>();

        #region INotify section
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
        #endregion

        static AppIcon()
        {
            // Runs once, before the first AppIcon is built, so AppLaunchAction is initialized
            // before any subclass is created.
            AppLaunchAction.Init();
        }

        public AppIcon(AppModel parent, int count, double width)
        {
            InitializeComponent();

            // With the web view runtime missing, a web-hosted app is disabled and dimmed and gets
            // an extra click handler that opens a popup above the icon. The launch click handler
            // attached later still runs as well.
            if (!ProcessOrchestrator.WebView2Installed && parent.WebHosted)
            {
                parent.ButtonIsEnabled = false;
                Opacity = .5;
                Click += (s, ev) =>
                {
                    var popup = new Popup
                    {
                        Placement = System.Windows.Controls.Primitives.PlacementMode.Top,
                        PlacementTarget = this,
                        VerticalOffset = -5,
                        HorizontalOffset = 5,
                        StaysOpen = true
                    };
                    popup.Child = new WebviewPopupUserControl(popup);
                    popup.IsOpen = true;
                };
            }

            try
            {
                // Picks every concrete AppLaunchAction subclass carrying the target attribute.
                // Only those whose Target exactly equals FC4Name are created, through their
                // parameterless constructor.
                typeof(AppLaunchAction).Assembly.GetTypes().Where(x => typeof(AppLaunchAction).IsAssignableFrom(x) && !x.IsAbstract && x.GetCustomAttributes(false).Any(x1 => x1 is AppLaunchActionTargetAttribute)).ToList().ForEach(x =>
                {
                    if (!x.GetCustomAttribute<AppLaunchActionTargetAttribute>(false).Target.Equals(parent.FC4Name)) return;
                    var instance = (AppLaunchAction)Activator.CreateInstance(x);
                    launchActions.Add(instance);
                });
            }
            catch {}

            if (string.IsNullOrEmpty(parent.ExePath))
            {
                // Overrides the 0.5 opacity set above when both conditions hold.
                Opacity = .75;
                ToolTip = parent.DisplayName + " is not installed on this machine.";
            }

            ParentModel = parent;
            Click += MosartIcon_Click;
            ParentModel.IsRunningChanged += Parent_IsRunningChanged;
            ParentModel.XmlPropertiesUpdated += ParentModel_XmlPropertiesUpdated;
            ParentModel.IsActiveChanged += ParentModel_IsActiveChanged;

            // Image precedence, last one winning: IconPath, then GeneratedIcon, then a fixed
            // packaged image for one FC4Name.
            if (ParentModel.IconPath != null)
            {
                ButtonImageSrc = (ImageSource)new ImageSourceConverter().ConvertFromString(ParentModel.IconPath);
            }

            if (ParentModel.GeneratedIcon != null)
                ButtonImageSrc = ParentModel.GeneratedIcon;

            if (ParentModel.FC4Name.Equals("facetime"))
            {
                ButtonImageSrc = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,/Components.UI.VideoControls;Component/AppDesktop/Help/HelpImages/Help_Logo_FaceTime.png"));
            }

            // Sets the status indicator from the current running state, through the same
            // dispatcher path used for later changes.
            Parent_IsRunningChanged(this, ParentModel.IsRunning);
            DataContext = this;

            // The group name replaces the display name only for a priority-loaded app with a
            // non-empty GroupName.
            if (ParentModel.PriorityLoaded && !string.IsNullOrEmpty(ParentModel.GroupName))
            {
                ButtonText = ParentModel.GroupName;
            }
            else
            {
                ButtonText = ParentModel.DisplayName;
            }

            if (ParentModel.IsDisabled)
                IsEnabled = !ParentModel.IsDisabled;

            if (ParentModel.IsDisabled)
            {
                Visibility = Visibility.Collapsed;
            }

            // Shares the taskbar width among enabled apps; as double division, a count of 0 gives
            // infinity rather than an exception.
            MaxWidth = width / count;
        }

        private void ParentModel_IsActiveChanged(object sender, bool e)
        {
            var md = sender as AppModel;
            // Null until the template is applied, in which case the change is ignored.
            var activeRect = (Rectangle)Template.FindName("IsActiveRect", this);

            if (activeRect != null)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                {
                    // The marker shows only when the event reports active and the model also says
                    // it is the active app.
                    if (e && md.IsActiveApp)
                    {
                        activeRect.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        activeRect.Visibility = Visibility.Hidden;
                    }
                }));
            }
        }

        private void ParentModel_XmlPropertiesUpdated(object sender, EventArgs e)
        {
            if (ParentModel.PriorityLoaded && !string.IsNullOrEmpty(ParentModel.GroupName))
            {
                ButtonText = ParentModel.GroupName;
            }
            else
            {
                ButtonText = ParentModel.DisplayName;
            }

            if (ParentModel.IsDisabled)
                IsEnabled = !ParentModel.IsDisabled;

            if (ParentModel.GeneratedIcon != null)
                ButtonImageSrc = ParentModel.GeneratedIcon;

            if (ParentModel.IsDisabled)
            {
                Visibility = Visibility.Collapsed;
            }
        }

        private void MosartIcon_Click(object sender, RoutedEventArgs e)
        {
            // Launch actions run only for an app that is not yet running.
            if (!ParentModel.IsRunning)
                launchActions.ForEach(x => x.DoAction());

            ParentModel.ResetLaunchTryCount();

            ParentModel.LaunchNormalizeOrMinimize(Window.GetWindow(this), false);
            if (string.IsNullOrEmpty(ParentModel.ShortcutPrefix)) return;

            var wsId = ProcessOrchestrator.Workspace(Window.GetWindow(this));
            // A negative workspace id means no workspace, so no shortcut is sent; for prefix "mix"
            // the macro name is "mix_open".
            if (wsId >= 0)
                Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(ParentModel.ShortcutPrefix + "_open", wsId);
        }

        void Parent_IsRunningChanged(object sender, bool e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                                                                        {
                                                                            // The backing field starts at Visibility.Visible,
                                                                            // the enum's default, until this queued update runs.
                                                                            ButtonStatusVisibility = e ? Visibility.Visible : Visibility.Hidden;
                                                                        }));
        }

        private string m_buttonText;
        public string ButtonText
        {
            get
            {
                return m_buttonText;
            }
            set
            {
                // Equal values are skipped only when the current text is non-empty, so an empty or
                // null current text always raises the notification.
                if (!string.IsNullOrEmpty(m_buttonText) && m_buttonText.Equals(value)) return;
                m_buttonText = value;

                NotifyPropertyChanged("ButtonText");
            }
        }

        private ImageSource m_buttonImageSrc;
        public ImageSource ButtonImageSrc
        {
            get
            {
                return m_buttonImageSrc;
            }
            set
            {
                // Compared by reference, so a new but identical image source still notifies.
                if (m_buttonImageSrc == value) return;
                m_buttonImageSrc = value;

                NotifyPropertyChanged("ButtonImageSrc");
            }
        }

        private Visibility m_buttonStatusVisibility;
        public Visibility ButtonStatusVisibility
        {
            get
            {
                return m_buttonStatusVisibility;
            }
            set
            {
                if (m_buttonStatusVisibility == value) return;

                m_buttonStatusVisibility = value;
                NotifyPropertyChanged("ButtonStatusVisibility");
            }
        }

        void AppIconCloseHandler(object sender, RoutedEventArgs e)
        {
            if (ParentModel == null) return;

            ParentModel.StopApp();
            // Marking the event handled stops it from bubbling further up the element tree.
            e.Handled = true;
            // Unlike the open shortcut, "_close" is sent without a workspace id.
            if (!string.IsNullOrEmpty(ParentModel.ShortcutPrefix))
                Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(ParentModel.ShortcutPrefix + "_close");
        }


    }
}
