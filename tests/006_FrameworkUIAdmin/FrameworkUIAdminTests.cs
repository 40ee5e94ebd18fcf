/*
 * Tests product detection, product configs, the video driver check and registration timeouts.
 * Product detection reads the product value under HKLM\SOFTWARE\ZennoNia\Version.
 * ProductConfigRetriever caches the product name in a static field, so the test clears that field
 * by reflection around each change. The driver check runs wmic, which the test replaces with a
 * script placed first on PATH that prints a fixed OS version or a GPU listing from a file.
 */
using System;
using System.IO;
using System.Reflection;
using Framework.UI.Admin;
using FrameWork.Versions.Base.CLR;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class FrameworkUIAdminTests
    {
        /// <summary>
        /// Nulls the private static m_ProductName so the next ProductName read works it out again.
        /// </summary>
        private static void ForgetProductName()
        {
            typeof(ProductConfigRetriever).GetField("m_ProductName", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        // Written through its own key and closed at once, so that later opens of the key see it.
        private static void SetProduct(string product)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ZennoNia\Version"))
                key.SetValue("product", product);
        }

        [Fact]
        public void ProductComesFromTheVersionKeyOrFallsBack()
        {
            // The fallback checks run, and the key tree is deleted afterwards, only when the
            // machine had no such key to begin with.
            bool existed = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ZennoNia") != null;
            try
            {
                // Selects the "3P2" config first; with no version key the product type is then
                // expected to be unknown and ProductName "3Play".
                ProductConfigRetriever.GetProductConfig("3P2");
                ForgetProductName();
                if (!existed)
                {
                    Assert.Equal(ProductType.frameworks_UNKNOWN, ProductIDManager.GetProductType());
                    Assert.Equal("3Play", ProductConfigRetriever.ProductName);
                }

                SetProduct("VMC1 OUT");
                ForgetProductName();
                // "VMC1 OUT" is expected to give the name "VMC".
                Assert.Equal("VMC", ProductConfigRetriever.ProductName);
                SetProduct("tc1pro");
                // No cache reset here: GetProductType is expected to follow the new key value
                // directly.
                Assert.Equal(ProductType.frameworks_TC1PRO, ProductIDManager.GetProductType());
            }
            finally
            {
                ForgetProductName();
                if (!existed)
                    Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\ZennoNia", false);
            }
        }

        [Fact]
        public void ProductConfigIsFoundByNameOrType()
        {
            var byName = ProductConfigRetriever.GetProductConfig("3P2");
            Assert.Equal(8, Assert.IsAssignableFrom<ThreePlayBaseConfig>(byName).NumInputs);
            // Looking up by name also makes the config the current one, returned by the call
            // without arguments.
            Assert.Same(byName, ProductConfigRetriever.GetProductConfig());

            Assert.Equal("TCMINI4K", ProductConfigRetriever.GetProductConfig(ProductType.Mini4k).Name);

            // The name lookup is case-sensitive; a name with no config gives null and leaves no
            // current config.
            Assert.Null(ProductConfigRetriever.GetProductConfig("3p2"));
            Assert.Null(ProductConfigRetriever.GetProductConfig());
        }

        [Fact]
        public void DriverCheckParsesTheWmicListing()
        {
            string dir = Path.Combine(Path.GetTempPath(), "wmic-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            string oldPath = Environment.GetEnvironmentVariable("PATH");
            try
            {
                string wmic = Path.Combine(dir, "wmic.exe");
                // A shell script, so this needs a Unix-like host; OperatingSystem queries print
                // version 10.0.19045, and any other query prints gpu.txt.
                File.WriteAllText(wmic, "#!/bin/sh\ncase \"$*\" in *OperatingSystem*) printf 'Version\\n10.0.19045\\n';; *) cat \"$(dirname \"$0\")/gpu.txt\";; esac\n");
                System.Diagnostics.Process.Start("chmod", "+x \"" + wmic + "\"").WaitForExit();
                Environment.SetEnvironmentVariable("PATH", dir + Path.PathSeparator + oldPath);

                Func<string, string, bool> check = (date, version) =>
                {
                    // Date and version are padded to 27 and 18 characters so each value starts
                    // under its header.
                    File.WriteAllText(Path.Combine(dir, "gpu.txt"),
                        "AdapterCompatibility  DriverDate                 DriverVersion     Name\n" +
                        $"NVIDIA                {date,-27}{version,-18}NVIDIA Quadro P4000\n");
                    return new VideoDriverCheck().CheckDrivers(false, false);
                };

                var os = new VideoDriverCheck();
                // Build 19045 passes a minimum of 18000 and fails one of 20000.
                Assert.True(os.CheckWindows10(18000));
                Assert.Equal(19045, os.WindowsBuildVersion);
                Assert.False(os.CheckWindows10(20000));

                Assert.True(check("20190101000000.000000-000", "25.21.14.1917"));
                // An older date, an older version or a version without dots each fails the check.
                Assert.False(check("20170101000000.000000-000", "25.21.14.1917"));
                Assert.False(check("20190101000000.000000-000", "23.21.13.9076"));
                Assert.False(check("20190101000000.000000-000", "1917"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", oldPath);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void RegistrationRequestWaitsAMinuteLongerAndGetsNoCode()
        {
            using (var register = new WebRegister("http://localhost/RegistrationServices.svc") { Async = false })
            {
                // Timeouts are expected at two minutes to send and eleven to receive.
                Assert.Equal(TimeSpan.FromMinutes(2), register.SendTimeOut);
                Assert.Equal(TimeSpan.FromMinutes(11), register.ReceiveTimeOut);
                // The request to localhost throws here, and Code is left null.
                Assert.ThrowsAny<Exception>(() => register.RegistrationCode("SERIAL-1", "75"));
                Assert.Null(register.Code);
            }
        }
    }
}
