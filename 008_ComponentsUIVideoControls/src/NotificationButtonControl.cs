using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Components.UI.Config;
using Components.UI.Shortcuts;
using Components.UI.StreamUpdate;
using Framework.UI;
using Framework.UI.Video.Switcher.DisplaySettings;
using Microsoft.Win32;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Button to control the display of NotificationSystem messages. This button provides a droplist of notifications.
    /// </summary>
    public partial class NotificationButtonControl : UserControl
    {
        /// <summary>
        /// Indicates whether the web tools button should be shown when triggered.
        /// </summary>
        public static readonly DependencyProperty AreWebToolsEnabledProperty = DependencyProperty.Register("AreWebToolsEnabled", typeof(bool), typeof(NotificationButtonControl), new PropertyMetadata(true));

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationButtonControl"/> class.
        /// </summary>
        public NotificationButtonControl()
        {
            this.InitializeComponent();

            this.NotificationPopup.Opened += this.OnPopupOpened;
            
            // The setting is compared to the exact lowercase string "true"; any other value,
            // including "True", leaves the button visible. This collapse is applied once, and a
            // later change of AreWebToolsEnabled can make the button visible again through its
            // binding.
            if (FrameWork.Versions.CLR.Access.Setting("/features/hide_web_browser_button_in_notification_popup").Equals("true"))
            {
                this.WebBrowser_onyxButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// An event requesting embedded web tools to be shown.
        /// </summary>
        public event EventHandler RequestWebTools;


        /// <summary>
        /// Gets or sets a value indicating whether the web tools button should be shown when triggered.
        /// </summary>
        public bool AreWebToolsEnabled
        {
            // Convert.ToBoolean turns a null stored value into false instead of throwing.
            get { return Convert.ToBoolean(this.GetValue(AreWebToolsEnabledProperty)); }
            set { this.SetValue(AreWebToolsEnabledProperty, value); }
        }

        /// <summary>
        /// Indicates whether the GPU gauge can be shown.
        /// </summary>
        public static readonly DependencyProperty CanShowGpuGaugeProperty = DependencyProperty.Register("CanShowGpuGauge", typeof(bool), typeof(NotificationButtonControl), new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value indicating whether the GPU gauge can be shown.
        /// </summary>
        public bool CanShowGpuGauge
        {
            get { return Convert.ToBoolean(this.GetValue(CanShowGpuGaugeProperty)); }
            set { this.SetValue(CanShowGpuGaugeProperty, value); }
        }

        /// <summary>
        /// Gets the IP Address of Local Machine
        /// </summary>
        public string MachineUrl
        {
            get
            {
                // Falls back to the computer name when no local IP string is returned. The value
                // is computed on each read and raises no change notification, so the bound text
                // box shows whatever was current when the binding last read it.
                return NetworkInterface.GetIsNetworkAvailable() ? "http://" + (NetUtilities.GetLocalIPAddressString() ?? NetworkUtilities.GetComputerName()) : "No Network Connection";
            }
        }

        /// <summary>
        /// clears all notification messages
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void ClearAllButtonClicked(object sender, RoutedEventArgs e)
        {
            NotificationSystem.Instance.ClearMessageQueue();
        }

        /// <summary>
        /// Popup not optimal, needs a CloseButton to dismiss when manually clicking notification button.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void CloseButtonClicked(object sender, RoutedEventArgs e)
        {
            this.NotificationPopup.IsOpen = false;
        }

        /// <summary>
        /// Request to send people to embedded web tools
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void OnWebBrowserButtonClick(object sender, RoutedEventArgs e)
        {
            // The handler is copied to a local so a subscriber detaching between the null check
            // and the call cannot cause a null invocation. Handlers receive a null sender.
            var area = this.RequestWebTools;
            if(area != null)
            {
                area(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// When performance button is checked this animation will be ran.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void OnPerformanceChecked(object sender, RoutedEventArgs e)
        {
            // Both storyboards only animate Opacity, so a hidden performance pane stays in the
            // layout at zero opacity.
            var showPerformance = this.FindResource("ShowPerformance") as Storyboard;
            showPerformance?.Begin();
        }

        /// <summary>
        /// When the performance button is unchecked this animation will be ran.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void OnPerformanceUnchecked(object sender, RoutedEventArgs e)
        {
            var hidePerformance = this.FindResource("HidePerformance") as Storyboard;
            hidePerformance?.Begin();
        }

        /// <summary>
        /// Upon Notification popup open. Hides the performance button when the performance pane is not valid.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void OnPopupOpened(object sender, EventArgs e)
        {
            // The button is only ever collapsed here and never shown again, so a pane that becomes
            // valid later stays unreachable until the control is recreated.
            if (!this.PerformancePane.IsValid)
            {
                this.PerformanceButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// marks all notification messages as read upon the popup being closed
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void NotificationPopupClosed(object sender, EventArgs e)
        {
            // Closing by any route (Close button, clicking outside, toggling the button) marks
            // everything read. Unchecking the button keeps it in step even if the two-way IsOpen
            // binding did not update it.
            NotificationSystem.Instance.MarkAllRead();
            this.NotificationButton.IsChecked = false;
        }

        /// <summary>
        /// Removes the specific context sensitive notification clicked.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void ClearMenuItemClicked(object sender, EventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }

            // Inside the item template the menu item's DataContext is the notification the context
            // menu was opened on.
            var nm = menuItem.DataContext as NotificationMessage;
            if (nm == null)
            {
                return;
            }

            var notificationSystem = NotificationSystem.Instance;

            if (notificationSystem == null)
            {
                return;
            }

            // Removal goes by index, so a message that has already left the queue is ignored
            // instead of removing the wrong entry.
            if (notificationSystem.MessageQueue.Contains(nm))
            {
                var index = notificationSystem.MessageQueue.IndexOf(nm);
                notificationSystem.RemoveMessage(index);
            }
        }

        /// <summary>
        /// Handles when Reset Unapproved List Button is clicked.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void ResetUnapprovedListChecked(object sender, EventArgs e)
        {
            // Writes under HKEY_LOCAL_MACHINE, which needs write access to that hive. When the key
            // is missing, it is created with a read and write rule for Everyone and then reopened
            // for writing.
            var key = Registry.LocalMachine;
            key = key.OpenSubKey(@"Software\ZennoNia\Version", true);
            if (key == null)
            {
                key = Registry.LocalMachine;
                var registrySecurity = new RegistrySecurity();
                var rule = new RegistryAccessRule("Everyone", RegistryRights.ReadKey | RegistryRights.WriteKey, InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow);
                registrySecurity.AddAccessRule(rule);
                key.CreateSubKey(@"Software\ZennoNia\Version", RegistryKeyPermissionCheck.ReadWriteSubTree, registrySecurity);
                key = key.OpenSubKey(@"Software\ZennoNia\Version", true);
            }

            // The local time is stored as a DateTime.ToBinary value in a QWord, so any reader has
            // to use DateTime.FromBinary to get it back.
            var time = DateTime.Now;
            key?.SetValue("hide_whitelist", time.ToBinary(), RegistryValueKind.QWord);
        }

        /// <summary>
        /// RequestDownloadChecked
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void RequestDownloadChecked(object sender, EventArgs e)
        {
            var displaySettings = new DisplaySettings("Switcher.display_settings", "Switcher.display_settings.UI");

            var displaySettingsControlData = displaySettings.SwitcherWindows;
            var previewMonitor = displaySettingsControlData.HwndPreviews;

            // The preview window handle is passed as the owner of the install dialog.
            var prev = (IntPtr)previewMonitor;
            Updater.Instance.ShowExitAndInstallDialog(prev);
        }

        /// <summary>
        /// Fires the add to playlist shortcut of the clicked target with the notification's file.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void MediaMenuItemClicked(object sender, EventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }

            var nm = menuItem.DataContext as NotificationMessage;
            if (nm == null)
            {
                return;
            }

            // The header text names the shortcut. For example, "DDR1" becomes
            // "ddr1_add_to_playlist", so renaming a menu header changes which shortcut fires.
            var fileType = menuItem.Header.ToString().ToLower();
            var shortcuts = Shortcuts.Shortcuts.GetShortcuts();
            var e2 = new ShortcutEventArgs();
            e2.ShortcutName = fileType + "_add_to_playlist";
            e2.SetValue("filename", nm.FilePath);
            shortcuts?.TriggerShortcut(e2.ShortcutName, e2, false);
        }

        /// <summary>
        /// This event will fire when a user uses navigates to a url tagged with the hyperlink class
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            var uri = e.Uri;
            // Only absolute http and https links are started. Relative links, file links and other
            // schemes are ignored.
            if (uri != null && uri.IsAbsoluteUri && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(uri.ToString()); //Should be an external url request only.
            }
        }
    }
}
