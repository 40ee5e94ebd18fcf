/*
 * Checks that SurfaceConfigurationManager saves surfaces and remote-surface settings under a
 * throwaway HKEY_LOCAL_MACHINE key and loads them back. Settings are first written by hand, then a
 * surface is saved twice, and the resulting subkeys and values are read straight from the registry
 * before a fresh manager reloads them. Writing under HKLM needs the rights to do so, and the key
 * is removed in the finally block even when an assertion fails.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Components.UI.SurfaceCommManager;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class SurfaceRegistryTests
    {
        [Fact]
        public void SurfacesAndRemoteSettingsRoundTripThroughRegistry()
        {
            // A GUID suffix gives each run its own key, so keys left by an earlier run can't
            // change the subkey names checked below.
            string path = @"SOFTWARE\SurfaceTests_" + Guid.NewGuid().ToString("N");
            try
            {
                Registry.LocalMachine.CreateSubKey(path).Close();
                var unset = new SurfaceConfigurationManager { RegistryPath = path };
                unset.RefreshSurfaceList();
                unset.SaveRemoteData();   // no remote address yet: only the port is written
                using (var root = Registry.LocalMachine.CreateSubKey(path))
                {
                    root.SetValue("cs_switcher_port", 6000, RegistryValueKind.DWord);
                    root.SetValue("cs_switcher_ip", 0x7F000001, RegistryValueKind.DWord);
                    // "0005" is numbered and "zz" isn't: the saved surface is expected under
                    // "0006", one past the highest number, with "zz" left as it is.
                    root.CreateSubKey("0005").Close();
                    root.CreateSubKey("zz").Close();
                }
                var manager = new SurfaceConfigurationManager { RegistryPath = path };
                manager.RefreshSurfaceList();   // no surfaces found: only the settings load
                Assert.Equal(6000, manager.RemoteSurfPort);
                Assert.Equal("127.0.0.1", manager.RemoteSurfIPAddr);

                var surface = new SurfaceModel(0x0000AABBCCDDEEFF, 1) { Enabled = true, Channel = 3, Memo = "desk", SurfaceID = "VMC1_JR" };
                manager.SurfaceList = new ObservableCollection<SurfaceModel> { surface };
                manager.SaveSurfacesToRegistry();
                // Saved again with a new memo: the same key is updated, numbering continues after the highest.
                surface.Memo = "stage";
                manager.SurfaceList = new ObservableCollection<SurfaceModel> { surface };
                manager.SaveSurfacesToRegistry();
                Assert.Same(surface, Assert.Single(manager.SurfaceList));   // an updated surface stays listed
                manager.RemoteSurfPortStr = "7000";
                manager.SaveRemoteData();

                using (var root = Registry.LocalMachine.OpenSubKey(path))
                {
                    Assert.Equal(new[] { "0005", "0006", "zz" }, root.GetSubKeyNames().OrderBy(n => n));
                    using (var row = root.OpenSubKey("0006"))
                    {
                        Assert.Equal(1, row.GetValue("Enabled"));
                        Assert.Equal(3, row.GetValue("Channel"));
                        Assert.Equal("stage", row.GetValue("Memo"));
                        Assert.Equal("VMC1_JR", row.GetValue("SurfaceID"));
                        // MacAddress must read back as a long, and a model built from it must
                        // equal the saved surface.
                        Assert.Equal(new SurfaceModel((long)row.GetValue("MacAddress")), surface);
                    }
                    Assert.Equal(1, root.GetValue("AutoConnectToSingletonSurface"));
                }
                Assert.Equal(1, manager.NumSurfacesEnabled());

                var reloaded = new SurfaceConfigurationManager { RegistryPath = path };
                reloaded.RefreshSurfaceList();
                Assert.Equal(7000, reloaded.RemoteSurfPort);
                Assert.True(reloaded.ListenForRemoteSurfaceConn);
            }
            finally
            {
                // Passing false means no exception is thrown if the key is already gone.
                Registry.LocalMachine.DeleteSubKeyTree(path, false);
            }
        }
    }
}
