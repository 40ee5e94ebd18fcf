/*
 * Loads the saved source list from the current user's SOFTWARE\NDI\URLs key into
 * NdiSourceManager.CameraList, lets the user add, edit and remove entries, and writes the list
 * back on Okay or Close. Each loaded subkey becomes a model through the first brand whose
 * CameraType matches, and the names of those subkeys are kept in cameraKeyNames. Saving deletes
 * exactly those subkeys, then writes every list item into a new CameraN subkey under cameraKey.
 * Cancel closes without writing, so edits made in the window are lost.
 */
namespace PrisaDex.NdiSourceManager
{
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using Framework.UI;
    using Framework.UI.Localization;
    using Microsoft.Win32;
    using System.Diagnostics;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Returns null when the running application is not of that type; the constructor reads
        /// HostHwnd and ProductName through it without a check.
        /// </summary>
        public ndiSourceManager.App theApp
        {
            get
            {
                return System.Windows.Application.Current as ndiSourceManager.App;
            }
        }

        public NdiSourceManager ndiSourceManager = new NdiSourceManager();

        /// <summary>
        /// This method reads the build number from the Version property of the AssemblyInfo.cs
        /// It will return zero if the AssemblyBuildNumber is not encoded w/ the information
        /// </summary>
        private static int GetBuildNumber()
        {
            int buildNumber = 0;
            object[] attribs = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyBuildNumber), false);
            if (attribs.Length > 0)
            {
                AssemblyBuildNumber abn = attribs.First() as AssemblyBuildNumber;
                if (abn != null)
                {
                    buildNumber = abn.Value;
                }
            }

            return buildNumber;
        }

        /// <summary>
        /// Relative to HKEY_CURRENT_USER; every load and save goes through this one path.
        /// </summary>
        string regPath = @"SOFTWARE\NDI\URLs";

        /// <summary>
        /// Kept open from load until save, because saving deletes and creates subkeys through this
        /// handle.
        /// </summary>
        RegistryKey cameraKey;

        /// <summary>
        /// Names of the subkeys that were loaded into the list, in load order; the save deletes
        /// exactly these and empties the list.
        /// </summary>
        List<string> cameraKeyNames = new List<string>();

        public MainWindow()
        {
            // Loading fills CameraList and sets DataContext before the XAML content is built.
            this._initData();
            this.InitializeComponent();

            if (this.theApp.HostHwnd != IntPtr.Zero)
            {
                this.ShowInTaskbar = false;

                // Sets the non-public _ownerHandle field on Window so that the host's native
                // window becomes the owner; with the taskbar button hidden, the window shows as
                // part of the host.
                typeof(Window).InvokeMember(
                    "_ownerHandle",
                    BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.SetField | BindingFlags.Public,
                    null,
                    this,
                    new object[] { this.theApp.HostHwnd });
            }

            // Compares the lowercased product name with five fixed names. Those hosts get the
            // localized title and no logo grid, and every other host shows the logo.
            if (this.theApp.ProductName.ToLower() == "vectar" ||
                this.theApp.ProductName.ToLower() == "verdi" ||
                this.theApp.ProductName.ToLower() == "vpcr_sw" ||
                this.theApp.ProductName.ToLower() == "selroto_sdi_io" ||
                this.theApp.ProductName.ToLower() == "selroto_2110_io")
            {
                // Remove zennonia logo
                this.ZennoNiaLogoGrid.Visibility = System.Windows.Visibility.Collapsed;

                this.TitleTextBlock.Text = LocalizedString.GetStringResource("IPSourceManager");

                this.TitleTextBlock.Margin = new Thickness(5, 0, 0, 0);
            }
            else
            {
                this.ZennoNiaLogoGrid.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void _initData()
        {

            // Opened with write access (true) because SaveCameraDataToRegistry deletes and creates
            // subkeys through this handle.
            this.cameraKey = Registry.CurrentUser.OpenSubKey(this.regPath, true);

            if (this.cameraKey != null)
            {
                // read camera settings from registry
                string[] root_keys = this.cameraKey.GetSubKeyNames();
                // Each subkey is read through its own read-only handle; a subkey that fails to
                // open is skipped.
                for (int jj = 0; jj < root_keys.Length; jj++)
                {
                    RegistryKey keyData = Registry.CurrentUser.OpenSubKey(this.regPath + "\\" + root_keys[jj], false);

                    if (keyData != null)
                    {
                        Dictionary<string, string> cameraConfig = new Dictionary<string, string>();
                        // Missing values fall back to defaults: empty strings, port 554, stream
                        // index -1, and 1 ("True") for the three mode flags. The (int) casts
                        // expect DWORD values, and a value of another kind throws
                        // InvalidCastException. Everything is stored as a string, and each brand
                        // parses the fields it needs.
                        cameraConfig["cameraType"] = (string)keyData.GetValue("CameraType", "");
                        cameraConfig["name"] = (string)keyData.GetValue("Name", "");
                        cameraConfig["memo"] = (string)keyData.GetValue("Memo", "");
                        cameraConfig["ip"] = (string)keyData.GetValue("IP", "");
                        cameraConfig["port"] = ((int)keyData.GetValue("Port", 554)).ToString();
                        cameraConfig["username"] = (string)keyData.GetValue("Username", "");
                        cameraConfig["password"] = (string)keyData.GetValue("Password", "");
                        cameraConfig["cameraPath"] = (string)keyData.GetValue("CameraPath", "");
                        cameraConfig["streamIndex"] = ((int)keyData.GetValue("StreamIndex", -1)).ToString();
                        cameraConfig["previewMode"] = (int)keyData.GetValue("PreviewMode", 1) == 1 ? "True" : "False";
                        cameraConfig["udpMode"] = (int)keyData.GetValue("UdpMode", 1) == 1 ? "True" : "False";
                        cameraConfig["listenMode"] = (int)keyData.GetValue("ListenMode", 1) == 1 ? "True" : "False";


                        CameraBrand selectedBrand = null;
                        // The first brand with a matching CameraType wins, so a type string shared
                        // by two brands always resolves to the earlier one in CameraBrands.
                        foreach (CameraBrand brand in this.ndiSourceManager.CameraBrands)
                        {
                            if (brand != null && brand.CameraType == cameraConfig["cameraType"])
                            {
                                selectedBrand = brand;
                                break;
                            }
                        }

                        // Entries with an unknown CameraType are skipped and their key names not
                        // kept, so the save neither deletes nor reuses them.
                        if (selectedBrand != null)
                        {
                            this.ndiSourceManager.CameraList.Add(selectedBrand.CreateCameraModel(cameraConfig));
                            this.cameraKeyNames.Add(root_keys[jj]);
                        }
                    }
                }
            }
            else
            {
                // On first run the key is created, so cameraKey is set after this method and the
                // list starts empty.
                this.cameraKey = Registry.CurrentUser.CreateSubKey(this.regPath);
            }


            // setup our data context
            DataContext = this.ndiSourceManager;
        }

        private void Header_grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        // add new camera to list
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) // add new
        {
            // The combo items must be in the same order as CameraBrands, since the selected index
            // picks the brand directly.
            ComboBox cb = sender as ComboBox;

            // Resetting SelectedIndex to -1 below raises this handler again, and this check ends
            // that second call; the reset also lets the same brand be picked twice in a row.
            if (cb == null || cb.SelectedIndex == -1)
            {
                return;
            }

            // get selected mfr
            CameraBrand cameraBrand = this.ndiSourceManager.CameraBrands[cb.SelectedIndex];

            // reset selected index
            cb.SelectedIndex = -1;

            // get sub count
            int subCount = 1;
            // Counts existing sources with the same Manufacturer to name the new one: with two
            // already in the list, the new one is named "<Manufacturer> 3". Brands that share a
            // manufacturer name share this count.
            foreach (IpCameraModel cm in this.ndiSourceManager.CameraList)
            {
                if (cm.Manufacturer == cameraBrand.Manufacturer) subCount += 1;
            }

            // setup a camera model
            IpCameraModel newCamera = cameraBrand.CreateCameraModel();
            newCamera.CameraName = cameraBrand.Manufacturer + " " + subCount.ToString();

            // open New Camera dialog
            IpCameraModel added = (IpCameraModel)DialogModel.OpenDialog(newCamera, System.Windows.Application.Current.MainWindow);
            // The result is added only when the dialog reports DialogResult true; cancelling
            // leaves the list unchanged.
            added.Close();
            // update the list (control templates auto update)
            if (added.DialogResult == true)
            {
                this.ndiSourceManager.CameraList.Add(added);
            }
        }

        public void OpenEditDialog(IpCameraModel model)
        {
            // The returned model replaces the original only on success, and at the same index, so
            // the item keeps its place and with it the order in which its CameraN key is given on
            // save.
            IpCameraModel updated = (IpCameraModel)DialogModel.OpenDialog(model, System.Windows.Application.Current.MainWindow);
            updated.Close();

            // update the list (control templates auto update)
            if (updated.DialogResult == true)
            {
                int index = this.ndiSourceManager.CameraList.IndexOf(model);
                this.ndiSourceManager.CameraList.RemoveAt(index);
                this.ndiSourceManager.CameraList.Insert(index, updated);
            }
        }

        public void ListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

            // The clicked element inherits the row's DataContext; a click outside a row finds no
            // model and does nothing.
            IpCameraModel model = ((FrameworkElement)e.OriginalSource).DataContext as IpCameraModel;

            if (model == null)
            {
                return;
            }

            this.OpenEditDialog(model);
        }

        // open edit camera dialog
        public void OnEditItemClicked(object sender, RoutedEventArgs args)
        {
            Button button = sender as Button;
            if (button == null)
            {
                return;
            }

            // The button sits inside a row template, so its DataContext is that row's model.
            IpCameraModel model = button.DataContext as IpCameraModel;

            this.OpenEditDialog(model);
        }

        // remove camera from list
        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Button button = sender as Button;
            if (button == null)
            {
                return;
            }

            IpCameraModel model = button.DataContext as IpCameraModel;
            // Removal happens on mouse press, before a click would complete; removing a model that
            // is not in the list changes nothing.
            this.ndiSourceManager.CameraList.Remove(model);
        }

        private void SaveCameraDataToRegistry()
        {

            // Deletes each subkey recorded at load, leaving cameraKeyNames empty afterwards.
            while (this.cameraKeyNames.Count > 0)
            {
                string name = this.cameraKeyNames[0];
                this.cameraKey.DeleteSubKey(name);
                this.cameraKeyNames.RemoveAt(0);
            }

            // The subkeys left are the entries that were not loaded; their names are skipped below.
            List<string> keptNames = this.cameraKey.GetSubKeyNames().ToList();
            // With an unloaded entry kept under "Camera1" and three sources in the list, the
            // sources are written to Camera0, Camera2 and Camera3. Names are compared without
            // regard to case, as registry key names are.
            int next = 0;
            for (int ii = 0; ii < this.ndiSourceManager.CameraList.Count; ++ii)
            {
                IpCameraModel camera = this.ndiSourceManager.CameraList[ii];

                // Keys follow list order: the first source is "Camera0", the next "Camera1",
                // passing over the names of entries that were not loaded.
                string num;
                do
                {
                    num = "Camera" + (next++).ToString();
                }
                while (keptNames.Contains(num, StringComparer.OrdinalIgnoreCase));

                RegistryKey key = this.cameraKey.CreateSubKey(num);

                // Each model writes its own values and closes the new key.
                camera.SaveToRegistry(key);
            }


        }
        public void OnMinimizeClicked(object sender, RoutedEventArgs args)
        {
            WindowState = WindowState.Minimized;
        }

        public void OnCloseClicked(object sender, RoutedEventArgs args)
        {
            // Saves, then ends the whole application with exit code 1 rather than closing only
            // this window.
            this.SaveCameraDataToRegistry();

            // Close the window
            System.Windows.Application.Current.Shutdown(1);
        }

        public void OnOkayClicked(object sender, RoutedEventArgs args)
        {
            // Saves, then closes only this window.
            this.SaveCameraDataToRegistry();

            Close();
        }

        public void OnCancelClicked(object sender, RoutedEventArgs args)
        {
            // Closes without saving; list changes made in the window are not written.
            Close();
        }
        /// <summary>
        /// Walks up the visual tree one parent at a time until it reaches a T. Returns null for a
        /// null child, or when the root is passed without finding one.
        /// </summary>
        public T GetAncestorOfType<T>(FrameworkElement child) where T : FrameworkElement
        {
            if (child == null)
            {
                return null;
            }

            var parent = VisualTreeHelper.GetParent(child) as FrameworkElement;

            if (parent != null && !(parent is T))
            {
                // recursive
                return this.GetAncestorOfType<T>(parent);
            }

            return (T)parent;
        }

        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {

            // Delete removes the selected row only when keyboard focus is on a ListViewItem; with
            // focus anywhere else the as-cast gives null and the search returns null.
            if (e.Key == Key.Delete)
            {
                var focusedElement = FocusManager.GetFocusedElement(this);

                var lv = this.GetAncestorOfType<ListView>(focusedElement as ListViewItem);

                if (lv == null)
                {
                    return;
                }

                this.ndiSourceManager.CameraList.RemoveAt(lv.SelectedIndex);
            }
        }
        /// <summary>
        /// Starts fading the flare out and pauses the fade-in. 1200 ms later, back on the UI thread
        /// through the Dispatcher because the continuation runs on a pool thread, it pauses all
        /// three storyboards if the flare image has faded to near zero opacity.
        /// </summary>
        public virtual void OnLogoMouseLeave(object sender, MouseEventArgs e)
        {
            Storyboard flareoffSb = FindResource("flareoff") as Storyboard;
            flareoffSb?.Begin();

            Storyboard flareonSb = FindResource("flareon") as Storyboard;
            flareonSb?.Pause();

            System.Threading.Tasks.Task.Delay(1200).ContinueWith(_ =>
              {
                  Dispatcher.Invoke(() =>
                  {
                      if (flareimage.Opacity < 0.001)
                      {
                          (FindResource("flarerotate2") as Storyboard)?.Pause();

                          flareoffSb?.Pause();
                          flareonSb?.Pause();
                      }
                  });
              });
        }

        /// <summary>
        /// Resumes the rotation paused on leave and restarts the fade-in from its beginning.
        /// </summary>
        public virtual void OnLogoMouseEnter(object sender, MouseEventArgs e)
        {
            (FindResource("flarerotate2") as Storyboard)?.Resume();
            (FindResource("flareon") as Storyboard)?.Begin();
        }
        public void OnUrlClicked(object sender, RoutedEventArgs e)
        {
            // Opens the address through the shell with Process.Start; any failure is swallowed,
            // and the click then does nothing.
            string action = "http://product-site.example";
            try
            {
                System.Diagnostics.Process.Start(action);
            }
            // Just in case something horrible happens...
            catch { }
        }
    }
}
