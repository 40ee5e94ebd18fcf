/*
 * Tests the source manager's camera models. Every brand's new model must survive a save to the
 * registry and a read back. Each model kind composes its stream URL from host, port, credentials
 * and path. A clone can be edited without touching its source, and an empty address makes a model
 * invalid. Load mirrors the reading side: it chooses the brand by the stored CameraType and passes
 * the values on as strings.
 */
namespace Tests
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Microsoft.Win32;
    using PrisaDex.NdiSourceManager;
    using Xunit;

    public class NdiSourceManagerTests
    {
        // Reads a source's subkey back the way MainWindow._initData does.
        private static IpCameraModel Load(NdiSourceManager manager, RegistryKey keyData)
        {
            Dictionary<string, string> cameraConfig = new Dictionary<string, string>();
            cameraConfig["cameraType"] = (string)keyData.GetValue("CameraType", "");
            cameraConfig["name"] = (string)keyData.GetValue("Name", "");
            cameraConfig["memo"] = (string)keyData.GetValue("Memo", "");
            cameraConfig["ip"] = (string)keyData.GetValue("IP", "");
            cameraConfig["port"] = ((int)keyData.GetValue("Port", 554)).ToString();
            cameraConfig["username"] = (string)keyData.GetValue("Username", "");
            cameraConfig["password"] = (string)keyData.GetValue("Password", "");
            cameraConfig["cameraPath"] = (string)keyData.GetValue("CameraPath", "");
            cameraConfig["streamIndex"] = ((int)keyData.GetValue("StreamIndex", -1)).ToString();
            cameraConfig["listenMode"] = (int)keyData.GetValue("ListenMode", 1) == 1 ? "True" : "False";
            CameraBrand brand = manager.CameraBrands.Find(b => b.CameraType == cameraConfig["cameraType"]);
            return brand == null ? null : brand.CreateCameraModel(cameraConfig);
        }

        [Fact]
        public void EveryBrandsNewSourceComesBackFromTheRegistryTheSame()
        {
            NdiSourceManager manager = new NdiSourceManager();
            // A GUID in the key name keeps runs apart, and the whole tree is deleted in finally.
            string path = @"SOFTWARE\NdiSourceManagerTests-" + Guid.NewGuid().ToString("N");
            try
            {
                for (int ii = 0; ii < manager.CameraBrands.Count; ++ii)
                {
                    IpCameraModel model = manager.CameraBrands[ii].CreateCameraModel();
                    model.CameraName = manager.CameraBrands[ii].Manufacturer + " 1";
                    model.Memo = "memo " + ii;
                    model.Ip = "cam" + ii + ".example";
                    // Set through reflection because only some models have credentials; the
                    // null-conditional skips those that don't.
                    model.GetType().GetProperty("Username")?.SetValue(model, "user");
                    model.GetType().GetProperty("Password")?.SetValue(model, "pw");
                    // Taken before saving, so the loaded model's URL is compared with the one
                    // these values produced.
                    string url = model.Url;

                    model.SaveToRegistry(Registry.CurrentUser.CreateSubKey(path + @"\Camera" + ii));
                    IpCameraModel loaded;
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path + @"\Camera" + ii))
                    {
                        loaded = Load(manager, key);
                    }

                    Assert.NotNull(loaded);
                    Assert.Equal(model.GetType(), loaded.GetType());
                    Assert.Equal(new[] { model.CameraName, model.Memo, model.Ip, model.Manufacturer, url },
                                 new[] { loaded.CameraName, loaded.Memo, loaded.Ip, loaded.Manufacturer, loaded.Url });
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(path, false);
            }
        }

        [Fact]
        public void ModelsComposeTheirUrls()
        {
            Assert.Equal("srt://cam.example:9000?mode=listener", new SrtSourceModel("n", "m", "srt://cam.example", 9000, true).Url);
            Assert.Equal("srt://cam.example:7001", new SrtSourceModel("n", "m", "cam.example", 7001, false).Url);
            Assert.Equal("rtsp://user:pw@cam.example:554/path", new VaddioRoboShotUsbCameraModel("n", "m", "cam.example", "user", "pw", 554, "path").Url);
            // An empty password drops ":pw", and an empty user drops the whole credential part
            // even with a password set.
            Assert.Equal("rtsp://user@cam.example:8554/path", new VaddioClearShotUsbCameraModel("n", "m", "cam.example", "user", "", 8554, "path").Url);
            Assert.Equal("rtsp://cam.example:554/path", new VaddioRoboShotUhdCameraModel("n", "m", "cam.example", "", "pw", 554, "path").Url);
            // Stream index 1 gives "stream_2", so the index is zero-based.
            Assert.Equal("rtsp://user:pw@cam.example:554/MediaInput/h264/stream_2", new LorvolinPtzCameraModel("n", "m", "cam.example", "user", "pw", 554, 1).Url);
            Assert.Equal("https://cam.example/live.m3u8", new WebstreamCameraModel("n", "m", "https://cam.example/live.m3u8").Url);
            // A webstream model takes the URL as given, and has an empty one by default.
            Assert.Equal("", new WebstreamCameraModel().Url);
        }

        // The source dialog edits a clone: Cancel drops it, so the listed source keeps its values.
        [Fact]
        public void EditingASourcesCloneLeavesTheSourceAsItWas()
        {
            foreach (CameraBrand brand in new NdiSourceManager().CameraBrands)
            {
                IpCameraModel model = brand.CreateCameraModel();
                model.CameraName = "n";
                model.Ip = "cam.example";
                string url = model.Url;

                IpCameraModel clone = (IpCameraModel)model.Clone();
                Assert.Equal(model.GetType(), clone.GetType());
                Assert.Equal(url, clone.Url);
                clone.CameraName = "edited";
                clone.Ip = "other.example";

                Assert.Equal(new[] { "n", "cam.example", url }, new[] { model.CameraName, model.Ip, model.Url });
            }
        }

        [Fact]
        public void AnEmptyAddressIsRefused()
        {
            foreach (CameraBrand brand in new NdiSourceManager().CameraBrands)
            {
                IpCameraModel model = brand.CreateCameraModel();
                // A new model has no address and is invalid until Ip is set; clearing Ip again
                // makes it invalid.
                Assert.False(model.IsValid);
                model.Ip = "cam.example";
                Assert.True(model.IsValid);
                model.Ip = "";
                Assert.False(model.IsValid);
            }

            SrtSourceModel srt = new SrtSourceModel("n", "m", "srt://", 9000, false);
            Assert.NotNull(((IDataErrorInfo)srt)["Ip"]);
            Assert.False(srt.IsValid);
            srt.Ip = "localhost";
            Assert.Null(((IDataErrorInfo)srt)["Ip"]);
            Assert.True(srt.IsValid);
        }
    }
}
