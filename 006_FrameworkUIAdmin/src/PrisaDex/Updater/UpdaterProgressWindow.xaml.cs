/*
 * A modal progress window that downloads a product-specific updater installer and then starts it.
 * The constructor chooses a download address from the product type, shows the file name and starts
 * an asynchronous WebClient download into a fixed file in the temp folder. While it runs, the
 * owning window is disabled, progress events update the Progress property, and the window cannot
 * be moved. The completion handler, the Cancel button and the failure paths all end in CleanUp,
 * which stops the download, closes this window and re-enables the owner.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Framework.UI;
using Framework.UI.Admin;
using FrameWork.Versions.Base.CLR;

namespace PrisaDex.Updater
{
    public partial class UpdaterProgressWindow
    {
        //
        // Attached Properties
        //
        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }
        /// <summary>
        /// Registered as attached but read and written through the instance wrapper; UpdateProgress
        /// sets it from 0 to 100.
        /// </summary>
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.RegisterAttached(
            "Progress", typeof(double), typeof(UpdaterProgressWindow), new UIPropertyMetadata((double)0));

        //
        // Private Variables
        //
        private Window oldwindow;

        private string url;
        /// <summary>
        /// Created per download and released by CleanUp, which sets it back to null.
        /// </summary>
        private WebClient wc;

        /// <summary>
        /// cancelled is set by the Cancel button so that the completion handler, raised after
        /// CancelAsync, returns without running CleanUp a second time.
        /// </summary>
        private bool cancelled;
        private bool aborted;

        /// <summary>
        /// Win32 WM_SYSCOMMAND message and its SC_MOVE command, used by WndProc to block window
        /// moves.
        /// </summary>
        const int WM_SYSCOMMAND = 0x0112;
        const int SC_MOVE       = 0xF010;

        //
        // Constructor
        //
        public UpdaterProgressWindow(string product, Window o)
        {
            oldwindow   = o;

            url = GetUpgradeURL(ProductIDManager.GetProductType());

            // For product types with no download address, no controls are set up and nothing is
            // downloaded.
            if (url == null)
            {
                return;
            }

            InitializeComponent();
            SourceInitialized += MainWindow_SourceInitialized;

            TitleBarText.Text = product;
            // The address is unescaped and reduced to its bare file name before ".exe" is put
            // back: ".../Download%20Name.exe" shows as "Downloading Download Name.exe".
            DownloadNameTextBlock.Text = "Downloading " + ExtensionMethods.GetFileNameWithoutExtension(url.Replace("%20", " ")) + ".exe";
            DownloadProductUpdater();
        }

        //
        // Private Methods
        //
        private void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            // The window handle only exists once the source is initialized, so the message hook is
            // added here and not in the constructor.
            var helper = new WindowInteropHelper(this);
            var source = HwndSource.FromHwnd(helper.Handle);
            source.AddHook(WndProc);
        }

        [DllImport("USER32.DLL", EntryPoint = "SetForegroundWindow")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// The low four bits of a WM_SYSCOMMAND wParam are used by the system, so they are masked
        /// off before comparing with SC_MOVE. Marking a move handled stops the window from being
        /// dragged; every other message passes through.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_SYSCOMMAND && (wParam.ToInt32() & 0xfff0) == SC_MOVE)
            {
                handled = true;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// A fixed path in the user's temp folder, so each download overwrites the one before.
        /// </summary>
        private static string LocalPath
        {
            get
            {
                return Path.Combine(Path.GetTempPath(), ("zennonia_updater_download.exe"));
            }
        }

        /// <summary>
        /// Completion handler for the download. A cancellation returns at once because the Cancel
        /// button has already cleaned up; an error shows a warning and closes with no dialog
        /// result; a finished download is passed to WindowsLock.StartBreakawayProcess.
        /// </summary>
        private void RunUpdater(object sender, AsyncCompletedEventArgs e)
        {
            if (cancelled || e.Cancelled)
            {
                return;
            }

            if (e.Error != null || aborted)
            {
                DisplayWarningDialog(e.Error.Message);
                CleanUp();
                return;
            }

            try
            {
                WindowsLock.StartBreakawayProcess(LocalPath, null);
                // DialogResult true tells the caller the updater was started; if starting it
                // throws, the result is false instead. Both paths close through CleanUp.
                DialogResult = true;
                aborted = false;
            }
            catch (Win32Exception ee)
            {
                DisplayWarningDialog(ee.Message);
                DialogResult = false;
            }

            CleanUp();
        }

        private void UpdateProgress(object sender, DownloadProgressChangedEventArgs dpce)
        {
            Progress = dpce.ProgressPercentage;
        }

        private void CleanUp()
        {
            // CancelAsync comes before Dispose so a running transfer is told to stop first;
            // nulling the field means a second call skips both.
            wc?.CancelAsync();
            wc?.Dispose();
            wc = null;

            Close();

            // Undoes the disable done in DownloadProductUpdater.
            oldwindow.IsEnabled = true;
        }

        private bool DownloadProductUpdater()
        {
            try
            {
                // The old file is deleted first so a stale installer from an earlier run is never
                // the one started.
                if (File.Exists(LocalPath))
                {
                    File.Delete(LocalPath);
                }
            }
            catch (IOException e)
            {
                // DialogResult may only be set once the window is shown as a dialog, which has not
                // happened yet when this runs from the constructor.
                if (IsLoaded)
                {
                    DialogResult = false;
                }
                DisplayWarningDialog(e.Message);
                return false;
            }

            oldwindow.IsEnabled = false;

            // Cancel sets the flag before CleanUp so that the completion event raised by
            // CancelAsync is ignored.
            CancelButton.Click += (sender, e) => {
                cancelled = true;
                DialogResult = true;
                CleanUp();
                e.Handled = true;
            };

            WpfUtilities.FocusElement(CancelButton);

            wc = new WebClient();
            wc.Headers.Add("User-Agent: Other");
            wc.DownloadFileCompleted    += RunUpdater;
            wc.DownloadProgressChanged  += UpdateProgress;

            try
            {
                // This sets the protocols for the whole process, not just this client, and it must
                // happen before the request starts.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                // The returned task is not awaited; failures during the transfer arrive through
                // RunUpdater, and this catch only sees exceptions thrown while the download is
                // starting.
                wc.DownloadFileTaskAsync(url, LocalPath);
            }
            catch (WebException e)
            {
                DialogResult = false;
                DisplayWarningDialog(e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps a product type to a fixed installer address; several types share one address, and
        /// any type not listed returns null, which makes the constructor stop early.
        /// </summary>
        private string GetUpgradeURL(ProductType product)
        {
            switch (product)
            {
                case ProductType.frameworks_TC1:
                {
                    return "https://downloads.vendor.example/LiveProductionSystems/TC1/Download%20ZennoNia%20TC1.exe";
                }
                case ProductType.frameworks_TC1PRO:
                {
                    return "https://downloads.vendor.example/LiveProductionSystems/TC1Pro/Download%20ZennoNia%20TriCaster%201%20Pro.exe";
                }
                case ProductType.frameworks_TC2ELITE:
                {
                    return "https://downloads.vendor.example/LiveProductionSystems/TC2Elite/Download%20ZennoNia%20TriCaster%202%20Elite.exe";
                }
                case ProductType.frameworks_TCMINIX:
                {
                    return "https://downloads.vendor.example/LiveProductionSystems/TCMiniX/Download%20ZennoNia%20TriCaster%20Mini%20X.exe";
                }
                case ProductType.frameworks_TC410PLUS:
                {
                    return "https://downloads.vendor.example/LiveProductionSystems/TC410Plus/Download%20ZennoNia%20TC410%20Plus.exe";
                }
                case ProductType.frameworks_TCX:
                {
                    return "https://downloads.vendor.example/LiveProductionSystems/TCX/Download%20ZennoNia%20TCX.exe";
                }
                case ProductType.frameworks_TCMINI4K:
                {
                    return "https://downloads.vendor.example/LiveProductionSystems/TCMini4K/Download%20ZennoNia%20TriCaster%20Mini.exe";
                }
                case ProductType.frameworks_VMC1:
                case ProductType.frameworks_VMC_:
                case ProductType.frameworks_VMC:
                case ProductType.frameworks_VMC8:
                {
                    return "https://downloads.vendor.example/LiveProductionSystems/VMC1/Download%20ZennoNia%20VMC1.exe";
                }
                case ProductType.frameworks_3P1:
                {
                    return "https://downloads.vendor.example/Replay/3P1/Download%20ZennoNia%203P1.exe";
                }
                case ProductType.frameworks_3P2:
                case ProductType.frameworks_ReplayX2:
                {
                    return "https://downloads.vendor.example/Replay/3P2/Download%20ZennoNia%203P2.exe";
                }
                default:
                {
                    // product not supported
                    return null;
                }
            }
        }
    }
}
