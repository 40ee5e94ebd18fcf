namespace ndiSourceManager
{
    using System;
    using System.Windows;
    using Microsoft.Win32;
    using PrisaDex.NdiSourceManager;

    /// <summary>
    /// The start: takes the host's window handle from the command line (its first argument, a
    /// number) and the installed product's name, then shows the main window.
    /// </summary>
    public partial class App : Application
    {
        public IntPtr HostHwnd { get; private set; }

        /// <summary>
        /// The "product" value under HKLM\SOFTWARE\ZennoNia\Version, as the rest of the program
        /// reads it; empty when missing.
        /// </summary>
        public string ProductName { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            long hwnd;
            if (e.Args.Length > 0 && long.TryParse(e.Args[0], out hwnd))
            {
                this.HostHwnd = new IntPtr(hwnd);
            }

            using (RegistryKey verKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\ZennoNia\\Version"))
            {
                this.ProductName = (verKey == null ? null : verKey.GetValue("product", null) as string) ?? "";
            }

            new MainWindow().Show();
        }
    }
}
